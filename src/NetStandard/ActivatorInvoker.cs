/*
 * A PdfCosName that keeps the base setter's null and slash checks but saves its text exactly as
 * given, skipping the escaping the base Save applies.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class ActivatorInvoker : PdfCosName
    {
        public ActivatorInvoker(string value) : base(value)
        {
        }

        internal override void Save(XmlFileResolver saveContext, long objectNumber)
        {
            FileHelper.BatchBuildStream(saveContext.SaveOutput, value);
        }
    }
}
