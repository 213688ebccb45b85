namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies the format of exported or imported form data.
	/// </summary>
	public enum PdfFormDataFormat
	{
		/// <summary>
		/// Forms Data Format.
		/// </summary>
		FDF,

		/// <summary>
		/// XML Forms Data Format.
		/// </summary>
		XFDF,

		/// <summary>
		/// Plain XML with one element a field.
		/// </summary>
		XML
	}
}
