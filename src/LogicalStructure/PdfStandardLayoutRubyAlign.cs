namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes ruby annotation alignment.
    /// </summary>
    public enum PdfStandardLayoutRubyAlign
    {
        /// <summary>
        /// Start alignment.
        /// </summary>
        Start,

        /// <summary>
        /// Center alignment.
        /// </summary>
        Center,

        /// <summary>
        /// End alignment.
        /// </summary>
        End,

        /// <summary>
        /// Justified alignment.
        /// </summary>
        Justify,

        /// <summary>
        /// Distribute alignment.
        /// </summary>
        Distribute
    }
}
