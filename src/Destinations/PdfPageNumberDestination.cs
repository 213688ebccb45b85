using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// A destination that points at a page by its zero-based index, used for other documents.
    /// </summary>
    public class PdfPageNumberDestination : PdfPageDestination
    {
        /// <summary>
        /// Initializes a new destination to the first page.
        /// </summary>
        public PdfPageNumberDestination()
            : base(new PdfCosArray())
        {
            PageNumber = 0;
        }

        internal PdfPageNumberDestination(PdfCosArray array)
            : base(array)
        {
        }

        /// <summary>
        /// Gets the destination type.
        /// </summary>
        public override PdfDestinationType Type
        {
            get { return PdfDestinationType.PageNumberDestination; }
        }

        /// <summary>
        /// Gets or sets the zero-based index of the destination page.
        /// </summary>
        public int PageNumber
        {
            get
            {
                PdfCosNumber number = CosArray[0] as PdfCosNumber;
                return number != null ? (int)number.Value : 0;
            }
            set { CosArray[0] = new PdfCosNumber(value); }
        }
    }
}
