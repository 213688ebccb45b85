using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Represents a collection of portfolio folders.
	/// </summary>
	public class PdfPortfolioFolderCollection : Collection<PdfPortfolioFolder>
	{
		PdfPortfolioFolder _parentFolder;
		PdfPortfolio _parentPortfolio;

		/// <summary>
		/// Per-thread set of folder dictionaries already visited while loading a tree. Nested
		/// collection constructors share it, which stops cycles in /Child or /Next links.
		/// </summary>
		[ThreadStatic]
		private static List<Core.Cos.PdfCosDictionary> _loadedDictionaries;
		
		internal PdfPortfolioFolderCollection(PdfPortfolioFolder folder)
		{
			this._parentFolder = folder;
			// Only the outermost constructor creates and later clears the set, so nested loads see
			// every dictionary visited so far.
			bool outermost = _loadedDictionaries == null;
			if (outermost)
			{
				_loadedDictionaries = new List<Core.Cos.PdfCosDictionary>();
				if (this._parentFolder.FolderDictionary != null)
				{
					_loadedDictionaries.Add(this._parentFolder.FolderDictionary);
				}
			}
			try
			{
				//if not empty parse children.
				int index = 0;
				var childFolderDictionary = this._parentFolder.FolderDictionary[Core.PdfNames.Child] as Core.Cos.PdfCosDictionary;
				// Identity comparison stops the walk at a dictionary already seen, so a looping
				// /Next chain ends instead of spinning.
				while(childFolderDictionary != null && !ContainsReference(_loadedDictionaries, childFolderDictionary))
				{
					_loadedDictionaries.Add(childFolderDictionary);
					PdfPortfolioFolder childFolder = new PdfPortfolioFolder(childFolderDictionary);
					// base.InsertItem skips LinkItem, so loading never rewrites the /Child and /Next
					// links it is reading; Parent is set to the folder that holds the collection.
					base.InsertItem(index, childFolder);
					childFolder.Parent = this._parentFolder;
					index++;
					childFolderDictionary = childFolderDictionary[Core.PdfNames.Next] as Core.Cos.PdfCosDictionary;
				}
			}
			finally
			{
				if (outermost)
				{
					// Cleared in finally so a failed load does not leave a stale set for the next
					// load on this thread.
					_loadedDictionaries = null;
				}
			}
		}

		private static bool ContainsReference(List<Core.Cos.PdfCosDictionary> list, Core.Cos.PdfCosDictionary item)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (ReferenceEquals(list[i], item))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets parent folder of the collection. 
		/// </summary>
		public PdfPortfolioFolder Parent
		{
			get
			{
				return this._parentFolder;
			}
		}

		internal PdfPortfolio Portfolio
		{
			get
			{
				return this._parentPortfolio;
			}
			set
			{
				this._parentPortfolio = value;
			}
		}

		/// <summary>
		/// Adds a folder to a collection
		/// </summary>
		/// <param name="index">The zero-based index to insert the item into.</param>
		/// <param name="newItem">The item to insert.</param>
		protected override void InsertItem(int index, PdfPortfolioFolder newItem)
		{
			if (newItem == null)
			{
				throw new ArgumentNullException("folder");
			}
			base.InsertItem(index, newItem);
			// Parent is set before linking; LinkItem expects the item to be in Items already,
			// since it reads neighbours by index.
			newItem.Parent = this._parentFolder;
			this.LinkItem(index, newItem);
		}

		/// <summary>
		/// Sets a value to a folder.
		/// </summary>
		/// <param name="index">The zero-based index to insert the item into.</param>
		/// <param name="newItem">The item to insert.</param>
		protected override void SetItem(int index, PdfPortfolioFolder newItem)
		{
			if (newItem == null)
			{
				throw new ArgumentNullException("folder");
			}
			// The replaced folder is unlinked from its predecessor and detached before the new one
			// is linked into the same slot.
			PdfPortfolioFolder folder = this.Items[index];
			var previous = this.FindPrevious(folder.FolderDictionary);
			if (previous != null)
			{
				previous[Core.PdfNames.Next] = null;
			}
			folder.FolderDictionary[Core.PdfNames.Next] = null;
			folder.Parent = null;

			base.SetItem(index, newItem);
			newItem.Parent = this._parentFolder;
			this.LinkItem(index, newItem);
		}

		/// <summary>
		/// Remove a portfolio folder at the specified index from the Collection.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException">index is less than 0;-or-index is equal to or 
		/// greater than System.Collections.CollectionBase.Count.</exception>
		protected override void RemoveItem(int index)
		{
			PdfPortfolioFolder folder = this.Items[index];
			base.RemoveItem(index);
			// Runs after base removal, but it walks the COS /Child chain, which still contains the
			// removed folder.
			var previous = this.FindPrevious(folder.FolderDictionary);
			if(previous != null)
			{
				previous[Core.PdfNames.Next] = null;
			}
			var next = folder.FolderDictionary[Core.PdfNames.Next] as Core.Cos.PdfCosDictionary;
			if(previous != null)
			{
				if(next != null)
				{
					previous[Core.PdfNames.Next] = next;
				}
			}
			folder.FolderDictionary[Core.PdfNames.Next] = null;
			// Removing the first child moves /Child to the new first item, or clears it when the
			// collection is empty.
			if (index == 0)
			{
				//remove child item
				this._parentFolder.FolderDictionary[Core.PdfNames.Child] = null;
				if (this.Count > 0)
				{
					//add first child
					this._parentFolder.FolderDictionary[Core.PdfNames.Child] = this.Items[0].FolderDictionary;
				}
			}
			folder.Parent = null;
		}

		/// <summary>
		/// Clears the collection
		/// </summary>
		protected override void ClearItems()
		{
			// Descendants are cleared recursively before the local list, so each level also drops
			// its own /Child link.
			this._parentFolder.FolderDictionary[Core.PdfNames.Child] = null;
			foreach (PdfPortfolioFolder parent in this.Items)
			{
				parent.Folders.Clear();
			}
			base.ClearItems();
		}

		/// <summary>
		/// Rebuilds /Next links around the folder at index, which must already be in Items. Index 0
		/// also becomes the parent's /Child.
		/// </summary>
		private void LinkItem(int index, PdfPortfolioFolder folder)
		{
			if (index == 0)
			{
				if (this.Count > 1)
				{
					folder.FolderDictionary[Core.PdfNames.Next] = this.Items[1].FolderDictionary;
				}
				this._parentFolder.FolderDictionary[Core.PdfNames.Child] = folder.FolderDictionary;
			}
			else if (index == this.Count - 1)
			{
				folder.FolderDictionary[Core.PdfNames.Next] = null;
				if (this.Count > 1)
				{
					this.Items[index - 1].FolderDictionary[Core.PdfNames.Next] = folder.FolderDictionary;
				}
			}
			else
			{
				//update previous.
				this.Items[index -1].FolderDictionary[Core.PdfNames.Next] = folder.FolderDictionary;
				//update next
				folder.FolderDictionary[Core.PdfNames.Next] = this.Items[index + 1].FolderDictionary;
			}
		}

		private Core.Cos.PdfCosDictionary FindPrevious(Core.Cos.PdfCosDictionary folderDictionary)
		{ 
			Core.Cos.PdfCosDictionary previous = null;
			Core.Cos.PdfCosDictionary child = this._parentFolder.FolderDictionary[Core.PdfNames.Child] as Core.Cos.PdfCosDictionary;
			// Walks /Child then /Next links; returns null when the target is first or missing.
			while (child != null && child != folderDictionary)
			{
				previous = child;
				child = child[Core.PdfNames.Next] as Core.Cos.PdfCosDictionary; 
			}
			return previous;
		}
	}
}
