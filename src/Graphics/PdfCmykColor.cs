using System;
using System.Linq;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Represents a color defined by DeviceCMYK color space.</summary>
	public class PdfCmykColor : PdfColor
	{
		#region Private Fields

		double c;
		double m;
		double y;
		double k;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>Initializes a new instance of PdfCmykColor class.</summary>
		public PdfCmykColor() : base(new PdfCmykColorSpace())
		{
			// The parameterless color is black: all inks zero except K at full.
			k = 1;
		}

		/// <summary>Initializes a new instance of PdfCmykColor class.</summary>
		/// <param name="c">Cyan color component value from 0 to 1.</param>
		/// <param name="m">Magenta color component value from 0 to 1.</param>
		/// <param name="y">Yellow color component value from 0 to 1.</param>
		/// <param name="k">Black color component value from 0 to 1.</param>
		public PdfCmykColor(double c, double m, double y, double k) : this()
		{
			// The constructor assigns fields directly, so out-of-range values bypass the setter
			// checks.
			this.c = c;
			this.m = m;
			this.y = y;
			this.k = k;
		}

		#endregion Public Constructors

		#region Public Properties

		#region [Public] {Properties} : Implemented

		/// <summary>Gets or sets cyan color component value from 0 to 1.</summary>
		public double C
		{
			get
			{
				return c;
			}
			set
			{
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentOutOfRangeException("C", "Value must be between 0 and 1");
				}

				c = value;
			}
		}

		/// <summary>Gets or sets magenta color component value from 0 to 1.</summary>
		public double M
		{
			get
			{
				return m;
			}
			set
			{
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentOutOfRangeException("M", "Value must be between 0 and 1");
				}

				m = value;
			}
		}

		/// <summary>Gets or sets yellow color component value from 0 to 1.</summary>
		public double Y
		{
			get
			{
				return y;
			}
			set
			{
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentOutOfRangeException("Y", "Value must be between 0 and 1");
				}

				y = value;
			}
		}

		/// <summary>Gets or sets the balck color component value from 0 to 1.</summary>
		public double K
		{
			get
			{
				return k;
			}
			set
			{
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentOutOfRangeException("K", "Value must be between 0 and 1");
				}

				k = value;
			}
		}

		#endregion [Public] {Properties} : Implemented

		#endregion Public Properties

		#region Public Methods

		#region [Public] {Methods} : Implemented

		/// <summary>
		/// Compares exact doubles; the color space is not compared because every CMYK color uses
		/// the device space.
		/// </summary>
		public override bool Equals(object obj)
		{
			PdfCmykColor cmykColor = obj as PdfCmykColor;

			if (cmykColor == null)
			{
				return false;
			}
			else if (cmykColor.C == this.c && cmykColor.M == this.m && cmykColor.Y == this.y && cmykColor.K == this.k)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			// Weighted sum of components; equal colors give equal hashes, though distinct ones may
			// collide.
			double hashCode = (this.c * 1000) + (this.m * 100) + (this.y * 10) + (this.k);

			return hashCode.GetHashCode();
		}

		public override PdfColor Copy()
		{
			return new PdfCmykColor(this.c, this.m, this.y, this.k);
		}

		/// <summary>
		/// Writes C, M, Y, K in that order and returns 4, the number of slots used.
		/// </summary>
		internal override int WriteComponents(double[] components, int offset)
		{
			components[offset] = this.c;
			components[offset + 1] = this.m;
			components[offset + 2] = this.y;
			components[offset + 3] = this.k;

			return 4;
		}

		#endregion [Public] {Methods} : Implemented

		#endregion Public Methods
	}
}
