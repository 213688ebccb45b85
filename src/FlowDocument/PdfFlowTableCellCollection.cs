using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the collection of cells in a PDF document.
    /// </summary>
    public class PdfFlowTableCellCollection : Collection<PdfFlowTableCell>
    {
        /// <summary>
        /// The row assigned as Row to every cell placed in this collection.
        /// </summary>
        private PdfFlowTableRow _row;

        internal PdfFlowTableCellCollection(PdfFlowTableRow row)
        {
            this._row = row;
        }

        #region Protected Methods

        /// <summary>
        /// Inserts an item into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, PdfFlowTableCell newItem)
        {
            // Null items are accepted and stay without a row.
            if (newItem != null)
                newItem.Row = _row;

            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Replaces the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to be replaced.</param>
        /// <param name="newItem">The new value for the item at the specified index.</param>
        protected override void SetItem(int index, PdfFlowTableCell newItem)
        {
            newItem.Row = _row;
            base.SetItem(index, newItem);
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to be removed.</param>
        protected override void RemoveItem(int index)
        {
            // The cell is detached so it no longer resolves borders, background or alignment
            // through this row's table.
            base[index].Row = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }

        #endregion
    }

}
