using System;
using System.Linq;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents collection of Optional Content Groups.
    /// </summary>
    internal class PdfOptionalContentGroupList : Collection<PdfOptionalContentGroup>
    {
        #region Constructors

        internal PdfOptionalContentGroupList()
            : base()
        {
            _cosOCGArray = new PdfCosArray();
        }

        /// <summary>
        /// Uses the document's OCGs array, creating and storing one if it is missing. Dictionary
        /// entries become groups and other entries are skipped.
        /// </summary>
        internal PdfOptionalContentGroupList(PdfCosDictionary cosOCPropertiesDictionary)
        {
            _cosOCGArray = cosOCPropertiesDictionary[PdfNames.OCGs] as PdfCosArray;
            
            if (_cosOCGArray == null)
            {
                _cosOCGArray = new PdfCosArray();
                cosOCPropertiesDictionary[PdfNames.OCGs] = _cosOCGArray;
            }

            for (int i = 0; i < _cosOCGArray.Length; i++)
            {
                PdfCosDictionary cosOCGDictionary = _cosOCGArray[i] as PdfCosDictionary;
                if (cosOCGDictionary != null)
                {
                    var ocg = new PdfOptionalContentGroup(cosOCGDictionary);
                    // base.InsertItem is called directly so the array being read is not written
                    // back into itself.
                    base.InsertItem(this.Count, ocg);
                }
            }
        }

        #endregion

        #region Members

        private PdfCosArray _cosOCGArray;

        #endregion

        #region Properties

        internal PdfCosArray CosOCGArray
        {
            get { return _cosOCGArray; }
            set { _cosOCGArray = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts an item in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The item to insert into the optional content groups.</param>
        protected override void InsertItem(int index, PdfOptionalContentGroup newItem)
        {
            // The managed list and the COS array are checked separately. A group can already be in
            // one of them and still be added to the other.
            if (IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
            }

            if (_cosOCGArray.IndexOf(newItem.CosOptionalContentGroup) == -1)
            {
                // When the index is past the end of the COS array, the two lists may already be
                // misaligned, so the entry is appended instead of inserted.
                if (index <= _cosOCGArray.Length)
                {
                    _cosOCGArray.Insert(index, newItem.CosOptionalContentGroup);
                }
                else
                {
                    _cosOCGArray.Add(newItem.CosOptionalContentGroup);
                }
            }
        }

        /// <summary>
        /// Sets an item in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be set.</param>
        /// <param name="newItem">The new value for the optional content group.  
        /// This value cannot be null. </param>
        protected override void SetItem(int index, PdfOptionalContentGroup newItem)
        {
            base.SetItem(index, newItem);
            // Setting assumes the list and the COS array are aligned index for index.
            _cosOCGArray[index] = newItem.CosOptionalContentGroup;
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            var cosIndex = _cosOCGArray.IndexOf(item.CosOptionalContentGroup);
            if (cosIndex != -1)
            {
                _cosOCGArray.RemoveAt(cosIndex);
            }
        }

        /// <summary>
        /// Clears all items from collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            _cosOCGArray.Clear();
        }

        #endregion

        /// <summary>
        /// Finds the group whose dictionary this is. It returns null when the dictionary is not
        /// listed in the COS array.
        /// </summary>
        internal PdfOptionalContentGroup GetOptionalContentGroupForCosObject(PdfCosObject cosOCG)
        {
            PdfOptionalContentGroup ocg = null;

            var index = _cosOCGArray.IndexOf(cosOCG);
            if (index != -1)
            {
                // The group is matched by its dictionary, so the OCGs array and the list need not
                // share indexes.
                ocg = this.FirstOrDefault(g => Equals(g.CosOptionalContentGroup, cosOCG));
            }

            return ocg;
        }
    }
}
