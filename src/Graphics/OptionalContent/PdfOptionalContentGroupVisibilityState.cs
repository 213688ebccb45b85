namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content group visibility states.
    /// </summary>
    public enum PdfOptionalContentGroupVisibilityState
    {
        /// <summary>
        /// Optional content group content is visible when it is enabled.
        /// </summary>
        VisibleWhenOn,

        /// <summary>
        /// Optional content group content is always visible.
        /// </summary>
        AlwaysVisible,

        /// <summary>
        /// Optional content group content is never visible.
        /// </summary>
        NeverVisible
    }
}
