/*
 * Keeps a list of Pdf3DNode wrappers in step with the "/NA" array of a PDF dictionary, so that
 * inserts, replacements, removals and clears on the collection are mirrored into that array. The
 * constructor loads the node dictionaries already in the array. The overridden hooks create the
 * array on first write and set the key to null once the collection is emptied.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Defines the collection of Pdf3DNode objects.
    /// </summary>
    public class Pdf3DNodeCollection : Collection<Pdf3DNode>
    {
        /// <summary>
        /// The dictionary whose "/NA" entry backs this collection, kept from the constructor and
        /// consulted again on every change.
        /// </summary>
        private PdfCosDictionary pdfCosDictionary;

        internal Pdf3DNodeCollection(PdfCosDictionary pdfDictionary)
        {
            pdfCosDictionary = pdfDictionary;

            PdfCosArray nodes = pdfDictionary.GetKeyValueAsArray("/NA", null);

            if (nodes != null)
            {
                for (int i = 0; i < nodes.Length; ++i)
                {
                    // Entries that are not dictionaries are skipped, so the collection can be
                    // shorter than the array it was loaded from.
                    PdfCosDictionary pdfNodeDictionary = nodes[i] as PdfCosDictionary;

                    if (pdfNodeDictionary != null)
                    {
                        Pdf3DNode node = new Pdf3DNode(pdfNodeDictionary);
                        // Calls the base directly because the override would look up "/NA", find
                        // this node's dictionary already there, and skip it as a duplicate.
                        base.InsertItem(this.Count, node);
                    }
                }
            }
        }

        /// <summary>
        /// Intercepts insert operations.
        /// </summary>
        protected override void InsertItem(int index, Pdf3DNode newItem)
        {
            // The array is looked up again on each insert rather than cached.
            PdfCosArray nodes = pdfCosDictionary.GetKeyValueAsArray("/NA", null);

            if (nodes == null)
            {
                nodes = new PdfCosArray();
                pdfCosDictionary[PdfNames.NA] = nodes;
            }

            // Check if the node exists in the array
            if (nodes.IndexOf(newItem.NodeCosDictionary) == -1)
            {
                base.InsertItem(index, newItem);
                // Uses the same index in both lists, which keeps them aligned only while they hold
                // the same items in the same order.
                nodes.Insert(index, newItem.NodeCosDictionary);
            }
        }

        /// <summary>
        /// This method is called on each set operation.
        /// </summary>
        protected override void SetItem(int index, Pdf3DNode newItem)
        {
            PdfCosArray nodes = pdfCosDictionary.GetKeyValueAsArray("/NA", null);

            if (nodes == null)
            {
                nodes = new PdfCosArray();
                pdfCosDictionary[PdfNames.NA] = nodes;
            }

            // Unlike InsertItem, this does no duplicate check.
            base.SetItem(index, newItem);

            nodes[index] = newItem.NodeCosDictionary;
        }

        /// <summary>
        /// This method is called on each remove operation.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // Captured before the base removal, because afterwards this index no longer refers to
            // the removed node.
            Pdf3DNode removedItem = this[index];

            base.RemoveItem(index);

            PdfCosArray nodes = pdfCosDictionary.GetKeyValueAsArray("/NA", null);

            if (nodes != null)
            {
                // Removes by the node's dictionary rather than by index.
                nodes.Remove(removedItem.NodeCosDictionary);

                if (nodes.Length == 0)
                {
                    // When the last node is removed, "/NA" is set to null instead of being left as
                    // an empty array.
                    pdfCosDictionary[PdfNames.NA] = null;
                }
            }
        }

        /// <summary>
        /// This method is called on each clear operation.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            // Sets the key to null without emptying the array object it held.
            pdfCosDictionary[PdfNames.NA] = null;
        }
    }
}
