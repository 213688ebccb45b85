/*
 * Models a table cell that holds plain text drawn with one font and brush, either as a single line
 * or wrapped to the cell width. The table measures the cell with GetCellHeight, which caches the
 * height per width. It breaks the cell across areas with SplitCell, which returns a first part
 * that fits and a second part that carries the rest, and it paints the cell with DrawCellContent.
 * All three inset the text by the inner margins plus half of each border pen width, so a change to
 * that inset in one method must be matched in the others.
 */
using System;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a table cell with string content.
    /// </summary>
    public class PdfFlowTableStringCell : PdfFlowTableCell
    {
		#region Private fields

		private string _content;
		private bool _multiline;
		private bool _forceWordsWrap;
		/// <summary>
		/// NoOverflow is the default. For single-line text it makes DrawCellContent clip the string
		/// to the cell interior.
		/// </summary>
		private PdfFlowTableStringCellOverflowMode _overflowMode = PdfFlowTableStringCellOverflowMode.NoOverflow;
		private PdfBrush _color;
		private PdfFont _font;

		#endregion Private fields

		#region Constructors and destructor

		/// <summary>
		/// Constructs and initializes <c>PdfFlowTableStringCell</c> object.
		/// </summary>
		public PdfFlowTableStringCell()
			: this("")
		{            
		}

		/// <summary>
		/// Constructs and initializes <c>PdfFlowTableStringCell</c> object with specified content.
		/// </summary>
		/// <param name="content"></param>
		public PdfFlowTableStringCell(string content)
			: this(content, false)
        {            
        }

		/// <summary>
		/// Constructs and initializes <c>PdfFlowTableStringCell</c> object with specified content and multiline.
		/// </summary>
		/// <param name="content"></param>
		/// <param name="multiline"></param>
		public PdfFlowTableStringCell(string content, Boolean multiline)
        {
            _content = content;
            _multiline = multiline;
			_overflowMode = PdfFlowTableStringCellOverflowMode.NoOverflow;
			// Cells built by these chained constructors start with a 10-point Helvetica font and a
			// black brush.
			this._font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			this._color = new PdfBrush(PdfRgbColor.Black);
        }

		/// <summary>
		/// Constructs and initializes <c>PdfFlowTableStringCell</c> object from specified source.
		/// </summary>
		/// <param name="source"></param>
		public PdfFlowTableStringCell(PdfFlowTableStringCell source)
        {
            _content = source._content;
            _multiline = source._multiline;
			_forceWordsWrap = source._forceWordsWrap;
			this._overflowMode = source.OverflowMode;

			this.Background = source.Background;
			// The brush and font objects are shared with the source, not copied.
			this._color = source._color;
			this._font = source._font;

			// A new margins object is needed because SplitCell zeroes Top or Bottom on the parts,
			// which would otherwise change the source cell's margins.
			this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

			// Borders are copied only when the source has them; otherwise they stay as the base
			// constructor left them.
			if (source.Borders != null)
			{
				this.Borders = new PdfFlowContentBorders(source.Borders);
				this.IsBorderOverriden = source.IsBorderOverriden;
			}

			this.HorizontalAlign = source.HorizontalAlign;
			this.IsHorizontalAlignOverriden = source.IsHorizontalAlignOverriden;
			this.VerticalAlign = source.VerticalAlign;
			this.IsVerticalAlignOverriden = source.IsVerticalAlignOverriden;
			this.ColSpan = source.ColSpan;
			this.RowSpan = source.RowSpan;
		}

		#endregion Constructors and destructor

		#region Properties

		/// <summary>
		/// Gets or sets cell content.
		/// </summary>
		public string Content
		{
			get { return _content; }
			set { _content = value; }
		}

		/// <summary>
		/// Gets or sets whether cell content will be multiline.
		/// </summary>
		public bool Multiline
		{
			get { return _multiline; }
			set { _multiline = value; }
		}

		/// <summary>
		/// Gets or sets whether too long words will be wrapped.
		/// </summary>
		public bool ForceLongWordsWrap
		{
			get { return _forceWordsWrap; }
			set { _forceWordsWrap = value; }
		}

		/// <summary>
		/// Gets or sets the action to take if cell content is too long to fit in the cell.
		/// </summary>
		public PdfFlowTableStringCellOverflowMode OverflowMode
		{
			get { return _overflowMode; }
			set { _overflowMode = value; }
		}

		/// <summary>
		/// Gets or sets the brush used to draw cell content.
		/// </summary>
		public PdfBrush Color
		{
			get { return _color; }
			set { _color = value; }
		}

		/// <summary>
		/// Gets or sets cell content font.
		/// </summary>
		public PdfFont Font
		{
			get { return _font; }
			set { _font = value; }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns a shallow clone of this <c>PdfFlowTableStringCell</c> object.
		/// </summary>
		/// <returns></returns>
		internal override PdfFlowTableCell ShallowClone()
		{
			return new PdfFlowTableStringCell(this);
		}

		/// <summary>
		/// Keeps the formatting, margins, borders and spans of this cell but drops the text.
		/// </summary>
		internal override PdfFlowTableCell CreateEmptyCopy()
		{
			PdfFlowTableStringCell result = this.ShallowClone() as PdfFlowTableStringCell;
			result._content = "";
			return result;
		}

		internal override double GetCellHeight(double width)
		{
			// The height is cached in widthForCellHeight and cellHeight and recomputed only when
			// the width differs from the previous call; a change to the content or font alone does
			// not clear the cache.
			if (widthForCellHeight != width)
			{
				widthForCellHeight = width;
				cellHeight = 0;

				PdfPen topBorderStroke = GetTopBorderPen();
				// Only half of each pen width is counted inside the cell; SplitCell and
				// DrawCellContent use the same half-widths.
				double topBorderMiddle = topBorderStroke != null ? topBorderStroke.Width / 2 : 0;
				PdfPen rightBorderStroke = GetRightBorderPen();
				double rightBorderMiddle = rightBorderStroke != null ? rightBorderStroke.Width / 2 : 0;
				PdfPen bottomBorderStroke = GetBottomBorderPen();
				double bottomBorderMiddle = bottomBorderStroke != null ? bottomBorderStroke.Width / 2 : 0;
				PdfPen leftBorderStroke = GetLeftBorderPen();
				double leftBorderMiddle = leftBorderStroke != null ? leftBorderStroke.Width / 2 : 0;

				if (!String.IsNullOrEmpty(_content) && _font != null)
				{
					cellHeight = InnerMargins.Top + InnerMargins.Bottom + topBorderMiddle + bottomBorderMiddle;

					if (_multiline)
					{
						// Wrapped height is measured against the text width left after the side
						// margins and the left and right border halves, which is the same width
						// used when drawing.
						cellHeight += PdfTextEngine.GetStringHeight(_content, _font, width - InnerMargins.Left - InnerMargins.Right - leftBorderMiddle - rightBorderMiddle, _forceWordsWrap);
					}
					else
					{
						// A single line is taken to be as tall as the font size.
						cellHeight += _font.Size;
					}
				}
				else
				{
					// With empty text or no font, the height comes from the base cell instead of
					// the margins and borders here.
					cellHeight = base.GetCellHeight(width);
				}
			}
			return cellHeight;
		}

		internal override PdfFlowTableCell[] SplitCell(double width, double height)
		{
			PdfFlowTableStringCell part1 = null;
			PdfFlowTableStringCell part2 = this;

			// Only wrapped text is divided between the parts; single-line text moves whole into
			// one part.
			if (_multiline)
			{
				PdfPen topBorderStroke = GetTopBorderPen();
				double topBorderMiddle = topBorderStroke != null ? topBorderStroke.Width / 2 : 0;
				PdfPen leftBorderStroke = GetLeftBorderPen();
				double leftBorderMiddle = leftBorderStroke != null ? leftBorderStroke.Width / 2 : 0;
				PdfPen rightBorderStroke = GetRightBorderPen();
				double rightBorderMiddle = rightBorderStroke != null ? rightBorderStroke.Width / 2 : 0;

				// The box height subtracts only the top margin and the top border half, because
				// the first part gets a zero bottom margin. The remainder is cut with Substring,
				// so the returned string must be a prefix of _content.
				String part1Content = PdfTextEngine.GetStringInBox(_content, _font, width - InnerMargins.Left - InnerMargins.Right - leftBorderMiddle - rightBorderMiddle, height - InnerMargins.Top - topBorderMiddle, _forceWordsWrap);
				if (part1Content != "")
				{
					part1 = new PdfFlowTableStringCell(this);
					part1._content = part1Content;
					// The first part ends at the break, so it drops its bottom margin, and the
					// second part drops its top margin.
					part1.InnerMargins.Bottom = 0;
					part1.ColSpan = this.ColSpan;
					part1.RowSpan = this.RowSpan;

					// create part2
					part2 = new PdfFlowTableStringCell(this);
					part2._content = _content.Substring(part1Content.Length);
					part2.InnerMargins.Top = 0;
					part2.ColSpan = this.ColSpan;
					part2.RowSpan = this.RowSpan;
				}
				else
				{
					// When no line fits the available height, the first part is an empty
					// placeholder and the second part takes the whole text.
					part1 = new PdfFlowTableStringCell(this);
					part1._content = "";
					part1.InnerMargins.Bottom = 0;
					part1.ColSpan = this.ColSpan;
					part1.RowSpan = this.RowSpan;
					// Part1 has no text, so everything moves to the next part. IsRowSpaned is
					// set on the empty part.
					part1.IsRowSpaned = true;

					part2 = new PdfFlowTableStringCell(this);
					part2.InnerMargins.Top = 0;
					part2.ColSpan = this.ColSpan;
					part2.RowSpan = this.RowSpan;
				}

			}
			else
			{
				// GetCellHeight runs first and refreshes cellHeight, which the second test then
				// reads. Example: a height of 15 with 20 available keeps the text in the first
				// part and leaves an empty second part; a height of 15 with exactly 15 available
				// moves the text to the second part.
				if (GetCellHeight(width) < height && cellHeight > 0)
				{
					part1 = new PdfFlowTableStringCell(this);
					part1.InnerMargins.Bottom = 0;
					part1.ColSpan = this.ColSpan;
					part1.RowSpan = this.RowSpan;

					part2 = new PdfFlowTableStringCell(this);
					part2._content = "";
					part2.InnerMargins.Top = 0;
					part2.ColSpan = this.ColSpan;
					part2.RowSpan = this.RowSpan;
					part2.IsRowSpaned = true;
				}
				else
				{
					part1 = new PdfFlowTableStringCell(this);
					part1._content = "";
					part1.InnerMargins.Bottom = 0;
					part1.ColSpan = this.ColSpan;
					part1.RowSpan = this.RowSpan;
					part1.IsRowSpaned = true;

					part2 = new PdfFlowTableStringCell(this);
					part2.InnerMargins.Top = 0;
					part2.ColSpan = this.ColSpan;
					part2.RowSpan = this.RowSpan;
				}
			}

			// Both parts share the original cell's structure element, so the tags drawn from
			// either part end up under it.
			if (part1 != null)
			{
				part1.StructureElement = this.StructureElement;
			}
			if (part2 != null)
			{
				part2.StructureElement = this.StructureElement;
			}
			return new PdfFlowTableCell[] { part1, part2 };
		}

		internal override void DrawCellContent(PdfGraphics graphics, int cellIndex, double x, double y, double width, double height)
		{
			// The background and borders are painted first, so the text lands on top of them.
			DrawBackground(graphics, cellIndex, x, y, width, height);

			PdfPen topBorderStroke = GetTopBorderPen();
			double topBorderMiddle = topBorderStroke != null ? topBorderStroke.Width / 2 : 0;
			PdfPen rightBorderStroke = GetRightBorderPen();
			double rightBorderMiddle = rightBorderStroke != null ? rightBorderStroke.Width / 2 : 0;
			PdfPen bottomBorderStroke = GetBottomBorderPen();
			double bottomBorderMiddle = bottomBorderStroke != null ? bottomBorderStroke.Width / 2 : 0;
			PdfPen leftBorderStroke = GetLeftBorderPen();
			double leftBorderMiddle = leftBorderStroke != null ? leftBorderStroke.Width / 2 : 0;

			DrawBorders(graphics, topBorderStroke, rightBorderStroke, bottomBorderStroke, leftBorderStroke, x, y, width, height);

			// Clipping applies only to single-line text in NoOverflow mode, and the clip removes
			// only the border half-widths, not the inner margins. This test must match the one
			// before RestoreGraphicsState so that save and restore stay paired.
			if (PdfFlowTableStringCellOverflowMode.NoOverflow == OverflowMode && !_multiline)
			{
				graphics.SaveGraphicsState();
				PdfPath path = new PdfPath();
				path.AddRectangle(x + leftBorderMiddle, y + topBorderMiddle, width - leftBorderMiddle - rightBorderMiddle, height - topBorderMiddle - bottomBorderMiddle);
				graphics.SetClip(path);
			}

			// When the content, font or brush is null, nothing is drawn, but the clip set above is
			// still restored below.
			if (_content != null && _font != null && _color != null)
			{
                // create appearance options
                PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();
				appearance.Brush = _color;
				appearance.Font = _font;

				// create layout options
				PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
				// The start point is the top-left corner of the text area; the alignment cases
				// below may move it for single-line text.
				layout.X = x + InnerMargins.Left + leftBorderMiddle;
				layout.Y = y + InnerMargins.Top + topBorderMiddle;

				PdfGraphicAlign allign = GetHorizontalAlign(cellIndex);
				switch (allign)
				{
					case PdfGraphicAlign.Near:
						layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
						break;

					case PdfGraphicAlign.Center:
						layout.HorizontalAlign = PdfStringHorizontalAlign.Center;
						if (!_multiline)
						{
							// A single line is anchored at the cell's horizontal center and
							// ignores the margins; for example, x 100 and width 60 give X 130.
							layout.X = x + width / 2;
						}
						break;

					case PdfGraphicAlign.Far:
						layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
						if (!_multiline)
						{
							// A right-aligned single line is anchored at the right inner edge.
							layout.X = x + width - InnerMargins.Right - rightBorderMiddle;
						}
						break;
				}

				allign = GetVerticalAlign(cellIndex);
				switch (allign)
				{
					case PdfGraphicAlign.Near:
						layout.VerticalAlign = PdfStringVerticalAlign.Top;

						break;
					case PdfGraphicAlign.Center:
						layout.VerticalAlign = PdfStringVerticalAlign.Middle;
						if (!_multiline)
						{
							layout.Y = y + height / 2;
						}

						break;
					case PdfGraphicAlign.Far:
						layout.VerticalAlign = PdfStringVerticalAlign.Bottom;
						if (!_multiline)
						{
							layout.Y = y + height - InnerMargins.Bottom - bottomBorderMiddle;
						}
						break;
				}


				// Wrapped text gets a layout box, so alignment acts inside that box from the
				// top-left point set above instead of moving X and Y.
				if (_multiline)
				{
					layout.Width = width - InnerMargins.Left - InnerMargins.Right - leftBorderMiddle - rightBorderMiddle;
					layout.Height = height - InnerMargins.Top - InnerMargins.Bottom - topBorderMiddle - bottomBorderMiddle;
					layout.ForceLongWordsWrap = _forceWordsWrap;
				}

				PdfStructureElement e = null;
				if (StructureElement != null)
				{
					// Each draw appends a new P element under the cell's structure element to tag
					// this text.
					e = new PdfStructureElement("P");
					StructureElement.AppendChild(e);
				}

				// draw string
				graphics.DrawString(_content, appearance, layout, e);
            }

			if (PdfFlowTableStringCellOverflowMode.NoOverflow == OverflowMode && !_multiline)
			{
				graphics.RestoreGraphicsState();
			}
        }

		#endregion Methods
    }
}
