/*
 * Represents a PDF indirect reference as an object number and a generation number. It prints and
 * saves in the "N G R" form and matches another reference only when both numbers are equal.
 */
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// DeepClone is not overridden, so a clone is this same instance, and changing its numbers
    /// changes them for every holder of it.
    /// </summary>
    public class PdfCosIndirectReference : PdfCosObject
    {
        private long m_ObjectNumber;
        private int m_GenerationNumber;

        public PdfCosIndirectReference() : base()
        {
            cosObjectType = PdfCosObjectType.IndirectReference;
        }

        /// <summary>
        /// Takes the object number as an int although the field and property hold a long, so
        /// numbers beyond the int range can only be set through ObjectNumber.
        /// </summary>
        public PdfCosIndirectReference(int objectNumber, int generationNumber) : this()
        {
            m_ObjectNumber = objectNumber;
            m_GenerationNumber = generationNumber;
        }

        public long ObjectNumber { get => m_ObjectNumber; set => m_ObjectNumber = value; }

        public int GenerationNumber { get => m_GenerationNumber; set => m_GenerationNumber = value; }

        public override string ToString()
        {
            // Example: object 12, generation 0 gives "12 0 R"; the invariant culture keeps locale
            // digit grouping and separators out of the text.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} R", m_ObjectNumber, m_GenerationNumber);
        }

        internal override void Save(XmlFileResolver saveContext, long objectNumber)
        {
            FileHelper.WriteIntegers(saveContext.SaveOutput, m_ObjectNumber, m_GenerationNumber);
            FileHelper.BatchBuildStream(saveContext.SaveOutput, "R");
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosIndirectReference reference = objectToMatch as PdfCosIndirectReference;
            if (reference == null)
            {
                return false;
            }

            return reference.ObjectNumber == ObjectNumber && reference.GenerationNumber == GenerationNumber;
        }
    }
}
