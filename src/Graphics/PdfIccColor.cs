using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a color in the ICC-based color space.
	/// </summary>
	public class PdfIccColor : PdfColor
	{
		private double[] _colorComponents;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfIccColor"/> class with specified values.
		/// </summary>
		/// <param name="colorSpace">The PdfIccColorSpace object to associate with this color value.</param>
		public PdfIccColor(PdfIccColorSpace colorSpace)
			: base(colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");
			}
		}

		/// <summary>
		/// Gets or sets the color component values.
		/// </summary>
		public double[] ColorComponents
		{
			// Null until assigned. Equals, GetHashCode, WriteComponents and Copy read its Length,
			// so it must be set first.
			get { return _colorComponents; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ColorComponents", "ColorComponents cannot be null.");
				}

				PdfIccColorSpace iccColorSpace = ColorSpace as PdfIccColorSpace;
				// The length must equal N from the profile stream of the associated space.
				if (value.Length != iccColorSpace.ColorComponents)
				{
					throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents length must be equal to number of color components defined on the ICC colorspace.");
				}

				// Stores the caller's array reference, so later changes by the caller show
				// through.
				_colorComponents = value;
			}
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		public override bool Equals(object obj)
		{
			PdfIccColor color = obj as PdfIccColor;
			if (color == null)
			{
				return false;
			}

			if (!ColorSpace.Equals(color.ColorSpace))
			{
				return false;
			}

			if (_colorComponents.Length != color.ColorComponents.Length)
			{
				return false;
			}

			bool equal = true;
			for (int i = 0; i < _colorComponents.Length; i++)
			{
				if (_colorComponents[i] != color.ColorComponents[i])
				{
					equal = false;
					break;
				}
			}

			return equal;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// Sums component i times 10^i, e.g. {0.1, 0.2, 0.3} gives 0.1 + 2 + 30 = 32.1. Colors
			// that Equals treats as equal yield the same sum.
			int factor = 1;
			double temp = 0;
			for (int i = 0; i < _colorComponents.Length; i++)
			{
				temp += _colorComponents[i] * factor;
				factor *= 10;
			}

			return temp.GetHashCode();
		}

		internal override int WriteComponents(double[] color, int index)
		{
			int colorComponentsLength = _colorComponents.Length;
			Array.Copy(_colorComponents, 0, color, index, colorComponentsLength);
			return colorComponentsLength;
		}

		/// <summary>
		/// Makes a copy of this object.
		/// </summary>
		public override PdfColor Copy()
		{
			PdfIccColor color = new PdfIccColor(ColorSpace as PdfIccColorSpace);
			color.ColorComponents = new double[_colorComponents.Length];
			// Fills a new array so the copy shares no storage with this color.
			System.Array.Copy(_colorComponents, color.ColorComponents, _colorComponents.Length);
			return color;
		}
	}
}
