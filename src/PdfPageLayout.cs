namespace Mivoza.Pdf
{
    /// <summary>
    /// Page layout used when the document is opened. Member names are the PDF /PageLayout names.
    /// </summary>
    public enum PdfPageLayout
    {
        /// <summary>One page at a time.</summary>
        SinglePage,
        /// <summary>The pages in one column.</summary>
        OneColumn,
        /// <summary>The pages in two columns, odd-numbered pages on the left.</summary>
        TwoColumnLeft,
        /// <summary>The pages in two columns, odd-numbered pages on the right.</summary>
        TwoColumnRight,
        /// <summary>Two pages at a time, odd-numbered pages on the left.</summary>
        TwoPageLeft,
        /// <summary>Two pages at a time, odd-numbered pages on the right.</summary>
        TwoPageRight
    }
}
