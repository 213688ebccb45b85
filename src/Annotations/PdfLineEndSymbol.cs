namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the symbol drawn at an end of a line annotation; each name is the PDF name of the symbol.
	/// </summary>
	public enum PdfLineEndSymbol
	{
		/// <summary>
		/// No symbol.
		/// </summary>
		None,

		/// <summary>
		/// A circle.
		/// </summary>
		Circle,

		/// <summary>
		/// Two short lines closing into a filled triangle.
		/// </summary>
		ClosedArrow,

		/// <summary>
		/// Two short lines meeting in an acute angle.
		/// </summary>
		OpenArrow
	}
}
