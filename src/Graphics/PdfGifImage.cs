/*
 * Decodes a whole GIF from a stream or file with GifDecoder and exposes one frame at a time as the
 * PDF image. Both constructor paths end in Initialize, which counts the frames and selects the
 * starting one through ActiveFrame. Each change of ActiveFrame replaces ImageCosStream and the
 * base color space with those of the new frame, and Width and Height act on the entries of
 * whichever stream is current.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Gif;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
	public class PdfGifImage : PdfImage
	{
		private GifDecoder gifDecoder;
		private int frameCount;
		private int activeFrame;
		public PdfGifImage(Stream stream)
			: this(stream, 0)
		{
		}
		public PdfGifImage(Stream stream, int frameIndex)
		{
			Initialize(stream, frameIndex);
		}
		public PdfGifImage(string fileName)
			: this(fileName, 0)
		{
		}
		public PdfGifImage(string fileName, int frameIndex)
		{
			// The file is closed as soon as Initialize returns, so frames built later through
			// ActiveFrame depend only on what Decode kept.
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Initialize(fileStream, frameIndex);
			}
		}
		private void Initialize(Stream stream, int frameIndex)
		{
			gifDecoder = new GifDecoder();
			gifDecoder.Decode(stream);
			frameCount = gifDecoder.FrameDescriptors.Count;
			// Starting at -1 makes a requested index of 0 or more differ from the current value,
			// so the setter builds the first frame.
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
				// setting 7 passes this test, is clamped to 2, and rebuilds frame 2 anyway.
				if (value != activeFrame)
				{
					activeFrame = value;
					if (activeFrame > gifDecoder.FrameDescriptors.Count - 1)
					{
						activeFrame = gifDecoder.FrameDescriptors.Count - 1;
					}
					if (activeFrame < 0)
					{
						activeFrame = 0;
					}
					RegistrySettings frame = gifDecoder.FrameDescriptors[activeFrame];
					int width = frame.FrameWidth;
					int height = frame.FrameHeight;
					if (width * height == 0)
					{
						throw new GifDecodeException("Invalid GIF image, width or height is zero.");
					}
					ImageCosStream = frame.CreateIndexedImage(false);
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
	}
}
