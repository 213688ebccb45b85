/*
 * Models a flatness tolerance operator with one numeric operand, written ahead of the base output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetFlatnessToleranceOperator : PdfContentStreamOperator
	{
		public PdfSetFlatnessToleranceOperator() : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
		{
		}

		
		public PdfSetFlatnessToleranceOperator(double i) : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
		{
			this.flatness = i;
		}

		
		private double flatness;
        public double I
		{
			get
			{
				return this.flatness;
			}
			set
			{
				// The setter clamps to the range 0 to 100; for example, -5 becomes 0, 150 becomes
				// 100 and 40 stays 40.
				this.flatness = ((value < 0d) ? 0d : (value > 100d ? 100d : value));
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.flatness
			});
            base.WriteOperatorTo(stream);
		}
	}
}
