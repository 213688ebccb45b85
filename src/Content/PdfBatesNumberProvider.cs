namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Defines interface for generating Bates numbers used by the PdfBatesNumber class.
    /// </summary>
    public abstract class PdfBatesNumberProvider
    {
        /// <summary>
        /// Gets Bates number for the specified page index.
        /// </summary>
        /// <param name="pageIndex">Zero-based index of the page to get the Bates number for.</param>
        /// <returns>Bates number for the page.</returns>
        public abstract string FormatBatesNumber(int pageIndex);

        /// <summary>
        /// Gets the document settings that are stored with every written Bates number.
        /// </summary>
        /// <returns>Document settings for the Bates numbers.</returns>
        public abstract string GetSettingsXml();
    }
}
