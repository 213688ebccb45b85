/*
 * Builds a PDF image from JPEG data by handing the caller's stream to FunctionSettings, which
 * becomes ImageCosStream. The same stream is scanned with WindowResolver for the Decode array,
 * orientation, size and color space. When FunctionSettings raises StreamSaver, CopyImageData
 * passes the data to the source's security handler.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
	public class PdfXLJpegImage : PdfImage
	{
		public PdfXLJpegImage(Stream stream)
			: this(stream, false)
		{
		}
		public PdfXLJpegImage(Stream stream, bool disposeStream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			Initialize(stream, disposeStream);
		}
		private void Initialize(Stream stream, bool disposeStream)
		{
			// The position is captured so that it can be restored after the scan, leaving the
			// stream where the image data began.
			long position = stream.Position;
			FunctionSettings functionSettings = new FunctionSettings(stream, disposeStream);
			functionSettings.StreamSaver += new DeploymentEventArgs(CopyImageData);
			ImageCosStream = functionSettings;
			ImageCosStream[PdfNames.Subtype] = PdfNames.Image;
			ImageCosStream[PdfNames.Filter] = PdfNames.DCTDecode;
			WindowResolver windowResolver = new WindowResolver(stream);
			windowResolver.ChangeToolbox();
			stream.Position = position;
			int num = 0;
			int num2 = 1;
			// ClearTextFile together with HideTemplate 4 gives [1 0 1 0 1 0 1 0]; in every other
			// case each pair is 0 1.
			if (windowResolver.ClearTextFile && windowResolver.HideTemplate == 4)
			{
				num = 1;
				num2 = 0;
			}
			PdfCosArray pdfCosArray = new PdfCosArray();
			for (int i = 0; i < windowResolver.HideTemplate; i++)
			{
				pdfCosArray.Add(new PdfCosNumber(num));
				pdfCosArray.Add(new PdfCosNumber(num2));
			}
			ImageCosStream[PdfNames.Decode] = pdfCosArray;
			Orientation = (PdfImageOrientation)windowResolver.CopyMenu;
			// These values go through the setters, so a zero from the scan throws
			// ArgumentOutOfRangeException.
			Width = windowResolver.UnregisterDomain;
			Height = windowResolver.AddAssembly;
			ImageCosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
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
		private void CopyImageData(Stream stream, XmlFileResolver source, long length)
		{
			// Forwards the target stream, source.SaveOutput and the length cast to int to the
			// source's SaveSecurityHandler.EncryptStream.
			source.SaveSecurityHandler.EncryptStream(stream, source.SaveOutput, (int)length, 0);
		}
	}
}
