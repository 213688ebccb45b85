namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes ruby annotation positioning.
    /// </summary>
    public enum PdfStandardLayoutRubyPosition
    {
        /// <summary>
        /// Ruby annotation is positioned before.
        /// </summary>
        Before,

        /// <summary>
        /// Ruby annotation is positioned after.
        /// </summary>
        After,

        /// <summary>
        /// Ruby annotation is positioned in warichu style.
        /// </summary>
        Warichu,

        /// <summary>
        /// Ruby annotation is positioned inline.
        /// </summary>
        Inline
    }
}
