/*
 * Models a shading operator that writes a shading name. It can also build a PdfShading object on
 * demand from a dictionary container supplied through the internal constructor. Only the name
 * reaches the stream; the shading object serves callers that read Shading.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetShadingOperator : PdfContentStreamOperator
	{
        public PdfSetShadingOperator() : base(PdfContentStreamOperatorType.SetShading)
		{
		}

		
        public PdfSetShadingOperator(PdfCosName shadingID) : this(shadingID, null)
        {
        }

        internal PdfSetShadingOperator(PdfCosName shadingID, PdfCosDictionaryContainer shadingContainer) : base(PdfContentStreamOperatorType.SetShading)
		{
			this.shadingID = shadingID;
			this.shadingContainer = shadingContainer;
		}

		
		private PdfCosDictionaryContainer shadingContainer;
		private PdfCosName shadingID;

		public PdfCosName ShadingID
		{
			get
			{
				return this.shadingID;
			}
			set
			{
				if ((value == null))
				{
					throw new ArgumentNullException("ShadingID");
				}
				this.shadingID = value;
			}
		}

		private PdfShading shading;

		public PdfShading Shading
		{
			get
			{
				// The shading is built once on first access and then cached. With no container the
				// getter returns null, and it checks again on every access.
				if (this.shading == null)
				{
					if (this.shadingContainer != null)
					{
						this.shading = PdfShading.CreateShading(this.shadingContainer);
					}
				}
				return this.shading;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // A null name means nothing is written, not even the base output.
            if (this.shadingID != null)
            {
                FileHelper.BatchBuildStream(stream, this.shadingID.Value);
                stream.WriteByte(32);
                base.WriteOperatorTo(stream);
            }
        }
	}
}
