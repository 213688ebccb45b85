/*
 * A formatted text block that also stores one character, which is kept when the block is copied or
 * split into parts.
 */
using Mivoza.Pdf.Graphics;

using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.NetStandard
{
    internal class ReferenceService : PdfFormattedTextBlock
    {

        private char character;
        #region "Constructors"

        internal ReferenceService()
            : base("")
        {
        }

        internal ReferenceService(string text)
            : base(text)
        {
        }

        internal ReferenceService(string text, PdfFont font)
            : base(text, font)
        {
        }

        internal ReferenceService(ReferenceService source)
            : base(source)
        {
            // The base copy constructor cannot see this private field, so the character is copied
            // here.
            this.character = source.character;
        }
        #endregion

        #region "Internal Properties"

        internal char SearchEmulator
        {
            get { return this.character; }
            set { this.character = value; }
        }

        #endregion

        internal override PdfFormattedTextBlock CopyPart(int startIndex, int length)
        {
            // Built through the copy constructor so the stored character carries over, then only
            // the text is replaced; for text "Hello", CopyPart(1, 3) gives "ell". Substring throws
            // if startIndex plus length runs past the text's end.
            PdfFormattedTextBlock segment = new ReferenceService(this) { Text = this.Text.Substring(startIndex, length) };
            return segment;
        }
    }
}
