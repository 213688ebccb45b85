/*
 * Stores the operands of the TD operator, which moves the text line start by (TX, TY) as Td does
 * and, under the PDF rules, also sets the leading to minus TY. Only the two offsets are kept here.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfMoveTextPositionSetLeadingOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// x and y back TX and TY.
		/// </summary>
		private double x;

		private double y;

		public PdfMoveTextPositionSetLeadingOperator()
			: base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
		{
		}

		public PdfMoveTextPositionSetLeadingOperator(double tx, double ty)
			: base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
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
		/// Writes TX, then TY, then TD.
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
