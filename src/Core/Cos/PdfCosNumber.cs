/*
 * Wraps a double as a PDF number. Logical matching and Equals both compare the value exactly, and
 * the hash comes from the double.
 */
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosNumber : PdfCosObject
    {
        private double m_Value;

        public PdfCosNumber() : base()
        {
            cosObjectType = PdfCosObjectType.Number;
        }

        public PdfCosNumber(double value) : this()
        {
            m_Value = value;
        }

        public double Value { get => m_Value; set => m_Value = value; }

        public override string ToString()
        {
            // Allows up to nine decimals and drops trailing zeros: 2.0 gives "2", 1.5 gives "1.5",
            // and 0.1234567891 gives "0.123456789".
            return m_Value.ToString("0.#########", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Saving goes through FileHelper.WriteDoubles rather than ToString, so the two outputs are
        /// not tied to the same format.
        /// </summary>
        internal override void Save(XmlFileResolver saveContext, long objectNumber) => FileHelper.WriteDoubles(saveContext.SaveOutput, m_Value);

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosNumber number = objectToMatch as PdfCosNumber;
            if (number == null)
            {
                return false;
            }

            // Uses ==, so a number holding NaN never matches any number, not even another NaN.
            return number.Value == Value;
        }

        internal override PdfCosObject DeepClone() => new PdfCosNumber(m_Value);

        public override bool Equals(object obj)
        {
            PdfCosNumber number = obj as PdfCosNumber;
            if (number == null)
            {
                return false;
            }

            return m_Value == number.Value;
        }

        public override int GetHashCode() => m_Value.GetHashCode();
    }
}
