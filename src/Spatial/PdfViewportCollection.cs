using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Collection of viewports.
    /// </summary>
    public class PdfViewportCollection : Collection<PdfViewport>
    {
        private PdfCosArray _cosViewports;

        /// <summary>
        /// Initializes new instance of PdfViewportCollection
        /// </summary>
        public PdfViewportCollection()
        {
            _cosViewports = new PdfCosArray(); 
        }

        internal PdfViewportCollection(PdfCosArray cosViewports)
        {
            _cosViewports = cosViewports;
            // Entries that are not dictionaries are skipped; each viewport goes at the end of the
            // list.
            for (int i = 0; i < cosViewports.Length; i++)
            {
                PdfCosDictionary aCosViewport = cosViewports[i] as PdfCosDictionary;
                if (aCosViewport != null)
                {
                    PdfViewport aViewport = new PdfViewport(aCosViewport);
                    // The base method is called directly because the array already holds these
                    // dictionaries and must not gain copies.
                    base.InsertItem(Count, aViewport);
                }
            }
        }

        internal PdfCosArray ViewportsCosArray
        {
            get
            {
                return _cosViewports;
            }
        }

        /// <summary>
        /// Inserts element to the list.
        /// </summary>
        /// <param name="index">The index at which to insert item.</param>
        /// <param name="newViewport">The object to insert.</param>
        protected override void InsertItem(int index, PdfViewport newViewport)
        {
            // The identity check stops a dictionary already in the array from being added twice;
            // the duplicate is left out of the list too, so list and array positions match.
            if (_cosViewports.IndexOf(newViewport.ViewportCosDictionary) == -1)
            {
                base.InsertItem(index, newViewport);
                _cosViewports.Insert(index, newViewport.ViewportCosDictionary);
            }
        }

        /// <summary>
        /// Sets item.
        /// </summary>
        /// <param name="index">The case-sensitive zero-based index of item to set.</param>
        /// <param name="viewport">New viewport.</param>
        protected override void SetItem(int index, PdfViewport viewport)
        {
            // The old viewport's dictionary is replaced in the array as well.
            _cosViewports[_cosViewports.IndexOf(this[index].ViewportCosDictionary)] = viewport.ViewportCosDictionary;
            base.SetItem(index, viewport);
        }

        /// <summary>
        /// Removes item from the collection.
        /// </summary>
        /// <param name="index">The case-sensitive zero-based index of item to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The item is read before removal because its dictionary is needed to remove the
            // matching array entry.
            PdfViewport removedViewport = this[index];
            base.RemoveItem(index);
            _cosViewports.Remove(removedViewport.ViewportCosDictionary);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            _cosViewports.Clear();
        }
    }
}
