/*
 * Models a gray stroke operator whose single gray level is written as a number before the base
 * output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetGrayStrokeOperator : PdfContentStreamOperator
	{
		public PdfSetGrayStrokeOperator() : base(PdfContentStreamOperatorType.SetGrayStroke)
		{
		}

		
		public PdfSetGrayStrokeOperator(double g) : base(PdfContentStreamOperatorType.SetGrayStroke)
		{
			this.G = g;
		}

		
		private double gray;
        public double G
		{
			get
			{
				return this.gray;
			}
			set
			{
                // This clamp covers both construction and direct sets: -0.2 is stored as 0, 0.4 is
                // kept and 3 becomes 1.
                this.gray = ((value < 0d) ? 0d : (value > 1d ? 1d : value));
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.gray
			});
            base.WriteOperatorTo(stream);
		}
	}
}
