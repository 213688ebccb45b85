/*
 * Holds the offsets of the Td operator, which moves to the start of the next text line, offset by
 * (TX, TY) from the start of the current line.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfMoveTextPositionOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// x and y back TX and TY.
		/// </summary>
		private double x;

		private double y;

		public PdfMoveTextPositionOperator()
			: base(PdfContentStreamOperatorType.MoveTextPosition)
		{
		}

		public PdfMoveTextPositionOperator(double tx, double ty)
			: base(PdfContentStreamOperatorType.MoveTextPosition)
		{
			x = tx;
			y = ty;
		}

		public double TX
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

		public double TY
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
		/// Writes TX, then TY, then Td.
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
