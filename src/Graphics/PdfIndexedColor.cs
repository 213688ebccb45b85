using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a color in the PDF indexed color space.
	/// </summary>
	public class PdfIndexedColor : PdfColor
	{
		/// <summary>
		/// Defaults to 0 without the range check in ColorIndex.
		/// </summary>
		private Int32 _index;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfIndexedColor"/> class with specified values.
		/// </summary>
		/// <param name="colorSpace">The indexed color space that this color belongs to.</param>
		public PdfIndexedColor(PdfIndexedColorSpace colorSpace)
			: base(colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");
			}
		}
		/// <summary>
		/// Gets or sets index that represents the color within indexed color space.
		/// </summary>
		public Int32 ColorIndex
		{
			get { return _index; }
			set
			{
				PdfIndexedColorSpace indexedColorSpace = ColorSpace as PdfIndexedColorSpace;
				// Valid indexes are 0 to ColorCount - 1. With a stored hival of 255 that is 0 to
				// 255.
				if (value < 0 || value >= indexedColorSpace.ColorCount)
				{
					throw new ArgumentOutOfRangeException("ColorIndex", "ColorIndex cannot be less than 0 or greater than number of colors defined in the colorspace.");
				}

				_index = value;
			}
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		public override bool Equals(object obj)
		{
			PdfIndexedColor color = obj as PdfIndexedColor;
			if (color == null)
			{
				return false;
			}

			if (!color.ColorSpace.Equals(ColorSpace))
			{
				return false;
			}

			return color.ColorIndex == _index;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the index only. Same-index colors in different spaces collide but Equals
			// still separates them.
			return _index.GetHashCode();
		}

		/// <summary>
		/// Makes a copy of this object.
		/// </summary>
		public override PdfColor Copy()
		{
			// The initializer goes through ColorIndex, so the index is checked against the space
			// again.
			return new PdfIndexedColor(ColorSpace as PdfIndexedColorSpace) { ColorIndex = this.ColorIndex };
		}

		internal override int WriteComponents(double[] color, int index)
		{
			// The index is written as a double, one component.
			color[index] = _index;
			return 1;
		}
	}
}
