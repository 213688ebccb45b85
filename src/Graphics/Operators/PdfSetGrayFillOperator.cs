/*
 * Models a gray fill operator with one gray level, kept within 0 to 1 and written ahead of the
 * base output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetGrayFillOperator : PdfContentStreamOperator
	{
		public PdfSetGrayFillOperator() : base(PdfContentStreamOperatorType.SetGrayFill)
		{
		}

		
		public PdfSetGrayFillOperator(double g) : base(PdfContentStreamOperatorType.SetGrayFill)
		{
			// Assigning through the G setter clamps the constructor argument as well, so 1.7 is
			// stored as 1.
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
