/*
 * Models a stroke color operator whose operands are an optional array of color components followed
 * by an optional pattern name. Both properties accept null.
 */
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetStrokeColorNOperator : PdfContentStreamOperator
	{
		public PdfSetStrokeColorNOperator() : base(PdfContentStreamOperatorType.SetStrokeColorN)
		{
		}

		
		public PdfSetStrokeColorNOperator(double[] colorComponents, PdfCosName patternID) : base(PdfContentStreamOperatorType.SetStrokeColorN)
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
            // Each part is skipped when null, so the operator can carry numbers only, a name only,
            // or both. The numbers always come first. A space (byte 32) follows the name so that
            // it stays apart from the base output.
            if ((this.colorComponents != null))
            {
                FileHelper.WriteDoubles(stream, this.colorComponents);
            }
            if ((this.patternID != null))
            {
                FileHelper.BatchBuildStream(stream, this.patternID.Value);
                stream.WriteByte(32);
            }
            base.WriteOperatorTo(stream);
        }
	}
}
