namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Represents PDF formatted paragraph line-spacing kinds.
    /// </summary>
    public enum PdfFormattedParagraphLineSpacing
    {
        /// <summary>
        /// Single line spacing calculated using the largest line height for each line of the paragraph.
        /// </summary>
        Single,

        /// <summary>
        /// Exact line spacing equal to PdfFormattedParagraph.LineSpacingMultiple defined in drawing units.
        /// </summary>
        Exact,

        /// <summary>
        /// Multiple line spacing where PdfFormattedParagraph.LineSpacingMultiple is the number of lines per paragraph line.
        /// </summary>
        Multiple
    }
}
