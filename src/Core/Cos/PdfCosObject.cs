using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    public abstract class PdfCosObject
    {
        internal PdfCosObjectType m_Type;

        public PdfCosObject()
        {
        }

        /// <summary>
        /// Shared marker bytes and their lengths, so callers can compute an object's size without
        /// writing it.
        /// </summary>
        internal static byte[] d_Object = System.Text.Encoding.UTF8.GetBytes("0 obj\n");
        internal static int DataObjectStart = d_Object.Length;
        internal static byte[] d_ObjectEnd = System.Text.Encoding.UTF8.GetBytes("\nendobj\r\n");
        internal static int DataObjectEnd = d_ObjectEnd.Length;
        internal static byte[] s_Start = System.Text.Encoding.UTF8.GetBytes("\nstream\n");
        internal static int StreamStart = s_Start.Length;
        internal static byte[] s_End = System.Text.Encoding.UTF8.GetBytes("\nendstream");
        internal static int StreamEnd = s_End.Length;

        public PdfCosObjectType Type => m_Type;

        internal virtual void Save(XmlFileResolver saveContext, long objectNumber)
        {

        }

        internal virtual void SelectMenuItem()
        {

        }

        /// <summary>
        /// By default returns the same instance; value types override it to return a copy.
        /// </summary>
        internal virtual PdfCosObject ShowContext() => this;

        /// <summary>
        /// By default nothing matches, so subclasses must override it to take part in matching.
        /// </summary>
        protected internal virtual bool IsLogicalMatch(PdfCosObject objectToMatch) => false;
    }
}
