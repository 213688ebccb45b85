using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Provides the data for the events raised before and after a flow content is drawn on a page.
	/// </summary>
	public class PdfFlowContentDrawEventArgs : PdfFlowPageEventArgs
	{
		private PdfFlowContent _content;

		internal PdfFlowContentDrawEventArgs(PdfPage page, PdfFlowContent content) : base(page)
		{
			_content = content;
		}

		/// <summary>
		/// Gets the content that is drawn.
		/// </summary>
		public PdfFlowContent Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>
		/// Gets the bounds of the content itself.
		/// </summary>
		public PdfVisualRectangle ContentBounds { get; internal set; }

		/// <summary>
		/// Gets the bounds of the content with its inner margins.
		/// </summary>
		public PdfVisualRectangle ContentInnerBounds { get; internal set; }

		/// <summary>
		/// Gets the bounds of the content with its inner and outer margins.
		/// </summary>
		public PdfVisualRectangle ContentOuterBounds { get; internal set; }
	}
}
