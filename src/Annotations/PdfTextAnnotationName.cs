namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Text annotation name.
	/// </summary>
	public class PdfTextAnnotationName
	{
		/// <summary>
		/// Comment text annotation name.
		/// </summary>
		public const string Comment = "Comment";

		/// <summary>
		/// Check text annotation name.
		/// </summary>
		public const string Check = "Check";

		/// <summary>
		/// Circle text annotation name.
		/// </summary>
		public const string Circle = "Circle";

		/// <summary>
		/// Cross text annotation name.
		/// </summary>
		public const string Cross = "Cross";

		/// <summary>
		/// Help text annotation name.
		/// </summary>
		public const string Help = "Help";

		/// <summary>
		/// Insert text annotation name.
		/// </summary>
		public const string Insert = "Insert";

		/// <summary>
		/// Key text annotation name.
		/// </summary>
		public const string Key = "Key";

		/// <summary>
		/// NewParagraph text annotation name.
		/// </summary>
		public const string NewParagraph = "NewParagraph";

		/// <summary>
		/// Note text annotation name.
		/// </summary>
		public const string Note = "Note";

		/// <summary>
		/// Paragraph text annotation name.
		/// </summary>
		public const string Paragraph = "Paragraph";

		/// <summary>
		/// RightArrow text annotation name.
		/// </summary>
		public const string RightArrow = "RightArrow";

		/// <summary>
		/// RightPointer text annotation name.
		/// </summary>
		public const string RightPointer = "RightPointer";

		/// <summary>
		/// Star text annotation name.
		/// </summary>
		public const string Star = "Star";

		/// <summary>
		/// UpArrow text annotation name.
		/// </summary>
		public const string UpArrow = "UpArrow";

		/// <summary>
		/// UpLeftArrow text annotation name.
		/// </summary>
		public const string UpLeftArrow = "UpLeftArrow";

		/// <summary>
		/// Returns true only for the fifteen icon names declared above. The match is exact and
		/// case-sensitive, and null or any other string returns false.
		/// </summary>
		internal static bool IsStandardIconName(string name)
		{
			// The case labels reuse the constants, so renaming a constant's value changes what is
			// accepted here too.
			switch (name)
			{
				case Comment:
				case Check:
				case Circle:
				case Cross:
				case Help:
				case Insert:
				case Key:
				case NewParagraph:
				case Note:
				case Paragraph:
				case RightArrow:
				case RightPointer:
				case Star:
				case UpArrow:
				case UpLeftArrow:
					return true;

				default:
					return false;
			}
		}
	}
}
