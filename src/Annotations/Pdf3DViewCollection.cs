/*
 * Keeps a list of Pdf3DView objects in step with a COS array of view dictionaries. Each Collection
 * override changes the list first and then mirrors that change into the array, so edits through
 * this collection update the stored document data.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DViewCollection : Collection<Pdf3DView>
    {
        /// <summary>
        /// Entries that are not dictionaries are skipped. Each view goes straight into the list: its
        /// dictionary is already in the array.
        /// </summary>
        internal Pdf3DViewCollection(PdfCosArray array)
        {
            this.array = array;
            for (int i = 0; i < array.Length; i++)
            {
                var pdf3DViewDictionary = array[i] as PdfCosDictionary;
                if (pdf3DViewDictionary != null)
                {
                    var pdf3DView = new Pdf3DView(pdf3DViewDictionary);
                    base.InsertItem(Count, pdf3DView);
                }
            }
        }

        private readonly PdfCosArray array;

        protected override void InsertItem(int index, Pdf3DView newItem)
        {
            // A view whose dictionary is already in the array is silently ignored, so neither the
            // list nor the array changes.
            if (array.IndexOf(newItem.ViewCosDictionary) == -1)
            {
                base.InsertItem(index, newItem);
                array.Insert(index, newItem.ViewCosDictionary);
            }
        }

        protected override void SetItem(int index, Pdf3DView newItem)
        {
            base.SetItem(index, newItem);
            // The array slot at the same index is overwritten with the new view's dictionary.
            array[index] = newItem.ViewCosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            var removedItem = base[index];
            base.RemoveItem(index);
            // The array entry is removed by its dictionary reference, not by its index.
            array.Remove(removedItem.ViewCosDictionary);
        }

        protected override void ClearItems()
        {
            // Empties both the list and the backing array.
            base.ClearItems();
            array.Clear();
        }
    }
}
