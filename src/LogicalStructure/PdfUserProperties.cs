using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents user properties structure element attribute.
    /// </summary>
    public class PdfUserProperties : PdfStructureElementAttribute
    {
        private PdfUserPropertyCollection properties;

        /// <summary>
        /// Initializes a new instance of the PdfUserProperties class.
        /// </summary>
        public PdfUserProperties()
            : base()
        {
            // A new attribute is tagged with the user-properties owner and gets an empty P array
            // that stays linked to Properties.
            this.CosDictionary[PdfNames.O] = PdfNames.UserProperties;
            this.properties = new PdfUserPropertyCollection();
            this.CosDictionary[PdfNames.P] = this.properties.CosArray;
        }

        /// <summary>
        /// The loaded constructor wraps the P array, when there is one, in Properties.
        /// </summary>
        internal PdfUserProperties(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            PdfCosArray properties = dictionary[PdfNames.P] as PdfCosArray;
            if (properties != null)
            {
                this.properties = new PdfUserPropertyCollection(properties);
            }
        }

        /// <summary>
        /// Gets user property collection.
        /// </summary>
        public PdfUserPropertyCollection Properties
        {
            get
            {
                return this.properties;
            }
        }
    }
}
