/*
 * Abstract base for flow table cells that holds per-cell formatting and works out the values
 * actually used, falling back to the row, the column or the table when the cell does not set its
 * own. The public setters for alignment and borders also set "overridden" flags, and the Get*
 * resolvers read these flags to decide whether to inherit. Subclasses supply measuring, splitting,
 * cloning and content drawing. The base draws background and borders, and wraps them as artifact
 * marked content when a structure element is set. The protected widthForCellHeight and cellHeight
 * fields let subclasses cache a height per width.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a table cell in a PDF document.
    /// </summary>
    public abstract class PdfFlowTableCell
    {
        #region Private Fields
        /// <summary>
        /// Owning row, assigned by PdfFlowTableCellCollection on insert and replace and cleared on
        /// removal; null while the cell is in no row, in which case the resolvers skip inheritance.
        /// </summary>
        private PdfFlowTableRow _row;
        private PdfBrush _background;
        private PdfFlowContentMargins _innerMargins;
        private uint _rowSpan;
        private uint _colSpan;
        private PdfGraphicAlign _horizontalAlign;
        private PdfGraphicAlign _verticalAlign;
        /// <summary>
        /// Set by the HorizontalAlign and VerticalAlign setters; GetHorizontalAlign and
        /// GetVerticalAlign use the cell's own value only when the matching flag is true, otherwise
        /// the column's.
        /// </summary>
        private bool _isHorizontalAlignOveriden;
        private bool _isVerticalAlignOveriden;
        private PdfFlowContentBorders _borders;
        /// <summary>
        /// When non-null, background and border drawing is wrapped in artifact marked content so
        /// decoration stays out of the tagged logical structure.
        /// </summary>
        protected PdfStructureElement structureElement;
        /// <summary>
        /// True once Borders has been assigned, even to null; a null Borders with this flag set
        /// means the cell gets no border at all instead of the table's Border.
        /// </summary>
        private bool _isBorderOveriden;
        /// <summary>
        /// Backs HasDynamicContent; CompositeCell sets it on the empty first part produced when
        /// nothing fits during a split.
        /// </summary>
        private bool _isAcroFormFieldExported;
        #endregion

        #region Protected Fields
        /// <summary>
        /// Width for which cellHeight was last computed; -1 means no cached height yet, so a
        /// subclass's first GetCellHeight call with any non-negative width recomputes.
        /// </summary>
        protected double widthForCellHeight;
        protected double cellHeight;
        #endregion

        #region Constructors and Destructor
        /// <summary>
        /// Initializes a new PdfFlowTableCell instance.
        /// </summary>
        public PdfFlowTableCell()
        {
            _background = null;
            _innerMargins = new PdfFlowContentMargins();
            _horizontalAlign = PdfGraphicAlign.Near;
            _verticalAlign = PdfGraphicAlign.Near;

            this.widthForCellHeight = -1;
            this.cellHeight = 0;

            // Spans start at 1, the smallest value the RowSpan and ColSpan setters accept.
            _rowSpan = 1;
            _colSpan = 1;

            _isAcroFormFieldExported = false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the row.
        /// </summary>
        public PdfFlowTableRow Row
        {
            get
            {
                return _row;
            }
            internal set
            {
                _row = value;
            }
        }
        /// <summary>
        /// Gets or sets the background of the table cell.
        /// </summary>
        public PdfBrush Background
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
            }
        }
        /// <summary>
        /// Gets or sets the cell's inner margins.
        /// </summary>
        public PdfFlowContentMargins InnerMargins
        {
            get
            {
                return _innerMargins;
            }
            set
            {
                // Null is rejected because the height, split and draw code reads InnerMargins
                // members without checking for null.
                if (value == null)
                    throw new ArgumentNullException("InnerMargins");

                _innerMargins = value;
            }
        }
        /// <summary>
        /// Gets or sets the number of rows a cell should span.
        /// </summary>
        public uint RowSpan
        {
            get
            {
                return _rowSpan;
            }
            set
            {
                // RowSpan is unsigned, so 0 is the only value this check can reject.
                if (value < 1)
                    throw new ArgumentOutOfRangeException("RowSpan cannot be less than 1.");

                _rowSpan = value;
            }
        }
        /// <summary>
        /// Gets or sets the number of columns a cell should span.
        /// </summary>
        public uint ColSpan
        {
            get
            {
                return _colSpan;
            }
            set
            {
                if (value < 1)
                    throw new ArgumentOutOfRangeException("ColSpan cannot be less than 1.");

                _colSpan = value;
            }
        }
        /// <summary>
        /// Gets or sets the table cell content horizontal alignment.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get
            {
                return _horizontalAlign;
            }
            set
            {
                _horizontalAlign = value;
                // Any assignment, even of the default Near, marks the alignment as overridden, so
                // the column's alignment is no longer used by GetHorizontalAlign.
                _isHorizontalAlignOveriden = true;
            }
        }
        /// <summary>
        /// Gets or sets the table cell content vertical alignment.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get
            {
                return _verticalAlign;
            }
            set
            {
                _verticalAlign = value;
                _isVerticalAlignOveriden = true;
            }
        }
        internal bool IsHorizontalAlignOverriden
        {
            get
            {
                return _isHorizontalAlignOveriden;
            }
            set
            {
                _isHorizontalAlignOveriden = value;
            }
        }
        internal bool IsVerticalAlignOverriden
        {
            get
            {
                return _isVerticalAlignOveriden;
            }
            set
            {
                _isVerticalAlignOveriden = value;
            }
        }
        /// <summary>
        /// Gets or sets the table cell borders.
        /// </summary>
        public PdfFlowContentBorders Borders
        {
            get
            {
                return _borders;
            }
            set
            {
                _borders = value;
                // Assigning marks borders as overridden even for null, which stops sides with no
                // pen from inheriting the table's Border.
                _isBorderOveriden = true;
            }
        }
        /// <summary>
        /// Gets or sets structure element for logical structure of the document (Tagged PDF).
        /// </summary>
        public PdfStructureElement StructureElement
        {
            get
            {
                return structureElement;
            }
            set
            {
                structureElement = value;
            }
        }
        internal bool IsBorderOverriden
        {
            get
            {
                return _isBorderOveriden;
            }
            set
            {
                _isBorderOveriden = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating that this cell is the empty part of a cell that was split
        /// across rows, so the cell goes on in the next part.
        /// </summary>
        internal bool IsRowSpaned
        {
            get;
            set;
        }

        internal bool IsAcroFormFieldExported
        {
            get
            {
                return _isAcroFormFieldExported;
            }
            set
            {
                _isAcroFormFieldExported = value;
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// False for cells flagged IsAcroFormFieldExported, such as the empty split parts
        /// CompositeCell creates; true otherwise.
        /// </summary>
        internal virtual bool HasDynamicContent
        {
            get
            {
                return !_isAcroFormFieldExported;
            }
        }
        /// <summary>
        /// ShallowClone copies a cell's formatting and content; CreateEmptyCopy keeps the
        /// formatting but has no content, and SplitCell uses both.
        /// </summary>
        internal abstract PdfFlowTableCell ShallowClone();
        internal abstract PdfFlowTableCell CreateEmptyCopy();
        /// <summary>
        /// Base version returns the cached cellHeight unchanged, which stays 0 unless a subclass
        /// computes it.
        /// </summary>
        internal virtual double GetCellHeight(double availableWidth)
        {
            return cellHeight;
        }
        /// <summary>
        /// Returns two cells: the part that fits in the given height, then the remainder.
        /// </summary>
        internal abstract PdfFlowTableCell[] SplitCell(double availableWidth, double availableHeight);
        internal virtual void DrawCellContent(PdfGraphics graphics, int columnIndex, double x, double y, double width, double height)
        {
        }
        /// <summary>
        /// Fills the cell rectangle with the brush chosen by GetBackground; draws nothing when no
        /// brush is found at cell, row or column level.
        /// </summary>
        internal void DrawBackground(PdfGraphics graphics, int columnIndex, double x, double y, double width, double height)
        {
            PdfBrush fill = GetBackground(columnIndex);

            if (fill != null)
            {
                if (structureElement != null)
                    graphics.BeginArtifactMarkedContent();

                graphics.DrawRectangle(fill, x, y, width, height);

                if (structureElement != null)
                    graphics.EndMarkedContent();
            }
        }
        /// <summary>
        /// Resolves the effective pen for each side, with table inheritance, and delegates to the
        /// overload below.
        /// </summary>
        internal void DrawBorders(PdfGraphics graphics, double x, double y, double width, double height)
        {
            PdfPen topBorderPen = GetTopBorderPen();
            PdfPen rightBorderPen = GetRightBorderPen();
            PdfPen bottomBorderPen = GetBottomBorderPen();
            PdfPen leftBorderPen = GetLeftBorderPen();

            DrawBorders(graphics, topBorderPen, rightBorderPen, bottomBorderPen, leftBorderPen, x, y, width, height);
        }
        internal void DrawBorders(PdfGraphics graphics, PdfPen topBorderPen, PdfPen rightBorderPen, PdfPen bottomBorderPen, PdfPen leftBorderPen, double x, double y, double width, double height)
        {
            // Fast path: when all four sides resolve to the same non-null pen, one rectangle is
            // drawn instead of four lines.
            if (topBorderPen != null && topBorderPen == rightBorderPen)
            {
                if (rightBorderPen == bottomBorderPen && bottomBorderPen == leftBorderPen && leftBorderPen == topBorderPen)
                {
                    if (structureElement != null)
                        graphics.BeginArtifactMarkedContent();

                    graphics.DrawRectangle(topBorderPen, x, y, width, height);

                    if (structureElement != null)
                        graphics.EndMarkedContent();

                    return;
                }
            }

            // Marked content is opened only when at least one side will actually draw, so no empty
            // artifact sequence is written.
            bool isArtifactMarkedContentRequired = topBorderPen != null || bottomBorderPen != null || leftBorderPen != null || rightBorderPen != null;

            if (structureElement != null && isArtifactMarkedContentRequired)
                graphics.BeginArtifactMarkedContent();

            // Half of the top and bottom pen widths, used to lengthen the vertical lines so they
            // cover the corners where they meet the horizontal lines.
            double hTopBorderPenWidth = 0;

            if (topBorderPen != null)
            {
                graphics.DrawLine(topBorderPen, x, y, x + width, y);
                hTopBorderPenWidth = topBorderPen.Width / 2;
            }

            double hBottomBorderPenWidth = 0;

            if (bottomBorderPen != null)
            {
                graphics.DrawLine(bottomBorderPen, x + width, y + height, x, y + height);
                hBottomBorderPenWidth = bottomBorderPen.Width / 2;
            }

            if (rightBorderPen != null)
            {
                double topAdjust = hTopBorderPenWidth;
                double bottomAdjust = hBottomBorderPenWidth;

                // Non-flat caps already project past the line's ends, so the corner extension is
                // applied only with flat caps. Example: top width 2, bottom width 4, flat right
                // pen: the line runs from y - 1 to y + height + 2.
                if (rightBorderPen.LineCap != PdfLineCap.Flat)
                {
                    topAdjust = 0;
                    bottomAdjust = 0;
                }

                graphics.DrawLine(rightBorderPen, x + width, y - topAdjust, x + width, y + height + bottomAdjust);
            }

            if (leftBorderPen != null)
            {
                double topAdjust = hTopBorderPenWidth;
                double bottomAdjust = hBottomBorderPenWidth;

                // Same corner rule as the right border; the line is drawn bottom to top.
                if (leftBorderPen.LineCap != PdfLineCap.Flat)
                {
                    topAdjust = 0;
                    bottomAdjust = 0;
                }

                graphics.DrawLine(leftBorderPen, x, y + height + bottomAdjust, x, y - topAdjust);
            }

            if (structureElement != null && isArtifactMarkedContentRequired)
                graphics.EndMarkedContent();

        }
        /// <summary>
        /// Needs the cell to be in a row that belongs to a table, since _row and its Table are
        /// dereferenced without a check.
        /// </summary>
        internal int GetColumnIndex()
        {
            return this._row.Table.FindCellCol(this);
        }
        /// <summary>
        /// Side rule: an explicit pen on this side wins; otherwise the table's Border is inherited
        /// when Borders was never assigned, or when Borders exists but this side is neither set nor
        /// flagged as overridden; in all other cases the result is null and no line is drawn.
        /// </summary>
        internal PdfPen GetTopBorderPen()
        {
            PdfPen topBorderPen = null;

            if (_borders != null && _borders.Top != null)
                topBorderPen = _borders.Top;
            else if ((_borders == null && !_isBorderOveriden) || (_borders != null && _borders.Top == null && !_borders.IsTopBorderOverriden))
            {
                if (_row != null && _row.Table != null)
                    topBorderPen = _row.Table.Border;
            }

            return topBorderPen;
        }
        /// <summary>
        /// Same resolution rule as GetTopBorderPen, for the right side.
        /// </summary>
        internal PdfPen GetRightBorderPen()
        {
            PdfPen rightBorderPen = null;

            if (_borders != null && _borders.Right != null)
                rightBorderPen = _borders.Right;
            else if ((_borders == null && !_isBorderOveriden) || (_borders != null && _borders.Right == null && !_borders.IsRightBorderOverriden))
            {
                if (_row != null && _row.Table != null)
                    rightBorderPen = _row.Table.Border;
            }

            return rightBorderPen;
        }
        /// <summary>
        /// Same resolution rule as GetTopBorderPen, for the bottom side.
        /// </summary>
        internal PdfPen GetBottomBorderPen()
        {
            PdfPen bottomBorderPen = null;

            if (_borders != null && _borders.Bottom != null)
                bottomBorderPen = _borders.Bottom;
            else if ((_borders == null && !_isBorderOveriden) || (_borders != null && _borders.Bottom == null && !_borders.IsBottomBorderOverriden))
            {
                if (_row != null && _row.Table != null)
                    bottomBorderPen = _row.Table.Border;
            }

            return bottomBorderPen;
        }
        /// <summary>
        /// Same resolution rule as GetTopBorderPen, for the left side.
        /// </summary>
        internal PdfPen GetLeftBorderPen()
        {
            PdfPen leftBorderPen = null;

            if (_borders != null && _borders.Left != null)
                leftBorderPen = _borders.Left;
            else if ((_borders == null && !_isBorderOveriden) || (_borders != null && _borders.Left == null && !_borders.IsLeftBorderOverriden))
            {
                if (_row != null && _row.Table != null)
                    leftBorderPen = _row.Table.Border;
            }

            return leftBorderPen;
        }
        /// <summary>
        /// Order: cell background, then row background, then the background of the column at
        /// columnIndex. The column lookup needs the row to belong to a table and columnIndex to be
        /// in range.
        /// </summary>
        internal PdfBrush GetBackground(int columnIndex)
        {
            PdfBrush background = _background;

            if (background == null && _row != null)
            {
                background = _row.Background;

                if (background == null)
                {
                    background = _row.Table.Columns[columnIndex].Background;
                }
            }

            return background;
        }
        /// <summary>
        /// Returns the cell's own alignment only if its setter was used; otherwise the column's;
        /// Near when there is no row or table.
        /// </summary>
        internal PdfGraphicAlign GetHorizontalAlign(int columnIndex)
        {
            PdfGraphicAlign horizontalAlign = PdfGraphicAlign.Near;

            if (_isHorizontalAlignOveriden)
            {
                horizontalAlign = _horizontalAlign;
            }
            else if (_row != null)
            {
                if (_row.Table != null)
                {
                    horizontalAlign = _row.Table.Columns[columnIndex].HorizontalAlign;
                }
            }

            return horizontalAlign;
        }
        /// <summary>
        /// Same precedence as GetHorizontalAlign, for vertical alignment.
        /// </summary>
        internal PdfGraphicAlign GetVerticalAlign(int columnIndex)
        {
            PdfGraphicAlign verticalAlign = PdfGraphicAlign.Near;

            if (_isVerticalAlignOveriden)
            {
                verticalAlign = _verticalAlign;
            }
            else if (_row != null)
            {
                if (_row.Table != null)
                {
                    verticalAlign = _row.Table.Columns[columnIndex].VerticalAlign;
                }
            }

            return verticalAlign;
        }
        /// <summary>
        /// Adopts the table-supplied element when the cell has none, then appends it under
        /// parentStructureElement, which must be non-null.
        /// </summary>
        internal virtual void AddCellStructureElement(PdfStructureElement parentStructureElement, PdfStructureElement tableStructureElement)
        {
            if (structureElement == null)
                structureElement = tableStructureElement;

            parentStructureElement.AppendChild(structureElement);
        }
        #endregion
    }
}
