/*
 * Models a hide action: /T names the field to act on, and /H, read as true when absent, tells
 * whether it is hidden or shown.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    public class PdfHideAction : PdfAction
    {
        public PdfHideAction()
        {
            this.CosAction[PdfNames.S] = PdfNames.Hide;
        }

        internal PdfHideAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }

        public string FieldName
        {
            get { return this.CosAction.GetKeyValueAsString("/T", ""); }
            set
            {
                this.CosAction[PdfNames.T] = new PdfCosString(value);
            }

        }

        public bool Hide
        {
            get { return this.CosAction.GetKeyValueAsBool("/H", true); }
            set { this.CosAction[PdfNames.H] = new PdfCosBoolean(value); }
        }
    }
}
