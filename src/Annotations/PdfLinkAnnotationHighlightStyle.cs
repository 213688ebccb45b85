namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies how a link annotation is highlighted when the mouse button is pressed inside it.
	/// </summary>
	public enum PdfLinkAnnotationHighlightStyle
	{
		/// <summary>
		/// No highlighting.
		/// </summary>
		None,

		/// <summary>
		/// The content of the annotation rectangle is inverted.
		/// </summary>
		Invert,

		/// <summary>
		/// The border of the annotation is inverted.
		/// </summary>
		Outline,

		/// <summary>
		/// The annotation is shown as if it were pushed below the page.
		/// </summary>
		Push
	}
}
