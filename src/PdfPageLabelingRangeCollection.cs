/*
 * Mirrors the catalog's PageLabels number tree as a list of ranges, where list index i corresponds
 * to Nums[2i], the page number, and Nums[2i + 1], the label dictionary. Loading walks any Kids
 * tree; edits go through GetNumsArray, which creates PageLabels and Nums when asked and first
 * flattens a Kids tree into one Nums array. Each range gets owner set so later DocumentPageNumber
 * changes are written back.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	public class PdfPageLabelingRangeCollection : Collection<PdfPageLabelingRange>
	{
		private PdfCosDictionary catalog;
		internal PdfPageLabelingRangeCollection(PdfCosDictionary catalog)
		{
			this.catalog = catalog;
			PdfCosDictionary pageLabels = catalog[PdfNames.PageLabels] as PdfCosDictionary;
			if(pageLabels != null)
			{
				LoadRanges(pageLabels);
			}
		}
		/// <summary>
		/// Kids are loaded depth first before the node's own Nums, so ranges are appended in tree
		/// order.
		/// </summary>
		private void LoadRanges(PdfCosDictionary node)
		{
			PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
			if(kids != null)
			{
				int i = 0;
				while(i < kids.Length)
				{
					PdfCosDictionary kid = kids[i] as PdfCosDictionary;
					if(kid != null)
					{
						LoadRanges(kid);
					}
					i = i + 1;
				}
			}
			PdfCosArray nums = node[PdfNames.Nums] as PdfCosArray;
			if(nums != null)
			{
				// The bound skips a trailing unpaired entry; with length 5, j runs 0 and 2, and
				// Nums[4] is ignored.
				for(int j = 0; j < nums.Length - 1; j = j + 2)
				{
					int pageNumber = nums.GetElementAsInt(j);
					PdfPageLabelingRange range = new PdfPageLabelingRange(nums[j + 1] as PdfCosDictionary);
					// The page number is set before owner, so the setter does not write back while
					// loading, and base.InsertItem leaves Nums untouched.
					range.DocumentPageNumber = pageNumber;
					range.owner = this;
					base.InsertItem(Count, range);
				}
			}
		}
		private PdfCosArray GetNumsArray(bool create)
		{
			PdfCosArray nums = null;
			PdfCosDictionary pageLabels = this.catalog[PdfNames.PageLabels] as PdfCosDictionary;
			if(pageLabels == null && create)
			{
				pageLabels = new PdfCosDictionaryContainer();
				this.catalog[PdfNames.PageLabels] = pageLabels;
			}
			// A tree with Kids is rewritten as a single Nums array so list index i maps to Nums[2i].
			if(pageLabels != null && pageLabels[PdfNames.Kids] is PdfCosArray)
			{
				// The flat array is built from the current list contents.
				PdfCosArray flat = new PdfCosArray();
				for(int k = 0; k < Count; k = k + 1)
				{
					flat.Insert(2 * k, new PdfCosNumber(this[k].DocumentPageNumber));
					flat.Insert(2 * k + 1, this[k].PageLabelDictionary);
				}
				pageLabels = new PdfCosDictionaryContainer();
				pageLabels[PdfNames.Nums] = flat;
				this.catalog[PdfNames.PageLabels] = pageLabels;
			}
			if(pageLabels != null)
			{
				nums = pageLabels[PdfNames.Nums] as PdfCosArray;
				if(nums == null && create)
				{
					nums = new PdfCosArray();
					pageLabels[PdfNames.Nums] = nums;
				}
			}
			return nums;
		}
		protected override void InsertItem(int index, PdfPageLabelingRange newItem)
		{
			if(newItem == null)
			{
				throw new System.ArgumentNullException("PageLabelingRange");
			}
			// Fetched before the base insert, so any flattening reflects the list without the new
			// item; the pair then lands at 2*index, e.g. index 1 puts the number at Nums[2] and
			// the dictionary at Nums[3].
			PdfCosArray nums = GetNumsArray(true);
			base.InsertItem (index, newItem);
			newItem.owner = this;
			nums.Insert(2 * index, new PdfCosNumber(newItem.DocumentPageNumber));
			nums.Insert(2 * index + 1, newItem.PageLabelDictionary);
		}
		protected override void SetItem(int index, PdfPageLabelingRange newItem)
		{
			if(newItem == null)
			{
				throw new System.ArgumentNullException("PageLabelingRange");
			}
			base.SetItem (index, newItem);
			newItem.owner = this;
			PdfCosArray nums = GetNumsArray(true);
			nums[2 * index] = new PdfCosNumber(newItem.DocumentPageNumber);
			nums[2 * index + 1] = newItem.PageLabelDictionary;
		}
		protected override void RemoveItem(int index)
		{
			// With create false, a missing PageLabels dictionary yields null and only the list
			// changes.
			PdfCosArray nums = GetNumsArray(false);
			base.RemoveItem (index);
			if(nums != null)
			{
				// Removing twice at the same position works because the dictionary shifts down
				// into the number's slot once the number is gone.
				nums.RemoveAt(2 * index);
				nums.RemoveAt(2 * index);
			}
		}
		protected override void ClearItems()
		{
			base.ClearItems ();
			PdfCosArray nums = GetNumsArray(false);
			if(nums != null)
			{
				// An empty Nums array stays in PageLabels.
				nums.Clear();
			}
		}
	}
}
