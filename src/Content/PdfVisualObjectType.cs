namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Specifies the kind of a visual object on a page. A path object keeps the default value, Path.
	/// </summary>
	public enum PdfVisualObjectType
	{
		/// <summary>
		/// A path.
		/// </summary>
		Path = 0,

		/// <summary>
		/// A piece of text.
		/// </summary>
		Text,

		/// <summary>
		/// An image.
		/// </summary>
		Image,

		/// <summary>
		/// A shading.
		/// </summary>
		Shading,

		/// <summary>
		/// A form XObject.
		/// </summary>
		FormXObject
	}
}
