using System;

using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color in the CalGray color space.
    /// </summary>
    public class PdfCalGrayColor : PdfColor
    {
        private double _gray;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCalGrayColor"/> class.
        /// </summary>
        /// <param name="colorSpace">Color space of the color.</param>
        public PdfCalGrayColor(PdfCalGrayColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets or sets the gray component of the color. Gray is defined on an absolute scale from 0.0 (black) to 1.0 (white).
        /// </summary>
        public double Gray
        {
            get
            {
                return _gray;
            }
            set
            {
                // Values outside 0 to 1 are rejected here, so Copy and CloneAssistant throw on bad
                // input.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Gray", "Gray cannot be less than 0 or greater than 1");
                }

                _gray = value;
            }
        }

        /// <summary>
        /// Returns a value indicating whether this PdfCalGrayColor instance is equal to the specified object. 
        /// </summary>
        /// <param name="obj">An object to compare to this instance.</param>
        /// <returns>true if obj is PdfCalGrayColor equal to this instance; otherwise, false.</returns> 
        public override bool Equals(object obj)
        {
            PdfCalGrayColor color = obj as PdfCalGrayColor;

            if (color == null)
            {
                return false;
            }

            // Colors in different color spaces never compare equal, even when their gray values
            // match.
            if (!this.ColorSpace.Equals(color.ColorSpace))
            {
                return false;
            }

            return (color.Gray == this.Gray);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>The hash code for this instance.</returns>
		public override int GetHashCode()
        {
            // Hash uses gray alone, so equal colors give equal hashes even when their spaces
            // differ.
            return _gray.GetHashCode();
        }

        /// <summary>
        /// Creates a new <see cref="Mivoza.Pdf.Graphics.PdfColor"/> that is a copy of the current PdfColor.
        /// </summary>
        /// <returns>A new PdfColor that is a copy of this PdfColor.</returns>
        public override PdfColor Copy()
        {
            return new PdfCalGrayColor(this.ColorSpace as PdfCalGrayColorSpace)
            {
                Gray = this.Gray
            };
        }

        internal override int WriteComponents(double[] rgb, int rgbPoint)
        {
            // One component is written, and the return value tells the caller how far to move the
            // offset.
            rgb[rgbPoint] = this._gray;

            return 1;
        }
    }
}
