namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Positions of the text of a 1D barcode.
    /// </summary>
    public enum PdfBarcodeTextPosition
    {
        /// <summary>
        /// No text is drawn.
        /// </summary>
        None,

        /// <summary>
        /// Text above the bars.
        /// </summary>
        Top,

        /// <summary>
        /// Text below the bars.
        /// </summary>
        Bottom,

        /// <summary>
        /// Text embedded in the top of the bars.
        /// </summary>
        TopEmbedded,

        /// <summary>
        /// Text embedded in the bottom of the bars.
        /// </summary>
        BottomEmbedded
    }
}
