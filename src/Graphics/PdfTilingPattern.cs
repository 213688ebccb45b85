using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Base class for tiling patterns: a cell of the given size, drawn through <see cref="Graphics"/>, repeated at its width and height.
	/// </summary>
	public abstract class PdfTilingPattern : PdfPattern
	{
		private PdfFormXObject cell;

		internal PdfTilingPattern(double width, double height, int paintType)
			: this(new PdfFormXObject(width, height), paintType)
		{
		}

		private PdfTilingPattern(PdfFormXObject cell, int paintType)
			: base(cell.CosDictionary)
		{
			// The cell is a form content stream turned into a pattern stream: same BBox, resources
			// and drawing surface, other dictionary type.
			this.cell = cell;
			PdfCosDictionary pattern = cell.CosDictionary;
			pattern[PdfNames.Type] = PdfNames.Pattern;
			pattern[PdfNames.Subtype] = null;
			pattern["/PatternType"] = new PdfCosNumber(1);
			pattern["/PaintType"] = new PdfCosNumber(paintType);
			pattern["/TilingType"] = new PdfCosNumber(1);
			pattern["/XStep"] = new PdfCosNumber(cell.Width);
			pattern["/YStep"] = new PdfCosNumber(cell.Height);
		}

		/// <summary>
		/// Gets the width of the pattern cell.
		/// </summary>
		public double Width
		{
			get { return this.cell.Width; }
		}

		/// <summary>
		/// Gets the height of the pattern cell.
		/// </summary>
		public double Height
		{
			get { return this.cell.Height; }
		}

		/// <summary>
		/// Gets the graphics that draws the content of the pattern cell.
		/// </summary>
		public PdfGraphics Graphics
		{
			get { return this.cell.Graphics; }
		}
	}

	/// <summary>
	/// Tiling pattern whose cell carries its own colors.
	/// </summary>
	public class PdfColoredTilingPattern : PdfTilingPattern
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfColoredTilingPattern"/> class.
		/// </summary>
		/// <param name="width">Width of the pattern cell.</param>
		/// <param name="height">Height of the pattern cell.</param>
		public PdfColoredTilingPattern(double width, double height)
			: base(width, height, 1)
		{
		}
	}

	/// <summary>
	/// Tiling pattern whose cell is a stencil painted with the color given when the pattern is used
	/// (<see cref="PdfPatternBrush.UncoloredPatternPaintColor"/>, <see cref="PdfPatternPen.UncoloredPatternPaintColor"/>).
	/// </summary>
	public class PdfUncoloredTilingPattern : PdfTilingPattern
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUncoloredTilingPattern"/> class.
		/// </summary>
		/// <param name="width">Width of the pattern cell.</param>
		/// <param name="height">Height of the pattern cell.</param>
		public PdfUncoloredTilingPattern(double width, double height)
			: base(width, height, 2)
		{
		}
	}
}
