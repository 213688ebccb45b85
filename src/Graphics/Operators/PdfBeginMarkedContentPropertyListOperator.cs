/*
 * Holds the tag and property list for the BDC operator, which opens a marked-content sequence.
 * Each of the two operands is optional at write time, and any that are set are written before the
 * operator name, following the operand-then-operator order of PDF content streams.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfBeginMarkedContentPropertyListOperator : PdfContentStreamOperator
	{
		private PdfCosName tag;
		private PdfCosObject properties;

		public PdfBeginMarkedContentPropertyListOperator()
			: base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
		{
		}

		/// <summary>
		/// Unlike the setters, this constructor stores both arguments without null or type checks.
		/// </summary>
		public PdfBeginMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
			: base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
		{
			this.tag = tag;
			this.properties = properties;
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

		public PdfCosObject Properties
		{
			get
			{
				return properties;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Properties");
				}
				// Only a COS name or an inline COS dictionary is accepted; any other object type
				// throws.
				if (value.Type != PdfCosObjectType.Name && value.Type != PdfCosObjectType.Dictionary)
				{
					throw new ArgumentOutOfRangeException("Properties", "Properties must be either a COS name or a COS dictionary.");
				}
				properties = value;
			}
		}

		/// <summary>
		/// Each operand present is followed by a space byte; with neither set, as after the
		/// parameterless constructor, only BDC is written.
		/// </summary>
		internal override void WriteOperatorTo(Stream stream)
		{
			if (tag != null)
			{
				FileHelper.BatchBuildStream(stream, AssemblySerializer.EscapeName(tag.Value, true));
				stream.WriteByte(32);
			}
			if (properties != null)
			{
				properties.Save(new XmlFileResolver(0, stream, new ContextProvider(), false), 0L);
				stream.WriteByte(32);
			}
			base.WriteOperatorTo(stream);
		}
	}
}
