namespace Mivoza.Pdf
{
    /// <summary>
    /// Text style of an outline item; the values are the /F flags.
    /// </summary>
    public enum PdfOutlineItemVisualStyle
    {
        /// <summary>Regular text.</summary>
        Regular = 0,
        /// <summary>Italic text.</summary>
        Italic = 1,
        /// <summary>Bold text.</summary>
        Bold = 2,
        /// <summary>Bold italic text.</summary>
        BoldItalic = 3
    }
}
