/*
 * Lays out, splits and draws a table inside a flow document. ResetLayout copies Rows into the
 * working list _layoutData and builds a per-column flag map and a span map from the cells' RowSpan
 * and ColSpan. LayoutContent then computes column widths and row heights and places rows,
 * beginning after the last row placed by the previous call, until the height runs out. It may
 * split a row or a spanned cell at the break, and it records the placed range that DrawContent
 * paints. GetContentHeight and SplitContent both run ResetLayout and then LayoutContent: the first
 * measures with a very large height, the second cuts the table into two new tables at the last
 * placed row. Header rows live in a nested table that shares the column array, is laid out above
 * the body on every call, and is copied into both pieces of a split.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents table content object that can be used in flow document layouts.
    /// </summary>
    public class PdfFlowTableContent : PdfFlowContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableContent"/> class.
        /// </summary>
        protected PdfFlowTableContent()
        {
            // The row collection is given this table. _splitFails starts at zero only here and
            // after a successful LayoutContent, because ResetLayout leaves it alone.
            _tableRows = new PdfFlowTableRowCollection(this);
            _spanData = new Dictionary<PdfFlowTableCell, SpanData>();
            // The template cell is a string cell with a uniform inner margin of 1.0. CreateCell
            // copies it unless DefaultCell is replaced.
            _defaultCell = new PdfFlowTableStringCell();
            _defaultCell.InnerMargins = new PdfFlowContentMargins(1.0);
            _headerRowCount = 0;
            _splitFails = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableContent"/> class.
        /// </summary>
        /// <param name="columnCount">Number of columns in the table.</param>
        public PdfFlowTableContent(int columnCount)
            : this()
        {
            // A column count of zero or less is rejected before any array is allocated.
            if (columnCount <= 0)
            {
                throw new ArgumentOutOfRangeException("columnCount");
            }

            _columns = new PdfFlowTableColumn[columnCount];

            for (int i = 0; i < columnCount; i++)
            {
                _columns[i] = new PdfFlowTableColumn();
                // Every column gets an equal percentage of the table width and is marked relative.
                // For 4 columns each Width is 25, so CalculateTableColumnWidths gives each a
                // quarter of the available width and the widths add up to the whole.
                _columns[i].Width = 100.0 / columnCount;
                _columns[i].WidthIsRelativeToTable = true;
            }

            _calculatedColumnWidths = new Double[columnCount];

            // The header table is built with noHeaders set, so it has no header table of its own.
            // It receives the same _columns array, so both tables always use the same column
            // definitions.
            _headerRows = new PdfFlowTableContent(_columns, true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableContent"/> class.
        /// </summary>
        /// <param name="columns">Table columns.</param>
        public PdfFlowTableContent(PdfFlowTableColumn[] columns)
            : this(columns, false)
        {

        }

        /// <summary>
        /// Validates that the array is non-null and non-empty and that no entry is null, naming the
        /// bad index in the exception. The array reference itself is kept, not copied.
        /// </summary>
        private PdfFlowTableContent(PdfFlowTableColumn[] columns, bool noHeaders)
            : this()
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            if (columns.Length == 0)
            {
                throw new ArgumentOutOfRangeException("columns.Length");
            }

            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i] == null)
                {
                    throw new ArgumentNullException("columns[" + i.ToString() + "]");
                }
            }

            _columns = columns;

            _calculatedColumnWidths = new Double[columns.Length];

            // Only the public entry point creates a header table. Inside the nested header table
            // _headerRows stays null, which is why layout and drawing test it for null.
            if (!noHeaders)
            {
                _headerRows = new PdfFlowTableContent(columns, true);
            }
        }

        /// <summary>
        /// Backing delegate for BeforeCellDraw. DrawContent invokes it directly, and SplitContent
        /// hands it to both split pieces.
        /// </summary>
        event EventHandler<PdfFlowTableCellDrawEventArgs> _beforeCellDraw;

        /// <summary>
        /// Occurs before the table cell content is drawn.
        /// </summary>
        public event EventHandler<PdfFlowTableCellDrawEventArgs> BeforeCellDraw
        {
            // Lock-free subscribe. It reads the current delegate, builds the combined one, and
            // publishes it with CompareExchange only if the field still holds the value it read.
            // If another thread changed the field in between, it retries with the newer value, so
            // no concurrent subscription is lost.
            add
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> _handler = _beforeCellDraw;
                EventHandler<PdfFlowTableCellDrawEventArgs> _assumedHandler;

                do
                {
                    _assumedHandler = _handler;

                    EventHandler<PdfFlowTableCellDrawEventArgs> _desiredHandler = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Combine(_assumedHandler, value);

                    _handler = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowTableCellDrawEventArgs>>(ref _beforeCellDraw, _desiredHandler, _assumedHandler);

                } while (_handler != _assumedHandler);
            }
            // Same retry loop as add, but with Delegate.Remove. Removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> _handler = _beforeCellDraw;
                EventHandler<PdfFlowTableCellDrawEventArgs> _assumedHandler;

                do
                {
                    _assumedHandler = _handler;

                    EventHandler<PdfFlowTableCellDrawEventArgs> _desiredHandler = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Remove(_assumedHandler, value);

                    _handler = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowTableCellDrawEventArgs>>(ref _beforeCellDraw, _desiredHandler, _assumedHandler);

                } while (_handler != _assumedHandler);
            }
        }

        /// <summary>
        /// Backing delegate for AfterCellDraw, invoked by DrawContent after each cell is drawn and
        /// shared with split pieces.
        /// </summary>
        event EventHandler<PdfFlowTableCellDrawEventArgs> _afterCellDraw;

        /// <summary>
        /// Occurs after the table cell content is drawn.
        /// </summary>
        public event EventHandler<PdfFlowTableCellDrawEventArgs> AfterCellDraw
        {
            // Same compare-and-swap retry loop as BeforeCellDraw, combining the new handler into
            // _afterCellDraw.
            add
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> _handler = _afterCellDraw;
                EventHandler<PdfFlowTableCellDrawEventArgs> _assumedHandler;

                do
                {
                    _assumedHandler = _handler;

                    EventHandler<PdfFlowTableCellDrawEventArgs> _desiredHandler = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Combine(_assumedHandler, value);

                    _handler = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowTableCellDrawEventArgs>>(ref _afterCellDraw, _desiredHandler, _assumedHandler);

                } while (_handler != _assumedHandler);
            }
            // Compare-and-swap retry loop that removes the handler from _afterCellDraw.
            remove
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> _handler = _afterCellDraw;
                EventHandler<PdfFlowTableCellDrawEventArgs> _assumedHandler;

                do
                {
                    _assumedHandler = _handler;

                    EventHandler<PdfFlowTableCellDrawEventArgs> _desiredHandler = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Remove(_assumedHandler, value);

                    _handler = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowTableCellDrawEventArgs>>(ref _afterCellDraw, _desiredHandler, _assumedHandler);

                } while (_handler != _assumedHandler);
            }
        }

        /// <summary>
        /// Column definitions. The same array is shared with the header table and with both tables
        /// created by SplitContent.
        /// </summary>
        PdfFlowTableColumn[] _columns;

        /// <summary>
        /// Gets the table columns.
        /// </summary>
        public PdfFlowTableColumn[] Columns
        {
            get
            {
                return _columns;
            }
            internal set
            {
                _columns = value;
            }
        }

        /// <summary>
        /// One computed width per column. It is overwritten by each CalculateTableColumnWidths call
        /// and read by row-height resolution, row splitting and drawing.
        /// </summary>
        Double[] _calculatedColumnWidths;

        /// <summary>
        /// Gets table column widths as calculated by the layout algorithm.
        /// </summary>
        internal Double[] CalculatedColumnWidths
        {
            get
            {
                return _calculatedColumnWidths;
            }
        }

        /// <summary>
        /// Nested table that holds the header rows. It is null inside that nested table itself.
        /// </summary>
        PdfFlowTableContent _headerRows;

        /// <summary>
        /// Gets table header rows collection for the flow layout.
        /// </summary>
        public PdfFlowTableRowCollection HeaderRows
        {
            get
            {
                // Returns the nested table's row collection, so rows added here are laid out and
                // drawn by the header table.
                return _headerRows.Rows;
            }
        }

        /// <summary>
        /// Rows as added by the caller. Layout works on _layoutData, which starts out holding the
        /// same row objects.
        /// </summary>
        PdfFlowTableRowCollection _tableRows;

        /// <summary>
        /// Gets table rows collection.
        /// </summary>
        public PdfFlowTableRowCollection Rows
        {
            get
            {
                return _tableRows;
            }
        }

        private Double _minRowHeight;

        /// <summary>
        /// Gets or sets minimal row height in the table.
        /// </summary>
        public Double MinRowHeight
        {
            get
            {
                return _minRowHeight;
            }
            set
            {
                // Negative heights are rejected and zero is allowed. SplitContent copies this
                // value into both pieces.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MinRowHeight");
                }

                _minRowHeight = value;
            }
        }

        /// <summary>
        /// Template for CreateCell. It may be set to null, after which CreateCell throws.
        /// </summary>
        PdfFlowTableCell _defaultCell;

        /// <summary>
        /// Gets or sets the default cell that is used as a template when new cells are created with CreateCell.
        /// </summary>
        public PdfFlowTableCell DefaultCell
        {
            get
            {
                return _defaultCell;
            }
            set
            {
                _defaultCell = value;
            }
        }

        /// <summary>
        /// Table border pen. ResetLayout also assigns it to the header table, and SplitContent to
        /// both pieces.
        /// </summary>
        PdfPen _borderPen;

        /// <summary>
        /// Gets or sets table border pen.
        /// </summary>
        public PdfPen Border
        {
            get
            {
                return _borderPen;
            }
            set
            {
                _borderPen = value;
            }
        }

        /// <summary>
        /// Height of each row of _layoutData at the same index. AddRowHeightEntry inserts an entry
        /// whenever a row is inserted into _layoutData, keeping the two aligned.
        /// </summary>
        Double[] _rowHeights;
        /// <summary>
        /// For each layout row, one byte per column. 0 means the column holds its own cell, 1 means
        /// it is covered by a span, 2 marks the top-left anchor of a span.
        /// </summary>
        List<byte[]> _flagData;
        /// <summary>
        /// Span map keyed by the anchor cell. Spans clipped to a single position never get an
        /// entry.
        /// </summary>
        Dictionary<PdfFlowTableCell, SpanData> _spanData;
        /// <summary>
        /// Working row list for layout. Rows may be replaced by split pieces, and new rows may be
        /// inserted, without touching the Rows collection itself.
        /// </summary>
        PdfFlowTableRowCollection _layoutData;
        /// <summary>
        /// Counts successful LayoutContent calls since ResetLayout. Zero marks the pass that begins
        /// at the table's top, which decides whether top margins are applied and whether an
        /// unsplittable first row throws or returns -1.
        /// </summary>
        int _headerRowCount;
        /// <summary>
        /// Counts consecutive LayoutContent calls that placed no row. After three such failures, a
        /// further failing first row throws.
        /// </summary>
        int _splitFails;
        /// <summary>
        /// Index of the first row placed by the latest LayoutContent call. DrawContent starts
        /// there.
        /// </summary>
        int _firstNonFittedRow;
        /// <summary>
        /// Index of the last row placed. It is -1 after ResetLayout, meaning nothing is placed yet.
        /// </summary>
        int _lastFittedRow;

        /// <summary>
        /// Creates new table cell of the same type as DefaultCell.
        /// </summary>
        /// <param name="cellContent">Cell contents.</param>
        /// <returns>New table cell of the same type as DefaultCell. Throws an exception if DefaultCell is null.</returns>
        public PdfFlowTableCell CreateCell(Object cellContent)
        {
            // Without a template there is nothing to copy, so this throws NullReferenceException
            // rather than returning null.
            if (_defaultCell == null)
            {
                throw new NullReferenceException("A new cell cannot be created when DefaultCell is null.");
            }

            PdfFlowTableCell cell = null;

            // The template's runtime type selects the branch below. Only one of these three casts
            // can succeed for a given object.
            PdfFlowTableStringCell defaultCell = _defaultCell as PdfFlowTableStringCell;
            PdfFlowTableImageCell imageCell = _defaultCell as PdfFlowTableImageCell;
            PdfFlowTableFormXObjectCell formXObjectCell = _defaultCell as PdfFlowTableFormXObjectCell;

            // A string template is copied property by property, including alignment override
            // flags. The inner margins get a new margins object built from the template's, so
            // editing the new cell's margins leaves the template alone.
            if (defaultCell != null)
            {
                PdfFlowTableStringCell stringCell = new PdfFlowTableStringCell();
                stringCell.Background = defaultCell.Background;
                stringCell.Color = defaultCell.Color;
                stringCell.Content = defaultCell.Content;
                stringCell.Font = defaultCell.Font;
                stringCell.HorizontalAlign = defaultCell.HorizontalAlign;
                stringCell.IsHorizontalAlignOverriden = defaultCell.IsHorizontalAlignOverriden;
                stringCell.VerticalAlign = defaultCell.VerticalAlign;
                stringCell.IsVerticalAlignOverriden = defaultCell.IsVerticalAlignOverriden;
                stringCell.InnerMargins = new PdfFlowContentMargins(defaultCell.InnerMargins);
                stringCell.Multiline = defaultCell.Multiline;

                // A non-null argument replaces the template text through ToString, so
                // CreateCell(42) yields a cell with "42". A null argument keeps the template's
                // content.
                if (cellContent != null)
                {
                    stringCell.Content = cellContent.ToString();
                }

                cell = stringCell;
            }
            else if (imageCell != null)
            {
                // An image template is copied with its copy constructor. The image is replaced
                // only when the argument is a PdfImage; any other argument keeps the template's
                // image.
                PdfFlowTableImageCell imgCell = new PdfFlowTableImageCell(imageCell);

                PdfImage image = cellContent as PdfImage;

                if (image != null)
                {
                    imgCell.Content = image;
                }

                cell = imgCell;
            }
            else if (formXObjectCell != null)
            {
                // A form XObject template is handled the same way: it is copied, and its content
                // is replaced only by a PdfFormXObject argument.
                PdfFlowTableFormXObjectCell formXObjCell = new PdfFlowTableFormXObjectCell(formXObjectCell);

                PdfFormXObject formXObj = cellContent as PdfFormXObject;

                if (formXObj != null)
                {
                    formXObjCell.Content = formXObj;
                }

                cell = formXObjCell;
            }

            // When the template has borders, the new cell gets its own borders object with the
            // four edge pens and their override flags.
            if (_defaultCell.Borders != null)
            {
                cell.Borders = new PdfFlowContentBorders();
                cell.Borders.Top = _defaultCell.Borders.Top;
                cell.Borders.IsTopBorderOverriden = _defaultCell.Borders.IsTopBorderOverriden;
                cell.Borders.Bottom = _defaultCell.Borders.Bottom;
                cell.Borders.IsBottomBorderOverriden = _defaultCell.Borders.IsBottomBorderOverriden;
                cell.Borders.Left = _defaultCell.Borders.Left;
                cell.Borders.IsLeftBorderOverriden = _defaultCell.Borders.IsLeftBorderOverriden;
                cell.Borders.Right = _defaultCell.Borders.Right;
                cell.Borders.IsRightBorderOverriden = _defaultCell.Borders.IsRightBorderOverriden;
            }

            return cell;
        }

        /// <summary>
        /// Calculates the vertical height of the content that is enabled at the supplied width..
        /// </summary>
        /// <param name="width">Width of the space the content is enabled to flow.</param>
        /// <returns>Content height.</returns>
        public override double GetContentHeight(double width)
        {
            // The result is cached per width in the base fields widthForContentHeight and
            // contentHeight. Only a different width triggers a new measurement, and that
            // measurement overwrites the layout state that DrawContent reads.
            if (widthForContentHeight != width)
            {
                widthForContentHeight = width;

                double lastContentHeight = 0;
                // Slot 0 receives the row area, slot 1 the area inside the outer margins, and slot
                // 2 the full outer box, as filled by LayoutContent.
                PdfVisualRectangle[] contentBounds = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

                // The layout is reset so measuring starts at row 0 with first-pass margins. The
                // very large height lets every row fit, so LayoutContent returns 1 and reports the
                // whole table.
                ResetLayout();
                LayoutContent(0, 0, width, 999999999, contentBounds, ref lastContentHeight);

                // The outer box height includes header rows and all margins.
                contentHeight = contentBounds[2].Height;
            }
            return contentHeight;
        }

        /// <summary>
        /// Returns a pair of new flow contents that were created by breaking the flow content after the supplied content height.
        /// </summary>
        /// <param name="width">Width of the space the content is enabled to flow.</param>
        /// <param name="height">Height of the desired content height for the first new flow content. The first content height should be equal or less than the supplied height.</param>
        /// <returns>Array of two new flow contents created by breaking the flow content after the supplied height.</returns>
        internal override PdfFlowContent[] SplitContent(double width, double height)
        {
            // Index 0 receives the part that fits in the height and index 1 the remainder. A null
            // slot means that part is empty.
            PdfFlowContent[] splitedContent = new PdfFlowContent[2];
            double lastContentHeight = 0;
            PdfVisualRectangle[] contentBounds = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

            // A fresh layout runs from row 0 in the given height. The return code picks one of the
            // three cases below.
            ResetLayout();
            int fittedRows = LayoutContent(0, 0, width, height, contentBounds, ref lastContentHeight);

            // -1 means not even the first row fits, so the whole table becomes the remainder.
            if (fittedRows == -1)
            {
                splitedContent[0] = null;
                splitedContent[1] = this;
            }
            else if (fittedRows == 0)
            {
                // Partial fit: two new tables are built over the same column array. They share the
                // template cell, background, border pen and minimum row height, and they share the
                // event delegates, so handlers subscribed here also fire for both pieces.
                PdfFlowTableContent table1 = new PdfFlowTableContent(_columns);
                table1.DefaultCell = _defaultCell;
                table1.Background = Background;
                table1.Border = _borderPen;
                table1.MinRowHeight = MinRowHeight;
                table1._beforeCellDraw = _beforeCellDraw;
                table1._afterCellDraw = _afterCellDraw;

                // Header rows are added to each piece through CreateForMeasure, so both pieces
                // repeat the headers.
                if (_headerRows != null)
                {
                    for (int i = 0; i < _headerRows.Rows.Count; i++)
                    {
                        table1.HeaderRows.Add(_headerRows.Rows[i].CreateForMeasure());
                    }
                }

                // The first piece drops its bottom margins and the second drops its top margins,
                // so no margin appears at the break. Each piece gets its own margins objects.
                if (OuterMargins != null)
                {
                    table1.OuterMargins = new PdfFlowContentMargins(OuterMargins);
                    table1.OuterMargins.Bottom = 0.0;
                }
                if (InnerMargins != null)
                {
                    table1.InnerMargins = new PdfFlowContentMargins(InnerMargins);
                    table1.InnerMargins.Bottom = 0.0;
                }

                // Rows are copied from _layoutData, so rows split during layout are included; row
                // copies are taken with CreateForMeasure.
                for (int i = 0; i <= _lastFittedRow; i++)
                {
                    table1.Rows.Add(_layoutData[i].CreateForMeasure());
                }

                PdfFlowTableContent table2 = new PdfFlowTableContent(_columns);
                table2.DefaultCell = _defaultCell;
                table2.Background = Background;
                table2.Border = _borderPen;
                table2.MinRowHeight = MinRowHeight;
                table2._beforeCellDraw = _beforeCellDraw;
                table2._afterCellDraw = _afterCellDraw;

                if (_headerRows != null)
                {
                    for (int i = 0; i < _headerRows.Rows.Count; i++)
                    {
                        table2.HeaderRows.Add(_headerRows.Rows[i].CreateForMeasure());
                    }
                }

                if (OuterMargins != null)
                {
                    table2.OuterMargins = new PdfFlowContentMargins(OuterMargins);
                    table2.OuterMargins.Top = 0.0;
                }
                if (InnerMargins != null)
                {
                    table2.InnerMargins = new PdfFlowContentMargins(InnerMargins);
                    table2.InnerMargins.Top = 0.0;
                }

                // The second piece takes every layout row after the last placed one. That includes
                // the bottom piece of a row split during layout and any rows inserted while
                // breaking spans.
                for (int i = (_lastFittedRow + 1); i < _layoutData.Count; i++)
                {
                    table2.Rows.Add(_layoutData[i].CreateForMeasure());
                }

                // Both pieces get this table's structure element, so tagged output keeps them
                // under one Table element.
                splitedContent[0] = table1;
                table1.StructureElement = structureElement;
                splitedContent[1] = table2;
                table2.StructureElement = structureElement;
            }
            else
            {
                // 1 means every row fits, so this table is returned unchanged as the first part.
                splitedContent[0] = this;
                splitedContent[1] = null;
            }

            return splitedContent;
        }

        internal override void ResetLayout()
        {
            // The header table is given this table's background and border on every reset, so
            // later changes to those properties reach the headers.
            if (_headerRows != null)
            {
                if (_headerRows.Rows.Count > 0)
                {
                    _headerRows.Background = this.Background;
                    _headerRows.Border = _borderPen;
                    _headerRows.ResetLayout();
                }
            }

            // Layout counters go back to the start so the next LayoutContent begins at row 0 and
            // applies top margins. _splitFails is deliberately not touched here.
            _headerRowCount = 0;
            _firstNonFittedRow = 0;
            _lastFittedRow = -1;

            // Heights are seeded from each row's MinHeight. ResolveTableRowHeights raises them
            // during layout.
            _rowHeights = new Double[_tableRows.Count];

            for (int i = 0; i < _rowHeights.Length; i++)
            {
                _rowHeights[i] = _tableRows[i].MinHeight;
            }

            // _layoutData is rebuilt from Rows, which drops rows that an earlier layout inserted
            // or replaced in the working list.
            _layoutData = new PdfFlowTableRowCollection(this);

            foreach (PdfFlowTableRow tableRow in _tableRows)
            {
                _layoutData.Add(tableRow);
            }

            // Flags and spans are rebuilt from Rows. Their row indices match _layoutData at this
            // point because the two lists were just made equal.
            ResolveTableStructure();
        }

        /// <summary>
        /// Places rows beginning after _lastFittedRow in the given height, so repeated calls
        /// without ResetLayout continue the table area by area. It fills contentBounds and
        /// lastContentHeight and updates the placed range for DrawContent.
        /// </summary>
        internal override int LayoutContent(Double originX, Double originY, Double width, Double height, PdfVisualRectangle[] contentBounds, ref Double lastContentHeight)
        {
            Double contentHeight = 0;

            // Height left for body rows. It shrinks by the header table's outer height when
            // headers exist.
            Double tableHeight = height;

            if (_headerRows != null)
            {
                if (_headerRows.Rows.Count > 0)
                {
                    // The header table is laid out on every call. It gets copies of this table's
                    // margins with the bottom margins zeroed. After the first pass its top margins
                    // are zeroed too, so repeated headers sit at the top of a continuation with no
                    // top gap.
                    _headerRows.ResetLayout();

                    _headerRows.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
                    _headerRows.OuterMargins.Bottom = 0.0;
                    _headerRows.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
                    _headerRows.InnerMargins.Bottom = 0.0;
                    if (_headerRowCount > 0)
                    {
                        _headerRows.OuterMargins.Top = 0.0;
                        _headerRows.InnerMargins.Top = 0.0;
                    }

                    // The header layout writes into the same contentBounds. Only its outer height
                    // is kept, and the array is overwritten further down.
                    _headerRows.LayoutContent(originX, originY, width, height, contentBounds, ref lastContentHeight);

                    tableHeight -= contentBounds[2].Height;
                    contentHeight = contentBounds[2].Height;
                }
            }

            // Resumes with the row after the last placed one. This is 0 after ResetLayout.
            _firstNonFittedRow = _lastFittedRow + 1;
            // Row width is the width without left and right outer and inner margins. For a width
            // of 500 with outer margins of 10 and inner margins of 5 on each side, it is 470.
            Double width_w = (width - (OuterMargins.Left + OuterMargins.Right)) - (InnerMargins.Left + InnerMargins.Right);

            Double tableInnerWidth = CalculateTableColumnWidths(width_w);

            // Heights of unplaced rows are recomputed with the new column widths before any row is
            // tested against tableHeight.
            ResolveTableRowHeights(tableHeight);

            // top is the running offset of the next row. On the first pass without headers it
            // starts below both top margins. Otherwise it starts at 0, because the header height
            // that includes the margins is added after the loop, or a continuation has no top
            // margin.
            Double top = OuterMargins.Top + InnerMargins.Top;
            if (_headerRowCount > 0 || (_headerRows != null && _headerRows.Rows.Count > 0))
            {
                top = 0;
            }

            int r = 0;
            Double rowHeight = 0;
            int idx = 0;
            bool wasSplit = false;
            bool brokeMergedCells = false;

            for (r = _firstNonFittedRow; r < _layoutData.Count; r++)
            {
                idx = r;

                rowHeight = _rowHeights[r];

                if (top + (Double)rowHeight > tableHeight)
                {
                    // Fit split
                    if (r == _firstNonFittedRow)
                    {
                        // Throws when the first row tried cannot fit and either it cannot be split
                        // on a continuation pass, or three consecutive calls already failed. On
                        // the first pass an unsplittable row falls through and ends with -1, so
                        // the caller can try a new area.
                        if (((!_layoutData[r].HasDynamicCells || !_layoutData[r].EnableRowSplit) && _headerRowCount > 0) || _splitFails > 2)
                        {
                            // exception - a row cannot be fitted
                            throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because a row cannot be fitted in the available space.");  
                        }
                    }

                    // Space left below the rows already placed in this call.
                    Double availableHeight = tableHeight - top;

                    // A row split is tried only when there is more room than the row's minimal
                    // height and the row permits splitting.
                    if (availableHeight > _layoutData[r].MinHeight) 
                    {
                        if (_layoutData[r].EnableRowSplit)
                        {
                            // SplitRow returns the top and bottom pieces, or a null top piece when
                            // no cell could be divided.
                            PdfFlowTableRow[] splittedRows = SplitRow(_layoutData[r], availableHeight);

                            if (splittedRows[0] != null)
                            {
                                // split succeeded
                                _rowHeights[r] = availableHeight;
                                // The top piece takes all remaining height. The flag and height
                                // lists get an entry at r+1 for the inserted bottom piece, so
                                // _layoutData, _flagData and _rowHeights stay aligned. Setting top
                                // to tableHeight fills the area, and r moves on to the bottom
                                // piece.
                                InitializeCellFlagEntry(r);
                                AddRowHeightEntry(r + 1, 0.0);
                                _layoutData[r] = splittedRows[0];
                                _layoutData.Insert(r + 1, splittedRows[1]);
                                top = tableHeight;
                                wasSplit = true;
                                r = r + 1;
                            }
                        }
                    }

                    // After a split, r points at the bottom piece, so its MinHeight is tested.
                    // MoveRowDownSplitOrEnlargeCells then deals with spans crossing row idx, and
                    // it is told whether the row was split.
                    if (_layoutData[r].MinHeight < availableHeight)
                    {
                        brokeMergedCells = MoveRowDownSplitOrEnlargeCells(idx, wasSplit, availableHeight);
                    }

                    // Breaking leaves r at the first unplaced row: either the row that did not fit
                    // or, after a split, the bottom piece. When spans were broken without a row
                    // split, r is advanced so that row idx, now cut to the break height, counts as
                    // placed.
                    if (!brokeMergedCells || wasSplit)
                    {
                        break;
                    }
                    else
                    {
                        r = r + 1;
                        break;
                    }

                }

                // Rows that fit add their height. With tableHeight 100 and rows of 30, 40 and 50,
                // top becomes 30 and then 70; the third row fails at 120 and r stops at 2.
                top += (Double)rowHeight;
            }

            // The header height is added so the reported bounds cover the header rows.
            top += contentHeight;

            // Not all required height can be fitted at all
            if (r == _firstNonFittedRow && _layoutData.Count > 0)
            {
                // No row was placed in a non-empty table. The failure is counted, and bounds and
                // placed range are left unchanged. An empty table never gets here and returns 1.
                _splitFails++;
                return -1;
            }

            // Slot 0 is the row area: it starts after both left margins and is as wide as the
            // summed column widths.
            contentBounds[0].Left = originX + OuterMargins.Left + InnerMargins.Left;
            contentBounds[0].Top = originY;
            contentBounds[0].Width = tableInnerWidth;
            contentBounds[0].Height = top;

            // Only the first pass has top margins above the rows. Slot 0 moves down by both top
            // margins and slot 1 by the outer one, and their heights shrink by the same amount.
            if (_headerRowCount == 0)
            {
                contentBounds[0].Top = contentBounds[0].Top + OuterMargins.Top + InnerMargins.Top;
                contentBounds[0].Height -= (OuterMargins.Top + InnerMargins.Top);
            }
            
            contentBounds[1].Left = originX + OuterMargins.Left;
            contentBounds[1].Top = originY;
            contentBounds[1].Width = tableInnerWidth + InnerMargins.Left + InnerMargins.Right;
            contentBounds[1].Height = top;

            if (_headerRowCount == 0)
            {
                contentBounds[1].Top = contentBounds[1].Top + OuterMargins.Top;
                contentBounds[1].Height -= OuterMargins.Top;
            }

            // Slot 2 is the whole outer box: column widths plus inner and outer left and right
            // margins.
            contentBounds[2].Left = originX;
            contentBounds[2].Top = originY;
            contentBounds[2].Width = tableInnerWidth + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right;
            contentBounds[2].Height = top;
            lastContentHeight = top;

            // On success the pass counter goes up, the failure streak is cleared, and the last
            // placed row becomes the one before r.
            _headerRowCount++;
            _splitFails = 0;
            _lastFittedRow = r - 1;
            // return value -1 means nothing is fitted otherwise returns 1 if all fitted 0 if something fitted but not all
            if (r < _layoutData.Count)
            {
                return 0;
            }
            else
            {
                // When every row fit, bottom margins are added and each height is clamped to the
                // given height. With a height of 100, top 98 and an inner bottom margin of 5, slot
                // 1 would be 103 and is cut to 100.
                contentBounds[1].Height += InnerMargins.Bottom;
                if (contentBounds[1].Height > height)
                {
                    contentBounds[1].Height = height;
                }

                contentBounds[2].Height += InnerMargins.Bottom + OuterMargins.Bottom;

                if (contentBounds[2].Height > height)
                {
                    contentBounds[2].Height = height;
                }

                lastContentHeight = contentBounds[2].Height;

                return 1;
            }
        }

        internal override void DrawContent(PdfGraphics graphics, Double drawingAreaOriginX, Double drawingAreaOriginY, Double drawingAreaWidth, Double drawingAreaHeight, PdfVisualRectangle[] layoutBounds)
        {
            // The graphics object is cast to PdfPageGraphics and its container to PdfPage. That
            // page is passed to the content hooks and to the cell events.
            PdfPage page = (graphics as PdfPageGraphics).GraphicsContainer as PdfPage;

            OnBeforeContentDraw(page, layoutBounds);

            // The background fills slot 1, the area inside the outer margins. In a tagged document
            // it is wrapped as artifact content so it stays out of the table structure.
            if (Background != null)
            {
                if (structureElement != null)
                {
                    graphics.BeginArtifactMarkedContent();
                }
                graphics.DrawRectangle(Background, layoutBounds[1].Left, layoutBounds[1].Top, layoutBounds[1].Width, layoutBounds[1].Height);
                if (structureElement != null)
                {
                    graphics.EndMarkedContent();
                }
            }

            Double headerHeight = 0;

            if (_headerRows != null)
            {
                if (_headerRows.Rows.Count > 0)
                {
                    // Headers are drawn with the same bounds. headerHeight becomes their content
                    // height minus the header margins, so the first body row starts right below
                    // the header rows.
                    _headerRows.DrawContent(graphics, drawingAreaOriginX, drawingAreaOriginY, drawingAreaWidth, drawingAreaHeight, layoutBounds);

                    headerHeight = _headerRows.GetContentHeight(drawingAreaWidth, true);

                    headerHeight = headerHeight - _headerRows.OuterMargins.Top - _headerRows.OuterMargins.Bottom - _headerRows.InnerMargins.Top - _headerRows.InnerMargins.Bottom;
                }
            }

            PdfFlowTableCell cell = null;
            // Rows start at the top of the row area plus the header height.
            Double top = layoutBounds[0].Top + headerHeight;
            Double rowHeight = 0;

            // row loop
            for (int r = _firstNonFittedRow; r <= _lastFittedRow; r++)
            {
                // Each row restarts at the left edge of the row area.
                Double left = layoutBounds[0].Left;

                rowHeight = _rowHeights[r];

                for (int c = 0; c < _columns.Length; c++)
                {
                    // FindCell returns null for positions covered by a span and for missing cells.
                    // The column offset still advances, so later cells stay aligned.
                    cell = FindCell(r, c);

                    if (cell != null)
                    {
                        Double cellWidth = _calculatedColumnWidths[c];
                        Double cellHeight = rowHeight;

                        // A span anchor is drawn with the span's full width and height from
                        // ResolveTableRowHeights instead of a single column and row.
                        if (_spanData.ContainsKey(cell))
                        {
                            SpanData sd = _spanData[cell];
                            cellWidth = sd.Width;
                            cellHeight = sd.Height;
                        }

                        // Each event gets its own args object carrying the page, the cell and its
                        // bounds, with this table as sender.
                        if (_beforeCellDraw != null)
                        {
                            PdfFlowTableCellDrawEventArgs e = new PdfFlowTableCellDrawEventArgs(page, cell);
                            e.CellBounds = new PdfVisualRectangle(left, top, (Double)cellWidth, (Double)cellHeight);
                            _beforeCellDraw(this, e);
                        }

                        cell.DrawCellContent(graphics, c, left, top, (Double)cellWidth, (Double)cellHeight);

                        if (_afterCellDraw != null)
                        {
                            PdfFlowTableCellDrawEventArgs e = new PdfFlowTableCellDrawEventArgs(page, cell);
                            e.CellBounds = new PdfVisualRectangle(left, top, (Double)cellWidth, (Double)cellHeight);
                            _afterCellDraw(this, e);
                        }
                    }

                    left += _calculatedColumnWidths[c];
                }
                // top advances by this row's height only, even when a span drawn in this row
                // reaches into lower rows.
                top += (Double)rowHeight;
            }

            OnAfterContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, layoutBounds);
        }

        #region _layoutData routines

        /// <summary>
        /// resolves table row/column span
        /// </summary>
        private void ResolveTableStructure()
        {
            // The span map and flags are rebuilt from Rows; any earlier layout changes are
            // discarded.
            _spanData.Clear();

            _flagData = new List<byte[]>();
            // One flag array per row, initially all zero, so every column starts out as a free
            // cell slot.
            for (int r = 0; r < _tableRows.Count; r++)
            {
                _flagData.Add(new byte[_columns.Length]);
            }

            bool overlapFound = false;

            for (int r = 0; r < _tableRows.Count; r++)
            {
                PdfFlowTableRow row = _tableRows[r];

                // c is a position in the row's Cells list, not a column. Only cells that span need
                // a column mapping here.
                for (int c = 0; c < row.Cells.Count; c++)
                {
                    PdfFlowTableCell cell = row.Cells[c];
                    if (cell.ColSpan > 1 || cell.RowSpan > 1)
                    {
                        int mtcCol = -1;
                        int _cc = -1;

                        // Finds the column of cell c by counting columns not covered by an earlier
                        // span. With row flags [2,1,0], cell 1 maps to column 2. When the row has
                        // more cells than free columns, mtcCol stays -1 and the cell is skipped.
                        for (int cols = 0; cols < _columns.Length; cols++)
                        {
                            if (_flagData[r][cols] != 1)
                            {
                                _cc++;
                                if (_cc == c)
                                {
                                    mtcCol = cols;
                                    break;
                                }
                            }
                        }

                        if (mtcCol >= 0)
                        {
                            // The span is clipped to the table. RowSpan 5 starting at row 8 of 10
                            // rows gives rower 10, so only 2 rows.
                            int rower = Math.Min(_tableRows.Count, r + (int)cell.RowSpan);
                            int cowe = Math.Min(_columns.Length, mtcCol + (int)cell.ColSpan);

                            // A span clipped to a single position is treated as an ordinary cell.
                            if ((rower - r) > 1 || (cowe - mtcCol) > 1)
                            {
                                overlapFound = false;
                                for (int i = r; i < rower; i++)
                                {
                                    for (int j = mtcCol; j < cowe; j++)
                                    {
                                        // A span that overlaps an earlier one is ignored; later
                                        // spans are checked on their own.
                                        if (_flagData[i][j] != 0) // overlap!
                                        {
                                            overlapFound = true;
                                            break;
                                        }
                                    }
                                    if (overlapFound)
                                    {
                                        break;
                                    }
                                }

                                // Covered positions are marked 1 and the anchor 2. A 2x2 span at
                                // column 0 of three columns gives [2,1,0] in its first row and
                                // [1,1,0] in the next.
                                if (!overlapFound)
                                {
                                    for (int i = r; i < rower; i++)
                                    {
                                        for (int j = mtcCol; j < cowe; j++)
                                        {
                                            _flagData[i][j] = 1;
                                        }
                                    }
                                    _flagData[r][mtcCol] = 2;
                                    SpanData spanData = new SpanData();
                                    spanData.Cell = cell;
                                    spanData.Row = r;
                                    spanData.Col = mtcCol;
                                    spanData.RowSpan = rower - r;
                                    spanData.ColSpan = cowe - mtcCol;
                                    // The entry is keyed by the cell object, and FindCell and
                                    // drawing look it up by that key.
                                    _spanData[cell] = spanData;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculates table column widths to be used for subsequent content layout.
        /// </summary>
        /// <param name="tableWidth">Width available for the table columns.</param>
        /// <returns>Sum of the calculated column widths.</returns>
        private Double CalculateTableColumnWidths(Double tableWidth)
        {
            // Columns that are not relative keep their Width as is. Columns whose Width is 0 are
            // counted for the remainder, whether or not they are relative.
            Double fixedWidthSum = 0;
            Double varWidthCnt = 0;

            for (int c = 0; c < _columns.Length; c++)
            {
                if (!_columns[c].WidthIsRelativeToTable)
                {
                    _calculatedColumnWidths[c] = _columns[c].Width;
                    fixedWidthSum += _calculatedColumnWidths[c];
                }
                if(_columns[c].Width == 0)
                {
                    varWidthCnt++;
                }
            }

            // Fixed widths alone wider than the table make layout impossible.
            if (fixedWidthSum > tableWidth)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }

            // Relative widths are percentages of tableWidth. A Width of 25 in 400 gives 100.
            Double varWidthSum = fixedWidthSum;

            for (int c = 0; c < _columns.Length; c++)
            {
                if (_columns[c].WidthIsRelativeToTable)
                {
                    _calculatedColumnWidths[c] = tableWidth * _columns[c].Width / 100.0;
                    varWidthSum += _calculatedColumnWidths[c];
                }
            }

            // allow a small tolerance for rounding differences
            if (varWidthSum - tableWidth > 0.1)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }

            // distribute rest space when columns widths are not specified
            if (varWidthCnt > 0)
            {
                // The remaining space is shared equally among zero-width columns. Width 500 with a
                // fixed 100, a relative 20 and one zero column gives 100, 100 and 300, and the
                // method returns 500.
                Double restDist = (tableWidth - varWidthSum) / varWidthCnt;

                for (int c = 0; c < _columns.Length; c++)
                {
                    if (_columns[c].Width == 0)
                    {
                        _calculatedColumnWidths[c] = restDist;
                    }
                }

                varWidthSum += restDist * varWidthCnt;
            }

            // The returned sum includes the widths given to zero-width columns.
            return varWidthSum;
        }

        /// <summary>
        /// Calculates minimal required row heights based on the contents inside the cells.
        /// </summary>
        /// <param name="tableHeight">Maximum available table height.</param>
        private void ResolveTableRowHeights(Double tableHeight)
        {
            SpanData sd = null;
            // Unplaced rows go back to their MinHeight, so heights from an earlier pass with other
            // widths do not persist.
            for (int r = _firstNonFittedRow; r < _layoutData.Count; r++)
            {
                _rowHeights[r] = _layoutData[r].MinHeight;
            }

            for (int r = _firstNonFittedRow; r < _layoutData.Count; r++)
            {
                Double reqRowHeight = _rowHeights[r];
                Double cellHeight = 0;

                for (int c = 0; c < _columns.Length; c++)
                {
                    // FindCell returns a spanning cell only at its anchor column, so it is
                    // measured once, over the summed widths of its columns clipped at the last
                    // column.
                    PdfFlowTableCell cell = FindCell(r, c);
                    if (cell != null)
                    {
                        Double cellWidth = 0;
                        int lastColForCellWidth = Math.Min(c + (int)cell.ColSpan, _columns.Length);
                        for (int j = c; j < lastColForCellWidth; j++)
                        {
                            cellWidth += _calculatedColumnWidths[j];
                        }

                        // The cell's content height at that width.
                        cellHeight = cell.GetCellHeight((Double)cellWidth);

                        if (_spanData.ContainsKey(cell))
                        {
                            sd = _spanData[cell];

                            // The span records its width for drawing and splitting. Its height
                            // starts as the current heights of its rows and is raised to the
                            // content height; rows below r still hold their seeded heights at this
                            // point.
                            sd.Width = cellWidth;
                            sd.Height = 0;
                            // now adjust row span height
                            int lastRowForCellHeight = Math.Min(r + (int)cell.RowSpan, _layoutData.Count);
                            for (int i = r; i < lastRowForCellHeight; i++)
                            {
                                sd.Height += _rowHeights[i];
                            }

                            if (sd.Height < cellHeight)
                            {
                                sd.Height = cellHeight;
                            }

                            // A span over several rows does not enlarge a single row. A span
                            // within one row, which spans only columns, does.
                            if (sd.RowSpan > 1)
                            {
                                cellHeight = 0;
                            }
                        }
                    }

                    // Rows only grow: the largest single-row cell height wins over MinHeight.
                    if (cellHeight > reqRowHeight) // only increase row height
                    {
                        reqRowHeight = cellHeight;
                    }
                }

                if (reqRowHeight > _rowHeights[r]) // only increase row height
                {
                    _rowHeights[r] = reqRowHeight;
                }

            }

            // adjust row height for row span
            Double sumheight = 0;
            // For each span, the final heights of its rows are compared with its content. Taller
            // rows stretch the span; otherwise the last row takes the shortfall. Rows of 20 and 30
            // under 70 of content make the last row 50.
            foreach (KeyValuePair<PdfFlowTableCell, SpanData> spanData in _spanData)
            {
                sd = spanData.Value;
                sumheight = 0;
                for (int i = sd.Row; i < sd.Row + sd.RowSpan; i++)
                {
                    sumheight += _rowHeights[i];
                }
                if (sd.Height < sumheight)
                {
                    sd.Height = sumheight;
                }
                else
                {
                    _rowHeights[sd.Row + sd.RowSpan - 1] += sd.Height - sumheight;
                }
            }
        }

        /// <summary>
        /// Inserts heightEntry at index nonFittedRow and shifts later entries right. [10,20,30]
        /// with an entry at 1 becomes [10,0,20,30].
        /// </summary>
        private void AddRowHeightEntry(int nonFittedRow, double heightEntry)
        {
            Double[] newHeights = new Double[_rowHeights.Length + 1];

            Array.Copy(_rowHeights, 0, newHeights, 0, nonFittedRow);
            Array.Copy(_rowHeights, nonFittedRow, newHeights, nonFittedRow + 1, _rowHeights.Length - nonFittedRow);

            newHeights[nonFittedRow] = heightEntry;

            _rowHeights = newHeights;
        }

        /// <summary>
        /// Copies the flags of row nonFittedRow and inserts the copy after it, so the new row below
        /// starts with the same covered and anchor pattern.
        /// </summary>
        private void InitializeCellFlagEntry(int nonFittedRow)
        {
            byte[] newFlags = new byte[_columns.Length];

            Array.Copy(_flagData[nonFittedRow], newFlags, newFlags.Length);

            _flagData.Insert(nonFittedRow + 1, newFlags);
        }

        /// <summary>
        /// Reworks the copied flags of the row below. Each run of covered columns that follows a
        /// free column, or starts the row, gets its first column turned into an anchor, while runs
        /// after an anchor stay covered. [1,1,0,1] becomes [2,1,0,2], so continuing spans gain
        /// anchors in the new row.
        /// </summary>
        private void RemoveCellFlags(int nonFittedRow)
        {
            byte[] rowFlags = _flagData[nonFittedRow + 1];

            bool hiddenCellFound = true;

            for (int i = 0; i < rowFlags.Length; i++)
            {
                if (rowFlags[i] == 2)
                {
                    hiddenCellFound = false;
                }
                if (rowFlags[i] == 1 && hiddenCellFound)
                {
                    rowFlags[i] = 2;
                    hiddenCellFound = false;
                }
                if (rowFlags[i] == 0)
                {
                    hiddenCellFound = true;
                }
            }
        }

        /// <summary>
        /// Handles spans crossing the row that did not fit. Spans are cut at the break, or kept
        /// whole, and the span map is rebuilt. Returns true when the row was already split or a
        /// span was broken here.
        /// </summary>
        private bool MoveRowDownSplitOrEnlargeCells(int row, bool wasSplit, double availableHeight)
        {
            // try to break the spans or move down the spans or increase row height

            bool brokeMergedCells = wasSplit;

            // oldSpanData becomes the new _spanData at the end. Spans to be cut go to
            // spanDataCollection and are re-added either as two pieces or unchanged.
            Dictionary<PdfFlowTableCell, SpanData> oldSpanData = new Dictionary<PdfFlowTableCell, SpanData>();
            List<SpanData> spanDataCollection = new List<SpanData>();

            foreach (KeyValuePair<PdfFlowTableCell, SpanData> kvp in _spanData)
            {
                SpanData spanData = kvp.Value;

                // Only spans whose row range includes the row are candidates for cutting.
                if (spanData.Row <= row && row < spanData.Row + spanData.RowSpan)
                {
                    if (row == spanData.Row + spanData.RowSpan - 1 && row != spanData.Row && !wasSplit)
                    {
                        // span ends at a row that does not need a split
                        oldSpanData[kvp.Key] = kvp.Value;
                    }
                    else
                    {
                        spanDataCollection.Add(spanData);
                    }
                }
                else if (spanData.Row > row && wasSplit)
                {
                    // After a row split, the bottom piece is inserted at row+1, so spans that
                    // start lower move down one row.
                    spanData.Row++;
                    oldSpanData[kvp.Key] = kvp.Value;
                }
                else
                {
                    oldSpanData[kvp.Key] = kvp.Value;
                }
            }
            
            // Spans are sorted left to right by column, so mcvIndex follows the order of anchor
            // flags scanned in the row below.
            spanDataCollection.Sort(new SpanDataComparer());

            for (int mcvIndex = 0; mcvIndex < spanDataCollection.Count; mcvIndex++)
            {
                SpanData spanData = spanDataCollection[mcvIndex];

                if (spanData.Row <= row && row < spanData.Row + spanData.RowSpan)
                {
                    // the span holds the row where the split is expected
                    Double splitCellWidth = 0;

                    // Sums heights from the span's first row through the break row: the part kept
                    // above the break. Rows of 20 and 30 give 50.
                    for (int j = spanData.Row; j <= row; j++)
                    {
                        splitCellWidth += _rowHeights[j];
                    }

                    // Without a row split the kept part is capped at the space left.
                    if (!wasSplit && splitCellWidth > availableHeight)
                    {
                        splitCellWidth = availableHeight;
                    }

                    // The span's cell is split at its own width and that height.
                    PdfFlowTableCell[] mcv = spanData.Cell.SplitCell(spanData.Width, splitCellWidth);

                    // If the cell cannot be divided, or its top piece reports IsRowSpaned, the
                    // span is kept whole when no row was split. After a row split, the whole cell
                    // goes into the top piece instead.
                    if (mcv[0] == null || mcv[0].IsRowSpaned)
                    {
                        if (!wasSplit)
                        {
                            oldSpanData[spanData.Cell] = spanData;
                            continue;
                        }
                        else
                        {
                            mcv[0] = spanData.Cell.CreateEmptyCopy();
                        }
                    }

                    // The top piece spans from the span's first row through the break row and
                    // keeps the cut height.
                    SpanData topSpanData = new SpanData();
                    topSpanData.Cell = mcv[0];
                    topSpanData.Row = spanData.Row;
                    topSpanData.Col = spanData.Col;
                    topSpanData.RowSpan = row - spanData.Row + 1;
                    topSpanData.ColSpan = spanData.ColSpan;
                    topSpanData.Width = spanData.Width;
                    topSpanData.Height = splitCellWidth;

                    // set new spans
                    mcv[0].ColSpan = (uint)topSpanData.ColSpan;
                    mcv[0].RowSpan = (uint)topSpanData.RowSpan;

                    // The bottom piece starts just below the break row with the remaining rows. A
                    // span over rows 2 to 4 cut at row 3 leaves 1 row. After a row split one more
                    // row is added for the inserted bottom piece, and a remainder of 0 becomes 1
                    // for the newly inserted row.
                    SpanData botSpanData = new SpanData();
                    botSpanData.Cell = mcv[1];
                    botSpanData.Row = row + 1;
                    botSpanData.Col = spanData.Col;
                    botSpanData.Width = spanData.Width;
                    botSpanData.ColSpan = spanData.ColSpan;
                    botSpanData.RowSpan = spanData.RowSpan - topSpanData.RowSpan;

                    if (wasSplit || botSpanData.RowSpan == 0)
                    {
                        botSpanData.RowSpan++;
                    }

                    // The bottom piece receives the span height not used by the top piece.
                    botSpanData.Height = spanData.Height - splitCellWidth;

                    // set new spans
                    mcv[1].ColSpan = (uint)botSpanData.ColSpan;
                    mcv[1].RowSpan = (uint)botSpanData.RowSpan;

                    // Both pieces are keyed by their own cell objects; the original cell's entry
                    // is not carried over.
                    oldSpanData[mcv[0]] = topSpanData;
                    oldSpanData[mcv[1]] = botSpanData;

                    // The first span broken without a row split shortens the row to the cut height
                    // and inserts an empty row below with matching flag and height entries. That
                    // new row receives every other cell of the row. This happens once per call
                    // because brokeMergedCells is then true.
                    if (!wasSplit && !brokeMergedCells)
                    {
                        brokeMergedCells = true;
                        _rowHeights[row] = splitCellWidth;
                        InitializeCellFlagEntry(row);
                        AddRowHeightEntry(row + 1, 0.0);
                        _layoutData.Insert(row + 1, new PdfFlowTableRow());

                        for (int c = 0; c < _layoutData[row].Cells.Count; c++)
                        {
                            if (_layoutData[row].Cells[c] != spanData.Cell)
                            {
                                _layoutData[row + 1].Cells.Add(_layoutData[row].Cells[c]);
                            }
                        }
                    }

                    // Gives continuing spans anchors in the row below before the bottom pieces are
                    // placed.
                    RemoveCellFlags(row);

                    // Scans the row below, counting cell positions for free and anchor columns,
                    // and inserts the bottom piece at the position of the anchor whose order
                    // matches mcvIndex, padding with nulls when the cell list is shorter.
                    Byte[] _splitRowCellFlags = _flagData[row + 1];

                    int cellPosition = -1;
                    int spanCount = 0;

                    for (int cols = 0; cols < _splitRowCellFlags.Length; cols++)
                    {
                        if (_splitRowCellFlags[cols] == 2)
                        {
                            cellPosition++;
                            spanCount++;

                            if (mcvIndex == spanCount - 1)
                            {
                                while (cellPosition > _layoutData[row + 1].Cells.Count)
                                {
                                    _layoutData[row + 1].Cells.Add(null);
                                }
                                _layoutData[row + 1].Cells.Insert(cellPosition, botSpanData.Cell);
                            }
                        }

                        if (_splitRowCellFlags[cols] == 0)
                        {
                            cellPosition++;
                        }
                    }

                    // The top piece replaces the original cell in the span's first row. If that
                    // row lies above the break row, the row in _layoutData is first replaced by
                    // its CreateForMeasure result and the change is made there.
                    if (spanData.Row == row)
                    {
                        int pos = _layoutData[row].Cells.IndexOf(spanData.Cell);
                        _layoutData[row].Cells[pos] = topSpanData.Cell;
                    }
                    else
                    {
                        PdfFlowTableRow mrr = _layoutData[spanData.Row].CreateForMeasure();
                        int mrrpos = _layoutData[spanData.Row].Cells.IndexOf(spanData.Cell);
                        _layoutData[spanData.Row] = mrr;
                        mrr.Cells[mrrpos] = topSpanData.Cell;
                    }
                }
            }

            // A row was inserted without a row split, so spans starting below it move down. They
            // are the same SpanData objects held in the new map, so the shift carries over.
            if (!wasSplit && brokeMergedCells)
            {
                foreach (KeyValuePair<PdfFlowTableCell, SpanData> kvp in _spanData)
                {
                    SpanData spanData = kvp.Value;
                    if (spanData.Row > row)
                    {
                        spanData.Row++;
                    }
                }
            }

            // The rebuilt map replaces the old one for the rest of the layout and for drawing.
            _spanData = oldSpanData;

            return brokeMergedCells;
        }

        /// <summary>
        /// Maps a grid position in _layoutData to the cell drawn there. A span anchor returns its
        /// cell, and a position covered by a span returns null.
        /// </summary>
        private PdfFlowTableCell FindCell(int rowIndex, int columnIndex)
        {
            // Span positions are resolved first, since the flag-based count below would map
            // covered columns to a neighbouring cell.
            foreach (KeyValuePair<PdfFlowTableCell, SpanData> spanData in _spanData)
            {
                if (rowIndex >= spanData.Value.Row)
                {
                    if (rowIndex < spanData.Value.Row + spanData.Value.RowSpan)
                    {
                        if (columnIndex >= spanData.Value.Col)
                        {
                            if (columnIndex < spanData.Value.Col + spanData.Value.ColSpan)
                            {
                                if (rowIndex == spanData.Value.Row && columnIndex == spanData.Value.Col)
                                {
                                    return spanData.Key;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }
                    }
                }
            }

            // Otherwise the cell index is the number of non-covered columns up to the column,
            // minus one. With flags [2,1,0], column 2 maps to cell 1. Out-of-range positions, and
            // columns past the row's cell list, give null.
            if (rowIndex < _layoutData.Count && columnIndex < _columns.Length)
            {
                int cellPosition = -1;

                for (int i = 0; i <= columnIndex; i++)
                {
                    if (_flagData[rowIndex][i] != 1)
                    {
                        cellPosition++;
                    }
                }

                if (cellPosition >= 0)
                {
                    if (cellPosition < _layoutData[rowIndex].Cells.Count)
                    {
                        return _layoutData[rowIndex].Cells[cellPosition];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Inverse of the column mapping: returns the column of a cell, counting free and anchor
        /// columns in its row, or -1 when the row has fewer such columns. The cell's Row has to be
        /// an entry of _layoutData.
        /// </summary>
        internal int FindCellCol(PdfFlowTableCell cell)
        {
            int rowIndex = _layoutData.IndexOf(cell.Row);
            int cellPosition = cell.Row.Cells.IndexOf(cell);

            int colPosition = -1;
            int colIndex = -1;
            for (int i = 0; i < _columns.Length; i++)
            {
                if (_flagData[rowIndex][i] == 2 || _flagData[rowIndex][i] == 0)
                {
                    colPosition++;
                    if (colPosition == cellPosition)
                    {
                        colIndex = i;
                        break;
                    }
                }
            }
            if (colPosition != cellPosition)
            {
                colIndex = -1;
            }
            return colIndex;
        }

        /// <summary>
        /// Splits a layout row at height. It returns the top and bottom rows when at least one cell
        /// truly divides, or null and the original row otherwise. Spanned cells are not divided
        /// here.
        /// </summary>
        internal PdfFlowTableRow[] SplitRow(PdfFlowTableRow row, Double height)
        {
            PdfFlowTableRow row1 = new PdfFlowTableRow();
            PdfFlowTableRow row2 = new PdfFlowTableRow();

            row1.Background = row2.Background = row.Background;

            // The row index is taken from the working list of the row's table; the flags and span
            // lookups below depend on that index.
            int rowIndex = row.Table._layoutData.IndexOf(row);
            bool splitRow = false;
            for (int c = 0; c < _columns.Length; c++)
            {
                PdfFlowTableCell cell = FindCell(rowIndex, c);

                if (cell != null)
                {
                    SpanData sd = null;
                    // Each cell uses its column width, or the span width when it anchors a span.
                    Double cellWidth = _calculatedColumnWidths[c];

                    if (_spanData.ContainsKey(cell))
                    {
                        sd = _spanData[cell];
                        cellWidth = sd.Width;
                    }

                    // cpos is the cell's index in the layout row and is used to read row.Cells, so
                    // row is expected to be that layout row.
                    int cpos = _layoutData[rowIndex].Cells.IndexOf(cell);

                    PdfFlowTableCell[] splitCell = null;

                    // Only ordinary cells are split at the height. A span anchor gets an empty
                    // pair, and MoveRowDownSplitOrEnlargeCells cuts the span.
                    if (row.Cells[cpos] != null && sd == null)
                    {
                        splitCell = row.Cells[cpos].SplitCell((Double)cellWidth, height);
                    }
                    else
                    {
                        splitCell = new PdfFlowTableCell[2];
                    }

                    if (splitCell[0] != null)
                    {
                        // The row counts as split only when some cell produced a top piece without
                        // IsRowSpaned.
                        splitRow = splitRow || !splitCell[0].IsRowSpaned;
                    }

                    // A span anchor stays whole in the top row, and nothing is added for it to the
                    // bottom row.
                    if (sd != null)
                    {
                        splitCell[0] = sd.Cell;
                    }

                    // A null top piece is still added, so the cell positions in the top row line
                    // up with its columns.
                    row1.Cells.Add(splitCell[0]);

                    if (sd == null)
                    {
                        row2.Cells.Add(splitCell[1]);
                    }
                }
            }

            PdfFlowTableRow[] splittedRow = new PdfFlowTableRow[2];

            if (splitRow)
            {
                splittedRow[0] = row1;
                // Bottom borders of the top row's cells are cleared, so no rule is drawn at the
                // break.
                for (int i = 0; i < row1.Cells.Count; i++)
                {
                    if (row1.Cells[i] != null)
                    {
                        if (row1.Cells[i].Borders != null)
                        {
                            if (row1.Cells[i].Borders.Bottom != null)
                            {
                                row1.Cells[i].Borders.Bottom = null;
                                row1.Cells[i].Borders.IsBottomBorderOverriden = false;
                            }
                        }
                    }
                }
                splittedRow[1] = row2;
                // Top borders of the bottom row's cells are cleared for the same reason.
                for (int i = 0; i < row2.Cells.Count; i++)
                {
                    if (row2.Cells[i] != null)
                    {
                        if (row2.Cells[i].Borders != null)
                        {
                            if (row2.Cells[i].Borders.Top != null)
                            {
                                row2.Cells[i].Borders.Top = null;
                                row2.Cells[i].Borders.IsTopBorderOverriden = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // No cell divided: the original row is returned as the part that moves on, with
                // each non-null cell's Row pointed at it.
                splittedRow[0] = null;
                splittedRow[1] = row;
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    if (row.Cells[i] != null)
                    {
                        row.Cells[i].Row = row;
                    }
                }
            }

            return splittedRow;
        }

        #endregion _layoutData routines

        internal override void AddStructureElements(PdfStructureElement parent)
        {
            // The Table element is created once and reused, so repeated calls and both split
            // pieces, which receive it in SplitContent, refer to one element. It is appended to
            // the given parent on every call.
            if (structureElement == null)
            {
                structureElement = new PdfStructureElement("Table");
            }

            parent.AppendChild(structureElement);

            // Header rows append their own elements under the table, and their non-null cells are
            // tagged TH.
            for (int i = 0; i < _headerRows.Rows.Count; i++)
            {
                _headerRows.Rows[i].AppendStructureElement(structureElement);

                for (int j = 0; j < _headerRows.Rows[i].Cells.Count; j++)
                {
                    if (_headerRows.Rows[i].Cells[j] != null)
                    {
                        _headerRows.Rows[i].Cells[j].AddCellStructureElement(_headerRows.Rows[i].StructureElement, new PdfStructureElement("TH"));
                    }
                }
            }

            // Body rows follow the header rows, and their non-null cells are tagged TD.
            for (int i = 0; i < _tableRows.Count; i++)
            {
                _tableRows[i].AppendStructureElement(structureElement);

                for (int j = 0; j < _tableRows[i].Cells.Count; j++)
                {
                    if (_tableRows[i].Cells[j] != null)
                    {
                        _tableRows[i].Cells[j].AddCellStructureElement(_tableRows[i].StructureElement, new PdfStructureElement("TD"));
                    }
                }
            }
        }

        /// <summary>
        /// A span in layout coordinates: anchor Row and Col, clipped RowSpan and ColSpan, Width as
        /// the sum of its column widths, and Height as its total height for drawing.
        /// </summary>
        private class SpanData
        {
            internal PdfFlowTableCell Cell;
            internal int Row;
            internal int Col;
            internal int RowSpan;
            internal int ColSpan;
            internal Double Width;
            internal Double Height;
        }

        /// <summary>
        /// Orders spans by anchor column only; spans in the same column compare equal.
        /// </summary>
        private class SpanDataComparer : IComparer<SpanData>
        {
            public int Compare(SpanData x, SpanData y)
            {
                if (x.Col < y.Col)
                {
                    return -1;
                }
                if (x.Col > y.Col)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
