using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents the image content for PdfFlowDocument.
	/// </summary>
	public class PdfFlowImageContent : PdfFlowContent
	{
		PdfImage _image;

		/// <summary>
		/// 1 means the image fits; -1 means it did not fit on the first try.
		/// </summary>
		int _renderState;

		/// <summary>
		/// Counts LayoutContent calls since the last reset; the fit check applies only on the first
		/// call.
		/// </summary>
		int _imageTransitor;
		bool _sizeIsRelativeToAvailableSpace;
		double _imageWidth;
		double _imageHeight;

		PdfGraphicAlign _horizontalAlign;
		PdfGraphicAlign _verticalAlign;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowImageContent"/> class that has specified image and preserved image proportions.
		/// </summary>
		/// <param name="image">The PdfImage image.</param>
		/// <exception cref="System.ArgumentNullException">image</exception>
		public PdfFlowImageContent(PdfImage image) : this(image,0,0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowImageContent"/> class that has specified image and image height and width.
		/// </summary>
		/// <param name="image">The PdfImage image.</param>
		/// <param name="imageWidth">Width of the image.</param>
		/// <param name="imageHeight">Height of the image.</param>
		/// <exception cref="System.ArgumentNullException">image</exception>
		public PdfFlowImageContent(PdfImage image, double imageWidth, double imageHeight)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			_image = image;
			_imageWidth = imageWidth;
			_imageHeight = imageHeight;

			_imageTransitor = 0;
			_sizeIsRelativeToAvailableSpace = false;
			_horizontalAlign = PdfGraphicAlign.Near;
			_verticalAlign = PdfGraphicAlign.Near;
		}

		/// <summary>
		/// Gets or sets a value indicating whether image size and position is relative to available space.
		/// </summary>
		/// <value>
		///   <c>true</c> if image size and position is relative to available space; otherwise, <c>false</c>.
		/// </value>
		public bool SizeIsRelativeToAvailableSpace
		{
			get
			{
				return _sizeIsRelativeToAvailableSpace;
			}

			set
			{
				_sizeIsRelativeToAvailableSpace = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the image.
		/// </summary>
		/// <value>
		/// The width of the image.
		/// </value>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// Width
		/// </exception>
		public double ImageWidth
		{
			get
			{
				return _imageWidth;
			}

			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Width");
				}
				_imageWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the image.
		/// </summary>
		/// <value>
		/// The height of the image.
		/// </value>
		public double ImageHeight
		{
			get
			{
				return _imageHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Height");
				}
				_imageHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal align of the image,
		/// specifying where image should be horizontally aligned within available width side by side or content.
		/// </summary>
		/// <value>
		/// The horizontal align of the image within available width side by side or content.
		/// </value>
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
		/// Gets or sets the vertical align of the image, specifying where image should be vertically aligned within available height side by side or content.
		/// </summary>
		/// <value>
		/// The vertical align.
		/// </value>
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
		/// Gets the height of the content.
		/// </summary>
		/// <param name="width">The width of the content.</param>
		/// <returns>
		/// Height of the content.
		/// </returns>
		public override double GetContentHeight(double width)
		{
			// Cached per width; the height is recomputed only when the width changes.
			if (widthForContentHeight != width)
			{
				widthForContentHeight = width;
				double nextY = 0;
				PdfVisualRectangle[] rectangles = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

				ResetLayout();
				// A huge available height lets the layout ignore vertical limits; the height taken
				// is the outer rectangle's, margins included.
				LayoutContent(0, 0, width, 999999999, rectangles, ref nextY);
				// Reset so the measuring pass does not count as a placement attempt.
				_imageTransitor = 0;

				contentHeight = rectangles[2].Height;

			}
			return contentHeight;
		}

		internal override PdfGraphicAlign GetContentHorizontalAlign()
		{
			return _horizontalAlign;
		}

		internal override PdfFlowContent[] SplitContent(double availableWidth, double availableHeight)
		{
			PdfFlowContent[] result = new PdfFlowContent[2];
			double nextY = 0;
			PdfVisualRectangle[] rectangles = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

			ResetLayout();
			int renderResult = LayoutContent(0, 0, availableWidth, availableHeight, rectangles, ref nextY);
			_imageTransitor = 0;

			// On fit the image goes in result[0]; otherwise the whole image moves to result[1], as
			// images are never split.
			if (renderResult == 1)
			{
				result[0] = this;
				result[1] = null;
			}
			else
			{
				result[0] = null;
				result[1] = this;
			}

			return result;
		}

		internal override void ResetLayout()
		{
			_imageTransitor = 0;
		}

		internal override int LayoutContent(double xPos, double yPos, double availableWidth, double availableHeight, PdfVisualRectangle[] outRect, ref double nextY)
		{
			PdfPoint imageOffset = new PdfPoint();
			PdfSize imageSize = new PdfSize();
			PdfPoint ContentOffset = new PdfPoint();
			PdfSize ContentSize = new PdfSize();

			nextY = 0;
			_imageTransitor++;
			// Width over height; e.g. 400 by 200 gives 2.
			double imageAspectRatio = _image.Width * 1.0 / _image.Height;

			// No size given: fit inside the space left after margins while keeping proportions.
			// With 500 by 200 free at ratio 2, the proportional height 250 exceeds 200, so the
			// width becomes 400.
			if (_imageWidth == 0 && _imageHeight == 0)
			{
				double maxImageWidth = availableWidth - InnerMargins.Left - InnerMargins.Right - OuterMargins.Left - OuterMargins.Right;
				double maxImageHeight = availableHeight - InnerMargins.Top - InnerMargins.Bottom - OuterMargins.Top - OuterMargins.Bottom;
				imageSize.Width = maxImageWidth;
				imageSize.Height = maxImageHeight;
				double proportionalHeight = maxImageWidth / imageAspectRatio;

				if (proportionalHeight > maxImageHeight)
				{
					imageSize.Width = maxImageHeight * imageAspectRatio;
				}
				else
				{
					imageSize.Height = proportionalHeight;
				}
			}
			else
			{
				if (_sizeIsRelativeToAvailableSpace)
				{
					// Relative sizes are percentages; 50 with 600 available gives 300.
					imageSize.Width = availableWidth * _imageWidth / 100;
					imageSize.Height = availableHeight * _imageHeight / 100;
				}
				else
				{
					imageSize.Width = _imageWidth;
					imageSize.Height = _imageHeight;
				}

				// One dimension 0 means it is derived from the other through the aspect ratio.
				if (_imageHeight == 0)
				{
					imageSize.Height = imageSize.Width / imageAspectRatio;
				}
				else if (_imageWidth == 0)
				{
					imageSize.Width = imageSize.Height * imageAspectRatio;
				}
			}

			_renderState = 1;
			// Too-wide images fail only on the first attempt; later attempts are placed even if
			// they overflow.
			if (imageSize.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right > availableWidth)
			{
				if (_imageTransitor == 1)
				{
					_renderState = -1;
				}
			}
			else if (imageSize.Height + InnerMargins.Top + OuterMargins.Top > availableHeight && _imageTransitor == 1)
			{
				_renderState = -1;
			}

			if (_renderState == 1)
			{
				ContentSize.Width = imageSize.Width + InnerMargins.Left + InnerMargins.Right;
				ContentSize.Height = imageSize.Height + InnerMargins.Top + InnerMargins.Bottom;

				switch (_horizontalAlign)
				{
					case PdfGraphicAlign.Near:
						imageOffset.X = OuterMargins.Left + InnerMargins.Left;
						break;
					case PdfGraphicAlign.Center:
						// Centering uses the full available width, then is clamped so it never
						// goes inside the left margins.
						imageOffset.X = (availableWidth - imageSize.Width) / 2.0;
						if (imageOffset.X < InnerMargins.Left + OuterMargins.Left)
						{
							imageOffset.X = InnerMargins.Left + OuterMargins.Left;
						}
						break;
					case PdfGraphicAlign.Far:
						imageOffset.X = availableWidth - imageSize.Width - InnerMargins.Right - OuterMargins.Right;
						break;
				}

				switch (_verticalAlign)
				{
					case PdfGraphicAlign.Near:
						imageOffset.Y = OuterMargins.Top + InnerMargins.Top;
						nextY = imageSize.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
						break;
					case PdfGraphicAlign.Center:
						imageOffset.Y = (availableHeight - imageSize.Height) / 2;
						if (imageOffset.Y < InnerMargins.Top + OuterMargins.Top)
						{
							imageOffset.Y = InnerMargins.Top + OuterMargins.Top;
						}
						// Center and Far alignment use up all remaining height.
						nextY = availableHeight;
						break;
					case PdfGraphicAlign.Far:
						imageOffset.Y = availableHeight - imageSize.Height - InnerMargins.Bottom - OuterMargins.Bottom;
						nextY = availableHeight;
						break;
				}

				ContentOffset.X = (imageOffset.X - InnerMargins.Left);
				ContentOffset.Y = (imageOffset.Y - InnerMargins.Top);
			}

			// The three rectangles are image, image plus inner margins, and that plus outer
			// margins; callers read index 2 as the total footprint.
			outRect[0].Left = xPos + imageOffset.X;
			outRect[0].Top = yPos + imageOffset.Y;
			outRect[0].Width = imageSize.Width;
			outRect[0].Height = imageSize.Height;

			outRect[1].Left = xPos + ContentOffset.X;
			outRect[1].Top = yPos + ContentOffset.Y;
			outRect[1].Width = ContentSize.Width;
			outRect[1].Height = ContentSize.Height;

			outRect[2].Left = xPos + ContentOffset.X - OuterMargins.Left;
			outRect[2].Top = yPos + ContentOffset.Y - OuterMargins.Top;
			outRect[2].Width = ContentSize.Width + OuterMargins.Left + OuterMargins.Right;
			outRect[2].Height = ContentSize.Height + OuterMargins.Top + OuterMargins.Bottom;

			return _renderState;
		}

		internal override void DrawContent(PdfGraphics graphics, double xPos, double yPos, double availableWidth, double availableHeight, PdfVisualRectangle[] currentPage)
		{
			OnBeforeContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, currentPage);

			if(Background != null)
			{
				// The background is drawn as an artifact so it stays out of the tagged structure.
				graphics.BeginArtifactMarkedContent();
				graphics.DrawRectangle(Background, currentPage[1].Left, currentPage[1].Top, currentPage[1].Width, currentPage[1].Height);
				graphics.EndMarkedContent();
			}

			if (structureElement != null)
			{
				if (structureElement.GenerateMarkedContentSequence)
				{
					graphics.BeginStructureElement(structureElement);
				}

				PdfObjectReference reference = structureElement.Children as PdfObjectReference;
				if (reference != null)
				{
					(graphics.GraphicsContainer as PdfPage).Document.StructureTree.MapObjectReference(_image, structureElement);
					reference.Page = graphics.GraphicsContainer as PdfPage;
				}
			}

			graphics.DrawImage(_image, currentPage[0].Left, currentPage[0].Top, currentPage[0].Width, currentPage[0].Height);

			if (structureElement != null)
			{
				if (structureElement.GenerateMarkedContentSequence)
				{
					graphics.EndStructureElement();
				}
			}

			OnAfterContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, currentPage);
		}

		internal override void AddStructureElements(PdfStructureElement parentElement)
		{
			// The element is reused from the image when available, otherwise a new "Figure" is
			// made.
			if (structureElement == null)
			{
				structureElement = _image.StructureElement;
			}

			if (structureElement == null)
			{
				structureElement = new PdfStructureElement("Figure");
			}

			// The image's own element is nested under a separately assigned element so it is not
			// lost.
			if (structureElement != _image.StructureElement)
			{
				if (_image.StructureElement != null)
				{
					structureElement.AppendChild(_image.StructureElement);
				}
			}

			parentElement.AppendChild(structureElement);
		}
	}
}
