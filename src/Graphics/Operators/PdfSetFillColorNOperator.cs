/*
 * Models a fill color operator whose operands are an optional list of color components followed by
 * an optional pattern name. Both properties accept any value, including null.
 */
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetFillColorNOperator : PdfContentStreamOperator
	{
		public PdfSetFillColorNOperator() : base(PdfContentStreamOperatorType.SetFillColorN)
		{
		}

		
		public PdfSetFillColorNOperator(double[] colorComponents, PdfCosName patternID) : base(PdfContentStreamOperatorType.SetFillColorN)
		{
			this.colorComponents = colorComponents;

			this.patternID = patternID;
		}
		private double[] colorComponents;
        private PdfCosName patternID;
        public double[] ColorComponents
		{
			get
			{
				return this.colorComponents;
			}
			set
			{
				this.colorComponents = value;
			}
		}

		public PdfCosName PatternID
		{
			get
			{
				return this.patternID;
			}
			set
			{
				this.patternID = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // Each part is written only when it is present, so a pattern-only operator emits just
            // the name and a components-only one emits just the numbers. Components always come
            // before the name, and byte 32 (ASCII space) separates the name from what the base
            // writes next.
            if (this.colorComponents != null)
            {
                FileHelper.WriteDoubles(stream, this.colorComponents);
            }
            if (this.patternID != null)
            {
                FileHelper.BatchBuildStream(stream, this.patternID.Value);
                stream.WriteByte(32);
            }

            base.WriteOperatorTo(stream);
		}
	}
}
