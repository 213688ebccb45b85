/*
 * Wraps a list of images in a read-only view that only this assembly can create.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
    public class PdfVisualImageCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfVisualImage>
    {
        internal PdfVisualImageCollection(IList<PdfVisualImage> list) : base(list) { }
    }
}
