using System;

using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color in the CalRGB color space.
    /// </summary>
    public class PdfCalRgbColor : PdfColor
    {
        private double red;

        private double green;

        private double blue;

        /// <summary>
        /// Initializes a new instance of the PdfCalRgbColor class.
        /// </summary>
        /// <param name="colorSpace">Color space of the color</param>
        public PdfCalRgbColor(PdfCalRgbColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets or sets the red component of this color. Red is defined on a scale from 0.0 to 1.0.
        /// </summary>
        public double Red
        {
            get
            {
                return red;
            }
            set
            {
                // Each channel is held to 0 to 1, and assigning out-of-range data through Copy
                // throws.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Red", "Red cannot be less than 0 or greater than 1");
                }

                red = value;
            }
        }

        /// <summary>
        /// Gets or sets the green component of this color. Green is defined on a scale from 0.0 to 1.0.
        /// </summary>
        public double Green
        {
            get
            {
                return green;
            }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Green", "Green cannot be less than 0 or greater than 1");
                }

                green = value;
            }
        }

        /// <summary>
        /// Gets or sets the blue component of this color. Blue is defined on a scale from 0.0 to 1.0.
        /// </summary>
        public double Blue
        {
            get
            {
                return blue;
            }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Blue", "Blue cannot be less than 0 or greater than 1");
                }

                blue = value;
            }
        }

        /// <summary>
        /// Returns a value indicating whether this PdfCalRgbColor instance is equal to the specified object. 
        /// </summary>
        /// <param name="obj">An object to compare to this instance.</param>
        /// <returns>true if obj is PdfCalRgbColor equal to this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfCalRgbColor color = obj as PdfCalRgbColor;

            if (color == null)
            {
                return false;
            }

            // Equal channels in different color spaces still count as unequal.
            if (!this.ColorSpace.Equals(color.ColorSpace))
            {
                return false;
            }

            if (color.Red == this.Red && color.Green == this.Green && color.Blue == this.Blue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>The hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Channels are mixed with weights 100 and 10 before hashing, so equal colors hash
            // alike.
            return ((red * 100) + (green * 10) + blue).GetHashCode();
        }

        /// <summary>
        /// Creates a new <see cref="Mivoza.Pdf.Graphics.PdfColor"/> that is a copy of the current PdfColor.
        /// </summary>
        /// <returns>A new PdfColor that is a copy of this PdfColor.</returns>
        public override PdfColor Copy()
        {
            return new PdfCalRgbColor(this.ColorSpace as PdfCalRgbColorSpace)
            {
                Red = this.Red,
                Green = this.Green,
                Blue = this.Blue
            };
        }

        internal override int WriteComponents(double[] rgb, int rgbPoint)
        {
            rgb[rgbPoint] = red;
            rgb[rgbPoint + 1] = green;
            rgb[rgbPoint + 2] = blue;

            // Three components are written; the caller moves its offset by this count.
            return 3;
        }
    }
}
