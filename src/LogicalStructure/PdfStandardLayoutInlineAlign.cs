namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes inline alignments.
    /// </summary>
    public enum PdfStandardLayoutInlineAlign
    {
        /// <summary>
        /// Sets structure content inline level alignment to start.
        /// </summary>
        Start,

        /// <summary>
        /// Sets structure content inline level alignment to center.
        /// </summary>
        Center,

        /// <summary>
        /// Sets structure content inline level alignment to end.
        /// </summary>
        End
    }
}
