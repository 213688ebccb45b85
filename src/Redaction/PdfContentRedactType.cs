namespace Mivoza.Pdf.Redaction
{
    /// <summary>
    /// Represents PDF page object content types.
    /// </summary>
    [System.Flags]
    public enum PdfContentRedactType
    {
        /// <summary>
        /// Text content.
        /// </summary>
        Text = 0x1,

        /// <summary>
        /// Image content.
        /// </summary>
        Image = 0x2
    }
}
