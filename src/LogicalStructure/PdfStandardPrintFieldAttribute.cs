/*
 * Maps the print field attribute of a structure element onto typed properties over the inherited
 * CosDictionary. The constructor sets the owner entry, and each property reads or writes one key.
 * Role and Checked translate between enum members and lowercase PDF names, and a missing or
 * unrecognised value reads back as a default.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// It represents the standard print field structure attribute.
    /// </summary>
    public class PdfStandardPrintFieldAttribute : PdfStructureElementAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStandardPrintFieldAttribute"/> class.
        /// </summary>
        public PdfStandardPrintFieldAttribute()
        {
            // Sets the owner entry before any property is touched, so the dictionary is tagged as
            // a PrintField attribute from the moment it exists.
            CosDictionary[PdfNames.O] = PdfNames.PrintField;
        }

        /// <summary>
        /// Gets or sets the description for the form field.
        /// </summary>
        public string Description 
        { 
            get
            {
                // A missing Desc entry reads as an empty string, not null.
                return CosDictionary.GetKeyValueAsString(PdfNames.Desc, "");
            }
            set
            {
                CosDictionary[PdfNames.Desc] = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PdfStandardPrintFieldRole"/> for the form field.
        /// </summary>
        public PdfStandardPrintFieldRole Role
        {
            get
            {
                PdfStandardPrintFieldRole result = PdfStandardPrintFieldRole.NotSet;
                // The string keeps its leading slash, so the cases below include it. Matching is
                // case-sensitive: "/RB", a missing entry ("") or any other value leaves the result
                // at NotSet.
                string value = CosDictionary.GetKeyValueAsString(PdfNames.Role, "");
                switch (value)
                {
                    case "/rb":
                        result = PdfStandardPrintFieldRole.Radiobutton;
                        break;
                    case "/cb":
                        result = PdfStandardPrintFieldRole.Checkbox;
                        break;
                    case "/pb":
                        result = PdfStandardPrintFieldRole.Pushbutton;
                        break;
                    case "/tv":
                        result = PdfStandardPrintFieldRole.Textbox;
                        break;
                    case "/lb":
                        result = PdfStandardPrintFieldRole.Listbox;
                        break;
                }

                return result;
            }
            set
            {
                // NotSet, or any member not listed below, leaves pdfValue null, so null is
                // assigned to the Role key instead of a name.
                string pdfValue = null;

                switch (value)
                {
                    case PdfStandardPrintFieldRole.Radiobutton:
                        pdfValue = "/rb";
                        break;
                    case PdfStandardPrintFieldRole.Checkbox:
                        pdfValue = "/cb";
                        break;
                    case PdfStandardPrintFieldRole.Pushbutton:
                        pdfValue = "/pb";
                        break;
                    case PdfStandardPrintFieldRole.Textbox:
                        pdfValue = "/tv";
                        break;
                    case PdfStandardPrintFieldRole.Listbox:
                        pdfValue = "/lb";
                        break;
                }

                CosDictionary[PdfNames.Role] =  pdfValue != null ? new PdfCosName(pdfValue) : null;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PdfStandardPrintFieldChecked"/> for the form field.
        /// </summary>
        public PdfStandardPrintFieldChecked Checked
        {
            get
            {
                // Off is the fallback, so a missing or unrecognised Checked entry reads the same
                // as an explicit "/off".
                PdfStandardPrintFieldChecked result = PdfStandardPrintFieldChecked.Off;
                string value = CosDictionary.GetKeyValueAsString(PdfNames.Checked, "");
                switch (value)
                {
                    case "/off":
                        result = PdfStandardPrintFieldChecked.Off;
                        break;
                    case "/on":
                        result = PdfStandardPrintFieldChecked.On;
                        break;
                    case "/neutral":
                        result = PdfStandardPrintFieldChecked.Neutral;
                        break;
                }

                return result;
            }
            set
            {
                // Builds the name from the lowercased enum member name, for example Neutral gives
                // "/neutral". A value round-trips only when the resulting name matches one of the
                // getter's cases.
                CosDictionary[PdfNames.Checked] = new PdfCosName("/" + value.ToString().ToLower());
            }
        }
    }
}
