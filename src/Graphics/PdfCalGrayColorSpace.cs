/*
 * Models a CalGray color space on top of a COS array of the form [/CalGray dict], where every
 * property reads and writes entries of the dictionary at index 1. The public constructor builds
 * that array and fills in default WhitePoint and Gamma values. The internal constructor wraps an
 * array that already exists. The two conversion methods share one pipeline: scale the white point
 * by the single gray component, multiply by a 3x3 matrix to get linear RGB, apply the sRGB
 * encoding curve and clamp. One method emits bytes; the other collapses the result back to a
 * single weighted value.
 */
using System;
using System.ComponentModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the CalGray color space. 
    /// </summary>
    public class PdfCalGrayColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Wraps an existing array as it stands; every property below expects element 1 of that
        /// array to be the parameter dictionary.
        /// </summary>
        internal PdfCalGrayColorSpace(PdfCosArray colorSpace)
            : base(colorSpace)
        {
            type = PdfColorSpaceType.CalGray;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCalGrayColorSpace"/> class.
        /// </summary>
        public PdfCalGrayColorSpace()
            : base(new PdfCosArray())
        {
            // The name and the dictionary must both be added before the WhitePoint and Gamma
            // setters run, because those setters index element 1 of this array.
            CalGrayArray.Add(PdfNames.CalGray);
            CalGrayArray.Add(new PdfCosDictionary());
            WhitePoint = new double[] { 0.9505, 1, 1.089 };
            Gamma = 1;
            type = PdfColorSpaceType.CalGray;
        }

        internal PdfCosArray CalGrayArray
        {
            get { return ColorSpaceCosObject as PdfCosArray; }
        }

        /// <summary>
        /// Gets or sets the 3 - element WhitePoint array that specifies the red (X), green (Y), and blue (Z) values for the reference white point.
        /// </summary>
        public double[] WhitePoint
        {
            get
            {
                double[] values = null;

                // Returns null when the dictionary has no WhitePoint entry or the entry is not an
                // array.
                PdfCosArray whitePointArray = (CalGrayArray[1] as PdfCosDictionary)[PdfNames.WhitePoint] as PdfCosArray;

                if (whitePointArray != null)
                {
                    values = whitePointArray.ToDoubleArray();
                }

                return values;
            }
            set
            {
                // Null and every length other than 3 are rejected, so unlike BlackPoint this
                // setter cannot remove the entry.
                if (value == null || value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
                }

                (CalGrayArray[1] as PdfCosDictionary)[PdfNames.WhitePoint] =
                    new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets the 3 - element BlackPoint array that specifies the red (X), green (Y), and blue (Z) values for the reference black point.
        /// </summary>
        public double[] BlackPoint
        {
            get
            {
                double[] values = null;

                PdfCosArray blackPointArray = (CalGrayArray[1] as PdfCosDictionary)[PdfNames.BlackPoint] as PdfCosArray;

                if (blackPointArray != null)
                {
                    values = blackPointArray.ToDoubleArray();
                }

                return values;
            }
            set
            {
                // Null is allowed here and, further down, stores null under the BlackPoint key; a
                // non-null array must hold exactly 3 values.
                if (value != null)
                {
                    if (value.Length != 3)
                    {
                        throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
                    }
                }

                PdfCosDictionary gammaDictionary = (CalGrayArray[1] as PdfCosDictionary);

                if (value != null)
                {
                    gammaDictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
                }
                else
                {
                    gammaDictionary[PdfNames.BlackPoint] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets Gamma, a number that specifies the gamma for the gray (A)
        /// color component. Default value is 1.
        /// </summary>
        public double Gamma
        {
            get
            {
                // Falls back to 1 when the dictionary has no Gamma entry.
                return (CalGrayArray[1] as PdfCosDictionary).GetKeyValueAsNumber("/Gamma", 1d);
            }
            set
            {
                (CalGrayArray[1] as PdfCosDictionary)[PdfNames.Gamma] =
                    new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the number of color components for the color space.
        /// </summary>
        public override int ColorComponentCount
        {
            get { return 1; }
        }

        internal override PdfColorSpaceType SpaceType
        {
            get
            {
                return PdfColorSpaceType.Gray;
            }
        }

        /// <remarks>For internal use only.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // WhitePoint is read from the dictionary on each call, so later changes to it affect
            // all conversions that follow.
            double[] whitePoint = this.WhitePoint;

            // Each white point coordinate is scaled by the same gray value, so 0 gives all zeros
            // and 1 gives the white point itself.
            double A = whitePoint[0] * color[colorOffset];

            double B = whitePoint[1] * color[colorOffset];

            double C = whitePoint[2] * color[colorOffset];

            double[] X = new double[3];

            // Linear RGB from the scaled values; with the default white point and gray 1 this
            // gives about 1.0002, 0.9095 and 0.9999.
            X[0] = A * 3.241 - B * 1.5374 - C * 0.4986;

            X[1] = -A * 0.9692 + B * 1.876 - C * 0.0416;

            X[2] = A * 0.0556 - B * 0.204 + C * 1.057;

            for (int i = 0; i < 3; i++)
            {
                // Piecewise sRGB encoding with exponent 1/2.4, then a clamp to 0..1; 0.9095
                // becomes about 0.9591, and 1.0002 becomes 1.
                X[i] = (X[i] <= 0.0031308) ? 12.92 * X[i]
                                        : 1.055 * (double)Math.Pow(X[i], 0.4166666666666667) - 0.055;

                X[i] = (X[i] > 1) ? 1 : ((X[i] < 0) ? 0 : X[i]);
            }

            // Adding 0.5 before the byte cast rounds to the nearest value, and the clamp keeps the
            // result within 0..255; gray 1 with the default white point yields (255, 245, 255).
            rgb[rgbOffset] = (byte)(255.0 * X[0] + 0.5);

            rgb[rgbOffset + 1] = (byte)(255.0 * X[1] + 0.5);

            rgb[rgbOffset + 2] = (byte)(255.0 * X[2] + 0.5);
        }

        internal override void  ConvertToRgbComponents(double[] rgb, int rgbPoint, double[] toCut, int cutPoint)
 	    {
            double[] whitePoint = this.WhitePoint;

            double A = whitePoint[0] * rgb[rgbPoint];

            double B = whitePoint[1] * rgb[rgbPoint];

            double C = whitePoint[2] * rgb[rgbPoint];

            double[] X = new double[3];

            X[0] = A * 3.241 - B * 1.5374 - C * 0.4986;

            X[1] = -A * 0.9692 + B * 1.876 - C * 0.0416;

            X[2] = A * 0.0556 - B * 0.204 + C * 1.057;

            for (int i = 0; i < 3; i++)
            {
                X[i] = (X[i] <= 0.0031308) ? 12.92 * X[i]
                                        : 1.055 * (double)Math.Pow(X[i], 0.4166666666666667) - 0.055;

                X[i] = (X[i] > 1) ? 1 : ((X[i] < 0) ? 0 : X[i]);
            }

            // Same pipeline as ConvertToRgb, but the three encoded channels are folded into one
            // value with weights 0.21, 0.72 and 0.07; for gray 1 this is 0.21 + 0.72 * 0.9591 +
            // 0.07, about 0.9706.
            toCut[cutPoint] = 0.21 * X[0] + 0.72 * X[1] + 0.07 * X[2];
        }

        internal override PdfColor CreateColor(double[] rgb)
        {
            // Only rgb[0] is used; the Gray setter throws if it lies outside 0..1.
            return new PdfCalGrayColor(this)
            {
                Gray = rgb[0]
            };
        }
    }
}
