/*
 * Holds a PDF name whose text keeps its leading slash and is validated on every assignment. Save
 * writes it through the name escaper, and equality and hashing use the exact text.
 */
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosName : PdfCosObject
    {
        /// <summary>
        /// Protected so subclasses can write the unescaped text directly; it stays null when the
        /// parameterless constructor is used and Value is never assigned.
        /// </summary>
        protected string value;

        public PdfCosName() : base()
        {
            cosObjectType = PdfCosObjectType.Name;
        }

        public PdfCosName(string value) : this()
        {
            Value = value;
        }

        public string Value
        {
            get => value;
            set
            {
                // Null and empty are rejected first, then the leading slash is required, so
                // "/Type" is accepted while "Type" throws ArgumentException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Value cannot be null or empty.");
                }

                if (!value.StartsWith("/"))
                {
                    throw new ArgumentException("PDF names must start with /.");
                }

                this.value = value;
            }
        }

        public override string ToString() => value;

        internal override void Save(XmlFileResolver saveContext, long objectNumber)
        {
            FileHelper.BatchBuildStream(saveContext.SaveOutput, AssemblySerializer.EscapeName(value, true));
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosName name = objectToMatch as PdfCosName;
            if (name == null)
            {
                return false;
            }

            return name.Value == Value;
        }

        /// <summary>
        /// Any PdfCosName subclass clones to a plain PdfCosName, so a clone of a subclass loses
        /// that subclass's overridden Save.
        /// </summary>
        internal override PdfCosObject DeepClone() => new PdfCosName(value);

        public override bool Equals(object obj)
        {
            PdfCosName name = obj as PdfCosName;
            if (name == null)
            {
                return false;
            }

            // The comparison is ordinal and accepts any PdfCosName subclass, so a subclass
            // instance with the same text is equal.
            return string.Equals(value, name.Value, StringComparison.Ordinal);
        }

        public override int GetHashCode() => value.GetHashCode();
    }
}
