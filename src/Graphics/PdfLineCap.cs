namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the shape at the ends of open stroked lines (the J operator).
	/// </summary>
	public enum PdfLineCap
	{
		/// <summary>
		/// The stroke is squared off at the endpoint of the path.
		/// </summary>
		Flat = 0,

		/// <summary>
		/// A semicircular arc is drawn around the endpoint.
		/// </summary>
		Round = 1,

		/// <summary>
		/// The stroke continues beyond the endpoint for half the line width.
		/// </summary>
		Square = 2
	}
}
