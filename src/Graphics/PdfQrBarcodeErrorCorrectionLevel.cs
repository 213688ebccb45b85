namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Error correction levels of a QR code.
    /// </summary>
    public enum PdfQrBarcodeErrorCorrectionLevel
    {
        /// <summary>
        /// Level L: about 7% of the codewords can be restored.
        /// </summary>
        L,

        /// <summary>
        /// Level M: about 15% of the codewords can be restored.
        /// </summary>
        M,

        /// <summary>
        /// Level Q: about 25% of the codewords can be restored.
        /// </summary>
        Q,

        /// <summary>
        /// Level H: about 30% of the codewords can be restored.
        /// </summary>
        H
    }
}
