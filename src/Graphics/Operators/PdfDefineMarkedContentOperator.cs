/*
 * Wraps the MP operator, which marks a single point in a content stream with a tag. The tag is
 * escaped and followed by a space before the operator name is written.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfDefineMarkedContentOperator : PdfContentStreamOperator
	{
		private PdfCosName tag;

		public PdfDefineMarkedContentOperator()
			: base(PdfContentStreamOperatorType.DefineMarkedContent)
		{
		}

		public PdfDefineMarkedContentOperator(PdfCosName tag)
			: base(PdfContentStreamOperatorType.DefineMarkedContent)
		{
			this.tag = tag;
		}

		public PdfCosName Tag
		{
			get
			{
				return tag;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Tag");
				}
				tag = value;
			}
		}

		/// <summary>
		/// When no tag is set, as after the parameterless constructor, only MP is written.
		/// </summary>
		internal override void WriteOperatorTo(Stream stream)
		{
			if (tag != null)
			{
				FileHelper.BatchBuildStream(stream, AssemblySerializer.EscapeName(tag.Value, true));
				stream.WriteByte(32);
			}
			base.WriteOperatorTo(stream);
		}
	}
}
