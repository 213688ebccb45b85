using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents a collection of path items.
    /// </summary>
    public class PdfPathItemCollection : ReadOnlyCollection<PdfPathItem>
    {
        /// <summary>
        /// The collection wraps the given list without copying it; changes to that list stay
        /// visible through the read-only view.
        /// </summary>
        internal PdfPathItemCollection(IList<PdfPathItem> list)
            : base(list)
        {
        }
    }
}
