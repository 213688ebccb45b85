namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PdfLayoutAttributes border styles.
    /// </summary>
    public enum PdfStandardLayoutBorderStyle
    {
        /// <summary>
        /// Border style is none.
        /// </summary>
        None,

        /// <summary>
        /// Border style is hidden.
        /// </summary>
        Hidden,

        /// <summary>
        /// Border style is dotted.
        /// </summary>
        Dotted,

        /// <summary>
        /// Border style is dashed.
        /// </summary>
        Dashed,

        /// <summary>
        /// Border style is solid.
        /// </summary>
        Solid,

        /// <summary>
        /// Border style is double.
        /// </summary>
        Double,

        /// <summary>
        /// Border style is groove.
        /// </summary>
        Groove,

        /// <summary>
        /// Border style is ridge.
        /// </summary>
        Ridge,

        /// <summary>
        /// Border style is inset.
        /// </summary>
        Inset,

        /// <summary>
        /// Border style is outset.
        /// </summary>
        Outset
    }
}
