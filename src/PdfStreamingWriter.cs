using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Save context of a streaming save: pages write their objects through it as they are done,
    /// and the document writes the rest when the save ends.
    /// </summary>
    internal partial class PdfStreamingWriter : XmlFileResolver
    {
        /// <summary>
        /// The stream the document is written to.
        /// </summary>
        internal Stream realTrueStream;

        private long nextObjectNumber = 1;

        /// <summary>
        /// The fonts that saved pages numbered but did not write, under their numbers, held as the
        /// /Font entry of pendingFontResources: EndSave finishes their subsets and writes them, even
        /// a font used only in the appearance of an annotation the page has released.
        /// </summary>
        internal PdfCosDictionary pendingFonts = new PdfCosDictionary();

        internal StubQueue pendingFontResources = new StubQueue();

        internal PdfStreamingWriter(int contextId, Stream stream, PdfSecurityHandler securityHandler)
            : base(contextId, stream, securityHandler ?? new ContextProvider(), false)
        {
            realTrueStream = stream;
            SecurityHandler = securityHandler;
            Start = stream.Position;
            pendingFontResources[PdfNames.Font] = pendingFonts;
        }

        /// <summary>
        /// The encryption settings, null for none.
        /// </summary>
        internal PdfSecurityHandler SecurityHandler { get; private set; }

        /// <summary>
        /// Position of the file start in the stream.
        /// </summary>
        internal long Start { get; private set; }

        /// <summary>
        /// The next free object number.
        /// </summary>
        internal long NextObjectNumber
        {
            get { return nextObjectNumber; }
            set { nextObjectNumber = value; }
        }

        /// <summary>
        /// Takes the object numbers up to lastObjectNumber as used.
        /// </summary>
        internal void ReserveObjectNumbers(long lastObjectNumber)
        {
            if (nextObjectNumber <= lastObjectNumber)
            {
                nextObjectNumber = lastObjectNumber + 1;
            }
        }
    }
}
