namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// Represents PDF text rendering modes.
    /// </summary>
    public enum PdfTextRenderingMode
    {
        /// <summary>
        /// Default text rendering mode.
        /// </summary>
        Default = -1,

        /// <summary>
        /// Fill text.
        /// </summary>
        FillText = 0,

        /// <summary>
        /// Stroke text.
        /// </summary>
        StrokeText = 1,

        /// <summary>
        /// Fill, then stroke text.
        /// </summary>
        FillStrokeText = 2,

        /// <summary>
        /// Neither fill nor stroke text (invisible).
        /// </summary>
        NoFillNoStrokeText = 3,

        /// <summary>
        /// Fill text and add to path for clipping.
        /// </summary>
        FillAndClipText = 4,

        /// <summary>
        /// Stroke text and add to path for clipping.
        /// </summary>
        StrokeAndClipText = 5,

        /// <summary>
        /// Fill, then stroke text and add to path for clipping.
        /// </summary>
        FillStrokeAndClipText = 6,

        /// <summary>
        /// Add text to path for clipping.
        /// </summary>
        ClipText = 7
    }
}
