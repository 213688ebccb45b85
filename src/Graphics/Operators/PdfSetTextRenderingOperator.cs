/*
 * Models a text rendering operator with one integer mode, written as an integer operand before the
 * base output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetTextRenderingOperator : PdfContentStreamOperator
	{
		public PdfSetTextRenderingOperator() : base(PdfContentStreamOperatorType.SetTextRendering)
		{
		}

		
		public PdfSetTextRenderingOperator(int textRendering) : base(PdfContentStreamOperatorType.SetTextRendering)
		{
			this.textRendering = textRendering;
		}

		
		private int textRendering;
        public int TextRendering
		{
			get
			{
				return this.textRendering;
			}
			set
			{
				// The setter clamps to 0 to 7; for example, 9 becomes 7, -1 becomes 0 and 3 stays
				// 3.
				this.textRendering = ((value < 0) ? 0 : (value > 7 ? 7 : value));
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteIntegers(stream, new long[]
			{
				this.textRendering
			});
            base.WriteOperatorTo(stream);
		}
	}
}
