namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents standard TH scope values.
    /// </summary>
    public enum PdfStandardTableScope
    {
        /// <summary>
        /// Scope is row.
        /// </summary>
        Row,

        /// <summary>
        /// Scope is column.
        /// </summary>
        Column,

        /// <summary>
        /// Scope is both.
        /// </summary>
        Both
    }
}
