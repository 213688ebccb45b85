/*
 * Base of every COS value: each subclass sets cosObjectType in its constructor and overrides Save,
 * DeepClone and IsLogicalMatch as it needs. The defaults write nothing, share rather than copy,
 * and never match.
 */
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    public abstract class PdfCosObject
    {
        internal PdfCosObjectType cosObjectType;

        public PdfCosObject()
        {
        }

        /// <summary>
        /// Pre-encoded UTF-8 markers for object and stream framing, each stored with its cached
        /// byte length beside it.
        /// </summary>
        internal static byte[] ObjBuf = System.Text.Encoding.UTF8.GetBytes("0 obj\n");
        internal static int ObjBufLength = ObjBuf.Length;
        internal static byte[] EndObjBuf = System.Text.Encoding.UTF8.GetBytes("\nendobj\r\n");
        internal static int EndObjBufLength = EndObjBuf.Length;
        internal static byte[] StreamNoLengthBuf = System.Text.Encoding.UTF8.GetBytes("\nstream\n");
        internal static int StreamNoLengthBufLength = StreamNoLengthBuf.Length;
        internal static byte[] EndStreamBuf = System.Text.Encoding.UTF8.GetBytes("\nendstream");
        internal static int EndStreamBufLength = EndStreamBuf.Length;

        public PdfCosObjectType Type => cosObjectType;

        internal virtual void Save(XmlFileResolver saveContext, long objectNumber)
        {

        }

        internal virtual void ClearContent()
        {

        }

        /// <summary>
        /// Returns the same instance unless a subclass overrides it, so types without an override
        /// are shared between the original and the clone.
        /// </summary>
        internal virtual PdfCosObject DeepClone() => this;

        /// <summary>
        /// Defaults to false, so a type without an override never matches anything, not even
        /// itself.
        /// </summary>
        protected internal virtual bool IsLogicalMatch(PdfCosObject objectToMatch) => false;
    }
}
