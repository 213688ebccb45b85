/*
 * Models a line cap operator that writes the chosen PdfLineCap as a single integer operand.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetLineCapOperator : PdfContentStreamOperator
	{
		public PdfSetLineCapOperator() : base(PdfContentStreamOperatorType.SetLineCap)
		{
		}

		
		public PdfSetLineCapOperator(PdfLineCap lineCap) : base(PdfContentStreamOperatorType.SetLineCap)
		{
			this.lineCap = lineCap;
		}

		
		private PdfLineCap lineCap;

		public PdfLineCap LineCap
		{
			get
			{
				return this.lineCap;
			}
			set
			{
				this.lineCap = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // The enum is cast to int and widened to long, so its underlying number is written
            // rather than its name. No range check is applied.
            FileHelper.WriteIntegers(stream, new long[]
			{
				(int)this.lineCap
			});
            base.WriteOperatorTo(stream);
		}
	}
}
