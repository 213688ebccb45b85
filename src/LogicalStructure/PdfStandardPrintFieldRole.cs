namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents standard PrintField attribute values.
    /// </summary>
    public enum PdfStandardPrintFieldRole
    {
        /// <summary>
        /// None role.
        /// </summary>
        NotSet,

        /// <summary>
        /// Radiobutton role.
        /// </summary>
        Radiobutton,

        /// <summary>
        /// Indicates that a form element is a checkbox.
        /// </summary>
        Checkbox,

        /// <summary>
        /// Pushbutton role.
        /// </summary>
        Pushbutton,

        /// <summary>
        /// Textbox role.
        /// </summary>
        Textbox,

        /// <summary>
        /// Listbox role.
        /// </summary>
        Listbox
    }
}
