using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represent PdfImageMask that can be used as stencil mask for image.
    /// </summary>
    public class PdfStencilMask : PdfImageMask
    {
        protected PdfCosStream maskObject;

        /// <summary>
        /// Lets subclasses set the mask stream without the 1 bpp checks.
        /// </summary>
        protected PdfStencilMask() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfStencilMask"/> class.
		/// PdfStencilMask can be created from image whose BitsPerComponent is set to 1
		/// and whose ColorSpace is set to PdfDeviceGrayColorSpace.
		/// For alpha channel please use <see cref="PdfSoftMask"/>.
		/// </summary>
		/// <param name="sourceImage">Source image.</param>
		public PdfStencilMask(PdfImage sourceImage)
        {
            if (sourceImage == null)
                throw new ArgumentNullException("Source image cannot be null.");

            if (sourceImage.ColorSpace == null)
                throw new ArgumentNullException("Source image colorspace cannot be null.");

            // Only one bit per pixel passes, meaning one component at 1 bit.
            if (sourceImage.BitsPerComponent * sourceImage.ColorSpace.ColorComponentCount != 1)
                throw new System.ArgumentOutOfRangeException("image", "Stencil masks can be created only from 1bpp images.");

			// This changes the source image in place, and its stream is then shared as the mask.
			sourceImage.ColorSpace = new PdfGrayColorSpace();
            
			sourceImage.ImageCosStream[PdfNames.ImageMask] = new PdfCosBoolean(true);
            maskObject = sourceImage.ImageCosStream;
        }

        /// <summary>
        /// Gets cos representation of the mask.
        /// </summary>
        internal override PdfCosObject GetMaskCosObject()
        {
            return maskObject;
        }
    }
}
