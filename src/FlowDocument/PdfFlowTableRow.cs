using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;


namespace Mivoza.Pdf.FlowDocument
{
  /// <summary>
  /// Represents a row in a flow table.
  /// </summary>
  public class PdfFlowTableRow
  {
    //private fields
    PdfFlowTableContent _table;
    /// <summary>
    /// The collection holds a reference back to this row.
    /// </summary>
    PdfFlowTableCellCollection _cells;
    PdfBrush _background;
    double _minHeight;
    bool _rowSplit;
    protected PdfStructureElement structureElement;

    /// <summary>
    /// Initializes a new instance of the PdfFlowTableRow class.
    /// </summary>
    public PdfFlowTableRow()
    {
      _cells = new PdfFlowTableCellCollection(this);
      // Rows may be split across pages by default.
      _rowSplit = true;
    }

    /// <summary>
    /// Initializes a new instance of the PdfFlowTableRow class with specified cell values.
    /// </summary>
    /// <param name="cellContents">Optional cell values.</param>
    public PdfFlowTableRow(params object[] cellContents) :
      this()
    {
      if (cellContents != null)
      {
        // Null values are skipped rather than becoming empty cells, so later values move left into
        // their columns.
        for (int i = 0; i < cellContents.Length; i++)
        {
          if (cellContents[i] != null)
          {
            // Every value becomes a string cell through ToString, whatever its type.
            _cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the table logical structure element.
    /// </summary>
    /// <value>
    /// The logical structure element.
    /// </value>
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

    /// <summary>
    /// True if any non-null cell has dynamic content. Null cells are ignored.
    /// </summary>
    internal bool HasDynamicCells
    {
      get
      {
        bool hasDynamicContent = false;

        for (int i = 0; i < _cells.Count; i++)
        {
          if (_cells[i] != null)
          {
            hasDynamicContent = hasDynamicContent || _cells[i].HasDynamicContent;
          }
        }

        return hasDynamicContent;
      }
    }

    /// <summary>
    /// Gets the table that contains this row.
    /// </summary>
    /// <value>
    /// The table contains this row.
    /// </value>
    public PdfFlowTableContent Table
    {
      get
      {
        return _table;
      }

      internal set
      {
        _table = value;
      }
    }

    /// <summary>
    /// Gets the cells of this row.
    /// </summary>
    /// <value>
    /// The cells of this row.
    /// </value>
    public PdfFlowTableCellCollection Cells
    {
      get
      {
        return _cells;
      }
    }

    /// <summary>
    /// Gets or sets the row background.
    /// </summary>
    /// <value>
    /// The row background.
    /// </value>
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
    /// Gets or sets the row's min height in points.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">The min height is negative number.</exception>
    /// <remarks>
    /// If value is set to zero, if table is not null the table's MinRowHeight will be used, othrwise zero value.
    /// </remarks>
    public double MinHeight
    {
      get
      {
        // A zero value falls back to the table's MinRowHeight, or to zero when the row has no
        // table.
        if (_minHeight > 0.0)
        {
          return _minHeight;
        }

        if (_table != null)
        {
          return _table.MinRowHeight;
        }

        return _minHeight;
      }

      set
      {
        // Zero is accepted and means the table default is used.
        if (value < 0)
        {
          throw new ArgumentOutOfRangeException("MinHeight");
        }

        _minHeight = value;
      }
    }

    /// <summary>
    /// Gets or sets the value indicating whether this row can be split across pages.
    /// </summary>
    /// <value>
    /// True if row can be split, false otherwise.
    /// </value>
    public bool EnableRowSplit
    {
      get
      {
        return _rowSplit;
      }
      set
      {
        _rowSplit = value;
      }
    }

    /// <summary>
    /// Makes a copy for measuring that has no table. A row with no minimum height of its own
    /// therefore measures with zero, not with the table default.
    /// </summary>
    internal virtual PdfFlowTableRow CreateForMeasure()
    {
      PdfFlowTableRow row = new PdfFlowTableRow();
      row.EnableRowSplit = _rowSplit;
      row.MinHeight = _minHeight;
      row.Background = _background;

      for (int i = 0; i < _cells.Count; i++)
      {
        // Null cells are kept as nulls so that column positions stay the same.
        if (_cells[i] != null)
        {
          row.Cells.Add(_cells[i].ShallowClone());
        }
        else
        {
          row.Cells.Add(null);
        }
      }

      return row;
    }

    /// <summary>
    /// Creates a TR element when needed and attaches it to the parent.
    /// </summary>
    internal void AppendStructureElement(PdfStructureElement parentElement)
    {
      if (this.structureElement == null)
      {
        this.structureElement = new PdfStructureElement("TR");
      }

      // Each call appends again, so the element is added once for every call.
      parentElement.AppendChild(this.structureElement);
    }
    
  }

}
