namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Encodations of the data of a DataMatrix barcode.
    /// </summary>
    public enum DataMatrixEncoding
    {
        /// <summary>
        /// Chosen from the data: Numeric for digits only, Base256 for binary data, ASCII otherwise.
        /// </summary>
        Auto,

        /// <summary>
        /// ASCII encodation; digit pairs are packed in one codeword.
        /// </summary>
        ASCII,

        /// <summary>
        /// Digits only, two digits a codeword.
        /// </summary>
        Numeric,

        /// <summary>
        /// Any bytes, one byte a codeword.
        /// </summary>
        Base256
    }
}
