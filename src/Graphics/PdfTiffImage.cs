/*
 * Decodes a TIFF with AssistantHelper and exposes one of its frames at a time as the PDF image.
 * Initialize counts the frames and selects the starting one through ActiveFrame. Each change
 * checks the frame's compression and size, builds a new ImageCosStream from it and derives the
 * base color space. SourceXResolution and SourceYResolution report the values of the active frame.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
	public class PdfTiffImage : PdfImage
	{
		private AssistantHelper tiffDecoder;
		private int frameCount;
		private int activeFrame;
		public PdfTiffImage(Stream stream)
			: this(stream, 0)
		{
		}
		public PdfTiffImage(Stream stream, int frameIndex)
		{
			Initialize(stream, frameIndex);
		}
		private void Initialize(Stream stream, int frameIndex)
		{
			tiffDecoder = new AssistantHelper();
			tiffDecoder.ReduceStream(stream);
			frameCount = tiffDecoder.BatchBuildStream.Count;
			activeFrame = -1;
			ActiveFrame = frameIndex;
		}
		public int FrameCount
		{
			get
			{
				return frameCount;
			}
		}
		public int ActiveFrame
		{
			get
			{
				return activeFrame;
			}
			set
			{
				// The comparison uses the unclamped value. With 3 frames and frame 2 active,
				// setting 9 is clamped to 2 and rebuilds frame 2.
				if (value != activeFrame)
				{
					int frameIndex = value;
					if (frameIndex > tiffDecoder.BatchBuildStream.Count - 1)
					{
						frameIndex = tiffDecoder.BatchBuildStream.Count - 1;
					}
					if (frameIndex < 0)
					{
						frameIndex = 0;
					}
					SolutionManager solutionManager = tiffDecoder.BatchBuildStream[frameIndex];
					// Frames carrying one of the three listed EditorDesigner values under
					// BitmapScope.lastCaption are refused; frames without that entry pass this
					// check.
					if (solutionManager.DirectoryEntries.ContainsKey(BitmapScope.lastCaption))
					{
						EditorDesigner compression = (EditorDesigner)(int)solutionManager.DirectoryEntries[BitmapScope.lastCaption].ValueOrOffset;
						if (compression == EditorDesigner.lastCaption || compression == EditorDesigner.firstTimer || compression == EditorDesigner.previousMessage)
						{
							throw new TiffDecodeException("Unsupported compression mode in TIFF image.");
						}
					}
					int width = solutionManager.PixelWidth;
					int height = solutionManager.PixelHeight;
					if (width * height == 0)
					{
						throw new TiffDecodeException("Invalid TIFF image, width or height is zero.");
					}
					ImageCosStream = solutionManager.CreateFrameStream(false);
					// activeFrame changes only after the new stream is built, so if a check
					// throws, the previous frame and stream stay in place.
					activeFrame = frameIndex;
					base.colorSpace = PdfColorSpace.CreateFromCosColorSpace(ImageCosStream[PdfNames.ColorSpace]);
				}
			}
		}
		public override int Width
		{
			get
			{
				return ImageCosStream.GetKeyValueAsInt("/Width", 0);
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
				}
				ImageCosStream[PdfNames.Width] = new PdfCosNumber(value);
			}
		}
		public override int Height
		{
			get
			{
				return ImageCosStream.GetKeyValueAsInt("/Height", 0);
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
				}
				ImageCosStream[PdfNames.Height] = new PdfCosNumber(value);
			}
		}
		public double SourceXResolution
		{
			get
			{
				// Reads the decoder's frame list at activeFrame, so the result follows the latest
				// ActiveFrame selection.
				return tiffDecoder.BatchBuildStream[activeFrame].ResolutionX;
			}
		}
		public double SourceYResolution
		{
			get
			{
				return tiffDecoder.BatchBuildStream[activeFrame].ResolutionY;
			}
		}
	}
}
