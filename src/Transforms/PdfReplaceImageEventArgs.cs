using System;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Provides the data for the <see cref="PdfReplaceImageTransform.ReplaceImage"/> event, raised for
	/// each image that the content displays.
	/// </summary>
	public class PdfReplaceImageEventArgs : EventArgs
	{
		internal PdfReplaceImageEventArgs(PdfVisualImage oldImage, PdfCosName oldImageID)
		{
			OldImage = oldImage;
			OldImageID = oldImageID;
		}

		/// <summary>
		/// Gets the displayed image, decoded when <see cref="PdfReplaceImageTransform.DecodeOldImage"/> is set, otherwise null.
		/// </summary>
		public PdfVisualImage OldImage { get; private set; }

		/// <summary>
		/// Gets the resource name of the displayed image.
		/// </summary>
		public PdfCosName OldImageID { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether the image is replaced with <see cref="NewImage"/>,
		/// or removed when <see cref="NewImage"/> is null.
		/// </summary>
		public bool Replace { get; set; }

		/// <summary>
		/// Gets or sets the image displayed instead.
		/// </summary>
		public PdfImage NewImage { get; set; }

		/// <summary>
		/// Gets or sets the resource name under which the new image is stored.
		/// </summary>
		public PdfCosName NewImageID { get; set; }
	}
}
