/*
 * Table cell that stacks an ordered list of content elements top to bottom. Its height is inner
 * margins plus half of the top and bottom border widths plus every element's height, cached for
 * the last width measured. Splitting walks the elements until one no longer fits, splits that
 * element, and gives the earlier elements to a first cell and the rest to a second one, both made
 * from empty formatting copies. Drawing paints the background and borders, applies vertical
 * alignment, then lays out and draws each element in turn, aligning nested tables horizontally
 * within the cell.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a flow document table cell that may contain two or more content elements.
    /// </summary>
    public class PdfFlowTableCompositeCell : PdfFlowTableCell
    {
        PdfFlowContentCollection _content;
        /// <summary>
        /// Creates new PdfFlowTableCompositeCell instance.
        /// </summary>
        public PdfFlowTableCompositeCell()
        {
            _content = new PdfFlowContentCollection();
        }
        /// <summary>
        /// Initializes a new PdfFlowTableCompositeCell instance using the specified PdfFlowTableCompositeCell instance.
        /// </summary>
        /// <param name="source">The PdfFlowTableCompositeCell instance from which to initialize the new instance.</param>
        public PdfFlowTableCompositeCell(PdfFlowTableCompositeCell source) : this()
        {
            this.Background = source.Background;
            this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

            if (source.Borders != null)
            {
                this.Borders = new PdfFlowContentBorders(source.Borders);
                // The Borders setter has just set the override flag, so the source's flag is
                // copied back; when the source has no Borders object, the flag keeps its default
                // of false.
                this.IsBorderOverriden = source.IsBorderOverriden;
            }

            this.HorizontalAlign = source.HorizontalAlign;
            // The setter marked the alignment as overridden; clearing the flag makes
            // GetHorizontalAlign fall back to the column, while the HorizontalAlign property still
            // holds the source's value, which DrawCellContent reads directly.
            this.IsHorizontalAlignOverriden = false;
            this.VerticalAlign = source.VerticalAlign;
            this.IsVerticalAlignOverriden = false;
            this.ColSpan = source.ColSpan;
            this.RowSpan = source.RowSpan;

            // Elements are added to the new collection in the source's order.
            for (int i = 0; i < source._content.Count; i++)
            {
                this._content.Add(source._content[i]);
            }
        }

        /// <summary>
        /// Gets the contents of the table cell.
        /// </summary>
        public PdfFlowContentCollection Content
        {
            get
            {
                return _content;
            }
        }

        internal override PdfFlowTableCell ShallowClone()
        {
            return new PdfFlowTableCompositeCell(this);
        }

        internal override PdfFlowTableCell CreateEmptyCopy()
        {
            // Reuses ShallowClone for the formatting and then clears the content, giving a cell
            // with identical formatting and no elements.
            PdfFlowTableCompositeCell cell = this.ShallowClone() as PdfFlowTableCompositeCell;
            cell._content.Clear();
            return cell;
        }

        internal override double GetCellHeight(double availableWidth)
        {
            // Recomputes only when the width differs from the cached one; calls at the same width
            // return the stored height.
            if (this.widthForCellHeight != availableWidth)
            {
                this.widthForCellHeight = availableWidth;
                this.cellHeight = 0;

                PdfPen topBorderPen = this.GetTopBorderPen();
                double hTopBorderPenWidth = topBorderPen != null ? topBorderPen.Width / 2 : 0;

                PdfPen rightBorderPen = this.GetRightBorderPen();
                double hRightBorderPenWidth = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;

                PdfPen bottomBorderPen = this.GetBottomBorderPen();
                double hBottomBorderPenWidth = bottomBorderPen != null ? bottomBorderPen.Width / 2 : 0;

                PdfPen leftBorderPen = this.GetLeftBorderPen();
                double hLeftBorderPenWidth = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;

                // Example: margins top 2 and bottom 3, top pen width 1, bottom pen width 2 gives 2
                // + 3 + 0.5 + 1 = 6.5 before any content is added.
                this.cellHeight = this.InnerMargins.Top + this.InnerMargins.Bottom + hTopBorderPenWidth + hBottomBorderPenWidth;

                // Example: width 100, left and right margins 5 each, left and right pens of width
                // 2 gives 100 - 10 - 2 = 88.
                double contentWidth = availableWidth - this.InnerMargins.Left - this.InnerMargins.Right - hLeftBorderPenWidth - hRightBorderPenWidth;

                for (int i = 0; i < this._content.Count; i++)
                {
                    this._content[i].ResetLayout();
                    this.cellHeight += this._content[i].GetContentHeight(contentWidth);
                }
            }
            return this.cellHeight;
        }

        internal override PdfFlowTableCell[] SplitCell(double availableWidth, double availableHeight)
        {
            PdfFlowTableCompositeCell cell0 = null;
            PdfFlowTableCompositeCell cell1 = this;

            PdfPen topBorderPen = this.GetTopBorderPen();
            double hTopBorderPenWidth = topBorderPen != null ? topBorderPen.Width / 2 : 0;

            PdfPen bottomBorderPen = this.GetBottomBorderPen();
            double hBottomBorderPenWidth = bottomBorderPen != null ? bottomBorderPen.Width / 2 : 0;

            PdfPen leftBorderPen = this.GetLeftBorderPen();
            double hLeftBorderPenWidth = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;

            PdfPen rightBorderPen = this.GetRightBorderPen();
            double hRightBorderPenWidth = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;

            double availableContentWidth = availableWidth - this.InnerMargins.Left - this.InnerMargins.Right - hLeftBorderPenWidth - hRightBorderPenWidth;
            // The bottom margin is not subtracted because a first part that holds only part of the
            // content gets a bottom margin of 0 below.
            double availableContentHeight = availableHeight - this.InnerMargins.Top - hTopBorderPenWidth - hBottomBorderPenWidth;

            double contentHeight = 0;
            double curContentHeight = 0;
            int i = 0;
            // Finds i, the first element that does not fit fully; contentHeight sums the ones
            // before it. Example: 100 available and heights 40, 50, 30 give i = 2 and
            // contentHeight 90.
            for (i = 0; i < this._content.Count; i++)
            {
                curContentHeight = this._content[i].GetContentHeight(availableContentWidth);

                if (contentHeight + curContentHeight > availableContentHeight)
                    break;

                contentHeight += curContentHeight;
            }

            // Not even the margins and borders fit, so the first part is an empty flagged copy and
            // this whole cell moves on as the remainder.
            if (availableContentHeight < 0)
            {
                cell0 = (PdfFlowTableCompositeCell)this.CreateEmptyCopy();
                cell0.IsAcroFormFieldExported = true;
                cell1 = this;
            }
            else if (i < this._content.Count)
            {
                // Element i is split into what fits in the leftover height, 10 in the example
                // above, and the rest.
                PdfFlowContent[] splittedContent = this._content[i].SplitContent(availableContentWidth, availableContentHeight - contentHeight);

                // Nothing of the first element fits, which is handled like no room at all.
                if (splittedContent[0] == null && i == 0)
                {
                    cell0 = (PdfFlowTableCompositeCell)this.CreateEmptyCopy();
                    cell0.IsAcroFormFieldExported = true;
                    cell1 = this;
                }
                else
                {
                    // No margin is drawn at the seam: the first part loses its bottom margin and
                    // the second part its top margin.
                    cell0 = (PdfFlowTableCompositeCell)this.CreateEmptyCopy();
                    cell0.InnerMargins.Bottom = 0;

                    cell1 = (PdfFlowTableCompositeCell)this.CreateEmptyCopy();
                    cell1.InnerMargins.Top = 0;

                    for (int k = 0; k < i; k++)
                    {
                        cell0.Content.Add(this._content[k]);
                    }

                    if (splittedContent[0] != null)
                        cell0.Content.Add(splittedContent[0]);

                    if (splittedContent[1] != null)
                        cell1.Content.Add(splittedContent[1]);

                    for (int k = i + 1; k < this._content.Count; k++)
                    {
                        cell1.Content.Add(this._content[k]);
                    }
                }
            }
            else
            {
                // Every element fits: the first part is a full clone without a bottom margin and
                // the second part is an empty copy.
                cell0 = (PdfFlowTableCompositeCell)this.ShallowClone();
                cell0.InnerMargins.Bottom = 0;

                cell1 = (PdfFlowTableCompositeCell)this.CreateEmptyCopy();
            }

            // Both parts keep this cell's structure element so tagged output still treats them as
            // one cell.
            if (cell0 != null)
                cell0.StructureElement = this.structureElement;

            if (cell1 != null)
                cell1.StructureElement = this.structureElement;

            return new PdfFlowTableCell[] { cell0, cell1 };
        }
        internal override void DrawCellContent(PdfGraphics graphics, int columnIndex, double x, double y, double width, double height)
        {
            // Order matters: background first, then borders over it, then content on top.
            this.DrawBackground(graphics, columnIndex, x, y, width, height);

            PdfPen topBorderPen = this.GetTopBorderPen();
            double hTopBorderPenWidth = topBorderPen != null ? topBorderPen.Width / 2 : 0;

            PdfPen rightBorderPen = this.GetRightBorderPen();
            double hRightBorderPenWidth = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;

            PdfPen bottomBorderPen = this.GetBottomBorderPen();
            double hBottomBorderPenWidth = bottomBorderPen != null ? bottomBorderPen.Width / 2 : 0;

            PdfPen leftBorderPen = this.GetLeftBorderPen();
            double hLeftBorderPenWidth = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;

            double contentWidth = width - this.InnerMargins.Left - this.InnerMargins.Right - hLeftBorderPenWidth - hRightBorderPenWidth;
            double contentHeight = height - this.InnerMargins.Top - this.InnerMargins.Bottom - hTopBorderPenWidth - hBottomBorderPenWidth;

            this.DrawBorders(graphics, topBorderPen, rightBorderPen, bottomBorderPen, leftBorderPen, x, y, width, height);

            double curX = x + this.InnerMargins.Left + hLeftBorderPenWidth;
            double curY = y + this.InnerMargins.Top + hTopBorderPenWidth;

            // Offsets the start from the top using the cell's own measured height. Example: row
            // height 100 and measured height 60 give an extra 20 for Center and 40 for Far; Near
            // keeps the top.
            switch (this.VerticalAlign)
            {
                case PdfGraphicAlign.Center:
                    curY = y + (height - this.GetCellHeight(width)) / 2 + this.InnerMargins.Top + hTopBorderPenWidth;
                    break;
                case PdfGraphicAlign.Far:
                    curY = y + height - this.GetCellHeight(width) + this.InnerMargins.Top + hTopBorderPenWidth;
                    break;
            }

            double singleContentHeight = 0;

            // Bounds array shared with each element's LayoutContent and DrawContent calls; the
            // first rectangle starts at the cell origin with zero size.
            PdfVisualRectangle[] bounds = new PdfVisualRectangle[] { new PdfVisualRectangle(x, y, 0, 0), new PdfVisualRectangle(), new PdfVisualRectangle() };

            for (int i = 0; i < this._content.Count; i++)
            {
                curX = x + this.InnerMargins.Left + hLeftBorderPenWidth;

                this._content[i].ResetLayout();
                this._content[i].LayoutContent(curX, curY, contentWidth, contentHeight, bounds, ref singleContentHeight);

                // Nested tables are aligned across the full cell width using bounds[2].Width.
                // Example: width 200 and table width 120 with Center give curX = x + 40.
                if (this._content[i] is PdfFlowTableContent)
                {
                    PdfGraphicAlign itemHorizontalAlign = this.HorizontalAlign;
                    switch (itemHorizontalAlign)
                    {
                        case PdfGraphicAlign.Center:
                            curX = x + (width - bounds[2].Width) / 2;
                            break;
                        case PdfGraphicAlign.Far:
                            curX = x + width - bounds[2].Width;
                            break;
                        default:
                            break;
                    }
                    // The stored rectangles are moved to the aligned position: index 0 inside
                    // outer and inner margins, index 1 inside the outer margin, index 2 at curX.
                    bounds[0].Left = curX + this._content[i].OuterMargins.Left + this._content[i].InnerMargins.Left;
                    bounds[1].Left = curX + this._content[i].OuterMargins.Left;
                    bounds[2].Left = curX;
                }

                this._content[i].DrawContent(graphics, curX, curY, contentWidth, contentHeight, bounds);
                // Advances by the height LayoutContent reported through singleContentHeight, so
                // the next element starts directly below.
                curY += singleContentHeight;
            }
        }
        internal override void AddCellStructureElement(PdfStructureElement parentStructureElement, PdfStructureElement tableStructureElement)
        {
            if (structureElement == null)
                structureElement = tableStructureElement;

            parentStructureElement.AppendChild(structureElement);

            // After the cell's element is attached, each content element adds its own structure
            // elements beneath it.
            for (int i = 0; i < _content.Count; i++)
            {
                _content[i].AddStructureElements(structureElement);
            }
        }
    }
}
