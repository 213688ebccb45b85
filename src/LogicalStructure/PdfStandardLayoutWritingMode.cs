namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes writing modes.
    /// </summary>
    public enum PdfStandardLayoutWritingMode
    {
        /// <summary>
        /// Left to right and top to bottom writing mode.
        /// </summary>
        LeftToRightTopToBottom,

        /// <summary>
        /// Right to left and top to bottom writing mode.
        /// </summary>
        RightToLeftTopToBottom,

        /// <summary>
        /// Top to bottom and left to right writing mode.
        /// </summary>
        TopToBottomLeftToRight,

        /// <summary>
        /// Top to bottom and right to left writing mode.
        /// </summary>
        TopToBottomRightToLeft,

        /// <summary>
        /// Left to right and bottom to top writing mode.
        /// </summary>
        LeftToRightBottomToTop,

        /// <summary>
        /// Right to left and bottom to top writing mode.
        /// </summary>
        RightToLeftBottomToTop,

        /// <summary>
        /// Bottom to top and right to left writing mode.
        /// </summary>
        BottomToTopRightToLeft,

        /// <summary>
        /// Bottom to top and left to right writing mode.
        /// </summary>
        BottomToTopLeftToRight
    }
}
