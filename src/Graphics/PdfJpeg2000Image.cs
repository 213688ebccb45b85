/*
 * Wraps JPEG 2000 data as a PDF image. Initialize copies the whole input into a PdfBlockStream and
 * asks GroupService for the width, height and component count. It then fills the image dictionary
 * with the JPXDecode filter, the size, 8 bits per component and a device color space name.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
	public class PdfJpeg2000Image : PdfImage
	{
		public PdfJpeg2000Image(Stream stream)
		{
			Initialize(stream);
		}
		private void Initialize(Stream stream)
		{
			byte[] buffer = new byte[65536];
			ImageCosStream.InternalStream = new PdfBlockStream();
			int num = stream.Read(buffer, 0, buffer.Length);
			while (num > 0)
			{
				ImageCosStream.InternalStream.Write(buffer, 0, num);
				num = stream.Read(buffer, 0, buffer.Length);
			}
			ImageCosStream.InternalStream.Position = 0L;
			GroupService jpxReader = new GroupService();
			int width = 0;
			int height = 0;
			int components = 3;
			try
			{
				// Any exception here is swallowed, so the defaults stand: width and height 0, and
				// components 3, which selects DeviceRGB.
				jpxReader.ReadImageSize(ImageCosStream.InternalStream, out width, out height, out components);
			}
			catch
			{
			}
			// Rewinds in case the size read moved the position, leaving the data ready to be read
			// from its start.
			ImageCosStream.InternalStream.Position = 0L;
			ImageCosStream[PdfNames.Filter] = PdfNames.JPXDecode;
			// These are written straight to the dictionary rather than through the Width and
			// Height setters, so a size of 0 is stored without an exception.
			ImageCosStream[PdfNames.Width] = new PdfCosNumber(width);
			ImageCosStream[PdfNames.Height] = new PdfCosNumber(height);
			ImageCosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
			switch (components)
			{
			case 1:
				ImageCosStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				break;
			case 3:
				ImageCosStream[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
				break;
			case 4:
				ImageCosStream[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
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
