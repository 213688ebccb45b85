namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Specifies the kind of a visual object on a page.
	/// </summary>
	public enum PdfVisualObjectType
	{
		/// <summary>
		/// An image.
		/// </summary>
		Image,

		/// <summary>
		/// A form XObject.
		/// </summary>
		FormXObject,

		/// <summary>
		/// A piece of text.
		/// </summary>
		Text,

		/// <summary>
		/// A path.
		/// </summary>
		Path,

		/// <summary>
		/// A shading.
		/// </summary>
		Shading
	}
}
