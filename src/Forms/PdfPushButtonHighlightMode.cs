namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies how a push button is highlighted when the mouse button is pressed inside it.
	/// </summary>
	public enum PdfPushButtonHighlightMode
	{
		/// <summary>
		/// No highlighting.
		/// </summary>
		None,

		/// <summary>
		/// The content of the button is inverted.
		/// </summary>
		Invert,

		/// <summary>
		/// The border of the button is inverted.
		/// </summary>
		Outline,

		/// <summary>
		/// The down appearance is shown, or the button is shown as pushed below the page.
		/// </summary>
		Push
	}
}
