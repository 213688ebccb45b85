/*
 * Models a text horizontal scaling operator with one number, written as given ahead of the base
 * output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetTextHorizontalScalingOperator : PdfContentStreamOperator
	{
		public PdfSetTextHorizontalScalingOperator() : base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
		{
		}

		
		public PdfSetTextHorizontalScalingOperator(double horizontalScaling) : base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
		{
			this.horizontalScaling = horizontalScaling;
		}

		
		private double horizontalScaling;
        public double HorizontalScaling
		{
			get
			{
				return this.horizontalScaling;
			}
			set
			{
				// No range check is applied, so zero, negative or very large scaling values are
				// written unchanged.
				this.horizontalScaling = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.horizontalScaling
			});
            base.WriteOperatorTo(stream);
		}
	}
}
