namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfArtifact standard subtypes.
    /// </summary>
    public enum PdfStandardArtifactSubtype
    {
        /// <summary>
        /// Unknown subtype.
        /// </summary>
        Unknown,

        /// <summary>
        /// Used for header artifacts.
        /// </summary>
        Header,

        /// <summary>
        /// Used for footer artifacts.
        /// </summary>
        Footer,

        /// <summary>
        /// Used for watermark artifacts.
        /// </summary>
        Watermark,

        /// <summary>
        /// Used for page number artifacts.
        /// </summary>
        PageNum,

        /// <summary>
        /// Used for Bates numbering artifacts.
        /// </summary>
        Bates,

        /// <summary>
        /// Used for line number artifacts.
        /// </summary>
        LineNum,

        /// <summary>
        /// Used for redaction artifacts.
        /// </summary>
        Redaction
    }
}
