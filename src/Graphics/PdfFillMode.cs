namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the rule that decides which points lie inside a path.
	/// </summary>
	public enum PdfFillMode
	{
		/// <summary>
		/// Nonzero winding number rule.
		/// </summary>
		NonZeroWinding = 0,

		/// <summary>
		/// Nonzero winding number rule (same as <see cref="NonZeroWinding"/>).
		/// </summary>
		NonZero = NonZeroWinding,

		/// <summary>
		/// Nonzero winding number rule (same as <see cref="NonZeroWinding"/>).
		/// </summary>
		Winding = NonZeroWinding,

		/// <summary>
		/// Even-odd rule.
		/// </summary>
		EvenOdd = 1
	}
}
