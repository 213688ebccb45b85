using System;
using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	///  Specifies a matrix that represents an affine transformation.
	/// </summary>
	/// <example>
	/// <code>
	///PdfPage page = new PdfPage(PdfPaperSize.Letter, PdfPageOrientation.Portrait);
	///document.Pages.Add(page);
	///
	///PdfGraphics g = page.Graphics;
	///
	///PdfTTFont font = new PdfTTFont(document, "Arial.ttf", PdfTTFontFlags.None);
	///
	///g.Transform.Translate(page.Size.Width / 2, page.Size.Height / 2);
	///g.Transform.Rotate(-30);
	///g.Transform.Translate(-page.Size.Width / 2, -page.Size.Height / 2);
	///
	///g.DrawString("I am a strange phrase! Good luck finding me!", font, 48, null, new PdfPoint(162, 200));
	///
	///document.Save("Strange Phrase.pdf");
	///  </code>
	/// </example>
	public class PdfMatrix
	{
		/// <summary>
		/// Fields follow the PDF matrix order [a b c d e f]: M11=a, M12=b, M21=c, M22=d, TX=e,
		/// TY=f; a point maps as x' = M11*x + M21*y + TX, y' = M12*x + M22*y + TY.
		/// </summary>
		private double m_M11;
		private double m_M12;
		private double m_M21;
		private double m_M22;
		private double m_TX;
		private double m_TY;

		/// <summary>
		///  Initializes a new instance of matrix class.
		/// </summary>
		public PdfMatrix()
		{
			// The default is the identity matrix, so transforming by it leaves every point
			// unchanged.
			m_M11 = 1;
			m_M12 = 0;
			m_M21 = 0;
			m_M22 = 1;
			m_TX = 0;
			m_TY = 0;
		}

		/// <summary>
		///  Initializes a new instance of matrix class with position for each values of matrix.
		/// </summary>
		/// <param name="m11">Value of M11 .</param>
		/// <param name="m12">Value of M12.</param>
		/// <param name="m21">Value of M21.</param>
		/// <param name="m22">Value of M22.</param>
		/// <param name="tx">Translate X offset.</param>
		/// <param name="ty">Translate Y offset.</param>
		public PdfMatrix(double m11, double m12, double m21, double m22, double tx, double ty)
		{
			m_M11 = m11;
			m_M12 = m12;
			m_M21 = m21;
			m_M22 = m22;

			m_TX = tx;
			m_TY = ty;
		}

		internal PdfMatrix(double[] m)
		{
			// Expects at least six elements in PDF order; a shorter array throws
			// IndexOutOfRangeException.
			m_M11 = m[0];
			m_M12 = m[1];
			m_M21 = m[2];
			m_M22 = m[3];

			m_TX = m[4];
			m_TY = m[5];
		}

		/// <summary>
		///  Initializes a new instance of matrix class with source matrix.
		/// </summary>
		/// <param name="matrix">Source matrix.</param>
		public PdfMatrix(PdfMatrix matrix)
			: this()
		{
			// A null source leaves the identity set up by the chained constructor instead of
			// throwing.
			if (matrix != null)
			{
				m_M11 = matrix.M11;
				m_M12 = matrix.M12;
				m_M21 = matrix.M21;
				m_M22 = matrix.M22;

				m_TX = matrix.TX;
				m_TY = matrix.TY;
			}
		}

		/// <summary>
		///  Gets or sets M11 value of matrix.
		/// </summary>
		public double M11
		{
			get { return m_M11; }
			set { m_M11 = value; }
		}

		/// <summary>
		///  Gets or sets M12 value of matrix.
		/// </summary>
		public double M12
		{ get { return m_M12; } set { m_M12 = value; } }

		/// <summary>
		///  Gets or sets M21 value of matrix.
		/// </summary>
		public double M21
		{ get { return m_M21; } set { m_M21 = value; } }

		/// <summary>
		///  Gets or sets M22 value of matrix.
		/// </summary>
		public double M22
		{ get { return m_M22; } set { m_M22 = value; } }

		/// <summary>
		///  Gets or sets the translate x offset.
		/// </summary>
		public double TX
		{ get { return m_TX; } set { m_TX = value; } }

		/// <summary>
		///  Gets or sets the translate y offset.
		/// </summary>
		public double TY
		{ get { return m_TY; } set { m_TY = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double XScale
		{
			get
			{
				// With no shear term the scale is just |M11|; for example M11=-2, M12=0 gives 2.
				if (m_M12 == 0.0)
				{
					return m_M11 > 0 ? m_M11 : -m_M11;
				}

				if (m_M11 == 0.0)
				{
					return m_M12 > 0 ? m_M12 : -m_M12;
				}

				// Length of the transformed unit x vector; for a 30 degree rotation scaled by 2,
				// (1.732, 1) gives 2.
				return Math.Sqrt((m_M11 * m_M11) + (m_M12 * m_M12));
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double YScale
		{
			get
			{
				if (m_M21 == 0.0)
				{
					return m_M22 > 0 ? m_M22 : -m_M22;
				}

				if (m_M22 == 0.0)
				{
					return m_M21 > 0 ? m_M21 : -m_M21;
				}

				return Math.Sqrt((m_M21 * m_M21) + (m_M22 * m_M22));
			}
		}

		internal double AverageScale
		{
			get
			{
				// Square root of |determinant|, the uniform scale that keeps the area; for M11=2,
				// M22=8 it gives 4.
				return Math.Sqrt(Math.Abs(m_M11 * m_M22 - m_M12 * m_M21));
			}
		}

		internal bool IsAxisAligned
		{
			get
			{
				// Machine epsilon for double: the matrix counts as axis-aligned when it is a pure
				// scale, or a 90/270 degree swap where both diagonal terms are near zero.
				if (Math.Abs(m_M12) < 2.220446049250313E-16 && Math.Abs(m_M21) < 2.220446049250313E-16)
				{
					return true;
				}
				else
				{
					return Math.Abs(m_M11) < 2.220446049250313E-16 && Math.Abs(m_M22) < 2.220446049250313E-16;
				}
			}
		}

		/// <summary>
		/// Inverts matrix.
		/// </summary>
		public void Invert()
		{
			// A singular matrix (determinant 0) gives an infinite denom, so every field becomes
			// Infinity or NaN; no exception is thrown.
			var denom = 1.0 / (m_M11 * m_M22 - m_M12 * m_M21);

			var temp11 = m_M22 * denom;
			var temp12 = -m_M12 * denom;
			var temp21 = -m_M21 * denom;
			var temp22 = m_M11 * denom;

			// The new translation is the old one mapped through the inverted linear part and
			// negated, so that applying the inverse undoes the original offset.
			var tx = -m_TX * temp11 - m_TY * temp21;
			var ty = -m_TX * temp12 - m_TY * temp22;

			m_M11 = temp11;
			m_M12 = temp12;
			m_M21 = temp21;
			m_M22 = temp22;

			m_TX = tx;
			m_TY = ty;
		}

		/// <summary>
		///  Multiply this matrix by another.
		/// </summary>
		/// <param name="matrix">Matrix for multiplication.</param>
		public void Multiply(PdfMatrix matrix)
		{
			Multiply(matrix, false);
		}

		/// <summary>
		///  Multiply this matrix by another.
		/// </summary>
		/// <param name="matrix">Matrix for multiplication.</param>
		/// <param name="append">True if the matrix for multiplication is on left else false - right.</param>
		public void Multiply(PdfMatrix matrix, bool append)
		{
			double m11;
			double m12;
			double tx;

			double m21;
			double m22;
			double ty;


			// When append is false the argument is applied first, then this matrix (this = arg x
			// this in row-vector terms), so Translate, Rotate and Scale act in the current local
			// space.
			if (!append)
			{
				m11 = m_M11 * matrix.m_M11 + m_M21 * matrix.m_M12;
				m12 = m_M12 * matrix.m_M11 + m_M22 * matrix.m_M12;
				tx = m_M11 * matrix.m_TX + m_M21 * matrix.m_TY + m_TX;

				m21 = m_M11 * matrix.M21 + m_M21 * matrix.M22;
				m22 = m_M12 * matrix.m_M21 + m_M22 * matrix.m_M22;
				ty = m_M12 * matrix.m_TX + m_M22 * matrix.m_TY + m_TY;
			}
			else
			{
				m11 = m_M11 * matrix.m_M11 + m_M12 * matrix.m_M21;
				m12 = m_M11 * matrix.m_M12 + m_M12 * matrix.m_M22;

				m21 = m_M21 * matrix.m_M11 + m_M22 * matrix.m_M21;
				m22 = m_M21 * matrix.m_M12 + m_M22 * matrix.m_M22;

				// When append is true this matrix is applied first, then the argument.
				tx = m_TX * matrix.m_M11 + m_TY * matrix.M21 + matrix.m_TX;
				ty = m_TX * matrix.m_M12 + m_TY * matrix.m_M22 + matrix.m_TY;
			}

			m_M11 = m11;
			m_M12 = m12;

			m_M21 = m21;
			m_M22 = m22;

			m_TX = tx;
			m_TY = ty;
		}

		/// <summary>
		/// Translates a matrix.
		/// </summary>
		/// <param name="tx">The offset of translation in the x-axis.</param>
		/// <param name="ty">The offset of translation in the y-axis.</param>
		public void Translate(double tx, double ty)
		{
			var transMat = new PdfMatrix(1, 0, 0, 1, tx, ty);

			// The translation is prepended, so the offset is given in the current transformed
			// coordinates, not in page units.
			Multiply(transMat, false);
		}

		/// <summary>
		/// Rotate matrix by given angle.
		/// </summary>
		/// <param name="angle">The angle of rotation in degrees.</param>
		public void Rotate(double angle)
		{
			// Degrees are converted to radians; a positive angle rotates counter-clockwise in
			// PDF's y-up space.
			var cosA = Math.Cos(Math.PI * angle / 180.0);
			var sinA = Math.Sin(Math.PI * angle / 180.0);

			var rotMat = new PdfMatrix(cosA, sinA, -sinA, cosA, 0, 0);

			Multiply(rotMat, false);
		}

		/// <summary>
		/// Scale matrix.
		/// </summary>
		/// <param name="sx">The scale factor between 0 and 1 on x-axis.</param>
		/// <param name="sy">The scale factor between 0 and 1 on y-axis.-</param>
		public void Scale(double sx, double sy)
		{
			var scaleMat = new PdfMatrix(sx, 0, 0, sy, 0, 0);

			Multiply(scaleMat, false);
		}

		/// <summary>
		/// Transform points by matrix.
		/// </summary>
		/// <param name="points">The points array of PdfPoints that should be transformed.</param>
		public void TransformPoints(PdfPoint[] points)
		{
			// Points are changed in place; a null element throws.
			for (var i = 0; i < points.Length; i++)
			{
				TransformPointInternal(points[i]);
			}
		}

		/// <summary>
		/// Transform points by matrix.
		/// </summary>
		/// <param name="points">The points array of points where each pair represents X and Y points that should be transformed.</param>
		public void TransformPoints(double[] points)
		{
			// Reads X,Y pairs; if the length is odd, the last value is left untouched.
			for (var i = 0; i < points.Length - 1; i += 2)
			{
				var tempx = m_M11 * points[i] + m_M21 * points[i + 1] + m_TX;
				var tempy = m_M12 * points[i] + m_M22 * points[i + 1] + m_TY;

				points[i] = tempx;
				points[i + 1] = tempy;
			}
		}

		/// <summary>
		/// Transform points by matrix. (translation factor is ignored)
		/// </summary>
		/// <param name="points">The array of PdfPoints, where each PdfPoint represents X and Y vector that should be transformed.</param>
		public void TransformVectors(PdfPoint[] points)
		{
			for (var i = 0; i < points.Length; i++)
			{
				// Translation is ignored, so directions and lengths can be transformed without
				// being offset.
				points[i] = TransformVector(points[i]);
			}
		}

		/// <summary>
		/// Transforms the PdfPoint by matrix.
		/// </summary>
		/// <param name="x">Initial X component.</param>
		/// <param name="y">Initial Y component.</param>
		/// <returns>Transformed point.</returns>
		public PdfPoint TransformPoint(double x, double y)
		{
			var point = new PdfPoint(x, y);
			TransformPointInternal(point);
			return point;
		}

		/// <summary>
		/// Transforms the PdfPoint by matrix.
		/// </summary>
		/// <param name="point">Inital PdfPoint.</param>
		/// <returns>Transformed point.</returns>
		public PdfPoint TransformPoint(PdfPoint point)
		{
			return TransformPoint(point.x, point.y);
		}

		/// <summary>
		/// Transforms the vector (x and y compomnents of PdfPoint) by matrix.
		/// </summary>
		/// <param name="x">Initial X component.</param>
		/// <param name="y">Initial Y component.</param>
		/// <returns>The transformed vector.</returns>
		public PdfPoint TransformVector(double x, double y)
		{
			// Only the linear part is applied; TX and TY are left out.
			var point = new PdfPoint();
			point.X = m_M11 * x + m_M21 * y;
			point.Y = m_M12 * x + m_M22 * y;

			return point;
		}

		/// <summary>
		/// Transforms the vector by matrix.
		/// </summary>
		/// <param name="point">Inital PdfPoint.</param>
		/// <returns>The transformed vector.</returns>
		public PdfPoint TransformVector(PdfPoint point)
		{
			return TransformVector(point.X, point.Y);
		}

		/// <summary>
		/// Transforms the point by the inverted matrix.
		/// </summary>
		/// <param name="point">The point that should be transformed.</param>
		/// <returns>Inverted point.</returns>
		public PdfPoint InverseTransformPoint(PdfPoint point)
		{
			return InverseTransformPoint(point.X, point.Y);
		}


		/// <summary>
		/// Transforms the point by the inverted matrix.
		/// </summary>
		/// <param name="x">Component X.</param>
		/// <param name="y">Component Y.</param>
		/// <returns>Inverted point.</returns>
		public PdfPoint InverseTransformPoint(double x, double y)
		{
			var phi = new PdfPoint();

			// Cramer's rule for x; a zero determinant gives Infinity or NaN.
			phi.X = (m_M22 * (x - m_TX) - m_M21 * (y - m_TY)) / ((m_M22 * m_M11) - (m_M21 * m_M12));

			// y is recovered from whichever equation has a non-zero divisor. When both M21 and M22
			// are 0 the result is NaN or Infinity.
			if (m_M21 != 0)
			{
				phi.Y = (x - m_TX - (m_M11 * phi.X)) / m_M21;
			}
			else
			{
				phi.Y = (y - m_TY - (m_M12 * phi.X)) / m_M22;
			}

			return phi;
		}

		/// <summary>
		/// Transform points by the inverted matrix.
		/// </summary>
		/// <param name="points">Initial points.</param>
		public void InverseTransformPoints(PdfPoint[] points)
		{
			for (var i = 0; i < points.Length; i++)
			{
				points[i] = InverseTransformPoint(points[i]);
			}
		}

		/// <summary>
		/// Create a translated matrix.
		/// </summary>
		/// <param name="tx">The offset of translation in the x-axis.</param>
		/// <param name="ty">The offset of translation in the y-axis.</param>
		/// <returns>Translated matrix.</returns>
		public static PdfMatrix TranslatedMatrix(double tx, double ty)
		{
			return new PdfMatrix(1.0, 0.0, 0.0, 1.0, tx, ty);
		}

		/// <summary>
		/// Create a rotated matrix.
		/// </summary>
		/// <param name="angle">The angle of rotation in degrees.</param>
		/// <returns>Rotated matrix.</returns>
		public static PdfMatrix RotatedMatrix(double angle)
		{
			var cosA = Math.Cos(Math.PI * angle / 180.0);
			var sinA = Math.Sin(Math.PI * angle / 180.0);

			return new PdfMatrix(cosA, sinA, -sinA, cosA, 0, 0);
		}

		/// <summary>
		/// Create a matrix for scaling.
		/// </summary>
		/// <param name="sx">The scale factor between 0 and 1 on x-axis.</param>
		/// <param name="sy">The scale factor between 0 and 1 on y-axis.-</param>
		/// <returns>Scaled matrix.</returns>
		public static PdfMatrix ScaledMatrix(double sx, double sy)
		{
			return new PdfMatrix(sx, 0, 0, sy, 0, 0);
		}

		/// <summary>
		/// Apply the transformation matrix on current rectangle and produce a new rectangle which calculated on the borders of transformed rectangle. 
		/// </summary>
		/// <param name="x1">Left bottom (LLX) X component of initial rectangle.</param>
		/// <param name="y1">Left bottom (LLY) Y component of initial rectangle.</param>
		/// <param name="x2">Right upper (URX) X component of initial rectangle.</param>
		/// <param name="y2">Right upper (URY) Y component of initial rectangle.</param>
		/// <returns>Transformed rectangle..</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] TransformRectangle(double x1, double y1, double x2, double y2)
		{
			// An inverted x range returns the input unchanged, with no transformation.
			var results = new[] { x1, y1, x2, y2 };

			if (x1 > x2)
			{
				return results;
			}

			// All four corners are transformed because under rotation any of them can become the
			// extreme; the result is the axis-aligned bounding box.
			var p1 = TransformPoint(x1, y1);
			var p2 = TransformPoint(x1, y2);
			var p3 = TransformPoint(x2, y2);
			var p4 = TransformPoint(x2, y1);

			results[0] = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
			results[1] = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
			results[2] = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
			results[3] = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));

			return results;
		}

		internal double GetAngle()
		{
			// Angle of the transformed x axis, in radians, in the range (-pi, pi].
			return Math.Atan2(m_M12, m_M11);
		}

		internal PdfPoint GetScaleFromMatrix()
		{
			//X scale
			var uPoints = new[] { new PdfPoint(1, 1) };
			var oPoints = new[] { new PdfPoint(1, 1) };

			// Removes this matrix's rotation: the unit vector (1,1) is rotated by the same angle,
			// and the ratio of the components gives the per-axis scale.
			var angle = GetAngle() * 180d / Math.PI;

			var tempMatrix = new PdfMatrix();
			tempMatrix.Rotate((float)angle);

			tempMatrix.TransformVectors(uPoints);
			TransformVectors(oPoints);

			var rvalue = new PdfPoint(1, 1);

			// A zero component in the pure rotation falls back to scale 1, which avoids dividing
			// by zero.
			rvalue.X = uPoints[0].X != 0 ? Math.Abs(oPoints[0].X / uPoints[0].X) : 1;

			rvalue.Y = uPoints[0].Y != 0 ? Math.Abs(oPoints[0].Y / uPoints[0].Y) : 1;

			// If one axis comes out zero, it borrows the other axis's scale so callers never get a
			// zero scale.
			if (rvalue.Y == 0)
			{
				rvalue.Y = rvalue.X;
			}

			if (rvalue.X == 0)
			{
				rvalue.X = rvalue.Y;
			}

			return rvalue;
		}

		internal PdfPoint GetExtraScale()
		{
			//X scale
			var points = new[] { new PdfPoint(1, 0) };
			// Lengths of the transformed unit axes give the x and y scales, including shear.
			TransformVectors(points);

			var res1 = Math.Sqrt(points[0].X * points[0].X + points[0].Y * points[0].Y);

			// Values within 1e-7 of 1 are snapped to exactly 1, so rounding noise does not count
			// as scaling.
			if (Math.Abs(1 - res1) < 1E-7)
			{
				res1 = 1;
			}

			var points2 = new[] { new PdfPoint(0, 1) };
			TransformVectors(points2);

			var res2 = Math.Sqrt(points2[0].X * points2[0].X + points2[0].Y * points2[0].Y);

			if (Math.Abs(1 - res2) < 1E-7)
			{
				res2 = 1;
			}

			return new PdfPoint(res1, res2);
		}

		/// <summary>
		/// Changes the given point in place. Both results are computed before writing because tempy
		/// still needs the original x.
		/// </summary>
		internal void TransformPointInternal(PdfPoint point)
		{
			var tempx = m_M11 * point.x + m_M21 * point.y + m_TX;
			var tempy = m_M12 * point.x + m_M22 * point.y + m_TY;
			point.x = tempx;
			point.y = tempy;
		}

		/// <summary>
		/// Transforms the point given by its coordinates by matrix.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void TransformPoint(ref float x, ref float y)
		{
			double tempx;
			double tempy;
			tempx = m_M11 * x + m_M21 * y + m_TX;
			tempy = m_M12 * x + m_M22 * y + m_TY;
			// Computed in double, then narrowed to float, so precision is lost on write-back.
			x = (float)tempx;
			y = (float)tempy;
		}

	}
}
