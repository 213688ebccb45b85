using Mivoza.Pdf.Standards;

namespace Mivoza.Pdf
{
    internal partial class PdfStreamingWriter
    {
        /// <summary>
        /// The standard the document is saved in, null for none.
        /// </summary>
        internal PdfStandardFormatter standardFormatter;
    }
}
