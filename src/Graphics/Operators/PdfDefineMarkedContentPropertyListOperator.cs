using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// The DP operator marks a point with a tag and a property list, which is either inline or
	/// named in the Properties resources.
	/// </summary>
	public class PdfDefineMarkedContentPropertyListOperator : PdfContentStreamOperator
	{
		private PdfCosName tag;
		private PdfCosObject properties;

		/// <summary>
		/// Creates instance of the PdfDefineMarkedContentPropertyListOperator class.
		/// </summary>
		public PdfDefineMarkedContentPropertyListOperator()
			: base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
		{
		}

		/// <summary>
		/// Creates instance of the PdfDefineMarkedContentPropertyListOperator class.
		/// </summary>
		public PdfDefineMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
			: base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
		{
			this.tag = tag;
			this.properties = properties;
		}

		/// <summary>
		/// Gets or sets tag.
		/// </summary>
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
		/// Gets or sets properties.
		/// </summary>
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
				// A property list must be a name or a dictionary; any other COS type is rejected
				// here, although the constructor does not check it.
				if (value.Type != PdfCosObjectType.Name && value.Type != PdfCosObjectType.Dictionary)
				{
					throw new ArgumentOutOfRangeException("Properties", "Properties must be either a COS name or a COS dictionary.");
				}
				properties = value;
			}
		}

		/// <summary>
		/// Writes the operator, and its operands to the specified stream.
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		internal override void WriteOperatorTo(Stream stream)
		{
			// Operand order is tag, then properties, then DP; each unset operand is left out.
			if (tag != null)
			{
				FileHelper.BatchBuildStream(stream, AssemblySerializer.EscapeName(tag.Value, true));
				stream.WriteByte(32);
			}
			if (properties != null)
			{
				// The properties object writes its own PDF syntax, such as a name or an inline
				// dictionary.
				properties.Save(new XmlFileResolver(0, stream, new ContextProvider(), false), 0L);
				stream.WriteByte(32);
			}
			base.WriteOperatorTo(stream);
		}
	}
}
