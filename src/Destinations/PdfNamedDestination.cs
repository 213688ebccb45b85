using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// A destination given by name. In the document's named destinations collection it also
    /// holds the destination that the name stands for.
    /// </summary>
    public class PdfNamedDestination : PdfDestination
    {
        private PdfCosString name;
        private PdfDestination destination;

        /// <summary>
        /// Initializes a new named destination.
        /// </summary>
        public PdfNamedDestination()
        {
            name = new PdfCosString("");
        }

        /// <summary>
        /// Gets the destination type.
        /// </summary>
        public override PdfDestinationType Type
        {
            get { return PdfDestinationType.NamedDestination; }
        }

        /// <summary>
        /// The name as it is written in the file.
        /// </summary>
        internal PdfCosString NameCosString
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return name.Value; }
            set { name = new PdfCosString(value); }
        }

        /// <summary>
        /// Gets or sets the destination that the name stands for.
        /// </summary>
        public PdfDestination Destination
        {
            get { return destination; }
            set { destination = value; }
        }
    }
}
