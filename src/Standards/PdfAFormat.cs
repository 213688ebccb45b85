namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents PDF/A formats.
    /// </summary>
    public enum PdfAFormat
    {
        /// <summary>
        /// PDF/A-1b format.
        /// </summary>
        PdfA1b,

        /// <summary>
        /// PDF/A-2a format.
        /// </summary>
        PdfA2a,

        /// <summary>
        /// PDF/A-2b format.
        /// </summary>
        PdfA2b,

        /// <summary>
        /// PDF/A-2u format.
        /// </summary>
        PdfA2u,

        /// <summary>
        /// PDF/A-3a format.
        /// </summary>
        PdfA3a,

        /// <summary>
        /// PDF/A-3b format.
        /// </summary>
        PdfA3b,

        /// <summary>
        /// PDF/A-3u format.
        /// </summary>
        PdfA3u
    }
}
