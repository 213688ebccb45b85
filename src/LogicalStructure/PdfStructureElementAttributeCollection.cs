using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents the collection of <see cref="PdfStructureElementAttribute"/> items.
    /// </summary>
    public class PdfStructureElementAttributeCollection : Collection<PdfStructureElementAttribute>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStructureElementAttributeCollection"/> class.
        /// </summary>
        public PdfStructureElementAttributeCollection()
        {
            cosArray = new PdfCosArray();
        }

        /// <summary>
        /// Wraps an existing array read from a document and fills the list at the same indexes; an
        /// entry that is not a dictionary (such as a revision number) becomes a null item.
        /// </summary>
        internal PdfStructureElementAttributeCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;
            for (int i = 0; i < cosArray.Length; i++)
            {
                PdfCosDictionary attribute = cosArray[i] as PdfCosDictionary;
                base.InsertItem(i, attribute == null ? null : Core.PdfNames.UserProperties.Equals(attribute[Core.PdfNames.O]) ? new PdfUserProperties(attribute) : new PdfStructureElementAttribute(attribute));
            }
        }

        internal PdfCosObject AttributesArray
        {
            get
            {
                return cosArray;
            }
        }

        /// <summary>
        /// Inserts the specified item to the current <see cref="PdfStructureElementAttributeCollection"/>.
        /// </summary>
        /// <param name="index">The index to insert specified item to.</param>
        /// <param name="newItem">The <see cref="PdfStructureElementAttribute"/> to insert.</param>
        protected override void InsertItem(int index, PdfStructureElementAttribute newItem)
        {
            // Every change is mirrored at the same index in the underlying array, so both lists
            // stay in the same order; edits made directly to the array bypass the managed list and
            // break that correspondence.
            base.InsertItem(index, newItem);

            cosArray.Insert(index, newItem.CosDictionary);
        }

        /// <summary>
        /// Sets specified item at the specified index position
        /// </summary>
        /// <param name="index">The index that specifies the position where the item should be set.</param>
        /// <param name="newItem">The <see cref="PdfStructureElementAttribute"/> to set.</param>
        protected override void SetItem(int index, PdfStructureElementAttribute newItem)
        {
            base.SetItem(index, newItem);

            // Only the dictionary at this index is replaced; the array length is unchanged.
            cosArray[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes an item with the specified index from the current <see cref="PdfStructureElementAttributeCollection"/>
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            cosArray.RemoveAt(index);
        }

        /// <summary>
        /// Removed all items from the current <see cref="PdfStructureElementAttributeCollection"/>.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            cosArray.Clear();
        }

        PdfCosArray cosArray;
    }
}
