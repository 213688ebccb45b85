namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes text positions.
    /// </summary>
    public enum PdfStandardLayoutTextPosition
    {
        /// <summary>
        /// Sets structure content to superscript text.
        /// </summary>
        Superscript,

        /// <summary>
        /// Sets structure content to subscript text.
        /// </summary>
        Subscript,

        /// <summary>
        /// Sets structure content to normal text.
        /// </summary>
        Normal
    }
}
