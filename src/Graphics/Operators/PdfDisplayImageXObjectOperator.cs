using System;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// The Do operator for an image XObject, referenced by resource name, with an optional image
	/// stream.
	/// </summary>
	public class PdfDisplayImageXObjectOperator : PdfContentStreamOperator
	{
		private PdfCosStream imageStream;
		private PdfCosName imageID;
		private PdfVisualImage image;

		public PdfDisplayImageXObjectOperator()
			: base(PdfContentStreamOperatorType.DisplayXObject)
		{
		}

		public PdfDisplayImageXObjectOperator(PdfCosName imageID)
			: this(imageID, null)
		{
		}

		/// <summary>
		/// The internal constructor takes the already resolved stream so that Image can be decoded
		/// from it.
		/// </summary>
		internal PdfDisplayImageXObjectOperator(PdfCosName imageID, PdfCosStream imageStream)
			: base(PdfContentStreamOperatorType.DisplayXObject)
		{
			this.imageID = imageID;
			this.imageStream = imageStream;
		}

		/// <summary>
		/// Gets or sets name of the image.
		/// </summary>
		public PdfCosName ImageID
		{
			get
			{
				return imageID;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ImageID");
				}
				imageID = value;
			}
		}

		/// <summary>
		/// Gets image to display.
		/// </summary>
		public PdfVisualImage Image
		{
			get
			{
				// Decoded only on first access and then cached; without a stream this is always
				// null.
				if (image == null && imageStream != null)
				{
					image = PdfImageDecoder.DecodeImage(imageStream, false);
				}
				return image;
			}
		}

		/// <summary>
		/// Writes the operator, and its operands to the specified stream.
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		internal override void WriteOperatorTo(Stream stream)
		{
			// Without a name, the whole operator is left out.
			if (imageID != null)
			{
				FileHelper.BatchBuildStream(stream, imageID.Value);
				stream.WriteByte(32);
				base.WriteOperatorTo(stream);
			}
		}
	}
}
