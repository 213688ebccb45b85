namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents the default settings for a PDF flow document.
	/// </summary>
	public class PdfFlowDocumentDefaults
	{
		/// <summary>
		/// Created once in the constructor and exposed read-only, so callers change these defaults
		/// in place rather than replacing them.
		/// </summary>
		PdfFlowPageDefaults _pageDefaults;
		/// <summary>
		/// Defaults to false until set.
		/// </summary>
		bool _enableAutomaticTagging;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowDocumentDefaults"/> class.
		/// </summary>
		public PdfFlowDocumentDefaults()
		{
			_pageDefaults = new PdfFlowPageDefaults();
		}

		/// <summary>
		/// Gets the default page settings.
		/// </summary>
		/// <value>
		/// The default page settings.
		/// </value>
		public PdfFlowPageDefaults PageDefaults
		{
			get
			{
				return _pageDefaults;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating automatic tagging should be enabled for documents.
		/// </summary>
		/// <value>
		/// <c>true</c> if automatic tagging should be enabled; otherwise, <c>false</c>.
		/// </value>
		public bool EnableAutomaticTagging
		{
			get
			{
				return _enableAutomaticTagging;
			}

			set
			{
				_enableAutomaticTagging = value;
			}
		}
	}
}
