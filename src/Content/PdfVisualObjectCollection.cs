using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{

    /// <summary>
    /// Represents a collection of visual objects of the PDF Page or PDF Form XObject.
    /// </summary>
    public class PdfVisualObjectCollection : ReadOnlyCollection<PdfVisualObject>
    {
        /// <summary>
        /// The collection is a read-only view over the given list, and it is not copied.
        /// </summary>
        internal PdfVisualObjectCollection(IList<PdfVisualObject> list)
            : base(list)
        {
        }
    }
}
