using System;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Specifies how text is searched.
	/// </summary>
	[Flags]
	public enum PdfTextSearchOptions
	{
		/// <summary>
		/// Letters match whatever their case.
		/// </summary>
		CaseInsensitiveSearch = 0,

		/// <summary>
		/// Letters match only in the same case.
		/// </summary>
		CaseSensitiveSearch = 1,

		/// <summary>
		/// Only whole words match.
		/// </summary>
		WholeWordSearch = 2,

		/// <summary>
		/// The searched text is a regular expression.
		/// </summary>
		RegExSearch = 4,

		/// <summary>
		/// No space is put between text on different lines.
		/// </summary>
		IgnoreNewLineSpace = 8
	}
}
