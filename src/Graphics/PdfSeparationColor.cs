using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines separation color.
	/// </summary>
	public class PdfSeparationColor : PdfColor
	{
		#region Private members

		/// <summary>
		/// The default tint of 1 means full colorant.
		/// </summary>
		double tint = 1;

		#endregion

		#region Public constructor

		/// <summary>
		/// Creates instance of class.
		/// </summary>
		/// <param name="colorSpace">Separation color space of the color.</param>
		public PdfSeparationColor(PdfSeparationColorSpace colorSpace)
			: base(colorSpace)
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets color tint.
		/// </summary>
		public double Tint
		{
			get
			{
				return this.tint;
			}
			set
			{
				// The value is clamped to [0, 1]. For example, 1.3 is stored as 1 and -0.2 is
				// stored as 0.
				this.tint = value;
				if (this.tint < 0)
				{
					this.tint = 0;
				}
				if (this.tint > 1)
				{
					this.tint = 1;
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Determines whether the specified Object is equal to the current PdfSeparationColor. 
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			PdfSeparationColor color = obj as PdfSeparationColor;
			if (color == null)
			{
				return false;
			}

			// Color spaces are compared by reference. Two separation spaces built separately are
			// therefore unequal even if their contents match.
			if ((object)this.ColorSpace != (object)color.ColorSpace)
			{
				return false;
			}

			if (color.Tint != this.Tint)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Serves as a hash function for a PdfSeparationColor object. 
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Hashes the tint alone. This is consistent with Equals, because equal colors always
			// have equal tints.
			return tint.GetHashCode();
		}

		internal override int WriteComponents(double[] components, int offset)
		{
			// A separation color has a single component, the tint.
			components[offset] = this.tint;
			return 1;
		}

		/// <summary>
		/// Returns deep copy of the PDF color.
		/// </summary>
		/// <returns>Deep copy of the PDF color.</returns>
		public override PdfColor Copy()
		{
			// The copy shares this color space instance, so it compares equal to the original
			// under Equals.
			return new PdfSeparationColor(this.ColorSpace as PdfSeparationColorSpace) { Tint = this.Tint };
		}

		#endregion
	}
}
