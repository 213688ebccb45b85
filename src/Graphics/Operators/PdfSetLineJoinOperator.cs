/*
 * Models a line join operator that writes the chosen PdfLineJoin value as one integer operand.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetLineJoinOperator : PdfContentStreamOperator
	{
		public PdfSetLineJoinOperator() : base(PdfContentStreamOperatorType.SetLineJoin)
		{
		}

		
		public PdfSetLineJoinOperator(PdfLineJoin lineJoin) : base(PdfContentStreamOperatorType.SetLineJoin)
		{
			this.lineJoin = lineJoin;
		}

		
        private PdfLineJoin lineJoin;
		public PdfLineJoin LineJoin
		{
			get
			{
				return this.lineJoin;
			}
			set
			{
				this.lineJoin = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // The enum is cast to its underlying integer, so any value is written unchanged,
            // including one outside the defined members.
            FileHelper.WriteIntegers(stream, new long[]
			{
				(int)this.lineJoin
			});
            base.WriteOperatorTo(stream);
		}
	}
}
