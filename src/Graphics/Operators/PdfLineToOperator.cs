/*
 * Carries the operands of the l operator, which appends a straight segment from the current point
 * to (X, Y). The coordinates are stored unchecked and written ahead of the operator name.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfLineToOperator : PdfContentStreamOperator
	{
		private double x;

		private double y;

		public PdfLineToOperator()
			: base(PdfContentStreamOperatorType.LineTo)
		{
		}

		public PdfLineToOperator(double x, double y)
			: base(PdfContentStreamOperatorType.LineTo)
		{
			this.x = x;
			this.y = y;
		}

		public double X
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

		public double Y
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

		/// <summary>
		/// Writes X, then Y, then l.
		/// </summary>
		internal override void WriteOperatorTo(Stream stream)
		{
			FileHelper.WriteDoubles(stream, new double[2]
			{
				x,
				y
			});
			base.WriteOperatorTo(stream);
		}
	}
}
