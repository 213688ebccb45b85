namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the type of the content of a rich media configuration or instance.
	/// </summary>
	public enum PdfRichMediaType
	{
		/// <summary>
		/// Unknown content type.
		/// </summary>
		Unknown,

		/// <summary>
		/// 3D content.
		/// </summary>
		ThreeD,

		/// <summary>
		/// Flash content.
		/// </summary>
		Flash,

		/// <summary>
		/// Sound content.
		/// </summary>
		Sound,

		/// <summary>
		/// Video content.
		/// </summary>
		Video
	}
}
