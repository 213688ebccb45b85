using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// It represents the standard list structure attribute.
    /// </summary>
    public class PdfStandardListAttribute : PdfStructureElementAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStandardListAttribute"/> class.
        /// </summary>
        public PdfStandardListAttribute()
        {
            // The owner entry tags this attribute dictionary as list attributes; readers decide
            // which keys apply from it.
            CosDictionary[PdfNames.O] = PdfNames.List; 
        }

        /// <summary>
        /// Gets or sets the <see cref="PdfStandardListNumbering"/> value.
        /// </summary>
        public PdfStandardListNumbering ListNumbering 
        { 
            get
            {
                // A missing or unrecognized entry reads back as None, so an absent key and an
                // explicit None look the same.
                return AssemblySerializer.ParseEnumName(CosDictionary.GetKeyValueAsString(PdfNames.ListNumbering, ""), PdfStandardListNumbering.None);
            }
            set
            {
                // The enum member name is written verbatim as a PDF name, so renaming a member
                // changes the stored value.
                CosDictionary[PdfNames.ListNumbering] =  new PdfCosName("/" + value.ToString());
            } 
        }

        /// <summary>
        /// Gets or sets the value that indicates whether the <see cref="PdfStandardListAttribute"/> is a continued list.
        /// </summary>
        public bool IsContinuedList
        {
            get
            {
                return CosDictionary.GetKeyValueAsBool(PdfNames.ContinuedList, false);
            }
            set
            {
                CosDictionary[PdfNames.ContinuedList] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="string"/> that specifies the list does not continue information from a structure element that specify an earlier page.
        /// </summary>
        public string ContinuedFrom
        {
            get
            {
                // Returns null, not an empty string, when the entry is absent.
                return CosDictionary.GetKeyValueAsString(PdfNames.ContinuedFrom, null);
            }
            set
            {
                // Assigning null removes the entry.
                CosDictionary[PdfNames.ContinuedFrom] = value != null ? new PdfCosString(value) : null;
            }
        }
    }
}
