namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Specifies the predefined action that a named action runs; each name is the PDF name of the action.
	/// </summary>
	public enum PdfActionName
	{
		/// <summary>
		/// Go to the first page of the document.
		/// </summary>
		FirstPage,

		/// <summary>
		/// Go to the last page of the document.
		/// </summary>
		LastPage,

		/// <summary>
		/// Go to the next page of the document.
		/// </summary>
		NextPage,

		/// <summary>
		/// Go to the previous page of the document.
		/// </summary>
		PrevPage,

		/// <summary>
		/// Print the document.
		/// </summary>
		Print
	}
}
