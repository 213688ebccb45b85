/*
 * Models an operator that selects a named graphics state by writing the name, a space and then the
 * base output.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetGraphicsStateOperator : PdfContentStreamOperator
	{
		public PdfSetGraphicsStateOperator() : base(PdfContentStreamOperatorType.SetGraphicsState)
		{
		}

		
		public PdfSetGraphicsStateOperator(PdfCosName graphicsStateID):base(PdfContentStreamOperatorType.SetGraphicsState)
		{
			this.graphicsStateID = graphicsStateID;
		}

		
		private PdfCosName graphicsStateID;

        public PdfCosName GraphicsStateID
		{
			get
			{
				return this.graphicsStateID;
			}
			set
			{
				if ((value == null))
				{
                    throw new ArgumentNullException("GraphicsStateID");
				}
                this.graphicsStateID = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // A null name is possible only through the parameterless constructor or through null
            // passed to the public constructor, because the setter refuses null. In that case
            // nothing is written, including the base output.
            if (this.graphicsStateID != null)
            {
                FileHelper.BatchBuildStream(stream, this.graphicsStateID.Value);
                stream.WriteByte(32);
                base.WriteOperatorTo(stream);
            }
        }
	}
}
