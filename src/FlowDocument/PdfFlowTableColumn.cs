using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the column in a PDF flow document table.
    /// </summary>
    public class PdfFlowTableColumn
    {
        private double _width;
        /// <summary>
        /// All columns of one table are expected to agree on this flag.
        /// </summary>
        private bool _widthIsRelativeToTable;
        private PdfGraphicAlign _horizontalAlign;
        private PdfGraphicAlign _verticalAlign;
        private PdfBrush _background;
        /// <summary>
        /// Initializes a new PdfFlowTableColumn instance with default width which will be equal to AvailableWidth / ColumnCount.
        /// </summary>
        public PdfFlowTableColumn() : this(0)
        {
        }
        /// <summary>
        /// Initializes a new PdfFlowTableColumn instance using the specified PdfFlowTableColumn instance.
        /// </summary>
        /// <param name="source">The PdfFlowTableColumn instance from which to initialize the new instance.</param>
        public PdfFlowTableColumn(PdfFlowTableColumn source)
        {
            // The brush reference is copied, so both columns share one brush. A null source throws
            // NullReferenceException.
            this._width = source._width;
            this._widthIsRelativeToTable = source._widthIsRelativeToTable;
            this._horizontalAlign = source._horizontalAlign;
            this._verticalAlign = source._verticalAlign;
            this._background = source._background;
        }
        /// <summary>
        /// Initializes a new PdfFlowTableColumn instance with specified width.
        /// </summary>
        /// <param name="width">The width of the column. Columns in a same table have to be either all absolute or all relative to the table.</param>
        public PdfFlowTableColumn(double width) : this(width, false)
        {
        }
        /// <summary>
        /// Initializes a new PdfFlowTableColumn instance with specified width and widthIsRelativeToTable.
        /// </summary>
        /// <param name="width">The width of the column. Columns in a same table have to be either all absolute or all relative to the table.</param>
        /// <param name="widthIsRelativeToTable">Specifies whether width is relative to the table.</param>
        public PdfFlowTableColumn(double width, bool widthIsRelativeToTable) : this(width, PdfGraphicAlign.Near, PdfGraphicAlign.Near, null)
        {
            // The chained constructor sets the flag to false, so it must be set again here, after
            // chaining.
            this._widthIsRelativeToTable = widthIsRelativeToTable;
        }
        /// <summary>
        /// Initializes a new PdfFlowTableColumn instance with specified width, horizontalAlign, verticalAlign and background.
        /// </summary>
        /// <param name="width">The width of the column.</param>
        /// <param name="horizontalAlign">The column's horizontal align.</param>
        /// <param name="verticalAlign">The column's vertical align.</param>
        /// <param name="background">The column's background.</param>
        public PdfFlowTableColumn(double width, PdfGraphicAlign horizontalAlign, PdfGraphicAlign verticalAlign, PdfBrush background)
        {
            // The parameterless constructor passes 0 here.
            this._width = width;
            this._widthIsRelativeToTable = false;
            this._horizontalAlign = horizontalAlign;
            this._verticalAlign = verticalAlign;
            this._background = background;
        }
        /// <summary>
        /// Gets or sets the width of the column.
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // The value is not validated.
                _width = value;
            }
        }
        /// <summary>
        /// Gets or sets whether the width of the column is relative to the table.
        /// </summary>
        public bool WidthIsRelativeToTable
        {
            get
            {
                return _widthIsRelativeToTable;
            }
            set
            {
                _widthIsRelativeToTable = value;
            }
        }
        /// <summary>
        /// Gets or sets the column's horizontal align.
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
            }
        }
        /// <summary>
        /// Gets or sets the column's vertical align.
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
            }
        }
        /// <summary>
        /// Gets or sets the column's background.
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
    }
}
