using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a collection of user properties.
    /// </summary>
    public class PdfUserPropertyCollection : Collection<PdfUserProperty>
    {
        private PdfCosArray cosArray;

        /// <summary>
        /// Initializes a new instance of the PdfUserPropertyCollection class.
        /// </summary>
        public PdfUserPropertyCollection()
        {
            // Each change to the list is repeated on this array at the same index, so the two
            // always hold the same properties in the same order.
            this.cosArray = new PdfCosArray();
        }

        /// <summary>
        /// The loaded constructor fills the list from the array at the same indexes; an entry that
        /// is not a dictionary becomes a null item.
        /// </summary>
        internal PdfUserPropertyCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;
            for (int i = 0; i < cosArray.Length; i++)
            {
                PdfCosDictionary property = cosArray[i] as PdfCosDictionary;
                base.InsertItem(i, property != null ? new PdfUserProperty(property) : null);
            }
        }

        internal PdfCosObject CosArray
        {
            get
            {
                return this.cosArray;
            }
        }

        protected override void InsertItem(int index, PdfUserProperty newItem)
        {
            base.InsertItem(index, newItem);
            this.cosArray.Insert(index, newItem.CosDictionary);
        }

        protected override void SetItem(int index, PdfUserProperty newItem)
        {
            base.SetItem(index, newItem);
            this.cosArray[index] = newItem.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.cosArray.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.cosArray.Clear();
        }
    }
}
