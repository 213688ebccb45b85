/*
 * Stores the operands of the c operator, which appends a cubic Bézier segment to the current path
 * from two control points and an end point. The six coordinates are plain doubles with no
 * validation, and they are written in order ahead of the operator name.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfCCurveToOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// x and y hold the first control point, exposed as X1 and Y1.
		/// </summary>
		private double x;
		private double y;
		private double x2;
		private double y2;
		private double x3;
		private double y3;

		public PdfCCurveToOperator()
			: base(PdfContentStreamOperatorType.CCurveTo)
		{
		}

		public PdfCCurveToOperator(double x1, double y1, double x2, double y2, double x3, double y3)
			: base(PdfContentStreamOperatorType.CCurveTo)
		{
			x = x1;
			y = y1;
			this.x2 = x2;
			this.y2 = y2;
			this.x3 = x3;
			this.y3 = y3;
		}

		public double X1
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
			}
		}

		public double Y1
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
			}
		}

		public double X2
		{
			get
			{
				return x2;
			}
			set
			{
				x2 = value;
			}
		}

		public double Y2
		{
			get
			{
				return y2;
			}
			set
			{
				y2 = value;
			}
		}

		public double X3
		{
			get
			{
				return x3;
			}
			set
			{
				x3 = value;
			}
		}

		public double Y3
		{
			get
			{
				return y3;
			}
			set
			{
				y3 = value;
			}
		}

		/// <summary>
		/// Operands are written in the order x1 y1 x2 y2 x3 y3, and c follows them.
		/// </summary>
		internal override void WriteOperatorTo(Stream stream)
		{
			FileHelper.WriteDoubles(stream, new double[6]
			{
				x,
				y,
				x2,
				y2,
				x3,
				y3
			});
			base.WriteOperatorTo(stream);
		}
	}
}
