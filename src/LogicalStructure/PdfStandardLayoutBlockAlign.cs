namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes block level alignments.
    /// </summary>
    public enum PdfStandardLayoutBlockAlign
    {
        /// <summary>
        /// Sets structure content block level alignment to before.
        /// </summary>
        Before,

        /// <summary>
        /// Sets structure content block level alignment to middle.
        /// </summary>
        Middle,

        /// <summary>
        /// Sets structure content block level alignment to after.
        /// </summary>
        After,

        /// <summary>
        /// Sets structure content block level alignment to justify.
        /// </summary>
        Justify
    }
}
