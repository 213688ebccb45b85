using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// It represents the standard table structure attribute.
    /// </summary>
    public class PdfStandardTableAttribute : PdfStructureElementAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStandardTableAttribute"/> class.
        /// </summary>
        public PdfStandardTableAttribute()
        {
            // Tags the dictionary as table attributes.
            CosDictionary[PdfNames.O] = PdfNames.Table;

            // The Headers entry is attached at construction and shares the collection's underlying
            // object, so later edits to Headers reach the dictionary without a setter.
            headers = new PdfStringCollection(); 
            CosDictionary[PdfNames.Headers] = headers.BackingArray;
        }

        /// <summary>
        /// Gets or sets the number of rows in the enclosing table that the current table cell spans.
        /// </summary>
        public int RowSpan
        {
            get
            {
                // A missing span reads back as 0.
                return CosDictionary.GetKeyValueAsInt(PdfNames.RowSpan, 0);
            }
            set
            {
                // Values below 1 remove the entry.
                CosDictionary[PdfNames.RowSpan] = value < 1 ? null : new PdfCosNumber(value);
            }
        }
        /// <summary>
        /// Gets or sets the number of columns in the enclosing table that the current table cell spans.
        /// </summary>
        public int ColSpan
        {
            get
            {
                return CosDictionary.GetKeyValueAsInt(PdfNames.ColSpan, 0);
            }
            set
            {
                CosDictionary[PdfNames.ColSpan] = value < 1 ? null : new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the <see cref="PdfStringCollection"/> that contains the header keywords associated with the current TD element.
        /// </summary>
        public PdfStringCollection Headers
        {
            get
            {
                return headers;
            }
        }

        /// <summary>
        /// Gets or sets the scope of the current header.
        /// </summary>
        public PdfStandardTableScope Scope
        {
            get
            {
                // A missing or unrecognized scope reads back as Both.
                return AssemblySerializer.ParseEnumName(CosDictionary.GetKeyValueAsString(PdfNames.Scope, ""), PdfStandardTableScope.Both);
            }
            set
            {
                // The enum member name is stored verbatim as the PDF name.
                CosDictionary[PdfNames.Scope] =  new PdfCosName("/" + value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets the optional short name of a table header, which may be used in the place of the full header when referred to in a Header attribute.
        /// </summary>
        public string Short
        {
            get
            {
                // An absent short name reads as an empty string; setting null removes it.
                return CosDictionary.GetKeyValueAsString(PdfNames.Short, "");
            }
            set
            {
                CosDictionary[PdfNames.Short] = value != null ? new PdfCosString(value) : null;
            }
        }

        PdfStringCollection headers;
    }
}
