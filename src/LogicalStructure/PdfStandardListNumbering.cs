namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfListAttributes numbering types.
    /// </summary>
    public enum PdfStandardListNumbering
    {
        /// <summary>
        /// None numbering.
        /// </summary>
        None,

        /// <summary>
        /// Unordered numbering.
        /// </summary>
        Unordered,

        /// <summary>
        /// Disc number symbols.
        /// </summary>
        Disc,

        /// <summary>
        /// Circle number symbols.
        /// </summary>
        Circle,

        /// <summary>
        /// Square number symbols.
        /// </summary>
        Square,

        /// <summary>
        /// Ordered numbering.
        /// </summary>
        Ordered,

        /// <summary>
        /// Decimal number symbols.
        /// </summary>
        Decimal,

        /// <summary>
        /// Roman numbers (upper case).
        /// </summary>
        UpperRoman,

        /// <summary>
        /// Roman numbers (lower case).
        /// </summary>
        LowerRoman,

        /// <summary>
        /// Alpha letters (upper case).
        /// </summary>
        UpperAlpha,

        /// <summary>
        /// Alpha letters (lower case).
        /// </summary>
        LowerAlpha
    }
}
