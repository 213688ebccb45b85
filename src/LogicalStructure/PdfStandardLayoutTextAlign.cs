namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes text alignments.
    /// </summary>
    public enum PdfStandardLayoutTextAlign
    {
        /// <summary>
        /// Sets structure content text alignment to start.
        /// </summary>
        Start,

        /// <summary>
        /// Sets structure content text alignment to center.
        /// </summary>
        Center,

        /// <summary>
        /// Sets structure content text alignment to end.
        /// </summary>
        End,

        /// <summary>
        /// Sets structure content text alignment to justify.
        /// </summary>
        Justify
    }
}
