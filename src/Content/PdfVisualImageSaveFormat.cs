namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Specifies the format in which a visual image is saved.
	/// </summary>
	public enum PdfVisualImageSaveFormat
	{
		/// <summary>
		/// TIFF, not compressed.
		/// </summary>
		Tiff = 0,

		/// <summary>
		/// TIFF with Deflate compression.
		/// </summary>
		TiffZipCompressed = 1,

		/// <summary>
		/// TIFF with LZW compression.
		/// </summary>
		TiffLzwCompressed = 2,

		/// <summary>
		/// PNG.
		/// </summary>
		Png = 3,

		/// <summary>
		/// The decoded samples as they are.
		/// </summary>
		Raw = 4,

		/// <summary>
		/// The data as stored in the PDF file.
		/// </summary>
		Native = 5
	}
}
