using System.ComponentModel;

namespace Mivoza.Pdf.Core.Encodings
{
	/// <summary>
	/// Character encoding of a font's character map.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum PdfFontEncoding
	{
		/// <summary>
		/// Unicode character codes.
		/// </summary>
		Unicode,

		/// <summary>
		/// Symbol font codes (Windows symbol map).
		/// </summary>
		Symbol,

		/// <summary>
		/// Mac Roman character codes.
		/// </summary>
		MacRoman
	}
}
