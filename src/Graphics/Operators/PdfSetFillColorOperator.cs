/*
 * Models a fill color operator that carries a plain array of color components and writes them as
 * numbers ahead of the base output.
 */
using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetFillColorOperator : PdfContentStreamOperator
	{
		public PdfSetFillColorOperator() : base (PdfContentStreamOperatorType.SetFillColor)
		{
		}

		
		public PdfSetFillColorOperator(double[] colorComponents) : base (PdfContentStreamOperatorType.SetFillColor)
		{
			this.colorComponents = colorComponents;
		}

		
		private double[] colorComponents;

        public double[] ColorComponents
		{
			get
			{
				return this.colorComponents;
			}
			set
			{
				// Null is rejected here because WriteOperatorTo hands the array to WriteDoubles
				// without checking it.
				if ((value == null))
				{
					throw new ArgumentNullException("ColorComponents");
				}
				this.colorComponents = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            FileHelper.WriteDoubles(stream, this.colorComponents);
            base.WriteOperatorTo(stream);
        }
	}
}
