using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents the pens of the four borders of a table cell. A border that is set, even to null,
	/// overrides the border of the table; a border that was never set is taken from the table.
	/// </summary>
	public class PdfFlowContentBorders
	{
		private PdfPen _top;
		private PdfPen _right;
		private PdfPen _bottom;
		private PdfPen _left;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowContentBorders"/> class.
		/// </summary>
		public PdfFlowContentBorders()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowContentBorders"/> class with the same pen for all borders.
		/// </summary>
		/// <param name="pen">The pen of all four borders.</param>
		public PdfFlowContentBorders(PdfPen pen)
		{
			Top = pen;
			Right = pen;
			Bottom = pen;
			Left = pen;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowContentBorders"/> class as a copy of other borders.
		/// </summary>
		/// <param name="source">The borders to copy.</param>
		public PdfFlowContentBorders(PdfFlowContentBorders source)
		{
			_top = source._top;
			_right = source._right;
			_bottom = source._bottom;
			_left = source._left;
			IsTopBorderOverriden = source.IsTopBorderOverriden;
			IsRightBorderOverriden = source.IsRightBorderOverriden;
			IsBottomBorderOverriden = source.IsBottomBorderOverriden;
			IsLeftBorderOverriden = source.IsLeftBorderOverriden;
		}

		/// <summary>
		/// Gets or sets the pen of the top border.
		/// </summary>
		public PdfPen Top
		{
			get { return _top; }
			set { _top = value; IsTopBorderOverriden = true; }
		}

		/// <summary>
		/// Gets or sets the pen of the right border.
		/// </summary>
		public PdfPen Right
		{
			get { return _right; }
			set { _right = value; IsRightBorderOverriden = true; }
		}

		/// <summary>
		/// Gets or sets the pen of the bottom border.
		/// </summary>
		public PdfPen Bottom
		{
			get { return _bottom; }
			set { _bottom = value; IsBottomBorderOverriden = true; }
		}

		/// <summary>
		/// Gets or sets the pen of the left border.
		/// </summary>
		public PdfPen Left
		{
			get { return _left; }
			set { _left = value; IsLeftBorderOverriden = true; }
		}

		internal bool IsTopBorderOverriden { get; set; }

		internal bool IsRightBorderOverriden { get; set; }

		internal bool IsBottomBorderOverriden { get; set; }

		internal bool IsLeftBorderOverriden { get; set; }
	}
}
