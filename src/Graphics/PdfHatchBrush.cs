/*
 * Builds a fill brush from a colored tiling pattern whose single cell holds a hatch design. By
 * default the cell is 20 by 20 in Cross style, drawn with a black 1-unit pen and no background,
 * and the constructor draws it right away. Changing the style, hatch pen or background clears the
 * pattern's graphics, and UpdatePattern draws the cell again. The cell is painted background
 * first, then the style's lines or shapes, using the hatch pen or a brush made from its color.
 * Width and Height read the size back from the pattern held in the base brush's color.
 */
namespace Mivoza.Pdf.Graphics
{
	/// <summary>Class representing hatch brush for filing PDF contents.</summary>
	public class PdfHatchBrush : PdfPatternBrush
	{
		#region Private members

		private PdfHatchBrushStyle hatchStyle;

		/// <summary>
		/// Strokes the line styles, and its color also fills the solid styles; when null, only the
		/// background is drawn.
		/// </summary>
		private PdfPen hatchPen;

		/// <summary>
		/// Optional fill for the whole cell, painted beneath the hatch; null leaves the cell
		/// background unpainted.
		/// </summary>
		private PdfBrush backgroundBrush;
		#endregion

		#region Constructors

		/// <summary>Initializes new instance of <see cref="T:Mivoza.Pdf.Graphics.PdfHatchBrush" /> class.</summary>
		public PdfHatchBrush() : this(20.0, 20.0)
		{
		}

		/// <summary>Initializes new instance of <see cref="T:Mivoza.Pdf.Graphics.PdfHatchBrush" /> class.</summary>
		public PdfHatchBrush(PdfHatchBrushStyle style) : this()
		{
			Style = style;
		}

        /// <summary>Initializes new instance of <see cref="T:Mivoza.Pdf.Graphics.PdfHatchBrush" /> class.</summary>
		public PdfHatchBrush(double width, double height) : this(width, height, PdfHatchBrushStyle.Cross)
		{
		}

        /// <summary>Initializes new instance of <see cref="T:Mivoza.Pdf.Graphics.PdfHatchBrush" /> class.</summary>
		public PdfHatchBrush(double width, double height, PdfHatchBrushStyle style) : base(new PdfPatternColor(new PdfPatternColorSpace(new PdfColoredTilingPattern(width, height))))
		{
			hatchStyle = style;
			hatchPen = new PdfPen(PdfRgbColor.Black, 1.0);
			backgroundBrush = null;
			UpdatePattern();
		}
		#endregion

		#region Public properties

		/// <summary>Gets or sets hatch style.</summary>
		public PdfHatchBrushStyle Style
		{
			get
			{
				return hatchStyle;
			}
			set
			{
				// Only a different style regenerates the cell. The HatchColor and
				// HatchBackgroundColor setters regenerate every time, even when given the same
				// object.
				if (hatchStyle != value)
				{
					hatchStyle = value;
					UpdatePattern();
				}
			}
		}

		/// <summary>Gets or sets hatch color.</summary>
		public PdfPen HatchColor
		{
			get
			{
				return hatchPen;
			}
			set
			{
				hatchPen = value;
				UpdatePattern();
			}
		}

		/// <summary>Gets or sets hatch background color.</summary>
		public PdfBrush HatchBackgroundColor
		{
			get
			{
				return backgroundBrush;
			}
			set
			{
				backgroundBrush = value;
				UpdatePattern();
			}
		}

		/// <summary>Gets width of hatch brush pattern.</summary>
		public double Width
		{
			get
			{
				// Casts the base color's space and pattern back to their concrete types; this
				// depends on the constructor having built a PdfColoredTilingPattern.
				return ((Color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Width;
			}
		}

		/// <summary>Gets height of hatch brush pattern.</summary>
		public double Height
		{
			get
			{
				return ((Color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Height;
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Clears the pattern's earlier content first, so each call replaces the cell rather than
		/// drawing on top of the old design. The background goes down before the hatch so the hatch
		/// lies over it.
		/// </summary>
		private void UpdatePattern()
		{
			double width = Width;
			double height = Height;
			PdfGraphics graphics = ((Color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Graphics;
			graphics.ResetContent();
			graphics.GraphicsContainer.SetUpVisualCoordinates();

            if (backgroundBrush != null)
                graphics.DrawRectangle(backgroundBrush, 0.0, 0.0, width, height);

            // Without a hatch pen no style is drawn, and a style not listed in the switch draws
            // nothing beyond the background.
            if (hatchPen != null)
            {
                switch (hatchStyle)
                {
                    case PdfHatchBrushStyle.Cross:
                        {
                            DrawCross(graphics, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.DiagonalCross:
                        {
                            DrawDiagonalCross(graphics, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.ForwardDiagonal:
                        {
                            DrawForwardDiagonal(graphics, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.BackwardDiagonal:
                        {
                            DrawBackwardDiagonal(graphics, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.Horizontal:
                        {
                            DrawHorizontal(graphics, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.Vertical:
                        {
                            DrawVertical(graphics, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.CheckerBoard:
                        {
                            DrawCheckerBoard(graphics, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.LargeDiamond:
                        {
                            DrawDiamond(graphics, 0, 0, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.SmallDiamond:
                        {
                            // The small variants draw in a box inset by a quarter of each side and
                            // half the cell's size. A 20 by 20 cell gives a 10 by 10 box at (5,
                            // 5), centered in the cell.
                            DrawDiamond(graphics, width / 4, height / 4, width / 2, height / 2);
                            break;
                        }
                    case PdfHatchBrushStyle.LargeDisc:
                        {
                            DrawDisc(graphics, 0, 0, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.SmallDisc:
                        {
                            DrawDisc(graphics, width / 4, height / 4, width / 2, height / 2);
                            break;
                        }
                    case PdfHatchBrushStyle.LargeCircle:
                        {
                            DrawCircle(graphics, 0, 0, width, height);
                            break;
                        }
                    case PdfHatchBrushStyle.SmallCircle:
                        {
                            DrawCircle(graphics, width / 4, height / 4, width / 2, height / 2);
                            break;
                        }
                }
            }
        }

		private void DrawCross(PdfGraphics graphics, double width, double height)
		{
			// Lines through the middle of the cell meet the matching lines of neighboring tiles,
			// forming a continuous grid.
			graphics.DrawLine(hatchPen, width / 2.0, 0.0, width / 2.0, height);
			graphics.DrawLine(hatchPen, 0.0, height / 2.0, width, height / 2.0);
		}

		private void DrawDiagonalCross(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(hatchPen, 0.0, 0.0, width, height);
			graphics.DrawLine(hatchPen, 0.0, height, width, 0.0);
		}

		private void DrawForwardDiagonal(PdfGraphics graphics, double width, double height)
		{
			// The middle line joins (0, h) to (w, 0). The other two are parallels through the
			// corners (0, 0) and (w, h), and their stroke width fills the parts of the diagonal
			// band that fall in those corners.
			graphics.DrawLine(hatchPen, -width, height, width, -height);
			graphics.DrawLine(hatchPen, 0.0, height, width, 0.0);
			graphics.DrawLine(hatchPen, 0.0, 2.0 * height, 2.0 * width, 0.0);
		}

		private void DrawBackwardDiagonal(PdfGraphics graphics, double width, double height)
		{
			// The middle line runs from (0, 0) to (w, h); the outer parallels pass through the
			// corners (0, h) and (w, 0).
			graphics.DrawLine(hatchPen, -width, 0.0, width, 2.0 * height);
			graphics.DrawLine(hatchPen, 0.0, 0.0, width, height);
			graphics.DrawLine(hatchPen, 0.0, -height, 2.0 * width, height);
		}

		private void DrawHorizontal(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(hatchPen, 0.0, height / 2.0, width, height / 2.0);
		}

		private void DrawVertical(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(hatchPen, width / 2.0, 0.0, width / 2.0, height);
		}

		private void DrawCheckerBoard(PdfGraphics graphics, double width, double height)
		{
			PdfBrush brush = null;
			// A pattern-colored pen is filled through a PdfPatternBrush, and any other color
			// through a plain PdfBrush. Two quarter-cell rectangles in opposite quadrants tile
			// into a checkerboard.
			PdfPatternColor patternColor = (hatchPen.Color as PdfPatternColor);
			if (patternColor != null)
				brush = new PdfPatternBrush(patternColor);
			else
				brush = new PdfBrush(hatchPen.Color);

			graphics.DrawRectangle(brush, 0, 0, width / 2d, height / 2d);
			graphics.DrawRectangle(brush, width / 2d, height / 2d, width / 2d, height / 2d);
		}

		private void DrawDiamond(PdfGraphics graphics, double x, double y, double width, double height)
		{
			PdfBrush brush = null;
			PdfPatternColor patternColor = (hatchPen.Color as PdfPatternColor);
			if (patternColor != null)
				brush = new PdfPatternBrush(patternColor);
			else
				brush = new PdfBrush(hatchPen.Color);

			PdfPath pdfPath = new PdfPath();
			// The closed path joins the midpoints of the box's four sides and is filled with the
			// pen's color.
			pdfPath.StartSubpath(x, y + height / 2d);
			pdfPath.AddLineTo(x + width / 2d, y);
			pdfPath.AddLineTo(x + width, y + height / 2d);
			pdfPath.AddLineTo(x + width / 2d, y + height);
			pdfPath.CloseSubpath();
			graphics.DrawPath(brush, pdfPath);
		}

		private void DrawDisc(PdfGraphics graphics, double x, double y, double width, double height)
		{
			PdfBrush brush = null;
			PdfPatternColor patternColor = (hatchPen.Color as PdfPatternColor);
			if (patternColor != null)
				brush = new PdfPatternBrush(patternColor);
			else
				brush = new PdfBrush(hatchPen.Color);

			// A filled ellipse inscribed in the box, using the pen's color through a brush.
			graphics.DrawEllipse(brush, x, y, width, height);
		}

		private void DrawCircle(PdfGraphics graphics, double x, double y, double width, double height)
		{
			// Unlike DrawDisc, only the outline is stroked, with the hatch pen itself.
			graphics.DrawEllipse(hatchPen, x, y, width, height);
		}

		#endregion
	}
}
