namespace Mivoza.Pdf
{
    /// <summary>
    /// Where new page graphics are drawn relative to the existing page content.
    /// </summary>
    public enum PdfPageGraphicsPosition
    {
        /// <summary>Drawn over the existing content.</summary>
        OverExistingPageContent,
        /// <summary>Drawn under the existing content.</summary>
        UnderExistingPageContent
    }
}
