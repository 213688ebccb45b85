using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an TrueType font which has Unicode encoding.
    /// </summary>
    public class PdfUnicodeTrueTypeFont : PdfTrueTypeFont
    {
        internal PdfUnicodeTrueTypeFont(Core.Cos.PdfCosDictionary currentUrl, bool dataMap)
        : base(currentUrl, dataMap)
        {
        }

        /// <summary>
        /// Creates with TrueType stream.
        /// </summary>
        /// <param name="stream">TrueType stream</param>
        public PdfUnicodeTrueTypeFont(System.IO.Stream stream, double size, bool embed)
        : base(stream, size, embed, true)
        {
        }

        /// <summary>
        /// index selects one font from a font collection stream. Like the other stream constructor,
        /// it passes true as the base constructor's last argument.
        /// </summary>
        public PdfUnicodeTrueTypeFont(System.IO.Stream stream, int index, double size, bool embed)
        : base(stream, index, size, embed, true)
        {
        }

        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font) : base(font)
        {
        }

        /// <summary>
        /// Copies the font and then replaces only Size.
        /// </summary>
        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font, double size) : this(font) => Size = size;

        /// <summary>
        /// Gets/sets whether text copy is enabled. Default value is true.
        /// </summary>
        /// <remarks>If set to false, all ToUnicode entries will be excluded from PDF document and text within PDF document could not be copied.
        /// Default value is true. </remarks>
        public bool EnableTextCopy { get => enableTextCopy; set => enableTextCopy = value; }

    }
}
