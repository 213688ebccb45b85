/*
 * Keeps one level of a document outline, the children of parentItem or the top level when
 * parentItem is null, in step with the PDF outline dictionaries. Every edit goes through the
 * Collection overrides, which rewrite the siblings' Prev/Next links, the container's First/Last
 * entries, each item's Parent and the container's Count. The container is the parent's
 * OutlineDictionary or, at top level, the catalog's Outlines dictionary reached through document.
 * So document must be set before a top-level collection is edited. LinkItem does the sibling and
 * First/Last wiring and expects the item to be in Items already.
 */
using Mivoza.Pdf.Core;
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	public class PdfOutlineItemCollection : Collection<PdfOutlineItem>
	{
		/// <summary>
		/// Null marks the top-level collection, whose container is the catalog's Outlines
		/// dictionary.
		/// </summary>
		private PdfOutlineItem parentItem;
		/// <summary>
		/// Read only when parentItem is null, to reach the catalog.
		/// </summary>
		private PdfFixedDocument document;
		/// <summary>
		/// When true, InsertItem leaves the container's Count alone; RemoveItem and ClearItems
		/// update or reset Count regardless.
		/// </summary>
		private bool suppressCountUpdate;
		internal PdfOutlineItemCollection(PdfOutlineItem parentItem)
		{
			this.parentItem = parentItem;
			suppressCountUpdate = false;
		}
		internal PdfOutlineItem ParentItem
		{
			get{return parentItem;}
			set
			{
				parentItem = value;
			}
		}
		internal PdfFixedDocument Document
		{
			get{return document;}
			set
			{
				document = value;
			}
		}
		/// <summary>
		/// Reads and writes suppressCountUpdate.
		/// </summary>
		internal bool modified
		{
			get{return suppressCountUpdate;}
			set
			{
				suppressCountUpdate = value;
			}
		}
		protected override void InsertItem(int index, PdfOutlineItem newItem)
		{
			if(newItem == null)
			{
				throw new ArgumentNullException("outline");
			}
			// The base insert runs first so Items and Count already include the new item when
			// LinkItem looks up its neighbours by index.
			base.InsertItem (index, newItem);
			newItem.Parent = parentItem;
			PdfCosDictionary outlinesRoot;
			// Only top-level items get a Parent key, pointing at the Outlines dictionary if the
			// catalog has one; child items only get the Parent property.
			if(parentItem == null)
			{
				outlinesRoot = document.pdfFile.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;
				if(outlinesRoot != null)
				{
					newItem.OutlineDictionary[PdfNames.Parent] = outlinesRoot;
				}
			}
			LinkItem(index, newItem);
			PdfCosDictionary container = null;
			if(parentItem != null)
			{
				container = parentItem.OutlineDictionary;
			}
			else
			{
				container = document.pdfFile.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;
			}
			// Count keeps its sign and grows by one in magnitude, so 3 becomes 4, -2 becomes -3
			// and a missing or zero Count becomes -1.
			if(suppressCountUpdate == false)
			{
				int count = container.GetKeyValueAsInt("/Count",0);
				if(count > 0)
				{
					count = count + 1;
				}
				else
				{
					count = count - 1;
				}
				container[PdfNames.Count] = new PdfCosNumber(count);
			}
		}
		protected override void SetItem(int index, PdfOutlineItem newItem)
		{
			if(newItem == null)
			{
				throw new ArgumentNullException("outline");
			}
			// The replaced item is detached from its siblings and parent first; Count is not
			// touched because the number of items is unchanged.
			PdfOutlineItem oldItem = Items[index];
			oldItem.OutlineDictionary[PdfNames.Prev] = null;
			oldItem.OutlineDictionary[PdfNames.Next] = null;
			oldItem.Parent = null;
			base.SetItem (index, newItem);
			newItem.Parent = parentItem;
			LinkItem(index, newItem);
		}
		protected override void RemoveItem(int index)
		{
			PdfOutlineItem item = Items[index];
			base.RemoveItem(index);
			// The removed item's own Prev and Next entries are still intact, so they are used to
			// find its neighbours.
			PdfCosDictionary previous = item.OutlineDictionary[PdfNames.Prev] as PdfCosDictionary;
			if(previous != null)
			{
				previous[PdfNames.Next] = null;
			}
			PdfCosDictionary next = item.OutlineDictionary[PdfNames.Next] as PdfCosDictionary;
			if(next != null)
			{
				next[PdfNames.Prev] = null;
			}
			// Only when both neighbours exist are they joined to each other; with one neighbour,
			// that neighbour's link to the removed item is simply cleared.
			if(previous != null && next != null)
			{
				previous[PdfNames.Next] = item.OutlineDictionary[PdfNames.Next];
				next[PdfNames.Prev] = item.OutlineDictionary[PdfNames.Prev];
			}
			item.OutlineDictionary[PdfNames.Prev] = null;
			item.OutlineDictionary[PdfNames.Next] = null;
			PdfCosDictionary container = null;
			if(parentItem != null)
			{
				container = parentItem.OutlineDictionary;
			}
			else
			{
				container = document.pdfFile.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;
			}
			// Removing the first item moves First to the new Items[0], or clears it when the list
			// is now empty.
			if(index == 0)
			{
				container[PdfNames.First] = null;
				if(Count > 0)
				{
					container[PdfNames.First] = Items[0].OutlineDictionary;
				}
			}
			// After the base removal Count is one lower, so index == Count means the last item was
			// removed; with 3 items, removing index 2 leaves Count 2 and Last becomes Items[1].
			if(index == Count)
			{
				container[PdfNames.Last] = null;
				if(Count > 0)
				{
					container[PdfNames.Last] = Items[Count - 1].OutlineDictionary;
				}
			}
			// Count moves one step toward zero when non-zero (4 becomes 3, -3 becomes -2), while 0
			// becomes 1.
			int count = container.GetKeyValueAsInt("/Count", 0);
			if(count > 0)
			{
				count = count - 1;
			}
			else
			{
				count = count + 1;
			}
			container[PdfNames.Count] = new PdfCosNumber(count);
			item.Parent = null;
		}
		/// <summary>
		/// The container is reset to no First, no Last and Count 0, and each child's own collection
		/// is cleared, so the clear recurses through the whole subtree.
		/// </summary>
		protected override void ClearItems()
		{
			PdfCosDictionary container = null;
			if(parentItem != null)
			{
				container = parentItem.OutlineDictionary;
			}
			else
			{
				container = document.pdfFile.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;
			}
			container[PdfNames.First] = null;
			container[PdfNames.Last] = null;
			container[PdfNames.Count] = new PdfCosNumber(0);
			foreach(PdfOutlineItem item in Items)
			{
				item.Items.Clear();
			}
			base.ClearItems ();
		}
		/// <summary>
		/// The three cases are first position, last position and a middle position; a lone item
		/// matches both the first and the last case, ending with Prev and Next null and with both
		/// First and Last pointing at it.
		/// </summary>
		private void LinkItem(int index, PdfOutlineItem item)
		{
			if(index == 0)
			{
				item.OutlineDictionary[PdfNames.Prev] = null;
				if(Count > 1)
				{
					item.OutlineDictionary[PdfNames.Next] = Items[1].OutlineDictionary;
					Items[1].OutlineDictionary[PdfNames.Prev] = item.OutlineDictionary;
					// The neighbour's IsModified flag is reset after its link is written.
					Items[1].OutlineDictionary.IsModified = false;
				}
				else
				{

					item.OutlineDictionary[PdfNames.Next] = null;
				}
				PdfCosDictionary firstContainer = null;
				if(parentItem != null)
				{
					firstContainer = parentItem.OutlineDictionary;
				}
				else
				{
					firstContainer = document.pdfFile.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;
				}
				firstContainer[PdfNames.First] = item.OutlineDictionary;
			}
			if(index == Count - 1)
			{
				item.OutlineDictionary[PdfNames.Next] = null;
				if(Count > 1)
				{
					item.OutlineDictionary[PdfNames.Prev] = Items[index - 1].OutlineDictionary;
					Items[index - 1].OutlineDictionary[PdfNames.Next] = item.OutlineDictionary;
					Items[index - 1].OutlineDictionary.IsModified = false;
				}
				else
				{

					item.OutlineDictionary[PdfNames.Prev] = null;
				}
				PdfCosDictionary lastContainer = null;
				if(parentItem != null)
				{
					lastContainer = parentItem.OutlineDictionary;
				}
				else
				{
					lastContainer = document.pdfFile.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;
				}
				lastContainer[PdfNames.Last] = item.OutlineDictionary;
			}
			// A middle item is wired to both neighbours, e.g. index 1 of 3 links to Items[0] and
			// Items[2].
			if(index > 0)
			{
				if(index < Count - 1)
				{
					item.OutlineDictionary[PdfNames.Prev] = Items[index - 1].OutlineDictionary;
					Items[index - 1].OutlineDictionary[PdfNames.Next] = item.OutlineDictionary;
					Items[index - 1].OutlineDictionary.IsModified = false;
					item.OutlineDictionary[PdfNames.Next] = Items[index + 1].OutlineDictionary;
					Items[index + 1].OutlineDictionary[PdfNames.Prev] = item.OutlineDictionary;
					Items[index + 1].OutlineDictionary.IsModified = false;
				}
			}
		}
	}
}
