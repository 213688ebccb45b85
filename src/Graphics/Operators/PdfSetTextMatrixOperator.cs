/*
 * Models a text matrix operator with six numbers: the four matrix entries m11, m12, m21 and m22,
 * and the offsets dx and dy. All six are stored without checks and written together ahead of the
 * base output.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetTextMatrixOperator : PdfContentStreamOperator
	{
		public PdfSetTextMatrixOperator() : base(PdfContentStreamOperatorType.SetTextMatrix)
		{
		}

		
		public PdfSetTextMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy) : base(PdfContentStreamOperatorType.SetTextMatrix)
		{
			this.m11 = m11;
			this.m12 = m12;
			this.m21 = m21;
			this.m22 = m22;
			this.dx = dx;
			this.dy = dy;
		}

		
		private double m11;
		private double m12;
		private double m21;
		private double m22;
		private double dx;
		private double dy;

        public double M11
		{
			get
			{
				return this.m11;
			}
			set
			{
				this.m11 = value;
			}
		}

        public double M12
		{
			get
			{
				return this.m12;
			}
			set
			{
				this.m12 = value;
			}
		}

        public double M21
		{
			get
			{
				return this.m21;
			}
			set
			{
				this.m21 = value;
			}
		}

        public double M22
		{
			get
			{
				return this.m22;
			}
			set
			{
				this.m22 = value;
			}
		}

        public double DX
		{
			get
			{
				return this.dx;
			}
			set
			{
				this.dx = value;
			}
		}

        public double DY
		{
			get
			{
				return this.dy;
			}
			set
			{
				this.dy = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
			// The operand order is m11, m12, m21, m22, dx, dy. For example, an identity matrix
			// moved to (72, 700) yields the operand sequence 1, 0, 0, 1, 72, 700.
			FileHelper.WriteDoubles(stream, new double[]
			{
				this.m11,
				this.m12,
				this.m21,
				this.m22,
				this.dx,
				this.dy
			});
            base.WriteOperatorTo(stream);
		}
	}
}
