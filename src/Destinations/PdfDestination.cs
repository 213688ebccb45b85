using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Base class of destinations, places in a document to jump to.
    /// </summary>
    public abstract class PdfDestination
    {
        /// <summary>
        /// Gets the kind of this destination.
        /// </summary>
        public abstract PdfDestinationType Type { get; }

        /// <summary>
        /// Gets the destination array, null for named destinations.
        /// </summary>
        public virtual PdfCosArray CosArray
        {
            get { return null; }
        }
    }
}
