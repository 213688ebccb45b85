namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents available headers and footers for PdfFlowDocument.
	/// </summary>
	public class PdfFlowDocumentHeadersFooters
	{
		/// <summary>
		/// All six slots start null, so a page gets no header or footer until one is assigned.
		/// </summary>
		PdfFlowDocumentHeader _mainHeader;
		PdfFlowDocumentHeader _evenPagesHeader;
		PdfFlowDocumentHeader _firstPageHeader;

		PdfFlowDocumentFooter _mainFooter;
		PdfFlowDocumentFooter _evenPagesFooter;
		PdfFlowDocumentFooter _firstPageFooter;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowDocumentHeadersFooters"/> class.
		/// </summary>
		public PdfFlowDocumentHeadersFooters()
		{
		}

		/// <summary>
		/// Gets or sets header that will be used as main header for odd numbered pages, and even numbered pages, if EvenPagesHeader or FirstPageHeader properties are not set.
		/// </summary>
		/// <value>
		/// Main header
		/// </value>
		public PdfFlowDocumentHeader MainHeader
		{
			get
			{
				return _mainHeader;
			}

			set
			{
				// Setting the main header also updates the even-page and first-page headers that still
				// follow it; a specific header assigned separately is kept.
				if (ReferenceEquals(_evenPagesHeader, _mainHeader))
					_evenPagesHeader = value;
				if (ReferenceEquals(_firstPageHeader, _mainHeader))
					_firstPageHeader = value;
				_mainHeader = value;
			}
		}

		/// <summary>
		/// Gets or sets header that will be rendered only in even numbered pages.
		/// Main header is used if this header is not set.
		/// </summary>
		/// <value>
		/// The even pages header.
		/// </value>
		public PdfFlowDocumentHeader EvenPagesHeader
		{
			get
			{
				return _evenPagesHeader;
			}

			set
			{
				_evenPagesHeader = value;
			}
		}

		/// <summary>
		/// Gets or sets header that will be rendered only in first page.
		/// Main header is used if this header is not set.
		/// </summary>
		/// <value>
		/// The first page header.
		/// </value>
		public PdfFlowDocumentHeader FirstPageHeader
		{
			get
			{
				return _firstPageHeader;
			}

			set
			{
				_firstPageHeader = value;
			}
		}
		
		/// <summary>
		/// Gets or sets footer that will be used as main footer for pages.
		/// Main footer is used if EvenPagesFooter or FirstPageFooter properties are not set.
		/// </summary>
		/// <value>
		/// The main footer.
		/// </value>
		public PdfFlowDocumentFooter MainFooter
		{
			get
			{
				return _mainFooter;
			}

			set
			{
				// Same rule as MainHeader: EvenPagesFooter or FirstPageFooter that still follow
				// MainFooter are updated; ones assigned separately are kept.
				if (ReferenceEquals(_evenPagesFooter, _mainFooter))
					_evenPagesFooter = value;
				if (ReferenceEquals(_firstPageFooter, _mainFooter))
					_firstPageFooter = value;
				_mainFooter = value;
			}
		}

		/// <summary>
		/// Gets or sets footer that will be rendered only in even numbered pages.
		/// Main footer is used if this footer is not set.
		/// </summary>
		/// <value>
		/// Even pages footer.
		/// </value>
		public PdfFlowDocumentFooter EvenPagesFooter
		{
			get
			{
				return _evenPagesFooter;
			}
			
			set
			{
				_evenPagesFooter = value;
			}
		}

		/// <summary>
		/// Gets or sets footer that will be rendered only in first page.
		/// Main footer is used if this footer is not set.
		/// </summary>
		/// <value>
		/// First page footer.
		/// </value>
		public PdfFlowDocumentFooter FirstPageFooter
		{
			get
			{
				return _firstPageFooter;
			}

			set
			{
				_firstPageFooter = value;
			}
		}

		/// <summary>
		/// First page wins over even page; a first page that is also even gets the first-page
		/// header. The result may be null.
		/// </summary>
		internal PdfFlowDocumentHeader GetPageHeader(bool isFirstPage, bool isEvenPage)
		{
			PdfFlowDocumentHeader header = _mainHeader;

			if (isFirstPage)
			{
				header = _firstPageHeader;
			}
			else if(isEvenPage)
			{
				header = _evenPagesHeader;
			}

			return header;
		}

		/// <summary>
		/// Footer counterpart of GetPageHeader with the same precedence; the result may be null.
		/// </summary>
		internal PdfFlowDocumentFooter GetPageFooter(bool isFirstPage, bool isEvenPage)
		{
			PdfFlowDocumentFooter footer = _mainFooter;

			if (isFirstPage)
			{
				footer = _firstPageFooter;
			}
			else if(isEvenPage)
			{
				footer = _evenPagesFooter;
			}

			return footer;
		}
	}
}
