/*
 * Keeps a list of structure element contents in step with a PdfCosArray. Each insert, replace,
 * remove or clear on the list is applied at the same index to the array exposed as CosContent.
 * Structure elements added through these paths get their Parent set to the collection's
 * ParentElement. A loaded instance wraps an existing array and builds the list from it without
 * writing back to it.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    using Annotations;
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a collection of structure element contents.
    /// </summary>
    public class PdfStructureElementContentCollection : Collection<IPdfStructureElementContent>, IPdfStructureElement, IPdfStructureElementContent
    {
        private Mivoza.Pdf.Core.Cos.PdfCosArray contentArray;
        private PdfStructureElement parentElement;

        /// <summary>
        /// Initializes a new instance of the PdfStructureElementContentCollection class.
        /// </summary>
        public PdfStructureElementContentCollection()
        {
            // A new collection has no parent element, so elements added before ParentElement is
            // assigned get a null Parent.
            this.contentArray = new Mivoza.Pdf.Core.Cos.PdfCosArray();
        }

        /// <summary>
        /// Items that CreateContentItem returns as null are skipped but stay in the underlying
        /// array, so list indexes can fall behind array indexes for a loaded collection.
        /// </summary>
        internal PdfStructureElementContentCollection(PdfStructureElement parentElement, Mivoza.Pdf.Core.Cos.PdfCosArray cosArray, PdfFixedDocument document)
        {
            this.parentElement = parentElement;
            this.contentArray = cosArray;
            for (int i = 0; i < cosArray.Length; i++)
            {
                IPdfStructureElementContent cosItem = PdfStructureElement.CreateContentItem(parentElement, cosArray[i], document);
                if (cosItem != null)
                {
                    // Calls the base method rather than the override, so the existing array does
                    // not get a second copy of each item.
                    base.InsertItem(this.Count, cosItem);
                }
            }
        }

        internal PdfStructureElement ParentElement
        {
            get
            {
                return this.parentElement;
            }
            set
            {
                this.parentElement = value;
            }
        }

        public Mivoza.Pdf.Core.Cos.PdfCosObject CosContent
        {
            get
            {
                return this.contentArray;
            }
        }

        protected override void InsertItem(int index, IPdfStructureElementContent newItem)
        {
            // Nesting is refused before either store changes, so a rejected item leaves both the
            // list and the array unchanged.
            if (newItem is PdfStructureElementContentCollection)
            {
                throw new ArgumentOutOfRangeException("A collection cannot be child of another collection.");
            }

            base.InsertItem(index, newItem);

            // The array uses the same index as the list. For example, inserting X at 1 into [A, B]
            // gives [A, X, B] in both.
            this.contentArray.Insert(index, newItem.CosContent);
            PdfStructureElement structureElement = newItem as PdfStructureElement;
            if (structureElement != null)
            {
                structureElement.Parent = this.parentElement;
            }
        }

        protected override void SetItem(int index, IPdfStructureElementContent newItem)
        {
            base.SetItem(index, newItem);
            // Replacement overwrites the array slot in place, so the two counts stay equal.
            this.contentArray[index] = newItem.CosContent;

            PdfStructureElement structureElement = newItem as PdfStructureElement;
            if (structureElement != null)
            {
                structureElement.Parent = this.parentElement;
            }
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.contentArray.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.contentArray.Clear();
        }
    }
}
