namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Specifies the kind of a path item.
	/// </summary>
	public enum PdfPathItemType
	{
		/// <summary>
		/// Starts a new subpath (m).
		/// </summary>
		MoveTo,

		/// <summary>
		/// A straight line (l).
		/// </summary>
		LineTo,

		/// <summary>
		/// A Bézier curve with two control points (c).
		/// </summary>
		CCurveTo,

		/// <summary>
		/// A Bézier curve whose first control point is the current point (v).
		/// </summary>
		VCurveTo,

		/// <summary>
		/// A Bézier curve whose second control point is the end point (y).
		/// </summary>
		YCurveTo,

		/// <summary>
		/// A rectangle (re).
		/// </summary>
		Rectangle,

		/// <summary>
		/// Closes the current subpath (h).
		/// </summary>
		CloseSubpath
	}
}
