using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Provides information for the PdfFlowTableCellDraw event.
    /// </summary>
    public class PdfFlowTableCellDrawEventArgs : EventArgs
    {
        PdfPage _page;
        PdfFlowTableCell _cell;
        /// <summary>
        /// Not set by the constructor; it holds its default until the drawing code assigns it.
        /// </summary>
        PdfVisualRectangle _cellBounds;

        /// <summary>
        /// Internal constructor: only the library creates these arguments.
        /// </summary>
        internal PdfFlowTableCellDrawEventArgs(PdfPage page, PdfFlowTableCell cell)
        {
            this._page = page;
            this._cell = cell;
        }

        /// <summary>
        /// Gets the page.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return _page;
            }
        }

        /// <summary>
        /// Gets the cell.
        /// </summary>
        public PdfFlowTableCell Cell
        {
            get
            {
                return _cell;
            }
        }

        /// <summary>
        /// Gets the cell bounds.
        /// </summary>
        public PdfVisualRectangle CellBounds
        {
            get
            {
                return _cellBounds;
            }
            internal set
            {
                _cellBounds = value;
            }
        }
    }
}
