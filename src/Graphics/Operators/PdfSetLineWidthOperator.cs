/*
 * Models a line width operator with one numeric operand, stored and written as given ahead of the
 * base output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetLineWidthOperator : PdfContentStreamOperator
	{
		public PdfSetLineWidthOperator() : base(PdfContentStreamOperatorType.SetLineWidth)
		{
		}

		
		public PdfSetLineWidthOperator(double w) : base(PdfContentStreamOperatorType.SetLineWidth)
		{
			this.lineWidth = w;
		}

		
		private double lineWidth;
        public double W
		{
			get
			{
				return this.lineWidth;
			}
			set
			{
				// No bounds are enforced, so zero or negative widths pass straight through to the
				// stream.
				this.lineWidth = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.lineWidth
			});
            base.WriteOperatorTo(stream);
		}
	}
}
