/*
 * Keeps the start point of the m operator, which begins a new subpath at (X, Y). The coordinates
 * are stored unchecked and written ahead of the operator name.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfMoveToOperator : PdfContentStreamOperator
	{
		private double x;

		private double y;

		public PdfMoveToOperator()
			: base(PdfContentStreamOperatorType.MoveTo)
		{
		}

		public PdfMoveToOperator(double x, double y)
			: base(PdfContentStreamOperatorType.MoveTo)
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
		/// Writes X, then Y, then m; for example, a start at (10, 20) gives the operands 10 and 20.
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
