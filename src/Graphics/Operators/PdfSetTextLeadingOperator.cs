/*
 * Models a text leading operator whose single numeric operand is written before the base output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetTextLeadingOperator : PdfContentStreamOperator
	{
		public PdfSetTextLeadingOperator() : base(PdfContentStreamOperatorType.SetTextLeading)
		{
		}

		
		public PdfSetTextLeadingOperator(double textLeading) : base(PdfContentStreamOperatorType.SetTextLeading)
		{
			this.textLeading = textLeading;
		}

		
		private double textLeading;
        public double TextLeading
		{
			get
			{
				return this.textLeading;
			}
			set
			{
				// Any value is stored unchanged, including zero or negative leading.
				this.textLeading = value;
			}
		}
        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteDoubles(stream, new double[]
			{
				this.textLeading
			});
            base.WriteOperatorTo(stream);
		}
	}
}
