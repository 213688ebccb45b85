namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the shape at the corners of stroked paths (the j operator).
	/// </summary>
	public enum PdfLineJoin
	{
		/// <summary>
		/// The outer edges of the two segments are extended until they meet.
		/// </summary>
		Miter = 0,

		/// <summary>
		/// An arc of a circle is drawn around the point where the segments meet.
		/// </summary>
		Round = 1,

		/// <summary>
		/// The segments are finished with butt caps and the notch is filled with a triangle.
		/// </summary>
		Bevel = 2
	}
}
