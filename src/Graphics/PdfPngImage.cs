/*
 * Turns PNG data into a PDF image by letting ProcessCollection read the file and build the image
 * stream. The base color space is then derived from that stream's /ColorSpace entry.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
	public class PdfPngImage : PdfImage
	{
		public PdfPngImage(Stream stream)
		{
			Initialize(stream);
		}
		private void Initialize(Stream stream)
		{
			ProcessCollection processCollection = new ProcessCollection();
			processCollection.ReadPngFile(stream);
			ImageCosStream = processCollection.BuildImageStream();
			base.colorSpace = PdfColorSpace.CreateFromCosColorSpace(ImageCosStream[PdfNames.ColorSpace]);
		}
		public override int Width
		{
			get
			{
				// The getter returns 0 when the built stream has no /Width entry; the setter
				// rejects zero or negative values and overwrites the entry.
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
