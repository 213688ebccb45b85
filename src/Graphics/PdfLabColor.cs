using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represent a color in the CIE L*a*b* color space.
	/// </summary>
	public class PdfLabColor : PdfColor
	{
		/// <summary>
		/// Components start at 0. No check runs until a setter is called.
		/// </summary>
		private double _l;
		private double _a;
		private double _b;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfLabColor"/> class with specified values.
		/// </summary>
		/// <param name="colorSpace">The Lab color space that this color belongs to.</param>
		public PdfLabColor(PdfLabColorSpace colorSpace)
			: base(colorSpace)
		{

		}

		/// <summary>
		/// Gets or sets L-component of CIE L*a*b* color. Cannot be less than 0 or greater than 100.
		/// </summary>
		public double L
		{
			get { return _l; }
			set
			{
				// L is limited to 0..100 whatever the space's Range says.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("L", "L cannot be less than 0 or greater than 100");
				}

				_l = value;
			}
		}

		/// <summary>
		/// Gets or sets A-component of CIE L*a*b* color.
		/// </summary>
		public double A
		{
			get { return _a; }
			set
			{
				PdfLabColorSpace labColorSpace = ColorSpace as PdfLabColorSpace;
				// Range is [amin amax bmin bmax], and A uses the first pair. Without a Range, A is
				// not checked.
				if (labColorSpace.Range != null)
				{
					if (value < labColorSpace.Range[0] || value > labColorSpace.Range[1])
					{
						throw new ArgumentOutOfRangeException("A", "A cannot be outside the Lab colorspace range.");
					}
				}

				_a = value;
			}
		}

		/// <summary>
		/// Gets or sets B-component of CIE L*a*b* color.
		/// </summary>
		public double B
		{
			get { return _b; }
			set
			{
				PdfLabColorSpace labColorSpace = ColorSpace as PdfLabColorSpace;
				if (labColorSpace.Range != null)
				{
					if (value < labColorSpace.Range[2] || value > labColorSpace.Range[3])
					{
						throw new ArgumentOutOfRangeException("B", "B cannot be outside the Lab colorspace range.");
					}
				}

				_b = value;
			}
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		public override bool Equals(object obj)
		{
			PdfLabColor color = obj as PdfLabColor;
			if (color == null)
			{
				return false;
			}

			if (!ColorSpace.Equals(color.ColorSpace))
			{
				return false;
			}

			// Exact double equality on all three components.
			return color.L == _l && color.A == _a && color.B == _b;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// Weighted sum, e.g. L 50, a 10, b 5 gives 5105. Equal colors yield equal sums.
			return (_l * 100 + _a * 10 + _b).GetHashCode();
		}

		/// <summary>
		/// Makes a copy of this object.
		/// </summary>
		public override PdfColor Copy()
		{
			// The initializer runs the setters in order L, A, B, so the values are checked against
			// this space's Range again.
			return new PdfLabColor(ColorSpace as PdfLabColorSpace) { L = _l, A = _a, B = _b };
		}

		internal override int WriteComponents(double[] color, int index)
		{
			color[index] = _l;
			color[index + 1] = _a;
			color[index + 2] = _b;
			// Three components are written, and the count lets the caller advance its index.
			return 3;
		}
	}
}
