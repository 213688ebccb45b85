using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an alternative image for a <see cref="PdfImage"/>.
    /// </summary>
    public class PdfAlternateImage
    {
        private PdfCosDictionary dictionary;
        private PdfImage image;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAlternateImage"/> class.
		/// </summary>
		/// <param name="image">Alternative image for a <see cref="PdfImage"/>.</param>
		public PdfAlternateImage(PdfImage image)
        {
            dictionary = new PdfCosDictionary();
            // Goes through the setter, so null throws and the dictionary entry is written.
            Image = image;
        }

		/// <summary>
		/// Gets cos representation of the alternative image.
		/// </summary>
		internal PdfCosDictionary AlternateDictionary
        {
            get { return dictionary; }
        }

		/// <summary>
		/// Gets or sets alternative image.
		/// </summary>
		public PdfImage Image
        {
            get { return image; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("Image");

                image = value;
                // The dictionary points at the image's own stream, so it is shared and not copied.
                dictionary[PdfNames.Image] = image.ImageCosStream;
            }
        }

		/// <summary>
		/// Gets or sets value indicating whether alternative image will be used
		/// when image is printed and when not. <b>True</b> if alternative image
		/// should be used when image is printed and <b>false</b> if alternative
		/// image should be used when the image is not printed.
		/// </summary>
		public bool DefaultForPrinting
        {
            // Falls back to false when the entry is missing.
            get { return dictionary.GetKeyValueAsBool("/DefaultForPrinting", false); }
            set { dictionary[PdfNames.DefaultForPrinting] = new PdfCosBoolean(value); }
        }
    }
}
