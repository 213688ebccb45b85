namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Specifies where content is placed within the space available to it.
	/// </summary>
	public enum PdfGraphicAlign
	{
		/// <summary>
		/// At the left, or at the top.
		/// </summary>
		Near,

		/// <summary>
		/// In the middle.
		/// </summary>
		Center,

		/// <summary>
		/// At the right, or at the bottom.
		/// </summary>
		Far
	}
}
