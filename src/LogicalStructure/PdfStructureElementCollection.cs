using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents the collection of <see cref="PdfStructureElement"/> items.
    /// </summary>
    public class PdfStructureElementCollection : Collection<PdfStructureElement>, IPdfStructureElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStructureElementCollection"/> class.
        /// </summary>
        public PdfStructureElementCollection()
        {
            references = new PdfCosArray();
        }

        /// <summary>
        /// Each array entry is wrapped as a structure element, in order. Items go through the base
        /// insert, so the array, which already holds them, is not written a second time.
        /// </summary>
        internal PdfStructureElementCollection(PdfCosArray references, PdfFixedDocument document)
        {
            this.references = references;

            for (int i = 0; i < references.Length; i++)
            {
                // An entry that is not a dictionary is passed on as null to the element
                // constructor.
                PdfStructureElement structureElement = new PdfStructureElement(references[i] as PdfCosDictionary, document);
                base.InsertItem(i, structureElement);
            }
        }

        internal PdfCosObject KidsArray
        {
            get
            {
                return references;
            }
        }

        internal PdfCosObject ParentEntry
        {
            get
            {
                return cosMap;
            }
            // Once set, the value is written as the P entry of every element inserted or set
            // afterwards; elements added earlier are not updated.
            set
            {
                cosMap = value;
            }
        }

        /// <summary>
        /// Gets the underlying <see cref="PdfCosObject"/> associated with <see cref="PdfStructureElementCollection"/>.
        /// </summary>
        public PdfCosObject Content
        {
            get
            {
                return references;
            }
        }

        /// <summary>
        /// Inserts the specified item to the current <see cref="PdfStructureElementCollection"/>.
        /// </summary>
        /// <param name="index">The index to insert specified item to.</param>
        /// <param name="newItem">The <see cref="PdfStructureElement"/> to insert.</param>
        protected override void InsertItem(int index, PdfStructureElement newItem)
        {
            base.InsertItem(index, newItem);

            if (cosMap != null)
            {
                // Written before the array insert, which overwrites P and clears any managed
                // parent on the new item.
                newItem.ParentEntry = cosMap;
            }

            // Kept in the same order as the managed list, so an index refers to the same element
            // in both.
            references.Insert(index, newItem.CosDictionary);
        }

        /// <summary>
        /// Sets specified item at the specified index position
        /// </summary>
        /// <param name="index">The index that specifies the position where the item should be set.</param>
        /// <param name="newItem">The <see cref="PdfStructureElement"/> to set.</param>
        protected override void SetItem(int index, PdfStructureElement newItem)
        {
            base.SetItem(index, newItem);

            if (cosMap != null)
            {
                newItem.ParentEntry = cosMap;
            }

            references[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes an item with specified index value
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            references.RemoveAt(index);
        }

        /// <summary>
        /// Removes all items from <see cref="PdfStructureElementCollection"/>.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            references.Clear();
        }

        PdfCosArray references;
        PdfCosObject cosMap;
    }
}
