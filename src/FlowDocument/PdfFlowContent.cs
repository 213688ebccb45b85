using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents the base class of the contents that a <see cref="PdfFlowDocument"/> lays out on its pages.
	/// </summary>
	public abstract class PdfFlowContent
	{
		private PdfFlowContentMargins _outerMargins;
		private PdfFlowContentMargins _innerMargins;

		/// <summary>
		/// The width for which <see cref="contentHeight"/> was measured; -1 when nothing was measured.
		/// </summary>
		protected double widthForContentHeight;

		/// <summary>
		/// The height measured for <see cref="widthForContentHeight"/>.
		/// </summary>
		protected double contentHeight;

		/// <summary>
		/// The structure element of the content, for tagged documents.
		/// </summary>
		protected PdfStructureElement structureElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowContent"/> class.
		/// </summary>
		protected PdfFlowContent()
		{
			_outerMargins = new PdfFlowContentMargins();
			_innerMargins = new PdfFlowContentMargins();
			widthForContentHeight = -1;
		}

		/// <summary>
		/// Occurs before the content is drawn on a page.
		/// </summary>
		public event EventHandler<PdfFlowContentDrawEventArgs> BeforeDraw;

		/// <summary>
		/// Occurs after the content is drawn on a page.
		/// </summary>
		public event EventHandler<PdfFlowContentDrawEventArgs> AfterDraw;

		/// <summary>
		/// Gets or sets the margins outside the background of the content.
		/// </summary>
		public PdfFlowContentMargins OuterMargins
		{
			get { return _outerMargins; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("OuterMargins");
				}
				_outerMargins = value;
			}
		}

		/// <summary>
		/// Gets or sets the margins between the background and the content.
		/// </summary>
		public PdfFlowContentMargins InnerMargins
		{
			get { return _innerMargins; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("InnerMargins");
				}
				_innerMargins = value;
			}
		}

		/// <summary>
		/// Gets or sets the brush that fills the background of the content.
		/// </summary>
		public PdfBrush Background { get; set; }

		/// <summary>
		/// Gets or sets the structure element of the content.
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get { return structureElement; }
			set { structureElement = value; }
		}

		/// <summary>
		/// Gets or sets the name of the named destination that the document creates for the content.
		/// </summary>
		public string DestinationName { get; set; }

		/// <summary>
		/// Gets the height of the content laid out on the specified width.
		/// </summary>
		/// <param name="width">The width of the content.</param>
		/// <returns>The height of the content.</returns>
		public abstract double GetContentHeight(double width);

		/// <summary>
		/// Gets the height of the content, measuring it again when <paramref name="measureAgain"/> is true.
		/// </summary>
		internal double GetContentHeight(double width, bool measureAgain)
		{
			if (measureAgain)
			{
				widthForContentHeight = -1;
			}
			return GetContentHeight(width);
		}

		/// <summary>
		/// Splits the content into the part that fits in the available space and the rest.
		/// </summary>
		internal abstract PdfFlowContent[] SplitContent(double availableWidth, double availableHeight);

		/// <summary>
		/// Resets the layout state before the content is laid out again.
		/// </summary>
		internal abstract void ResetLayout();

		/// <summary>
		/// Lays out the content in the available space, filling the content, inner and outer bounds.
		/// </summary>
		/// <returns>1 when the content fits.</returns>
		internal abstract int LayoutContent(double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] bounds, ref double height);

		/// <summary>
		/// Draws the content in the bounds computed by the layout.
		/// </summary>
		internal abstract void DrawContent(PdfGraphics graphics, double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] bounds);

		/// <summary>
		/// Adds the structure elements of the content to the parent element.
		/// </summary>
		internal abstract void AddStructureElements(PdfStructureElement parentElement);

		/// <summary>
		/// Gets the horizontal align of the content within its available width.
		/// </summary>
		internal virtual PdfGraphicAlign GetContentHorizontalAlign()
		{
			return PdfGraphicAlign.Near;
		}

		/// <summary>
		/// Hands the draw event handlers of the source content on to this copy of it.
		/// </summary>
		internal void CopyDrawEvents(PdfFlowContent source)
		{
			BeforeDraw = source.BeforeDraw;
			AfterDraw = source.AfterDraw;
		}

		/// <summary>
		/// Raises <see cref="BeforeDraw"/>.
		/// </summary>
		protected void OnBeforeContentDraw(PdfPage page, PdfVisualRectangle[] bounds)
		{
			RaiseDrawEvent(BeforeDraw, page, bounds);
		}

		/// <summary>
		/// Raises <see cref="AfterDraw"/>.
		/// </summary>
		protected void OnAfterContentDraw(PdfPage page, PdfVisualRectangle[] bounds)
		{
			RaiseDrawEvent(AfterDraw, page, bounds);
		}

		private void RaiseDrawEvent(EventHandler<PdfFlowContentDrawEventArgs> handler, PdfPage page, PdfVisualRectangle[] bounds)
		{
			if (handler != null)
			{
				PdfFlowContentDrawEventArgs args = new PdfFlowContentDrawEventArgs(page, this);
				args.ContentBounds = bounds[0];
				args.ContentInnerBounds = bounds[1];
				args.ContentOuterBounds = bounds[2];
				handler(this, args);
			}
		}
	}
}
