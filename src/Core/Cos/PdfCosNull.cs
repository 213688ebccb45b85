/*
 * Represents the PDF null object, which prints and saves as the keyword null and logically matches
 * any other PdfCosNull.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosNull : PdfCosObject
    {
        /// <summary>
        /// Created on the first read of SharedInstance and reused afterwards; the public
        /// constructor can still make separate instances, and IsLogicalMatch treats those as equal.
        /// </summary>
        private static PdfCosNull m_Instance;

        public PdfCosNull() : base()
        {
            cosObjectType = PdfCosObjectType.Null;
        }

        internal static PdfCosNull SharedInstance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new PdfCosNull();
                }

                return m_Instance;
            }
        }

        public override string ToString() => "null";

        internal override void Save(XmlFileResolver saveContext, long objectNumber)
        {
            FileHelper.BatchBuildStream(saveContext.SaveOutput, "null");
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch) => objectToMatch is PdfCosNull;
    }
}
