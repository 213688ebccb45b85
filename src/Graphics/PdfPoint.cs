using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Mutable reference type: matrix and rectangle methods may change instances in place, so copy
	/// before passing a point you want to keep.
	/// </summary>
	public class PdfPoint
	{
		internal double x;
		internal double y;

		/// <summary>
		///  Initializes a new instance of the PdfPoint class.
		/// </summary>
		public PdfPoint()
		{
			x = 0;
			y = 0;
		}

		/// <summary>
		///  Initializes a new instance of the PdfPoint class.
		/// </summary>
		public PdfPoint(double x, double y)
		{
			this.x = x;
			this.y = y;
		}


		/// <summary>
		///  Initializes a new instance of the PdfPoint class.
		/// </summary>
		public PdfPoint(PdfPoint point)
		{
			if (point == null)
			{
				throw new ArgumentNullException("point");
			}

			this.x = point.x;
			this.y = point.y;
		}

		/// <summary>
		///  Gets or sets the x coordinate of this Point.
		/// </summary>
		public double X
		{
			get { return x; }
			set { x = value; }
		}

		/// <summary>
		///  Gets or sets the y coordinate of this Point.
		/// </summary>
		public double Y
		{
			get { return y; }
			set { y = value; }
		}

		/// <summary>
		/// Returns a string representation of this point.
		/// </summary>
		/// <returns>String representation of Point.</returns>
		public override string ToString()
		{
			// Invariant culture with up to 8 decimals, trailing zeros dropped; (1.5, 2) gives "X:
			// 1.5; Y: 2".
			return string.Format(CultureInfo.InvariantCulture, "{0}{1:0.########}; {2}{3:0.########}", "X: ", x, "Y: ", y);
		}
	}
}
