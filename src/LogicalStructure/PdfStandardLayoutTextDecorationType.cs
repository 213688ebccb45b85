namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes text decoration types.
    /// </summary>
    public enum PdfStandardLayoutTextDecorationType
    {
        /// <summary>
        /// No text decoration.
        /// </summary>
        None,

        /// <summary>
        /// Underline text decoration.
        /// </summary>
        Underline,

        /// <summary>
        /// Overline text decoration.
        /// </summary>
        Overline,

        /// <summary>
        /// LineThrough text decoration.
        /// </summary>
        LineThrough
    }
}
