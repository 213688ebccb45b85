namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes placements.
    /// </summary>
    public enum PdfStandardLayoutPlacement
    {
        /// <summary>
        /// Defines the structure element placement in block direction, progressing from before to after.
        /// </summary>
        Block,

        /// <summary>
        /// Defines the structure element placement in inline direction, progressing from start to end.
        /// </summary>
        Inline,

        /// <summary>
        /// Defines the structure element positioned in block direction and outside of other structure elements.
        /// </summary>
        Before,

        /// <summary>
        /// Defines the structure element positioned in inline direction and outside of other structure elements.
        /// </summary>
        Start,

        /// <summary>
        /// Defines the structure element positioned in inline direction and outside of other structure elements.
        /// </summary>
        End
    }
}
