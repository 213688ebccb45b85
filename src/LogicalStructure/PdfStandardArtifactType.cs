namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfArtifact standard types.
    /// </summary>
    public enum PdfStandardArtifactType
    {
        /// <summary>
        /// Artifacts used for pagination, such as running heads and page numbers.
        /// </summary>
        Pagination,

        /// <summary>
        /// Artifacts used for typographic or design elements, such as footnote rules or background screens.
        /// </summary>
        Layout,

        /// <summary>
        /// Artifacts used for items that apply to the entire page, such as clipping marks, color bars, fold lines, and so forth.
        /// </summary>
        Page,

        /// <summary>
        /// Artifacts used for content inside of graphics objects or between BMC and EMC operators.
        /// </summary>
        Inline
    }
}
