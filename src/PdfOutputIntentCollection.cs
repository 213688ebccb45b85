/*
 * Keeps a list of output intents and a PdfCosArray of their dictionaries in step index by index.
 * Every add, replace, remove and clear is applied to both.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf
{
	public class PdfOutputIntentCollection : Collection<PdfOutputIntent>
	{
		private PdfCosArray array;
		public PdfOutputIntentCollection()
		{
			array = new PdfCosArray();
		}
		internal PdfOutputIntentCollection(PdfCosArray array)
		{
			// Array entries that are not dictionaries are skipped, and base.InsertItem is used so
			// loading does not insert the dictionaries into the array a second time.
			this.array = array;
			int i = 0;
			while(i < array.Length)
			{
				PdfCosDictionary intentDictionary = array[i] as PdfCosDictionary;
				if(intentDictionary != null)
				{
					PdfOutputIntent intent = new PdfOutputIntent(intentDictionary);
					base.InsertItem(Count, intent);
				}
				i = i + 1;
			}
		}
		internal PdfCosArray CosArray
		{
			get{return array;}
			set
			{
				array = value;
			}
		}
		protected override void InsertItem(int index, PdfOutputIntent newItem)
		{
			// Adding an instance already in the list is ignored silently, and the array is left
			// unchanged.
			if(this.IndexOf(newItem) == -1)
			{
				base.InsertItem (index, newItem);
				array.Insert(index, newItem.OutputIntentDictionary);
			}
		}
		protected override void SetItem(int index, PdfOutputIntent newItem)
		{
			// Replacement has no duplicate check, unlike insertion.
			base.SetItem (index, newItem);
			array[index] = newItem.OutputIntentDictionary;
		}
		protected override void RemoveItem(int index)
		{
			base.RemoveItem (index);
			array.RemoveAt(index);
		}
		protected override void ClearItems()
		{
			base.ClearItems ();
			array.Clear();
		}
	}
}
