using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core.Cos;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Represents a collection of <see cref="PdfAction"/> objects.
    /// </summary>
    public class PdfActionCollection : Collection<PdfAction>
    {
        /// <summary>
        /// Keeps a list of actions in step with a COS array of action dictionaries.
        /// </summary>
        private PdfCosArray cosArray;

        public PdfActionCollection()
        {
            cosArray = new PdfCosArray();
        }

        internal PdfActionCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;

            for (int i = 0; i < cosArray.Length; ++i)
            {
                PdfCosDictionary cosPdfAction = cosArray[i] as PdfCosDictionary;
                // Non-dictionary entries are skipped; each action goes to the end of the list.
                if (cosPdfAction != null)
                {
                    // An action of unknown type is added as null.
                    PdfAction action = PdfAction.CreateAction(cosPdfAction);
                    base.InsertItem(Count, action);
                }
            }
        }

        internal PdfCosArray ActionsCosArray
        {
            get { return this.cosArray; }
        }

        /// <summary>
        /// Inserts an item into the <see cref="PdfActionCollection"/> atthe specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="newAction" /> should be inserted.</param>
        /// <param name="newAction">The <see cref="PdfAction"/> to insert.</param>
        protected override void InsertItem(int index, PdfAction newAction)
        {
            // An action whose dictionary is already in the array is ignored, in the list as well.
            if (cosArray.IndexOf(newAction.CosAction) == -1)
            {
                base.InsertItem(index, newAction);
                this.cosArray.Insert(index, newAction.CosAction);
            }
        }

        /// <summary>
        /// The new dictionary takes the old one's slot in the array; an action of unknown type,
        /// held as null, has its slot at the same index.
        /// </summary>
        protected override void SetItem(int index, PdfAction action)
        {
            int slot = base[index] != null ? cosArray.IndexOf(base[index].CosAction) : index;
            base.SetItem(index, action);
            this.cosArray[slot] = action.CosAction;
        }

        protected override void RemoveItem(int index)
        {
            PdfAction removedAction = base[index];
            base.RemoveItem(index);
            // The first array entry equal to that dictionary is removed, found by value rather
            // than by index. An action of unknown type, held as null, is removed at its index.
            if (removedAction != null)
                this.cosArray.Remove(removedAction.CosAction);
            else
                this.cosArray.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.cosArray.Clear();
        }

    }
}
