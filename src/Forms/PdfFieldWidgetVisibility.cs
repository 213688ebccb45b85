namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies whether a field widget is shown on screen and printed; each value is the annotation flags word it stands for.
	/// </summary>
	public enum PdfFieldWidgetVisibility
	{
		/// <summary>
		/// The visibility is not specified.
		/// </summary>
		Unspecified = -1,

		/// <summary>
		/// Shown on screen, not printed.
		/// </summary>
		VisibleNonPrintable = 0,

		/// <summary>
		/// Neither shown nor printed.
		/// </summary>
		Hidden = 2,

		/// <summary>
		/// Shown on screen and printed.
		/// </summary>
		Visible = 4,

		/// <summary>
		/// Not shown on screen, printed.
		/// </summary>
		HiddenPrintable = 36
	}
}
