/*
 * Models a line dash pattern operator whose operands are a bracketed dash array followed by a
 * phase number.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetLineDashPatternOperator : PdfContentStreamOperator
    {
        public PdfSetLineDashPatternOperator() : base(PdfContentStreamOperatorType.SetLineDashPattern)
        {
        }

        public PdfSetLineDashPatternOperator(double[] dashArray, double dashPhase) : base(PdfContentStreamOperatorType.SetLineDashPattern)
		{
			this.dashArray = dashArray;
			this.dashPhase = dashPhase;
		}
		
		private double[] dashArray;
		private double dashPhase;

		public double[] DashArray
		{
			get
			{
				return this.dashArray;
			}
			set
			{
				this.dashArray = value;
			}
		}

        public double DashPhase
		{
			get
			{
				return this.dashPhase;
			}
			set
			{
				this.dashPhase = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // Bytes 91 and 93 are the ASCII square brackets. They are written even when the array
            // is null, so a null array produces an empty bracket pair, followed by a space and
            // then the phase. For example, an array {3, 2} with phase 0 gives the bracketed
            // numbers 3 and 2, then 0.
            stream.WriteByte(91);
            if (this.dashArray != null)
            {
                FileHelper.WriteDoubles(stream, this.dashArray);
            }
            stream.WriteByte(93);
            stream.WriteByte(32);
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.dashPhase
			});
            base.WriteOperatorTo(stream);
        }
	}
}
