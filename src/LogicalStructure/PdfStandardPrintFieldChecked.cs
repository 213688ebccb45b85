namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfPrintFieldAttributes Checked property values.
    /// </summary>
    public enum PdfStandardPrintFieldChecked
    {
        /// <summary>
        /// Off value.
        /// </summary>
        Off,

        /// <summary>
        /// On value.
        /// </summary>
        On,

        /// <summary>
        /// Neutral value.
        /// </summary>
        Neutral
    }
}
