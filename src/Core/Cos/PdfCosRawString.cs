/*
 * Carries text that Save writes verbatim, with no escaping and no delimiters added, while
 * reporting itself as the String type.
 */
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Has no DeepClone override, so cloning returns this same instance.
    /// </summary>
    internal class PdfCosRawString : PdfCosObject
    {
        private string m_Value;

        internal PdfCosRawString() : base()
        {
            // Reports String so that type-based checks treat it as a string, even though its text
            // is written unchanged.
            cosObjectType = PdfCosObjectType.String;
        }

        internal PdfCosRawString(string value) : this()
        {
            Value = value;
        }

        internal string Value
        {
            get => m_Value;
            set
            {
                // Null and empty are rejected, but the parameterless constructor still leaves the
                // value null until Value is assigned.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException($"{@"Value property cannot be null or empty."}");
                }

                m_Value = value;
            }
        }

        public override string ToString() => m_Value;

        internal override void Save(XmlFileResolver saveContext, long objectNumber) => FileHelper.BatchBuildStream(saveContext.SaveOutput, ToString());

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosRawString rawString = objectToMatch as PdfCosRawString;
            if (rawString == null)
            {
                return false;
            }

            return rawString.Value == Value;
        }
    }
}
