using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Class representation of PDF "CalRGB" color space.</summary>
	public class PdfCalRgbColorSpace : PdfColorSpace
	{
		#region Private Fields

		double[] colorBuffer;

		#endregion Private Fields

		#region Internal Constructors

		/// <summary>
		/// Wraps an array read from a document; the dictionary is expected at index 1, and every
		/// property below indexes it there without a null check.
		/// </summary>
		internal PdfCalRgbColorSpace(PdfCosArray cosArray) : base(cosArray)
		{
			type = PdfColorSpaceType.CalRgb;
			// Only the first three slots are used by the conversions, which copy three components
			// in before transforming them.
			this.colorBuffer = new double[32];
		}

		#endregion Internal Constructors

		#region Public Constructors

		/// <summary>Initializes a new instance of PdfCalRgbColorSpace class.</summary>
		public PdfCalRgbColorSpace() : base(new PdfCosArray())
		{
			// Builds the two-element layout the properties rely on: the name at index 0, the
			// parameter dictionary at index 1.
			CalRgbArray.Add(PdfNames.CalRGB);
			CalRgbArray.Add(new PdfCosDictionary());

			// A new space always gets a white point, since WhitePoint has no null fallback in the
			// conversions.
			WhitePoint = new double[] { 0.9505, 1, 1.089 };
			type = PdfColorSpaceType.CalRgb;
			colorBuffer = new double[32];
		}

		#endregion Public Constructors

		#region Internal Properties

		internal PdfCosArray CalRgbArray
		{
			get { return ColorSpaceCosObject as PdfCosArray; }
		}

		#endregion Internal Properties

		#region Public Properties

		/// <summary>Gets or sets the array of three numbers specifying the tri-Stimulus value, in the CIE 1931 XYZ space, of the diffuse white point.
		/// WhitePoint must be an array of 3 elements.
		/// Xw &gt; 0, Yw = 1, Zw &gt; 0.</summary>
		public double[] WhitePoint
		{
			get
			{
				double[] value = null;

				PdfCosArray whitePoint = (CalRgbArray[1] as PdfCosDictionary)[PdfNames.WhitePoint] as PdfCosArray;
				if (whitePoint != null)
				{
					value = whitePoint.ToDoubleArray();
				}

				return value;
			}
			set
			{
				// Null is rejected here, unlike BlackPoint, Gamma and Matrix, where null removes
				// the entry.
				if (value == null || value.Length != 3)
				{
					throw new System.ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
				}

				(CalRgbArray[1] as PdfCosDictionary)[PdfNames.WhitePoint] = new PdfCosArray(value);
			}
		}

		/// <summary>Gets or sets the array of three numbers specifying the tri-Stimulus value, in the CIE 1931 XYZ space, of the diffuse black point.
		/// BlackPoint is an array of 3 elements specifying the black point in CIE 1931 XYZ coordinates.
		/// Each of Xa, Ya, or Za must be greater or equal zero.</summary>
		public double[] BlackPoint
		{
			get
			{
				double[] value = null;

				PdfCosArray blackPoint = (CalRgbArray[1] as PdfCosDictionary)[PdfNames.BlackPoint] as PdfCosArray;
				if (blackPoint != null)
				{
					value = blackPoint.ToDoubleArray();
				}

				return value;
			}
			set
			{
				if (value != null)
				{
					if (value.Length != 3)
					{
						throw new System.ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
					}
				}

				PdfCosDictionary colorSpaceDict = CalRgbArray[1] as PdfCosDictionary;

				if (value != null)
				{
					colorSpaceDict[PdfNames.BlackPoint] = new PdfCosArray(value);
				}
				else
				{
					colorSpaceDict[PdfNames.BlackPoint] = null;
				}
			}
		}

		/// <summary>Gets or sets the array of three numbers specifying the gamma (gamma R, gamma G, gamma B) for the red, green, and blue components of the color space.
		/// Gamma array must have 3 elements.
		/// Gamma array elements must be greater than 0.</summary>
		public double[] Gamma
		{
			get
			{
				double[] value = null;

				PdfCosArray gamma = (CalRgbArray[1] as PdfCosDictionary)[PdfNames.Gamma] as PdfCosArray;
				if (gamma != null)
				{
					value = gamma.ToDoubleArray();
				}

				return value;
			}
			set
			{
				if (value != null)
				{
					if (value.Length != 3)
					{
						throw new System.ArgumentOutOfRangeException("Gamma", "Gamma array must have 3 elements.");
					}
				}

				PdfCosDictionary colorSpaceDict = CalRgbArray[1] as PdfCosDictionary;

				if (value != null)
				{
					colorSpaceDict[PdfNames.Gamma] = new PdfCosArray(value);
				}
				else
				{
					colorSpaceDict[PdfNames.Gamma] = null;
				}
			}
		}

		/// <summary>Gets or sets the array of nine number specifying the linear interpretation of the space’s A, B, and C components.
		/// Matrix must be an array with nine elements.</summary>
		public double[] Matrix
		{
			get
			{
				double[] value = null;
				PdfCosArray matrix = (this.CalRgbArray[1] as PdfCosDictionary)[PdfNames.Matrix] as PdfCosArray;

				if (matrix != null)
				{
					value = matrix.ToDoubleArray();
				}

				return value;
			}
			set
			{
				if (value != null)
				{
					if (value.Length != 9)
					{
						throw new System.ArgumentOutOfRangeException("Matrix", "Matrix array must have 9 elements.");
					}
				}

				PdfCosDictionary colorSpaceDict = CalRgbArray[1] as PdfCosDictionary;

				if (value != null)
				{
					colorSpaceDict[PdfNames.Matrix] = new PdfCosArray(value);
				}
				else
				{
					colorSpaceDict[PdfNames.Matrix] = null;
				}
			}
		}

		/// <summary>Gets number of color components in the color space.</summary>
		public override int ColorComponentCount
		{
			get
			{
				return 3;
			}
		}

		/// <summary>
		/// Conversions from this space produce RGB components, so callers treat the reduced result
		/// as three values.
		/// </summary>
		internal override PdfColorSpaceType SpaceType
		{
			get
			{
				return PdfColorSpaceType.Rgb;
			}
		}

		#endregion Public Properties

		#region Public Methods

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// A missing Gamma entry means a gamma of 1 per component, leaving values unchanged
			// apart from rounding.
			double[] gamma = Gamma;
			if (gamma == null)
			{
				gamma = new double[] { 1, 1, 1 };
			}

			Array.Copy(color, colorOffset, colorBuffer, 0, 3);
			//gamma correction
			for (int i = 0; i < 3; i++)
			{
				// Each component is quantized to 0..255 before and after the power, so 0.5 with
				// gamma 2.2 becomes 128, then 56, then about 0.2196.
				colorBuffer[i] = (int)((255 * colorBuffer[i]) + 0.5);
				colorBuffer[i] = (int)((255 * Math.Pow(colorBuffer[i] / 255, gamma[i])) + 0.5);
				colorBuffer[i] = colorBuffer[i] / 255;
			}

			// A missing Matrix means the identity, so the gamma-corrected ABC values are used
			// directly as XYZ.
			double[] matrix = Matrix;
			if (matrix == null)
			{
				matrix = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
			}
			//matrix transformation
			double X = (matrix[0] * colorBuffer[0]) + (matrix[3] * colorBuffer[1]) + (matrix[6] * colorBuffer[2]);
			double Y = (matrix[1] * colorBuffer[0]) + (matrix[4] * colorBuffer[1]) + (matrix[7] * colorBuffer[2]);
			double Z = (matrix[2] * colorBuffer[0]) + (matrix[5] * colorBuffer[1]) + (matrix[8] * colorBuffer[2]);

			double[] RGB = new double[3];
			//XYZ to RGB matrix transformaton
			RGB[0] = (X * 3.240479) - (Y * 1.537150) - (Z * 0.498535);
			RGB[1] = -(X * 0.969256) + (Y * 1.875992) + (Z * 0.041556);
			RGB[2] = (X * 0.055648) - (Y * 0.204043) + (Z * 1.057311);

			for (int i = 0; i < 3; i++)
			{
				//gamma correction
				RGB[i] = RGB[i] <= 0.0031308 ? 12.92 * RGB[i] : (1.055 * Math.Pow(RGB[i], (1 / 2.4))) - 0.055;

				//bound to 0-1 range
				RGB[i] = RGB[i] > 1 ? 1 : RGB[i] < 0 ? 0 : RGB[i];
			}

			rgb[rgbOffset] = (byte)((255 * RGB[0]) + 0.5);//R
			rgb[rgbOffset + 1] = (byte)((255 * RGB[1]) + 0.5);//G
			rgb[rgbOffset + 2] = (byte)((255 * RGB[2]) + 0.5);//B
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Same pipeline as ConvertToRgb but writes three doubles in 0..1 instead of bytes; keep
		/// the two in step when changing either.
		/// </summary>
		internal override void ConvertToRgbComponents(double[] source, int sourceOffset, double[] destination, int destinationOffset)
		{
			double[] gamma = Gamma;
			if (gamma == null)
			{
				gamma = new double[] { 1, 1, 1 };
			}

			Array.Copy(source, sourceOffset, this.colorBuffer, 0, 3);
			//gamma correction
			for (int i = 0; i < 3; i++)
			{
				this.colorBuffer[i] = (int)((255 * this.colorBuffer[i]) + 0.5);
				this.colorBuffer[i] = (int)((255 * Math.Pow(this.colorBuffer[i] / 255, gamma[i])) + 0.5);
				this.colorBuffer[i] = this.colorBuffer[i] / 255;
			}

			double[] matrix = Matrix;
			if (matrix == null)
			{
				matrix = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
			}
			//matrix transformation
			double X = (matrix[0] * this.colorBuffer[0]) + (matrix[3] * this.colorBuffer[1]) + (matrix[6] * this.colorBuffer[2]);
			double Y = (matrix[1] * this.colorBuffer[0]) + (matrix[4] * this.colorBuffer[1]) + (matrix[7] * this.colorBuffer[2]);
			double Z = (matrix[2] * this.colorBuffer[0]) + (matrix[5] * this.colorBuffer[1]) + (matrix[8] * this.colorBuffer[2]);

			//XYZ to RGB matrix transformaton
			destination[destinationOffset] = (X * 3.240479) - (Y * 1.537150) - (Z * 0.498535);
			destination[destinationOffset + 1] = -(X * 0.969256) + (Y * 1.875992) + (Z * 0.041556);
			destination[destinationOffset + 2] = (X * 0.055648) - (Y * 0.204043) + (Z * 1.057311);

			for (int i = 0; i < 3; i++)
			{
				//gamma correction
				destination[destinationOffset + i] = destination[destinationOffset + i] <= 0.0031308 ? 12.92 * destination[destinationOffset + i] : (1.055 * Math.Pow(destination[destinationOffset + i], (1 / 2.4))) - 0.055;

				//bound to 0-1 range
				destination[destinationOffset + i] = destination[destinationOffset + i] > 1 ? 1 : destination[destinationOffset + i] < 0 ? 0 : destination[destinationOffset + i];
			}
		}

		internal override PdfColor CreateColor(double[] components)
		{
			return new PdfCalRgbColor(this) { Red = components[0], Green = components[1], Blue = components[2] };
		}

		#endregion Internal Methods
	}
}
