/*
 * Lays out a single form XObject inside a flow table cell: it sizes the XObject to the cell width,
 * reports the resulting cell height, splits the cell at a page break, and draws it with
 * background, borders, alignment and tagged-structure data. GetCellHeight has to run before
 * DrawCellContent, because measuring fills the cached drawing size that the draw step uses for
 * position and scale. CalculateCurrentSize and GetCellHeight each cache on the last width they
 * saw, so repeated calls with the same width do no work. Cells made by SplitCell and the copy
 * constructor reference the same XObject.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
  /// <summary>
  /// Represents a form XObject cell in a table.
  /// </summary>
  public class PdfFlowTableFormXObjectCell : PdfFlowTableCell
  {
    //private fields
    private PdfFormXObject _content;
    /// <summary>
    /// Requested width in points. Zero means the width comes from the XObject's aspect ratio or
    /// from the available width.
    /// </summary>
    private double _width;
    private double _height;
    /// <summary>
    /// Size the XObject is drawn at. CalculateCurrentSize computes it and DrawCellContent reads it
    /// for positioning and scaling.
    /// </summary>
    private PdfSize _currentSize;
    /// <summary>
    /// Cell width that _currentSize was last computed for. It starts at zero.
    /// </summary>
    private double _sizeWidth;

    /// <summary>
    /// Initializes a new instance of the <see cref="PdfFlowTableFormXObjectCell"/> class.
    /// </summary>
    public PdfFlowTableFormXObjectCell()
      :this((PdfFormXObject)null)
    {
      
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PdfFlowTableFormXObjectCell"/> class with specified form XObject.
    /// </summary>
    /// <param name="content">The form XObject to draw in this cell.</param>
    public PdfFlowTableFormXObjectCell(PdfFormXObject content)
    {
      _content = content;
      _currentSize = new PdfSize();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PdfFlowTableFormXObjectCell"/> class with the specified item.
    /// </summary>
    /// <param name="source">The source from which to copy.</param>
    public PdfFlowTableFormXObjectCell(PdfFlowTableFormXObjectCell source)
    {
      // Copies the content reference, requested size, background, margins, borders, alignment and
      // spans. The structure element is not copied, so SplitCell assigns it on the copies itself.
      _content = source._content;
      _width = source._width;
      _height = source._height;

      this.Background = source.Background;

      // A separate margins object lets SplitCell zero one edge of the copy without changing the
      // source cell.
      this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

      // Without borders on the source, IsBorderOverriden keeps its default value.
      if (source.Borders != null)
      {
        this.Borders = new PdfFlowContentBorders(source.Borders);
        this.IsBorderOverriden = source.IsBorderOverriden;
      }

      this.HorizontalAlign = source.HorizontalAlign;
      // The alignment values are copied, but the override flags on the copy are reset to false.
      this.IsHorizontalAlignOverriden = false;
      this.VerticalAlign = source.VerticalAlign;
      this.IsVerticalAlignOverriden = false;
      // The measured size starts empty, so the copy draws at whatever its own CalculateCurrentSize
      // call produces.
      _currentSize = new PdfSize();

      this.ColSpan = source.ColSpan;
      this.RowSpan = source.RowSpan;
    }
    
    /// <summary>
    /// Always returns false for this cell type.
    /// </summary>
    internal override bool HasDynamicContent
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Gets or sets the form XObject content.
    /// </summary>
    /// <value>
    /// The content.
    /// </value>
    public PdfFormXObject Content
    {
      get
      {
        return _content;
      }

      set
      {
        _content = value;
      }
    }

    /// <summary>
    /// Gets or sets the form XObject width. 
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Value is negative.</exception>
    /// <remarks>If set to zero, original form XObject width is used.</remarks>
    public double FormXObjectWidth
    {  
      get 
      {
        return _width;
      }
      set
      {
        if (value < 0.0)
        {
          throw new ArgumentOutOfRangeException("FormXObjectWidth"); 
        }

        _width = value;
      } 
    }

    /// <summary>
    /// Gets or sets the form XObject height.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Value is negative.</exception>
    /// <remarks>If set to zero, original form XObject height is used. If FormXObjectWidth is set also, original form XObject ratio is ignored.</remarks>
    public double FormXObjectHeight
    {
      get
      {
        return _height;
      }
      set
      {
        if (value < 0.0)
        {
          throw new ArgumentOutOfRangeException("FormXObjectHeight");
        }

        _height = value;
      }
    }

    /// <summary>
    /// Fits the XObject into the width left after both inner margins and both border half-widths.
    /// Example: a width of 200 with margins of 5 and half-widths of 0.5 on each side leaves 189. A
    /// 100x50 XObject (ratio 2) with no size set becomes 189x94.5. With only FormXObjectWidth 300
    /// it is clamped to 189x94.5. With only FormXObjectHeight 120 it is first 240x120 and then
    /// shrinks to 189x94.5.
    /// </summary>
    private void CalculateCurrentSize(double width, double leftPadding, double rightPadding)
    {
      if (width != _sizeWidth)
      {
        _sizeWidth = width;
        double actualWidth = width - this.InnerMargins.Left - this.InnerMargins.Right - leftPadding - rightPadding;

        // With both dimensions given, the ratio is ignored. Only the width is clamped, and the
        // height is kept even if it no longer matches the clamped width.
        if ((_width > 0.0) && (_height > 0.0))
        {
          _currentSize = new PdfSize(_width > actualWidth ? actualWidth : _width, _height);
        }
        else if (_content != null)
        {
          // This branch runs only when at least one dimension is zero. With no content and no full
          // size given, _currentSize keeps its previous value.
          double ratio = _content.Width / _content.Height;

          if (_width > 0.0)
          {
            _currentSize = new PdfSize(_width > actualWidth ? actualWidth : _width, 0.0);
            _currentSize.Height = _currentSize.Width / ratio;
          }
          else if (_height > 0.0)
          {
            _currentSize = new PdfSize(_height * ratio, _height);

            if (_currentSize.Width > actualWidth)
            {
              _currentSize.Width = actualWidth;
              _currentSize.Height = _currentSize.Width / ratio;
            }
          }
          else
          {
            // With neither dimension set, the XObject fills the available width and its height
            // follows the ratio.
            _currentSize = new PdfSize(actualWidth, actualWidth / ratio);
          }
        }
      }
    }

    internal override PdfFlowTableCell ShallowClone()
    {
      return new PdfFlowTableFormXObjectCell(this);
    }

    /// <summary>
    /// Produces a cell with the same styling and spans but nothing to draw, so only its background
    /// and borders appear.
    /// </summary>
    internal override PdfFlowTableCell CreateEmptyCopy()
    {
      PdfFlowTableFormXObjectCell cell = ShallowClone() as PdfFlowTableFormXObjectCell;
      cell._content = null;

      return cell;
    }

    /// <summary>
    /// The height is the fitted XObject height plus the top and bottom inner margins and half of
    /// the top and bottom pen widths. It is cached in base-class fields and reused while the same
    /// width is requested.
    /// </summary>
    internal override double GetCellHeight(double width)
    {
      //measure content starts
      if (widthForCellHeight != width)
      {
        //set current width
        widthForCellHeight = width;
        cellHeight = 0.0;

        PdfPen leftBorder = GetLeftBorderPen();
        // Only half of each pen width is counted inside the cell. A missing pen contributes zero.
        double leftBorderHalfWidth = leftBorder != null ? leftBorder.Width / 2.0 : 0.0;

        PdfPen topBorder = GetTopBorderPen();
        double topBorderHalfWidth = topBorder != null ? topBorder.Width / 2.0 : 0.0;

        PdfPen rightBorder = GetRightBorderPen();
        double rightBorderHalfWidth = rightBorder != null ? rightBorder.Width / 2.0 : 0.0;

        PdfPen bottomBorder = GetBottomBorderPen();
        double bottomBorderHalfWidth = bottomBorder != null ? bottomBorder.Width / 2.0 : 0.0;


        //calculate current size based on available width
        this.CalculateCurrentSize(width, leftBorderHalfWidth, rightBorderHalfWidth);

        //calculate cell height
        cellHeight = _currentSize.Height + this.InnerMargins.Top + this.InnerMargins.Bottom + topBorderHalfWidth + bottomBorderHalfWidth;

        //measure content ends
      }

      return cellHeight;
    }

    /// <summary>
    /// Returns two cells for a page break: the first for the space that is available, the second
    /// for the continuation. The XObject is never divided; it goes whole to one part, and the other
    /// part is an empty copy marked as row-spanned.
    /// </summary>
    internal override PdfFlowTableCell[] SplitCell(double width, double height)
    {
      PdfFlowTableFormXObjectCell leftCell = null;
      PdfFlowTableFormXObjectCell rightCell = this;

      // If the whole cell fits in the given height, the first part keeps the XObject and the
      // second is empty.
      if (GetCellHeight(width) < height)
      {
        leftCell = new PdfFlowTableFormXObjectCell(this);
        // The edge where the two parts meet gets no margin: the bottom of the first part and the
        // top of the second.
        leftCell.InnerMargins.Bottom = 0.0;
        leftCell.ColSpan = this.ColSpan;
        leftCell.RowSpan = this.RowSpan;

        rightCell = new PdfFlowTableFormXObjectCell(this);
        rightCell._content = null;
        rightCell.InnerMargins.Top = 0.0;
        rightCell.ColSpan = this.ColSpan;
        rightCell.RowSpan = this.RowSpan;
        //set spaned cell to indicate this cell is spaning multiple table rows
        rightCell.IsRowSpaned = true;
      }
      else
      {
        // When the cell does not fit, the first part is left empty, so the XObject moves whole to
        // the continuation.
        leftCell = new PdfFlowTableFormXObjectCell(this);
        leftCell._content = null;
        leftCell.InnerMargins.Bottom = 0.0;
        leftCell.ColSpan = this.ColSpan;
        leftCell.RowSpan = this.RowSpan;
        //set spanned cell to indicate this cell is spaning multiple table rows
        leftCell.IsRowSpaned = true;

        rightCell = new PdfFlowTableFormXObjectCell(this);
        rightCell.InnerMargins.Top = 0.0;
        rightCell.ColSpan = this.ColSpan;
        rightCell.RowSpan = this.RowSpan;
      }

      if (leftCell != null)
      {
        // Both parts stay attached to the original cell's structure element.
        leftCell.StructureElement = structureElement;
      }

      if (rightCell != null)
      {
        rightCell.StructureElement = structureElement;
      }

      return new PdfFlowTableCell[] {leftCell, rightCell};
    }

    /// <summary>
    /// Draws the background and borders over the full cell rectangle, then places the XObject at
    /// _currentSize. That size must already have been computed by GetCellHeight for this width.
    /// </summary>
    internal override void DrawCellContent(PdfGraphics graphics, int rowIndex, double left, double top, double width, double height)
    {
      DrawBackground(graphics, rowIndex, left, top, width, height);

      PdfPen leftBorder = GetLeftBorderPen();
      double leftBorderHalfWidth = leftBorder != null ? leftBorder.Width / 2.0 : 0.0;

      PdfPen topBorder = GetTopBorderPen();
      double topBorderHalfWidth = topBorder != null ? topBorder.Width / 2.0 : 0.0;

      PdfPen rightBorder = GetRightBorderPen();
      double rightBorderHalfWidth = rightBorder != null ? rightBorder.Width / 2.0 : 0.0;

      PdfPen bottomBorder = GetBottomBorderPen();
      double bottomBorderHalfWidth = bottomBorder != null ? bottomBorder.Width / 2.0 : 0.0;

      DrawBorders(graphics, topBorder, rightBorder, bottomBorder, leftBorder, left, top, width, height);

      //draw form XObject

      if (_content != null)
      {
        // Default (near) position: the top-left corner sits just inside the inner margins and
        // border half-widths.
        double x = left + this.InnerMargins.Left + leftBorderHalfWidth;
        double y = top + this.InnerMargins.Top + topBorderHalfWidth;

        //alignment first

        switch (GetHorizontalAlign(rowIndex))
        {
          case PdfGraphicAlign.Center:
            {
              // Centering uses the whole cell width and ignores margins and borders.
              x = left + width / 2.0 - _currentSize.Width / 2.0;
              break;
            }

          case PdfGraphicAlign.Far:
            {
              // Far alignment puts the right edge against the right margin plus the right border
              // half-width.
              x = left + width - this.InnerMargins.Right - rightBorderHalfWidth - _currentSize.Width;
              break;
            }
        }

        switch (GetVerticalAlign(rowIndex))
        {
          case PdfGraphicAlign.Center:
            {
              // Vertical centering uses the full cell height and ignores margins and borders.
              y = top + height / 2.0 - _currentSize.Height / 2.0;
              break;
            }

          case PdfGraphicAlign.Far:
            {
              y = top + height - this.InnerMargins.Bottom - bottomBorderHalfWidth - _currentSize.Height;
              break;
            }
        }

        // When the cell is tagged, the XObject's own structure element is reused if it has one.
        // Otherwise a Figure element is created and opened around the drawing.
        PdfStructureElement structElem = null;

        if (structureElement != null)
        {
          if (_content.StructureElement != null)
          {
            structElem = _content.StructureElement;
          }
          else
          {
            structElem = new PdfStructureElement("Figure");
            // Fixed text serves as both the actual text and the alternate description of the
            // generated figure.
            structElem.ActualText = "Form XObject";
            structElem.AlternateDescription = "Form XObject";
            graphics.BeginStructureElement(structElem);
          }

          structureElement.AppendChild(structElem);
        }


        // The XObject is drawn scaled to the fitted size, which can differ from its own width and
        // height.
        graphics.DrawFormXObject(_content, x, y, _currentSize.Width, _currentSize.Height);

        if (structElem != null)
        {
          // A bounding-box attribute is added only when drawing on a page, because the page
          // converts the drawn rectangle to a standard rectangle.
          PdfPage page = (graphics.GraphicsContainer as PdfPage);

          if (page != null)
          {
            PdfStandardRectangle contentBBox = page.ConvertVisualRectangleToStandardRectangle(new PdfVisualRectangle(x, y, _currentSize.Width, _currentSize.Height));
            PdfStructureElementAttribute attr = new PdfStructureElementAttribute();
            attr.CosDictionary[PdfNames.BBox] = contentBBox.CosArray;

            if (structElem.Attributes == null)
            {
              structElem.Attributes = new PdfStructureElementAttributeCollection();
            }

            structElem.Attributes.Add(attr);
          }

          // Only an element opened above is closed here. A reused element was never begun here, so
          // begin and end calls stay balanced.
          if (_content.StructureElement == null)
          {
            graphics.EndStructureElement();
          }
        }
      }
    }
    
  }
}
