/*
 * Models an RGB stroke operator holding red, green and blue components, each kept within 0 to 1.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetRgbStrokeOperator : PdfContentStreamOperator
	{
		public PdfSetRgbStrokeOperator() : base(PdfContentStreamOperatorType.SetRgbStroke)
		{
		}

		
		public PdfSetRgbStrokeOperator(double r, double g, double b) : base(PdfContentStreamOperatorType.SetRgbStroke)
		{
            // The setters are used so out-of-range arguments get clamped; for example, (2, -1,
            // 0.25) becomes (1, 0, 0.25).
            this.R = r;
			this.G = g;
			this.B = b;
		}

		private double red;

		public double R
		{
			get
			{
				return this.red;
			}
			set
			{
				this.red = ((value < 0d) ? 0d : (value > 1d ? 1d : value));
			}
		}

        private double green;
		public double G
		{
			get
			{
				return this.green;
			}
			set
			{
                this.green = ((value < 0d) ? 0d : (value > 1d ? 1d : value));
			}
		}

        private double blue;
        public double B
		{
			get
			{
				return this.blue;
			}
			set
			{
				this.blue = ((value < 0d) ? 0d : (value > 1d ? 1d : value));
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // The components are written in red, green, blue order as three numbers, followed by
            // the base output.
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.red,
				this.green,
				this.blue
			});
            base.WriteOperatorTo(stream);
		}
	}
}
