namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Specifies what a string cell does with text that does not fit in it.
	/// </summary>
	public enum PdfFlowTableStringCellOverflowMode
	{
		/// <summary>
		/// The text that does not fit is not shown.
		/// </summary>
		NoOverflow
	}
}
