namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents the left, top, right and bottom margins of a flow content, in points.
	/// </summary>
	public class PdfFlowContentMargins
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowContentMargins"/> class with all margins 0.
		/// </summary>
		public PdfFlowContentMargins() : this(0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowContentMargins"/> class with the same value for all margins.
		/// </summary>
		/// <param name="margin">The value of all four margins.</param>
		public PdfFlowContentMargins(double margin) : this(margin, margin, margin, margin)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowContentMargins"/> class.
		/// </summary>
		/// <param name="left">The left margin.</param>
		/// <param name="top">The top margin.</param>
		/// <param name="right">The right margin.</param>
		/// <param name="bottom">The bottom margin.</param>
		public PdfFlowContentMargins(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowContentMargins"/> class as a copy of other margins.
		/// </summary>
		/// <param name="source">The margins to copy.</param>
		public PdfFlowContentMargins(PdfFlowContentMargins source) : this(source.Left, source.Top, source.Right, source.Bottom)
		{
		}

		/// <summary>
		/// Gets or sets the left margin.
		/// </summary>
		public double Left { get; set; }

		/// <summary>
		/// Gets or sets the top margin.
		/// </summary>
		public double Top { get; set; }

		/// <summary>
		/// Gets or sets the right margin.
		/// </summary>
		public double Right { get; set; }

		/// <summary>
		/// Gets or sets the bottom margin.
		/// </summary>
		public double Bottom { get; set; }
	}
}
