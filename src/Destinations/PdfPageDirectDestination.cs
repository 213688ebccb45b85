using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// A destination that points at a page of this document.
    /// </summary>
    public class PdfPageDirectDestination : PdfPageDestination
    {
        private PdfPage page;

        /// <summary>
        /// Initializes a new destination that fits the page in the window.
        /// </summary>
        public PdfPageDirectDestination()
            : base(new PdfCosArray())
        {
        }

        internal PdfPageDirectDestination(PdfCosArray array)
            : base(array)
        {
        }

        /// <summary>
        /// Gets the destination type.
        /// </summary>
        public override PdfDestinationType Type
        {
            get { return PdfDestinationType.PageDirectDestination; }
        }

        /// <summary>
        /// Gets or sets the destination page.
        /// </summary>
        public PdfPage Page
        {
            get { return page; }
            set
            {
                page = value;
                // The page dictionary is written as a reference to the page object.
                CosArray[0] = page != null ? (PdfCosObject)page.CosDictionary : new PdfCosNull();
            }
        }
    }
}
