using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represent PdfImageMask that can be used as soft mask for <see cref="PdfImage"/>.
	/// </summary>
	public class PdfSoftMask : PdfStencilMask
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSoftMask"/> class.
		/// Soft mask must be created from 8 bit per pixel normal or alpha image.
		/// </summary>
		/// <param name="sourceImage">Source image.</param>
		public PdfSoftMask(PdfImage sourceImage)
        {
            if (sourceImage == null)
                throw new ArgumentNullException("Source image cannot be null.");

            if (sourceImage.ColorSpace == null)
                throw new ArgumentNullException("Source image colorspace cannot be null.");

            // Needs 8 bits and exactly one color component.
            if (sourceImage.BitsPerComponent != 8 || sourceImage.ColorSpace.ColorComponentCount != 1)
                throw new System.ArgumentOutOfRangeException("sourceImage", "Soft masks can be created only from 8bpp images.");

            // This changes the source image itself: its color space is replaced with gray and its
            // stream becomes the mask.
            sourceImage.ColorSpace = new PdfGrayColorSpace();
            maskObject = sourceImage.ImageCosStream;
        }
	}
}
