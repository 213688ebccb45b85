using System;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Provides the data for the PdfFlowDocument.Page events.
	/// </summary>
	public class PdfFlowPageEventArgs : EventArgs
	{
		/// <summary>
		/// Set once at creation; there is no setter, so the page cannot be replaced by handlers.
		/// </summary>
		private PdfPage _page;

		/// <summary>
		/// Internal, so only the library raises these events.
		/// </summary>
		internal PdfFlowPageEventArgs(PdfPage page)
		{
			_page = page;
		}

		/// <summary>
		/// Gets the PdfPage object for current page.
		/// </summary>
		/// <value>
		/// The PdfPage object for current page.
		/// </value>
		public PdfPage Page
		{
			get
			{
				return _page;
			}
		}
	}
}
