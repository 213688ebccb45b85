namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents PDF portfolio attribute definition type.
    /// </summary>
    public enum PdfPortfolioAttributeDefinitionType
    {
        /// <summary>
        /// No attribute type.
        /// </summary>
        NoType = -2,

        /// <summary>
        /// Unknown attribute type.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Attribute type is string.
        /// </summary>
        String,

        /// <summary>
        /// Attribute type is Date.
        /// </summary>
        Date,

        /// <summary>
        /// Attribute type is Number.
        /// </summary>
        Number,

        /// <summary>
        /// Attribute type is FileName.
        /// </summary>
        FileName,

        /// <summary>
        /// Attribute type is Description.
        /// </summary>
        Description,

        /// <summary>
        /// Attribute type is ModDate.
        /// </summary>
        ModDate,

        /// <summary>
        /// Attribute type is CreationDate.
        /// </summary>
        CreationDate,

        /// <summary>
        /// Attribute type is Size.
        /// </summary>
        Size
    }
}
