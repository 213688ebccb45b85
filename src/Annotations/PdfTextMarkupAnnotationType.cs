namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the kind of a text markup annotation.
	/// </summary>
	public enum PdfTextMarkupAnnotationType
	{
		/// <summary>
		/// The text is highlighted.
		/// </summary>
		Highlight,

		/// <summary>
		/// The text is underlined.
		/// </summary>
		Underline,

		/// <summary>
		/// The text is struck out.
		/// </summary>
		StrikeOut,

		/// <summary>
		/// The text is underlined with a squiggly line.
		/// </summary>
		Squiggly
	}
}
