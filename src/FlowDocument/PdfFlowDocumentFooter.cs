namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// PdfFlowDocument footer is PdfFlowContentCollection and margins for this content.
	/// </summary>
	public class PdfFlowDocumentFooter
	{
		/// <summary>
		/// Created in the constructor and never replaced, so Content is never null.
		/// </summary>
		PdfFlowContentCollection _content;
		/// <summary>
		/// Starts at 0; no range check is applied, so negative values are stored as given.
		/// </summary>
		double _bottomMargin;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowDocumentFooter"/> class.
		/// </summary>
		public PdfFlowDocumentFooter()
		{
			_content = new PdfFlowContentCollection();
		}

		/// <summary>
		/// Gets the content collection of this footer.
		/// </summary>
		/// <value>
		/// The content collection of this footer.
		/// </value>
		public PdfFlowContentCollection Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>
		/// Gets or sets the bottom margin for this footer content.
		/// </summary>
		/// <value>
		/// The bottom margin for this footer content.
		/// </value>
		public double BottomMargin
		{
			get
			{
				return _bottomMargin;
			}

			set
			{
				_bottomMargin = value;
			}
		}
	}
}
