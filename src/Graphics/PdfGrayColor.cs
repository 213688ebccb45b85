using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents black and white color.
	/// </summary>
	public class PdfGrayColor : PdfColor
	{
		private double _g;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfGrayColor"/> class with initial color component set as zero.
		/// </summary>
		public PdfGrayColor()
			: base(new PdfGrayColorSpace())
		{
			// 0 is black in DeviceGray.
			_g = 0.0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfGrayColor"/> class with specified values.
		/// </summary>
		/// <param name="g">A gray for color values.</param>
		public PdfGrayColor(double g) : this()
		{
			// Assigns the field directly, so this constructor skips the 0..1 check done by G.
			_g = g;
		}

		/// <summary>
		/// Gets or sets the gray (luminance) for color represented in gray colorspace.
		/// </summary>
		public double G
		{
			get { return _g; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("G", "G cannot be less than 0 or greater than 1");
				}

				_g = value;
			}
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		public override bool Equals(object obj)
		{
			PdfGrayColor color = obj as PdfGrayColor;
			if (color == null)
			{
				return false;
			}

			// Exact double comparison. GetHashCode uses the same field, so equal colors hash
			// alike.
			return color._g == _g;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			return _g.GetHashCode();
		}

		/// <summary>
		/// Makes a copy of this object.
		/// </summary>
		public override PdfColor Copy()
		{
			return new PdfGrayColor(_g);
		}

		internal override int WriteComponents(double[] color, int index)
		{
			color[index] = _g;
			// Returns the number of components written so the caller can advance its index.
			return 1;
		}
	}
}
