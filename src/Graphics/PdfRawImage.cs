/*
 * Stores raw sample data from the caller as a PDF image stream. By default the data is deflated
 * and marked with the FlateDecode filter; when compress is false it is kept uncompressed.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
	public class PdfRawImage : PdfImage
	{
		public PdfRawImage(Stream stream)
			: this(stream, true)
		{
		}
		public PdfRawImage(Stream stream, bool compress)
		{
			Initialize(stream, compress);
		}
		private void Initialize(Stream stream, bool compress)
		{
			PdfBlockStream pdfBlockStream = null;
			if (compress)
			{
				pdfBlockStream = PluginHelper.DeflateData(stream);
				ImageCosStream[PdfNames.Filter] = PdfNames.FlateDecode;
			}
			else
			{
				// Without compression no /Filter entry is set, so the content carries no decode
				// step.
				pdfBlockStream = new PdfBlockStream(stream);
			}
			ImageCosStream.InternalStream = pdfBlockStream;
		}
		public override int Width
		{
			get
			{
				// Initialize writes no /Width or /Height entry, so these getters return 0 until
				// the setters have stored positive values.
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
