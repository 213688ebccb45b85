namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content group export states.
    /// </summary>
    public enum PdfOptionalContentGroupExportState
    {
        /// <summary>
        /// Optional content group content is exported when it is on or off.
        /// </summary>
        ExportWhenVisible,

        /// <summary>
        /// Optional content group content is always exported.
        /// </summary>
        AlwaysExport,

        /// <summary>
        /// Optional content group content is never exported.
        /// </summary>
        NeverExport
    }
}
