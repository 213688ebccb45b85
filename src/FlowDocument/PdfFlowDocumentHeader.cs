namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents PdfFlowDocument header which is PdfFlowContentCollection and margins for this content.
	/// </summary>
	public class PdfFlowDocumentHeader
	{
		/// <summary>
		/// Created in the constructor and never replaced, so Content is never null.
		/// </summary>
		PdfFlowContentCollection _content;
		/// <summary>
		/// Starts at 0; no range check is applied, so negative values are stored as given.
		/// </summary>
		double _topMargin;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowDocumentHeader"/> class.
		/// </summary>
		public PdfFlowDocumentHeader()
		{
			_content = new PdfFlowContentCollection();
		}

		/// <summary>
		/// Gets the content collection of this header.
		/// </summary>
		/// <value>
		/// The content collection of this header.
		/// </value>
		public PdfFlowContentCollection Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>
		/// Gets or sets the top margin for this header content.
		/// </summary>
		/// <value>
		/// The top margin for this header content.
		/// </value>
		public double TopMargin
		{
			get
			{
				return _topMargin;
			}

			set
			{
				_topMargin = value;
			}
		}
	}
}
