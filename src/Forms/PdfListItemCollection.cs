/*
 * Keeps the list items and the owner's Opt array in step: each insert, replace or remove also
 * edits the Opt entry at the same index as an [export value, display name] pair, unless
 * SuppressSync is set. Clearing empties Opt whatever SuppressSync is. IndexOfValue looks an item
 * up by export value.
 */
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	public class PdfListItemCollection : System.Collections.ObjectModel.Collection<PdfListItem>
	{
        private PdfListField owner;
        private bool suppressSync;

        internal PdfListItemCollection(PdfListField owner)
		{
			this.owner = owner;
		}

		internal bool SuppressSync
		{
			get{ return suppressSync; }
			set { suppressSync = value; }
		}

		protected override void InsertItem(int index, PdfListItem newItem)
		{
			if (!suppressSync)
			{
				// Expects the owner's Opt entry to be an array, which the shown list box
				// constructors create; item and Opt indexes stay aligned only because both are
				// edited together.
				PdfCosArray transitions = this.owner.FieldDictionary[PdfNames.Opt] as PdfCosArray;
				PdfCosArray optItem = new PdfCosArray();
				optItem.Add(new PdfCosString(newItem.Value));
				optItem.Add(new PdfCosString(newItem.Name));
				transitions.Insert(index, optItem);
			}
			base.InsertItem(index, newItem);
		}

		protected override void SetItem(int index, PdfListItem newItem)
		{
			if (!suppressSync)
			{
				PdfCosArray transitions = this.owner.FieldDictionary[PdfNames.Opt] as PdfCosArray;
				PdfCosArray optItem = new PdfCosArray();
				optItem.Add(new PdfCosString(newItem.Value));
				optItem.Add(new PdfCosString(newItem.Name));
				transitions[index] = optItem;
			}
			base.SetItem(index, newItem);
		}

		protected override void RemoveItem(int index)
		{
			if (!suppressSync)
			{
				(this.owner.FieldDictionary[PdfNames.Opt] as PdfCosArray).RemoveAt(index);
			}
			base.RemoveItem(index);
		}

		/// <summary>
		/// Clears the items in the list.
		/// </summary>
		protected override void ClearItems()
		{
			(this.owner.FieldDictionary[PdfNames.Opt] as PdfCosArray).Clear();
			// Unlike the other overrides, this one does not check SuppressSync.
			base.ClearItems();
		}

		/// <summary>
		/// Returns the index of the first item whose export value equals the string exactly, or -1
		/// when there is none or the collection is empty.
		/// </summary>
		internal int IndexOfValue(string value)
		{
			for (int i = 0; i < Count; i++)
			{
				if (base[i].Value == value)
				{
					return i;
				}
			}

			return -1;
		}
	}
}
