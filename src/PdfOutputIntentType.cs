namespace Mivoza.Pdf
{
    /// <summary>
    /// Subtype of an output intent.
    /// </summary>
    public enum PdfOutputIntentType
    {
        /// <summary>Any other subtype.</summary>
        Unknown,
        /// <summary>GTS_PDFX</summary>
        PdfX,
        /// <summary>GTS_PDFA1</summary>
        PdfA1
    }
}
