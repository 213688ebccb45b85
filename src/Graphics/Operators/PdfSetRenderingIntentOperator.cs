/*
 * Models a rendering intent operator whose operand is a name, written followed by a space and then
 * the base output.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetRenderingIntentOperator : PdfContentStreamOperator
	{
		public PdfSetRenderingIntentOperator() : base(PdfContentStreamOperatorType.SetRenderingIntent)
		{
		}

		
		public PdfSetRenderingIntentOperator(PdfCosName renderingIntent) : base(PdfContentStreamOperatorType.SetRenderingIntent)
		{
			this.renderingIntent = renderingIntent;
		}

		
		private PdfCosName renderingIntent;

		public PdfCosName RenderingIntent
		{
			get
			{
				return this.renderingIntent;
			}
			set
			{
				if ((value == null))
				{
					throw new ArgumentNullException("RenderingIntent");
				}
				this.renderingIntent = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // When the name is null (parameterless constructor, or null passed to the
            // constructor), this method writes nothing. The setter keeps null out after
            // construction.
            if (this.renderingIntent != null)
            {
                FileHelper.BatchBuildStream(stream, this.renderingIntent.Value);
                stream.WriteByte(32);
                base.WriteOperatorTo(stream);
            }
        }
	}
}
