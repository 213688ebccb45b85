/*
 * Wraps a PDF Lab color space stored as a two-element COS array: a name at index 0 and a parameter
 * dictionary at index 1. WhitePoint, BlackPoint and Range read and write that dictionary directly,
 * so the array must already have this shape. The public constructor builds it, and the internal
 * one adopts an existing array as is. Both conversion methods share the same Lab to XYZ to RGB
 * math and differ only in output form, and CreateColor builds a PdfLabColor from three values.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a CIE 1976 L*a*b color space.
	/// </summary>
	public class PdfLabColorSpace : PdfColorSpace
	{
		#region Constructors

		/// <summary>
		/// The array is not checked here, so the property accessors will fail if index 1 is not a
		/// dictionary.
		/// </summary>
		internal PdfLabColorSpace(PdfCosArray array)
			: base(array)
		{
			type = PdfColorSpaceType.Lab;
		}

		/// <summary>
		/// Creates new instance of PdfLabColorSpace.
		/// </summary>
		public PdfLabColorSpace()
			: base(new PdfCosArray())
		{
			// The name and dictionary must be added before WhitePoint is assigned, because its
			// setter writes into LabArray[1].
			LabArray.Add(PdfNames.Lab);
			LabArray.Add(new PdfCosDictionary());
			// A default is stored so that a new instance always has a three-value white point.
			WhitePoint = new double[] { 0.9505, 1, 1.0890 };

			type = PdfColorSpaceType.Lab;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns null if the underlying COS object is not an array.
		/// </summary>
		internal PdfCosArray LabArray
		{
			get
			{
				return ColorSpaceCosObject as PdfCosArray;
			}
		}

		/// <summary>
		/// Gets or sets an array that provide the XYZ values of typical viewing condition white point.
		/// </summary>
		public double[] WhitePoint
		{
			get
			{
				double[] values = null;
				// Returns null when the entry is absent or is not an array.
				PdfCosArray array = (LabArray[1] as PdfCosDictionary)[PdfNames.WhitePoint] as PdfCosArray;
				if (array != null)
				{
					values = array.ToDoubleArray();
				}
				return values;
			}
			set
			{
				// Unlike BlackPoint and Range, a null value is rejected, so the white point cannot
				// be removed.
				if (value == null || value.Length != 3)
				{
					throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
				}
				(LabArray[1] as PdfCosDictionary)[PdfNames.WhitePoint] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets an optional array that provide the XYZ values of typical viewing condition black point.
		/// </summary>
		public double[] BlackPoint
		{
			get
			{
				double[] values = null;
				PdfCosArray array = (LabArray[1] as PdfCosDictionary)[PdfNames.BlackPoint] as PdfCosArray;
				if (array != null)
				{
					values = array.ToDoubleArray();
				}
				return values;
			}
			set
			{
				// Null is allowed and is passed on to the dictionary in place of an array, while
				// any non-null array must hold exactly three values.
				if (value != null)
				{
					if (value.Length != 3)
					{
						throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
					}
				}

				var dictionary = LabArray[1] as PdfCosDictionary;
				if (value != null)
				{
					dictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
				}
				else
				{
					dictionary[PdfNames.BlackPoint] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets an optional array that provide a, b, c, d values for a and b range.
		/// </summary>
		public double[] Range
		{
			get
			{
				double[] values = null;
				PdfCosArray array = (LabArray[1] as PdfCosDictionary)[PdfNames.Range] as PdfCosArray;
				if (array != null)
				{
					values = array.ToDoubleArray();
				}
				return values;
			}
			set
			{
				if (value != null)
				{
					// Range takes four values, two bounds for a and two for b.
					if (value.Length != 4)
					{
						throw new ArgumentOutOfRangeException("Range", "Range array must have 4 elements.");
					}
				}

				var dictionary = LabArray[1] as PdfCosDictionary;
				if (value != null)
				{
					dictionary[PdfNames.Range] = new PdfCosArray(value);
				}
				else
				{
					dictionary[PdfNames.Range] = null;
				}
			}
		}

		/// <summary>
		/// Get color component count used in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get
			{
				// One component each for L, a and b.
				return 3;
			}
		}

		internal override PdfColorSpaceType SpaceType
		{
			get
			{
				return PdfColorSpaceType.Rgb;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reserved for internal use.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Components are read starting at colorOffset in the input array.
			double l = color[colorOffset];
			double a = color[colorOffset + 1];
			double b = color[colorOffset + 2];
			// Inverse CIE Lab step: for L=100 and a=b=0, P, Q and R are all 1, so x=y=z=1, and the
			// scaled sums below come to about 1.0, giving white (255,255,255).
			double P = (l + 16) / 116;
			double Q = (P + a / 500);
			double R = (P - b / 200);
			// Below 6/29 a linear segment replaces the cube, so for example L=0 gives P=16/116 and
			// y=0.
			double x = Q >= 6 / 29.0 ? Q * Q * Q : 108 / 841.0 * (Q - 16 / 116.0);
			double y = P >= 6 / 29.0 ? P * P * P : 108 / 841.0 * (P - 16 / 116.0);
			double z = R >= 6 / 29.0 ? R * R * R : 108 / 841.0 * (R - 16 / 116.0);

			(double r, double g, double b) C = (3.240449 * x - 1.537136 * y - 0.498531 * z, -0.969265 * x + 1.876011 * y + 0.04155600070953369 * z, 0.055643 * x - 0.204026 * y + 1.057229 * z);
			var r = C.r * 0.830026;
			var g = C.g * 1.05452;
			var bb = C.b * 1.1003;

			// Clamping to 0..1 keeps Sqrt off negative values and keeps the result at most 255,
			// and adding 0.5 rounds because the byte cast truncates.
			rgb[rgbOffset] = (byte)(Math.Sqrt(r < 0 ? 0 : (r > 1 ? 1 : r)) * 255 + 0.5);
			rgb[rgbOffset + 1] = (byte)(Math.Sqrt(g < 0 ? 0 : (g > 1 ? 1 : g)) * 255 + 0.5);
			rgb[rgbOffset + 2] = (byte)(Math.Sqrt(bb < 0 ? 0 : (bb > 1 ? 1 : bb)) * 255 + 0.5);
		}

		/// <summary>
		/// Must stay in step with ConvertToRgb, using the same math but leaving each channel as a
		/// 0..1 double.
		/// </summary>
		internal override void ConvertToRgbComponents(double[] color, int colorOffset, double[] rgb, int rgbOffset)
		{
			var l = color[colorOffset];
			var a = color[colorOffset + 1];
			var b = color[colorOffset + 2];
			double P = (l + 16) / 116;
			double Q = (P + a / 500);
			double R = (P - b / 200);
			double x = Q >= 6 / 29.0 ? Q * Q * Q : 108 / 841.0 * (Q - 16 / 116.0);
			double y = P >= 6 / 29.0 ? P * P * P : 108 / 841.0 * (P - 16 / 116.0);
			double z = R >= 6 / 29.0 ? R * R * R : 108 / 841.0 * (R - 16 / 116.0);

			(double r, double g, double b) C = (3.240449 * x - 1.537136 * y - 0.498531 * z, -0.969265 * x + 1.876011 * y + 0.04155600070953369 * z, 0.055643 * x - 0.204026 * y + 1.057229 * z);
			var r = C.r * 0.830026;
			var g = C.g * 1.05452;
			var bb = C.b * 1.1003;

			rgb[rgbOffset] = Math.Sqrt(r < 0 ? 0 : (r > 1 ? 1 : r));
			rgb[rgbOffset + 1] = Math.Sqrt(g < 0 ? 0 : (g > 1 ? 1 : g));
			rgb[rgbOffset + 2] = Math.Sqrt(bb < 0 ? 0 : (bb > 1 ? 1 : bb));
		}

		/// <summary>
		/// Reads indices 0 to 2 without an offset, so the array needs at least three values.
		/// </summary>
		internal override PdfColor CreateColor(double[] color)
		{
			return new PdfLabColor(this)
			{
				L = color[0],
				A = color[1],
				B = color[2]
			};
		}

		#endregion
	}
}
