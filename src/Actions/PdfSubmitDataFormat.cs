namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Specifies the format in which a submit-form action sends the form data.
	/// </summary>
	public enum PdfSubmitDataFormat
	{
		/// <summary>
		/// Forms Data Format.
		/// </summary>
		FDF,

		/// <summary>
		/// HTML form format (application/x-www-form-urlencoded).
		/// </summary>
		HTML,

		/// <summary>
		/// XML Forms Data Format.
		/// </summary>
		XFDF,

		/// <summary>
		/// The whole document as PDF.
		/// </summary>
		Pdf
	}
}
