using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The document security store (/DSS of the catalog): the validation data of the document's
    /// signatures.
    /// </summary>
    internal class PdfDocumentSecurityStore
    {
        private PdfCosDictionary dictionary;

        internal PdfDocumentSecurityStore(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }
    }
}
