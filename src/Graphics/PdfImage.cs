using System;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF image.
    /// </summary>
    public class PdfImage
    {
        private PdfCosStream baseStream;
        private PdfImageOrientation orientationMode;
        protected PdfColorSpace colorSpace;
        private PdfImageMask imageMask;
        private PdfAlternateImageCollection alternateImages;
        private PdfMeasure measure;
        private PdfPointData pointData;
        private PdfStructureElement structureElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfImage"/> class.
		/// </summary>
        internal PdfImage()
        {
            baseStream = new PdfCosStream();
            baseStream[PdfNames.Subtype] = PdfNames.Image;
            // A new image starts with top-left orientation, meaning no axis swap.
            orientationMode = PdfImageOrientation.TopLeft;
        }

		/// <summary>
		/// Gets cos representation of the image.
		/// </summary>
        internal PdfCosStream ImageCosStream
        {
            get { return baseStream; }
            set { baseStream = value; }
        }

		/// <summary>
		/// Gets orientation of the image.
		/// </summary>
		public PdfImageOrientation Orientation
        {
            get { return orientationMode; }
            internal set { orientationMode = value; }
        }

		/// <summary>
		/// Gets image width based on orientation.
		/// </summary>
		public int LogicalWidth
        {
            get
            {
                // These four orientations keep the axes; the others swap width and height.
                if (orientationMode == PdfImageOrientation.TopLeft ||
                    orientationMode == PdfImageOrientation.TopRight ||
                    orientationMode == PdfImageOrientation.BottomLeft ||
                    orientationMode == PdfImageOrientation.BottomRight)
                    return this.Width;
                else
                    return this.Height;
            }
        }

		/// <summary>
		/// Gets image height based on orientation.
		/// </summary>
		public int LogicalHeight
        {
            get
            {
                if (orientationMode == PdfImageOrientation.TopLeft ||
                    orientationMode == PdfImageOrientation.TopRight ||
                    orientationMode == PdfImageOrientation.BottomLeft ||
                    orientationMode == PdfImageOrientation.BottomRight)
                    return this.Height;
                else
                    return this.Width;
            }
        }

		/// <summary>
		/// Gets underlying cos dictionary of image.
		/// </summary>
        public PdfCosDictionary CosDictionary
        {
            get { return baseStream; }
        }

		/// <summary>
		/// Gets image width.
		/// </summary>
        public virtual int Width
        {
            // Falls back to 0 when the entry is missing; the setter here does nothing.
            get { return baseStream.GetKeyValueAsInt("/Width", 0); }
            set { }
        }

		/// <summary>
		/// Gets image height.
		/// </summary>
		public virtual int Height
        {
            get { return baseStream.GetKeyValueAsInt("/Height", 0); }
            set { }
        }

		/// <summary>
		/// Gets or sets value indicating whether to use image interpolation when scaling the image.
		/// </summary>
        public bool Interpolate
        {
            get { return baseStream.GetKeyValueAsBool("/Interpolate", false); }
            set { baseStream[PdfNames.Interpolate] = new PdfCosBoolean(value); }
        }

		/// <summary>
		/// Gets or sets colorspace of the image. If ColorSpace is not set (<b>null</b>), the image is
		/// replacement for masking image i.e. only areas of other content where the mask specifies
		/// areas to be painted shall be marked and the color of the content drawn is the fill color
		/// (not stroke color).
		/// </summary>
		public PdfColorSpace ColorSpace
        {
            get { return colorSpace; }
            set
            {
                // Null removes the color space entry from the stream.
                colorSpace = value;
                if (colorSpace != null)
                    this.ImageCosStream[PdfNames.ColorSpace] = colorSpace.ColorSpaceCosObject;
                else
                    this.ImageCosStream[PdfNames.ColorSpace] = null;
            }
        }

		/// <summary>
		/// Gets or sets image number of color bits per component.
		/// </summary>
        public int BitsPerComponent
        {
            get { return this.ImageCosStream.GetKeyValueAsInt("/BitsPerComponent", 0); }
            set
            {
                // Only 1, 2, 4, 8 or 16 bits per component are accepted.
                if (value != 1 && value != 2 && value != 4 && value != 8 && value != 16)
                    throw new System.ArgumentOutOfRangeException("BitsPerComponent", "BitsPerComponent must be 1, 2, 4, 8 or 16.");

                this.ImageCosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(value);
            }
        }

		/// <summary>
		/// Gets or sets image mask of the image.
		/// </summary>
        public PdfImageMask Mask
        {
            get { return imageMask; }
            set
            {
                // Both mask entries are cleared first, so an image never holds both Mask and
                // SMask, and null leaves it unmasked.
                baseStream[PdfNames.Mask] = null;
                baseStream[PdfNames.SMask] = null;

                imageMask = value;
                if (imageMask != null)
                {
                    PdfCosObject dictOrStream = imageMask.GetMaskCosObject();
                    if (dictOrStream != null)
                    {
                        // Soft masks go under SMask; all other masks go under Mask.
                        if (imageMask is PdfSoftMask)
                        {
                            baseStream[PdfNames.SMask] = dictOrStream;
                        }
                        else
                        {
                            PdfCosStream maskStream = dictOrStream as PdfCosStream;
                            if (maskStream != null)
                            {
                                // A stream mask is forced into a stencil: ImageMask is set to true
                                // and its color space is dropped, which changes the shared mask
                                // stream.
                                maskStream[PdfNames.ImageMask] = new PdfCosBoolean(true);
                                maskStream[PdfNames.ColorSpace] = null;
                            }
                            // A color-range mask is stored here as an array instead of a stream.
                            baseStream[PdfNames.Mask] = dictOrStream;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Gets or sets alternate images of the image.
		/// </summary>
		public PdfAlternateImageCollection AlternateImages
        {
            get { return alternateImages; }
            set
            {
                // The collection's array is linked into the stream, so later changes to the
                // collection show up without setting it again.
                alternateImages = value;

                if (alternateImages == null)
                    baseStream[PdfNames.Alternates] = null;
                else
                    baseStream[PdfNames.Alternates] = alternateImages.AlternatesArray;
            }
        }

		/// <summary>
		/// Gets or sets optional <see cref="PdfMeasure"/> of the image.
		/// </summary>
		public PdfMeasure Measure
        {
            get { return measure; }
            set
            {
                measure = value;
                if (measure != null)
                    baseStream[PdfNames.Measure] = measure.MeasureCosDictionary;
                else
                    baseStream[PdfNames.Measure] = null;
            }
        }

		/// <summary>
		/// Gets or sets optional <see cref="PdfPointData"/> of the image.
		/// </summary>
		public PdfPointData PointData
        {
            get { return pointData; }
            set
            {
                pointData = value;
                if (pointData != null)
                    baseStream[PdfNames.PtData] = pointData.PointDataCosDictionary;
                else
                    baseStream[PdfNames.PtData] = null;
            }
        }

		/// <summary>
		/// Gets or sets <see cref="PdfStructureElement"/> to which image belongs.
		/// This is global setting which holds for the whole image. 
		/// If you need more detailed approach, see <see cref="PdfContentLogicalStructure"/>.
		/// </summary>
		public PdfStructureElement StructureElement
        {
            get { return structureElement; }
            // Kept only on this object; nothing is written to the image stream.
            set { structureElement = value; }
        }
    }
}
