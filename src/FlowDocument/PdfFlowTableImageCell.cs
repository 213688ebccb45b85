/*
 * Places one image in a flow table cell: it fits the image to the column width, derives the cell
 * height from that fit, divides the cell at page breaks, and draws it with background, borders,
 * alignment and tagging. Measuring through GetCellHeight fills the cached image size that
 * DrawCellContent then uses, so a cell is measured before it is drawn. Size fitting and height
 * measurement both skip recomputation when asked again for the width they last handled. Copies
 * made by the copy constructor, ShallowClone and SplitCell reference the same PdfImage.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
  /// <summary>
  /// Represents an image cell in a table.
  /// </summary>
  public class PdfFlowTableImageCell : PdfFlowTableCell
  {
    //private fields
    private PdfImage _content;
    /// <summary>
    /// Requested image width in points. Zero lets the width follow the aspect ratio or the
    /// available space.
    /// </summary>
    private double _width;
    private double _height;
    /// <summary>
    /// Fitted drawing size of the image, filled by CalculateCurrentSize.
    /// </summary>
    private PdfSize _currentSize;
    /// <summary>
    /// Width last used to compute _currentSize. It is zero until the first fit.
    /// </summary>
    private double _sizeWidth;

    /// <summary>
    /// Initializes a new instance of the <see cref="PdfFlowTableImageCell"/> class.
    /// </summary>
    public PdfFlowTableImageCell()
      : this((PdfImage)null)
    {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PdfFlowTableImageCell"/> class with specified image.
    /// </summary>
    /// <param name="content">The image content to draw in this cell.</param>
    public PdfFlowTableImageCell(PdfImage content)
    {
      _content = content;
      _currentSize = new PdfSize();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PdfFlowTableImageCell"/> class with the specified item.
    /// </summary>
    /// <param name="source">The source from which to copy.</param>
    public PdfFlowTableImageCell(PdfFlowTableImageCell source)
    {
      // Copies the image reference, requested dimensions, background, margins, borders, alignment
      // and spans. The structure element is not copied, so callers set it themselves.
      _content = source._content;
      _width = source.ImageWidth;
      _height = source._height;

      this.Background = source.Background;

      // A fresh margins object keeps SplitCell's edge changes on the copy only.
      this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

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
      // The measured size is carried over, but the cached width is not. The copy draws at the
      // source's size until its own fit runs for a nonzero width.
      _currentSize = new PdfSize(source._currentSize.Width, source._currentSize.Height);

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
    /// Gets or sets the image content.
    /// </summary>
    /// <value>
    /// The content.
    /// </value>
    public PdfImage Content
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
    /// Gets or sets the image width. 
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Value is negative.</exception>
    /// <remarks>If set to zero, original image width is used.</remarks>
    public double ImageWidth
    {
      get
      {
        return _width;
      }
      set
      {
        if (value < 0.0)
        {
          throw new ArgumentOutOfRangeException("ImageWidth");
        }

        _width = value;
      }
    }

    /// <summary>
    /// Gets or sets the image height.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Value is negative.</exception>
    /// <remarks>If set to zero, original image height is used. If ImageWidth is set also, original image ratio is ignored.</remarks>
    public double ImageHeight
    {
      get
      {
        return _height;
      }
      set
      {
        if (value < 0.0)
        {
          throw new ArgumentOutOfRangeException("ImageHeight");
        }

        _height = value;
      }
    }

    /// <summary>
    /// The available width is the given width minus both inner margins and both border half-widths.
    /// Example with a 300x200 image (ratio 1.5) and 150 available: with nothing set it becomes
    /// 150x100. With only ImageHeight 80 it is 120x80 and fits unchanged. With only ImageHeight 200
    /// it is 300x200, too wide, so it becomes 150x100. With only ImageWidth 400 it is clamped to
    /// 150x100.
    /// </summary>
    private void CalculateCurrentSize(double width, double leftPadding, double rightPadding)
    {
      if (width != _sizeWidth)
      {
        _sizeWidth = width;
        double actualWidth = width - this.InnerMargins.Left - this.InnerMargins.Right - leftPadding - rightPadding;

        // With both dimensions set, the ratio is dropped. The width is clamped to the available
        // space and the height is kept as given.
        if ((_width > 0.0) && (_height > 0.0))
        {
          _currentSize = new PdfSize(_width > actualWidth ? actualWidth : _width, _height);
        }
        else if (_content != null)
        {
          // The ratio is needed only when some dimension is zero. With no image and not both
          // dimensions set, the size is left unchanged.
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
            // With no dimension given, the image takes the full available width and its height
            // follows the ratio.
            _currentSize = new PdfSize(actualWidth, actualWidth / ratio);
          }
        }
      }
    }

    internal override PdfFlowTableCell ShallowClone()
    {
      return new PdfFlowTableImageCell(this);
    }

    /// <summary>
    /// The empty copy keeps styling and spans but draws only its background and borders.
    /// </summary>
    internal override PdfFlowTableCell CreateEmptyCopy()
    {
      PdfFlowTableImageCell cell = ShallowClone() as PdfFlowTableImageCell;
      cell._content = null;

      return cell;
    }

    /// <summary>
    /// Cell height is the fitted image height plus the top and bottom margins plus the top and
    /// bottom border half-widths. The result is cached per width in base-class fields.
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
        // Only half of a pen's width is counted inside the cell. A missing pen counts as zero.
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
    /// Splits at a page break without cutting the image. One part gets the whole image, and the
    /// other is an empty copy flagged as row-spanned.
    /// </summary>
    internal override PdfFlowTableCell[] SplitCell(double width, double height)
    {
      PdfFlowTableImageCell leftCell = null;
      PdfFlowTableImageCell rightCell = this;

      // If the cell fits in the available height, the image stays in the first part. If not, it
      // moves to the second part and the first is left empty.
      if (GetCellHeight(width) < height)
      {
        leftCell = new PdfFlowTableImageCell(this);
        // Margins along the break edge are zeroed on both parts.
        leftCell.InnerMargins.Bottom = 0.0;
        leftCell.ColSpan = this.ColSpan;
        leftCell.RowSpan = this.RowSpan;

        rightCell = new PdfFlowTableImageCell(this);
        rightCell._content = null;
        rightCell.InnerMargins.Top = 0.0;
        rightCell.ColSpan = this.ColSpan;
        rightCell.RowSpan = this.RowSpan;
        //set spaned cell to indicate this cell is spaning multiple table rows
        rightCell.IsRowSpaned = true;
      }
      else
      {
        leftCell = new PdfFlowTableImageCell(this);
        leftCell._content = null;
        leftCell.InnerMargins.Bottom = 0.0;
        leftCell.ColSpan = this.ColSpan;
        leftCell.RowSpan = this.RowSpan;
        //set spanned cell to indicate this cell is spaning multiple table rows
        leftCell.IsRowSpaned = true;

        rightCell = new PdfFlowTableImageCell(this);
        rightCell.InnerMargins.Top = 0.0;
        rightCell.ColSpan = this.ColSpan;
        rightCell.RowSpan = this.RowSpan;
      }

      if (leftCell != null)
      {
        // Both parts carry the original structure element, because the copy constructor does not
        // copy it.
        leftCell.StructureElement = structureElement;
      }

      if (rightCell != null)
      {
        rightCell.StructureElement = structureElement;
      }

      return new PdfFlowTableCell[] { leftCell, rightCell };
    }

    /// <summary>
    /// Draws the background and borders over the given rectangle, then the image at the size from
    /// the last fit.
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

      //draw image

      if (_content != null)
      {
        // The default corner sits inside the left and top margins and border half-widths.
        double x = left + this.InnerMargins.Left + leftBorderHalfWidth;
        double y = top + this.InnerMargins.Top + topBorderHalfWidth;

        //alignment first

        switch (GetHorizontalAlign(rowIndex))
        {
          case PdfGraphicAlign.Center:
            {
              // Horizontal centering uses the full cell width, regardless of margins.
              x = left + width / 2.0 - _currentSize.Width / 2.0;
              break;
            }

          case PdfGraphicAlign.Far:
            {
              // Right alignment places the image against the right margin and border half-width.
              x = left + width - this.InnerMargins.Right - rightBorderHalfWidth - _currentSize.Width;
              break;
            }
        }

        switch (GetVerticalAlign(rowIndex))
        {
          case PdfGraphicAlign.Center:
            {
              // Vertical centering uses the full cell height.
              y = top + height / 2.0 - _currentSize.Height / 2.0;
              break;
            }

          case PdfGraphicAlign.Far:
            {
              // Bottom alignment places the image against the bottom margin and border half-width.
              y = top + height - this.InnerMargins.Bottom - bottomBorderHalfWidth - _currentSize.Height;
              break;
            }
        }

        PdfStructureElement structElem = null;

        // For a tagged cell, the image's own element is reused; otherwise a new Figure element is
        // created and opened.
        if (structureElement != null)
        {
          if (_content.StructureElement != null)
          {
            structElem = _content.StructureElement;
          }
          else
          {
            structElem = new PdfStructureElement("Figure");
            structElem.ActualText = "Image";
            structElem.AlternateDescription = "Image";
            graphics.BeginStructureElement(structElem);
          }

          structureElement.AppendChild(structElem);
        }

        // The image is scaled to the fitted size, not drawn at its own dimensions.
        graphics.DrawImage(_content, x, y, _currentSize.Width, _currentSize.Height);

        if (structElem != null)
        {
          PdfPage page = (graphics.GraphicsContainer as PdfPage);

          // The bounding box is recorded only when the graphics target is a page that can convert
          // the rectangle.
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

          // Only a Figure element begun above is ended here, which keeps begin and end calls
          // paired.
          if (_content.StructureElement == null)
          {
            graphics.EndStructureElement();
          }
        }
      }
    }
    
  }
}
