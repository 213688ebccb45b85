/*
 * Writes a marked-content begin operator into a content stream. When a tag is set, it is written
 * first as an escaped PDF name followed by a space, and then the base class writes the operator
 * itself, so the operand comes before its operator as PDF content syntax requires.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF Begin Marked Content Operator.
    /// </summary>
    public class PdfBeginMarkedContentOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Null after the parameterless constructor, in which case only the operator is written,
        /// with no operand.
        /// </summary>
        PdfCosName _tag;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfBeginMarkedContentOperator()
            : base(PdfContentStreamOperatorType.BeginMarkedContent)
        { 
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfBeginMarkedContentOperator(PdfCosName tag)
            : base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
            _tag = tag;
        }

        /// <summary>
        /// Gets or sets tag for PDF Begin Marked Content Operator.
        /// </summary>
        public PdfCosName Tag 
        {
            get { return _tag;  }
            set 
            {
                // Only this setter rejects null; the constructor taking a tag stores whatever it
                // receives.
                if (value == null)
                {
                    throw new ArgumentNullException("Tag");
                }

                _tag = value; 
            }
        }

        internal override void WriteOperatorTo(Stream contentStream)
        {
            if (_tag != null)
            {
                // The tag text is escaped before it is written, so that it reads back as a single
                // name token.
                FileHelper.BatchBuildStream(contentStream, AssemblySerializer.EscapeName(_tag.Value, true));
                contentStream.WriteByte(0x20);
            }

            // This must run last, because the operand has to come before the operator keyword.
            base.WriteOperatorTo(contentStream);
        }
    }
}
