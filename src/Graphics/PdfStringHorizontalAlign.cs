namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents PDF string horizontal alignments.
    /// </summary>
    public enum PdfStringHorizontalAlign
    {
        /// <summary>
        /// Left horizontal alignment.
        /// </summary>        
        Left,

        /// <summary>
        /// Center horizontal alignment.
        /// </summary>
        Center,

        /// <summary>
        /// Right horizontal alignment.
        /// </summary>
        Right,

        /// <summary>
        /// Justified horizontal alignment.
        /// </summary>
        Justified
    }
}
