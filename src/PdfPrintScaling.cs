namespace Mivoza.Pdf
{
    /// <summary>
    /// Page scaling option of the print dialog.
    /// </summary>
    public enum PdfPrintScaling
    {
        /// <summary>No page scaling.</summary>
        None,
        /// <summary>The viewer's default print scaling.</summary>
        AppDefault
    }
}
