/*
 * Carries the six entries of the cm operator, which multiplies the current transformation matrix
 * by the matrix given here. The entries are stored unchecked and written in PDF operand order
 * ahead of the operator name.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfConcatenateMatrixOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// _m11, _m12, _m21 and _m22 form the linear part of the matrix; _dx and _dy form the
		/// translation.
		/// </summary>
		private double _m11;

		private double _m12;

		private double _m21;

		private double _m22;

		private double _dx;

		private double _dy;

		public PdfConcatenateMatrixOperator()
			: base(PdfContentStreamOperatorType.ConcatenateMatrix)
		{
		}

		public PdfConcatenateMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy)
			: base(PdfContentStreamOperatorType.ConcatenateMatrix)
		{
			_m11 = m11;
			_m12 = m12;
			_m21 = m21;
			_m22 = m22;
			_dx = dx;
			_dy = dy;
		}

		public double M11
		{
			get
			{
				return _m11;
			}
			set
			{
				_m11 = value;
			}
		}

		public double M12
		{
			get
			{
				return _m12;
			}
			set
			{
				_m12 = value;
			}
		}

		public double M21
		{
			get
			{
				return _m21;
			}
			set
			{
				_m21 = value;
			}
		}

		public double M22
		{
			get
			{
				return _m22;
			}
			set
			{
				_m22 = value;
			}
		}

		public double DX
		{
			get
			{
				return _dx;
			}
			set
			{
				_dx = value;
			}
		}

		public double DY
		{
			get
			{
				return _dy;
			}
			set
			{
				_dy = value;
			}
		}

		/// <summary>
		/// Order matters because the entries map to the a b c d e f operands of cm, so 1 0 0 1 50
		/// 100 only shifts by (50, 100).
		/// </summary>
		internal override void WriteOperatorTo(Stream stream)
		{
			FileHelper.WriteDoubles(stream, new double[6]
			{
				_m11,
				_m12,
				_m21,
				_m22,
				_dx,
				_dy
			});
			base.WriteOperatorTo(stream);
		}
	}
}
