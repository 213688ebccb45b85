namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// PdfUA standards.
    /// </summary>
    public enum PdfUAFormat
    {
        /// <summary>
        /// PDF/UA 1 standard.
        /// </summary>
        PdfUA1
    }
}
