namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies the symbol drawn in a check box or radio button when it is checked.
	/// </summary>
	public enum PdfCheckStyle
	{
		/// <summary>
		/// A symbol that is not one of the styles below.
		/// </summary>
		Unknown,

		/// <summary>
		/// A check mark.
		/// </summary>
		Check,

		/// <summary>
		/// A filled circle.
		/// </summary>
		Circle,

		/// <summary>
		/// A cross.
		/// </summary>
		Cross,

		/// <summary>
		/// A filled diamond.
		/// </summary>
		Diamond,

		/// <summary>
		/// A filled square.
		/// </summary>
		Square,

		/// <summary>
		/// A filled star.
		/// </summary>
		Star
	}
}
