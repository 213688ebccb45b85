namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents portfolio document display mode within files attachment annotation.
    /// </summary>
    public enum PdfPortfolioDisplayMode
    {
        /// <summary>
        /// Document can be displayed using a detailed list view without thumbnails.
        /// </summary>
        Details,

        /// <summary>
        /// Document can be displayed using a tile view.
        /// </summary>
        Tile,

        /// <summary>
        /// Document is hidden.
        /// </summary>
        Hidden
    }
}
