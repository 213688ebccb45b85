namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Character sets in which the text of a QR code is encoded.
    /// </summary>
    public enum PdfQrBarcodeCharacterSet
    {
        /// <summary>
        /// ISO-8859-1 (Latin-1), the default character set of QR codes.
        /// </summary>
        ISO88591,

        /// <summary>
        /// UTF-8.
        /// </summary>
        UTF8
    }
}
