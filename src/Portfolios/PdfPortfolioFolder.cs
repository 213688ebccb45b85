/*
 * Wraps one folder dictionary of a portfolio together with its subtree. Scalar properties read and
 * write keys such as /Name, /Desc, /ID and the dates directly in the dictionary, while parent,
 * attributes and thumbnail keep a wrapper field beside the entry they write. Child folders live in
 * a PdfPortfolioFolderCollection, built from the dictionary's /Child and /Next chain when the
 * folder is constructed. The recursive GetMaxId, AssignIds and FindById walk that collection depth
 * first, visiting a parent before its children.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Represents portfolio folder.
	/// </summary>
	public class PdfPortfolioFolder
	{
#region Fields
		PdfCosDictionary _folderDictionary;
		PdfPortfolioFolder _parentFolder;
		/// <summary>
		/// This is created in every constructor, since both public constructors chain to the
		/// dictionary constructor.
		/// </summary>
		PdfPortfolioFolderCollection _folders;
		PdfPortfolioItemAttributes _portfolioAttributes;
		PdfImage _thumbnail;
#endregion Fields

#region Constructors

		/// <summary>
		/// Creates new instance of portfolio folder.
		/// </summary>
		public PdfPortfolioFolder()
			:this(new PdfCosDictionaryContainer())
		{
			// This runs after the chained constructor has built the child collection, so a new
			// folder starts with /Type and both dates set.
			this._folderDictionary[PdfNames.Type] = PdfNames.Folder;
			this.CreationDate = DateTime.Now;
			this.ModifyDate = DateTime.Now;
		}

		/// <summary>
		/// Creates new instance of portfolio folder with specified name.
		/// </summary>
		/// <param name="name">Name of the folder.</param>
		public PdfPortfolioFolder(string name)
			:this()
		{
			// The Name setter throws ArgumentNullException for null or empty, so this constructor
			// does too.
			this.Name = name;
		}
		
		internal PdfPortfolioFolder(PdfCosDictionary folderDictionary)
		{
			this._folderDictionary = folderDictionary;
			this._folders = new PdfPortfolioFolderCollection(this);
		}
#endregion Constructors

#region Internal Properties

		internal PdfCosDictionary FolderDictionary
		{
			get
			{
				return this._folderDictionary;
			}
			set
			{
				this._folderDictionary = value;
			}
		}
#endregion Internal Properties

#region Public Properties
		internal int InternalId
		{
			get
			{
				// A value of -1 stands for a folder without /ID, and GetMaxId uses it as its
				// floor.
				return this._folderDictionary.GetKeyValueAsInt("/ID", -1);
			}
			set
			{
				this._folderDictionary[PdfNames.ID] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets folder name (name).
		/// </summary>
		public string Name
		{
			get
			{
				return this._folderDictionary.GetKeyValueAsString("/Name", "");
			}
			set
			{
				if (String.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Name");
				}
				this._folderDictionary[PdfNames.Name] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or set the folder description.
		/// </summary>
		public string Description
		{
			get
			{
				return this._folderDictionary.GetKeyValueAsString("/Desc", "");
			}
			set
			{
				if (value != null)
				{
					this._folderDictionary[PdfNames.Desc] = new PdfCosString(value);
				}
				else
				{
					// Null stores null under /Desc instead of an empty string.
					this._folderDictionary[PdfNames.Desc] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets date and time when the folder is created.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				// A missing or empty /CreationDate reads as DateTime.MinValue without calling the
				// parser.
				DateTime dt = DateTime.MinValue;
				string localDate = this._folderDictionary.GetKeyValueAsString("/CreationDate", "");
				if (localDate != "")
				{
					dt = QueueOptions.ParsePdfDate(localDate);
				}
				return dt;
			}
			set
			{

				this._folderDictionary[PdfNames.CreationDate] = new PdfCosString(QueueOptions.FormatPdfDate(value));
			}
		}
			
		/// <summary>
		/// Gets or sets date and time when the folder is modified.
		/// </summary>
		public DateTime ModifyDate
		{
			get
			{
				DateTime dt = DateTime.MinValue;
				string localDate = this._folderDictionary.GetKeyValueAsString("/ModDate", "");
				if (localDate != "")
				{
					dt = QueueOptions.ParsePdfDate(localDate);
				}
				return dt;
			}
			set
			{
				this._folderDictionary[PdfNames.ModDate] = new PdfCosString(QueueOptions.FormatPdfDate(value));
			}
		}

		/// <summary>
		/// Gets parent folder.
		/// </summary>
		public PdfPortfolioFolder Parent
		{
			get
			{
				return this._parentFolder;
			}
			internal set
			{
				// Only a changed parent is written. The link is the parent's dictionary itself, so
				// it follows later edits to that folder.
				if (value != this._parentFolder)
				{
					this._parentFolder = value;
					if (this._parentFolder != null)
					{
						this._folderDictionary[PdfNames.Parent] = this._parentFolder.FolderDictionary;
					}
					else
					{
						this._folderDictionary[PdfNames.Parent] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets collection containing child folders.
		/// </summary>
		public PdfPortfolioFolderCollection Folders
		{
			get
			{
				return this._folders;
			}
		}

		/// <summary>
		/// Gets or sets portfolio attributes.
		/// </summary>
		public PdfPortfolioItemAttributes PortfolioAttributes
		{
			get
			{
				return this._portfolioAttributes;
			}
			set
			{
				if(value != this._portfolioAttributes)
				{
					this._portfolioAttributes = value;
					if (this._portfolioAttributes != null)
					{
						this._folderDictionary[PdfNames.CI] = this._portfolioAttributes.AttributesDictionary;
					}
					else
					{
						this._folderDictionary[PdfNames.CI] = null;
					}
				}
				
			}
		}

		/// <summary>
		/// Gets or sets folder thumbnail.
		/// </summary>
		public PdfImage Thumbnail
		{
			get
			{
				return this._thumbnail;
			}
			set
			{
				if (value != this._thumbnail)
				{
					this._thumbnail = value;
					if (this._thumbnail != null)
					{
						this._folderDictionary[PdfNames.Thumb] = this._thumbnail.ImageCosStream;
					}
					else
					{
						this._folderDictionary[PdfNames.Thumb] = null;
					}
				}
			}
		}
#endregion Public Properties

#region Internal Methods
		/// <summary>
		/// Returns the largest /ID in this subtree, or -1 when no folder has one. For example, a
		/// root without /ID whose children hold 3 and 5 gives 5.
		/// </summary>
		internal int GetMaxId()
		{
			int maxId = -1;
			if (maxId < this.InternalId)
			{
				maxId = this.InternalId;
			}
			for (int i = 0; i < this._folders.Count; i++)
			{
				int childrenMax = this._folders[i].GetMaxId();
				if (maxId < childrenMax)
				{
					maxId = childrenMax;
				}
			}
			return maxId;
		}	

		/// <summary>
		/// Numbers the subtree in pre-order through the shared counter, overwriting any existing
		/// /ID. With nextId 0, a root with two leaf children gets 0, the children get 1 and 2, and
		/// nextId ends at 3.
		/// </summary>
		internal void AssignIds(ref int nextId)
		{
			this.InternalId = nextId;
			nextId++;
			for (int i = 0; i < this._folders.Count; i++)
			{
				this._folders[i].AssignIds(ref nextId);
			}
		}

		/// <summary>
		/// Searches this folder, then each child subtree in order, and returns the first match or
		/// null. When IDs are duplicated, the folder met first in pre-order wins.
		/// </summary>
		internal PdfPortfolioFolder FindById(int id)
		{
			PdfPortfolioFolder matching = null;
			if(this.InternalId == id)
			{
				matching = this;
			}
			else
			{
				for (int i = 0; i < this._folders.Count; i++)
				{
					 matching = this._folders[i].FindById(id);
					 if(matching != null)
					 {
						 break;
					 }
				}
			}
			return matching;
		}
#endregion Internal Methods
	}
}
