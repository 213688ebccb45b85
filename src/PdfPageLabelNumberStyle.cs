namespace Mivoza.Pdf
{
    /// <summary>
    /// Numbering style of a page labeling range.
    /// </summary>
    public enum PdfPageLabelNumberStyle
    {
        /// <summary>No number, the prefix only.</summary>
        None,
        /// <summary>Decimal arabic numerals.</summary>
        Arabic,
        /// <summary>Uppercase roman numerals.</summary>
        UppercaseRoman,
        /// <summary>Lowercase roman numerals.</summary>
        LowercaseRoman,
        /// <summary>Uppercase letters.</summary>
        UppercaseLetter,
        /// <summary>Lowercase letters.</summary>
        LowercaseLetter
    }
}
