/*
 * Decodes a TIFF with AssistantHelper and turns a single frame, chosen at construction, into the
 * PDF image. Every constructor reaches Initialize, which decodes the data, counts the frames and
 * calls SelectFrame. SelectFrame clamps the index, rejects unsupported compression and zero sizes,
 * and builds ImageCosStream, passing disposeStream on. SourceXResolution and SourceYResolution
 * report the values of the chosen frame.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
	public class PdfXLTiffImage : PdfImage
	{
		private AssistantHelper tiffDecoder;
		private int activeFrame;
		private int frameCount;
		public PdfXLTiffImage(Stream stream)
			: this(stream, 0)
		{
		}
		public PdfXLTiffImage(Stream stream, bool disposeStream)
			: this(stream, 0, disposeStream)
		{
		}
		public PdfXLTiffImage(Stream stream, int frameIndex)
			: this(stream, frameIndex, false)
		{
		}
		public PdfXLTiffImage(Stream stream, int frameIndex, bool disposeStream)
		{
			Initialize(stream, frameIndex, disposeStream);
		}
		private void Initialize(Stream stream, int frameIndex, bool disposeStream)
		{
			tiffDecoder = new AssistantHelper();
			tiffDecoder.ReduceStream(stream, 0L, false, true);
			frameCount = tiffDecoder.BatchBuildStream.Count;
			// SelectFrame is called from Initialize, so a failure inside it makes the constructor
			// throw.
			SelectFrame(frameIndex, disposeStream);
		}
		public int FrameCount
		{
			get
			{
				return frameCount;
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
		private void SelectFrame(int frameIndex, bool disposeStream)
		{
			// Out-of-range indexes are clamped: with 4 frames, 10 selects frame 3 and -2 selects
			// frame 0.
			if (frameIndex > tiffDecoder.BatchBuildStream.Count - 1)
			{
				frameIndex = tiffDecoder.BatchBuildStream.Count - 1;
			}
			if (frameIndex < 0)
			{
				frameIndex = 0;
			}
			// activeFrame is recorded before the checks below; the resolution properties rely on
			// it afterwards.
			activeFrame = frameIndex;
			SolutionManager solutionManager = tiffDecoder.BatchBuildStream[frameIndex];
			// The compression entry is optional. A frame lacking BitmapScope.lastCaption skips
			// this test, while the three listed EditorDesigner values throw TiffDecodeException.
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
			// A zero width or height throws before any stream is built.
			if (width * height == 0)
			{
				throw new TiffDecodeException("Invalid TIFF image, width or height is zero.");
			}
			// Unlike the plain TIFF path, disposeStream is forwarded to CreateFrameStream here.
			ImageCosStream = solutionManager.CreateFrameStream(disposeStream);
			base.colorSpace = PdfColorSpace.CreateFromCosColorSpace(ImageCosStream[PdfNames.ColorSpace]);
		}
	}
}
