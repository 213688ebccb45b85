/*
 * Builds a PDF image from JPEG data without decoding its pixels. The bytes become the stream
 * content under the DCTDecode filter. A WindowResolver scan of that content then supplies the
 * Decode array, orientation, size and color space, all set once in Initialize.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
	public class PdfJpegImage : PdfImage
	{
		public PdfJpegImage(Stream stream)
		{
			Initialize(stream);
		}
		private void Initialize(Stream stream)
		{
			ImageCosStream = new PdfCosStream();
			ImageCosStream[PdfNames.Subtype] = PdfNames.Image;
			PdfBlockStream pdfBlockStream = stream as PdfBlockStream;
			// A PdfBlockStream input is used as the content itself; any other stream is copied in
			// 64 KB chunks and then rewound.
			if (pdfBlockStream != null)
			{
				ImageCosStream.InternalStream = pdfBlockStream;
			}
			else
			{
				byte[] array = new byte[65536];
				ImageCosStream.InternalStream = new PdfBlockStream();
				int num = stream.Read(array, 0, array.Length);
				while (num > 0)
				{
					ImageCosStream.InternalStream.Write(array, 0, num);
					num = stream.Read(array, 0, array.Length);
				}
				ImageCosStream.InternalStream.Position = 0L;
			}
			ImageCosStream[PdfNames.Filter] = PdfNames.DCTDecode;
			WindowResolver windowResolver = new WindowResolver(ImageCosStream.InternalStream);
			windowResolver.ChangeToolbox();
			int num2 = 0;
			int num3 = 1;
			// With ClearTextFile set and HideTemplate equal to 4, each pair becomes 1 0, which
			// under PDF Decode rules inverts every sample; otherwise each pair is 0 1. For
			// example, HideTemplate 3 gives [0 1 0 1 0 1].
			if (windowResolver.ClearTextFile && windowResolver.HideTemplate == 4)
			{
				num2 = 1;
				num3 = 0;
			}
			PdfCosArray pdfCosArray = new PdfCosArray();
			for (int i = 0; i < windowResolver.HideTemplate; i++)
			{
				pdfCosArray.Add(new PdfCosNumber(num2));
				pdfCosArray.Add(new PdfCosNumber(num3));
			}
			ImageCosStream[PdfNames.Decode] = pdfCosArray;
			Orientation = (PdfImageOrientation)windowResolver.CopyMenu;
			// These values go through the setters, so a zero width or height from the scan raises
			// ArgumentOutOfRangeException.
			Width = windowResolver.UnregisterDomain;
			Height = windowResolver.AddAssembly;
			ImageCosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
			// Only the values 1, 3 and 4 set a color space; any other value leaves ColorSpace as
			// it was.
			switch (windowResolver.HideTemplate)
			{
			case 1:
				ColorSpace = new PdfGrayColorSpace();
				break;
			case 3:
				ColorSpace = new PdfRgbColorSpace();
				break;
			case 4:
				ColorSpace = new PdfCmykColorSpace();
				break;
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
