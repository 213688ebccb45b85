/*
 * Models a text rise operator with one numeric operand, exposed through a property named
 * TextRendering.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetTextRiseOperator : PdfContentStreamOperator
	{
		public PdfSetTextRiseOperator() : base(PdfContentStreamOperatorType.SetTextRise)
		{
		}

		
		public PdfSetTextRiseOperator(double textRise) : base(PdfContentStreamOperatorType.SetTextRise)
		{
			this.textRise = textRise;
		}

		
		private double textRise;
		/// <summary>
		/// TextRendering reads and writes the rise value held in textRise. It applies no clamping,
		/// so negative values are kept.
		/// </summary>
		public double TextRendering
		{
			get
			{
				return this.textRise;
			}
			set
			{
				this.textRise = value;
			}
		}
        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.textRise
			});
            base.WriteOperatorTo(stream);
		}
	}
}
