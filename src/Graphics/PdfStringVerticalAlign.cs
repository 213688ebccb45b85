namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents PDF string vertical alignments.
    /// </summary>
    public enum PdfStringVerticalAlign
    {
        /// <summary>
        /// Top vertical alignment.
        /// </summary>
        Top,

        /// <summary>
        /// Middle vertical alignment.
        /// </summary>
        Middle,

        /// <summary>
        /// Bottom vertical alignment.
        /// </summary>
        Bottom
    }
}
