namespace Mivoza.Pdf.Core.Cos
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents collection of strings.
    /// </summary>
    public class PdfStringCollection : Collection<string>
    {
        /// <summary>
        /// Backing PDF array kept index-for-index in step with the list, so every change is applied
        /// to both.
        /// </summary>
        private PdfCosArray cosArray;

        /// <summary>
        /// Initializes a new instance of the PdfStringCollection class.
        /// </summary>
        public PdfStringCollection()
        {
            this.cosArray = new PdfCosArray();
        }

        /// <summary>
        /// Wraps an existing array; entries that are not strings appear as null so list and array
        /// indices stay aligned. Uses base.InsertItem so the array is not written back to itself.
        /// </summary>
        internal PdfStringCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;
            for (int offset = 0; offset < cosArray.Length; offset++)
            {
                PdfCosString value = cosArray[offset] as PdfCosString;
                if (value != null)
                {
                    base.InsertItem(offset, value.Value);
                }
                else
                {
                    base.InsertItem(offset, null);
                }
            }
        }

        internal PdfCosObject BackingArray
        {
            get
            {
                return cosArray;
            }
        }

        /// <summary>
        /// Insert string into collection by specified index.
        /// </summary>
        /// <param name="index">Index at which newItem should be inserted.</param>
        /// <param name="newItem">String to insert into collection.</param>
        protected override void InsertItem(int index, string newItem)
        {
            base.InsertItem(index, newItem);

            // A null string is stored as the PDF null object, which keeps array length equal to
            // list count.
            PdfCosObject value = (newItem == null) ? PdfCosNull.SharedInstance : new PdfCosString(newItem);
            this.cosArray.Insert(index, value);
        }

        /// <summary>
        /// Sets string in collection by specified index.
        /// </summary>
        /// <param name="index">Index at string which should be overwritten.</param>
        /// <param name="newItem">New string to write into collection.</param>
        protected override void SetItem(int index, string newItem)
        {
            base.SetItem(index, newItem);

            PdfCosObject value = (newItem == null) ? PdfCosNull.SharedInstance : new PdfCosString(newItem);
            this.cosArray[index] = value;
        }

        /// <summary>
        /// Removes string from collection by specified index.
        /// </summary>
        /// <param name="index">Index of string which should be removed.</param>
        protected override void RemoveItem(int index)
        {
            // List is changed first; if that throws for a bad index, the array is left untouched.
            base.RemoveItem(index);
            this.cosArray.RemoveAt(index);
        }

        /// <summary>
        /// Removes all strings from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            this.cosArray.Clear();
        }
    }
}
