using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represent range of colors for image masking.
	/// </summary>
	public class PdfColorMask : PdfImageMask
    {
        private PdfColor startColor;
        private PdfColor endColor;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfColorMask"/> class.
		/// </summary>
        public PdfColorMask()
        {
            // The default range is the single color white.
            this.startColor = new PdfRgbColor(255, 255, 255);
            this.endColor = new PdfRgbColor(255, 255, 255);
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfColorMask"/> class.
		/// </summary>
		/// <param name="startColor">Starting color in the range of colors.</param>
		/// <param name="endColor">Ending color in the range of colors.</param>
        public PdfColorMask(PdfColor startColor, PdfColor endColor)
        {
            this.startColor = startColor;
            this.endColor = endColor;
        }

		/// <summary>
		/// Gets or sets starting color in the range of colors.
		/// </summary>
        public PdfColor StartColor
        {
            get { return startColor; }
            set { startColor = value; }
        }

		/// <summary>
		/// Gets or sets ending color in the range of colors.
		/// </summary>
        public PdfColor EndColor
        {
            get { return endColor; }
            set { endColor = value; }
        }

		/// <summary>
		/// Gets cos representation of the mask.
		/// </summary>
        internal override PdfCosObject GetMaskCosObject()
        {
            PdfCosArray maskArray = null;

            // A null start or end color gives no mask array at all.
            if (startColor != null && endColor != null)
            {
                double[] colorComponents1 = startColor.ComponentArray;
                // RGB components run from 0 to 1 and are rounded to the range 0 to 255, e.g. 0.5
                // becomes 128.
                if (startColor.ColorSpace.Type == PdfColorSpaceType.Rgb) 
                    colorComponents1 = new double[] { (int)(colorComponents1[0] * 255 + 0.5), 
                                                  (int)(colorComponents1[1] * 255 + 0.5), 
                                                  (int)(colorComponents1[2] * 255 + 0.5) };
                double[] colorComponents2 = endColor.ComponentArray;
                if (endColor.ColorSpace.Type == PdfColorSpaceType.Rgb) 
                    colorComponents2 = new double[] { (int)(colorComponents2[0] * 255 + 0.5),
                                                  (int)(colorComponents2[1] * 255 + 0.5),
                                                  (int)(colorComponents2[2] * 255 + 0.5) };

                maskArray = new PdfCosArray();
                // The array alternates minimum and maximum per component; when the color spaces
                // differ in size, only the shorter count is used.
                for (int i = 0, n = Math.Min(colorComponents1.Length, colorComponents2.Length); i < n; i++)
                {
                    maskArray.Add(new PdfCosNumber(colorComponents1[i]));
                    maskArray.Add(new PdfCosNumber(colorComponents2[i]));
                }
            }

            return maskArray;
        }
	}
}
