namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Provides the data for the PdfFlowDocument.PageCreated event.
    /// </summary>
	public class PdfFlowPageCreatedEventArgs : PdfFlowPageEventArgs
	{
		/// <summary>
		/// Exposed read-only; handlers change its members, not the reference.
		/// </summary>
		PdfFlowPageDefaults _pageDefaults;

		/// <summary>
		/// The defaults object is passed by reference, so handlers that change it affect the page
		/// being created.
		/// </summary>
		internal PdfFlowPageCreatedEventArgs(PdfPage page, PdfFlowPageDefaults defaults) : base(page)
		{
			_pageDefaults = defaults;
		}

		/// <summary>
		/// Gets the page defaults for the page that is about to be created.
		/// </summary>
		/// <value>
		/// The page defaults.
		/// </value>
		public PdfFlowPageDefaults PageDefaults
		{
			get
			{
				return _pageDefaults;
			}

		}
	}
}
