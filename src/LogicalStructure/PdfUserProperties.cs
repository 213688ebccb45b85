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
        /// The loaded constructor does not build a collection, so Properties is null for attributes
        /// read from a file.
        /// </summary>
        internal PdfUserProperties(PdfCosDictionary dictionary)
            : base(dictionary)
        {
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
