namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content group print states.
    /// </summary>
    public enum PdfOptionalContentGroupPrintState
    {
        /// <summary>
        /// Optional content group content is printed when it is on.
        /// </summary>
        PrintWhenVisible,

        /// <summary>
        /// Optional content group content is always printed.
        /// </summary>
        AlwaysPrint,

        /// <summary>
        /// Optional content group content is never printed.
        /// </summary>
        NeverPrint
    }
}
