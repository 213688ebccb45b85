using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
  /// <summary>
  /// Represents a strongly-typed collection of PdfFlowTableRow objects.
  /// </summary>
  public class PdfFlowTableRowCollection : Collection<PdfFlowTableRow>
  {
    //private fields
    private PdfFlowTableContent _table;

    internal PdfFlowTableRowCollection(PdfFlowTableContent table)
    {
      _table = table;
    }

    /// <summary>
    /// Inserts a row into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which value should be inserted.</param>
    /// <param name="newItem">New item to insert.</param>
    protected override void InsertItem(int index, PdfFlowTableRow newItem)
    {
      // Every row that enters the collection is bound to the owning table, including rows added
      // through Add.
      newItem.Table = _table;
      base.InsertItem(index, newItem);
    }

    /// <summary>
    /// Sets a row at the specified index in the collection.
    /// </summary>
    /// <param name="index">The zero-based index of the element.</param>
    /// <param name="newItem">The new value for the row.</param>
    protected override void SetItem(int index, PdfFlowTableRow newItem)
    {
      newItem.Table = _table;
      base.SetItem(index, newItem);
    }

    /// <summary>
    /// Removes the row at a specified index. 
    /// </summary>
    /// <param name="index">The zero-based index of the element to remove.</param>
    protected override void RemoveItem(int index)
    {
      // Detaches the row before removing it, so its MinHeight no longer falls back to the table's
      // value.
      this[index].Table = null;
      base.RemoveItem(index);
    }

    /// <summary>
    /// Removes all items from the collection.
    /// </summary>
    protected override void ClearItems()
    {
      // Rows removed by Clear keep their Table reference.
      base.ClearItems();
    }

    /// <summary>
    /// Adds an empty row and returns it.
    /// </summary>
    /// <returns>Added row.</returns>
    public PdfFlowTableRow Add()
    {
      // Setting Table here is repeated by InsertItem when the row is added.
      PdfFlowTableRow addedRow = new PdfFlowTableRow();
      addedRow.Table = _table;
      base.Add(addedRow);

      return addedRow;
    }

    /// <summary>
    /// Adds a row with specified cell values and returns it.
    /// </summary>
    /// <param name="cellContents">Cell values.</param>
    /// <returns>Added row.</returns>
    public PdfFlowTableRow AddRowWithCells(params object[] cellContents)
    {
      PdfFlowTableRow addedRow = this.Add();

      if (cellContents != null)
      {
        // DefaultCell decides whether values go through the table's CreateCell, so they pick up
        // the default cell's formatting.
        bool isStringCell = _table.DefaultCell is PdfFlowTableStringCell;
        bool isImageCell = _table.DefaultCell is PdfFlowTableImageCell;
        bool isFormXObjectCell = _table.DefaultCell is PdfFlowTableFormXObjectCell;

        for (int i = 0; i < cellContents.Length; i++)
        {
          // A null value becomes an empty string cell, so the column positions are kept. This is
          // unlike the row constructor, which skips nulls.
          if (cellContents[i] == null)
          {
            addedRow.Cells.Add(new PdfFlowTableStringCell());
          }
          else if (cellContents[i] is Graphics.PdfImage)
          {
            // Images go through CreateCell only when the default cell is an image cell. Otherwise
            // a plain image cell is created.
            if (isImageCell)
            {
              addedRow.Cells.Add(_table.CreateCell(cellContents[i]));
            }
            else
            {
              addedRow.Cells.Add(new PdfFlowTableImageCell(cellContents[i] as Graphics.PdfImage));
            }
          }
          else if (cellContents[i] is Graphics.PdfFormXObject)
          {
            if (isFormXObjectCell)
            {
              addedRow.Cells.Add(_table.CreateCell(cellContents[i]));
            }
            else
            {
              addedRow.Cells.Add(new PdfFlowTableFormXObjectCell(cellContents[i] as Graphics.PdfFormXObject));
            }
          }
          else if (cellContents[i] is PdfFlowTableCell)
          {
            // A ready-made cell is added as it is, without being copied.
            addedRow.Cells.Add(cellContents[i] as PdfFlowTableCell);
          }
          else if (cellContents[i] is PdfFlowContent)
          {
            // Any other flow content is wrapped in a composite cell.
            PdfFlowTableCompositeCell compositeCell = new PdfFlowTableCompositeCell();
            compositeCell.Content.Add(cellContents[i] as PdfFlowContent);

            addedRow.Cells.Add(compositeCell);
          }
          else if (isStringCell)
          {
            addedRow.Cells.Add(_table.CreateCell(cellContents[i]));
          }
          else
          {
            // Any other value becomes a string cell through ToString.
            addedRow.Cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
          }
        }
      }

      return addedRow;
    }
  }
}
