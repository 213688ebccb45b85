namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Specifies how the data of an image on a page is stored.
	/// </summary>
	public enum PdfVisualImageFormat
	{
		/// <summary>
		/// Decoded samples.
		/// </summary>
		Raw,

		/// <summary>
		/// JPEG (DCT) data.
		/// </summary>
		Jpeg,

		/// <summary>
		/// JPEG 2000 (JPX) data.
		/// </summary>
		Jpeg2000
	}
}
