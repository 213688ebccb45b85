/*
 * Models a miter limit operator whose single number is written as given before the base output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetMiterLimitOperator : PdfContentStreamOperator
	{
		public PdfSetMiterLimitOperator() : base(PdfContentStreamOperatorType.SetMiterLimit)
		{
		}

		
		public PdfSetMiterLimitOperator(double m) : base(PdfContentStreamOperatorType.SetMiterLimit)
		{
			this.miterLimit = m;
		}

		
		private double miterLimit;
        public double M
		{
			get
			{
				return this.miterLimit;
			}
			set
			{
				// Any value is accepted, including zero or negative, because no range check is
				// applied.
				this.miterLimit = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.miterLimit
			});
            base.WriteOperatorTo(stream);
		}
	}
}
