namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents PdfNumberFormat fraction displays.
    /// </summary>
    public enum PdfFractionDisplay
    {
        /// <summary>
        /// Decimal display.
        /// </summary>
        Decimal,

        /// <summary>
        /// Fraction display.
        /// </summary>
        Fraction,

        /// <summary>
        /// Round display.
        /// </summary>
        Round,

        /// <summary>
        /// Truncate display.
        /// </summary>
        Truncate
    }
}
