namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content group default rendering states.
    /// </summary>
    public enum PdfOptionalContentGroupDefaultState
    {
        /// <summary>
        /// Optional content group content is on by default.
        /// </summary>
        On,

        /// <summary>
        /// Optional content group content is off by default.
        /// </summary>
        Off,

        /// <summary>
        /// Optional content group content is neither on nor off by default.
        /// </summary>
        None
    }
}
