/*
 * Keeps a portfolio collection dictionary in step with typed wrappers for its sort, schema and
 * folder tree. Each setter stores the wrapper in its field and writes the wrapper's own dictionary
 * under /Sort, /Schema or /Folders, so later edits made through a wrapper change the collection
 * dictionary. The parameterless constructor starts a new dictionary typed /Collection. The other
 * constructor reads an existing dictionary and builds a wrapper for each of those entries that is
 * a dictionary.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Portfolios;

namespace Mivoza.Pdf.NetStandard
{
	internal class PortfolioCollection
	{
#region Private Fields

		/// <summary>
		/// Every property reads and writes this dictionary, and CollectionDictionary hands out this
		/// same object.
		/// </summary>
		PdfCosDictionary _portfolioDictionary;
		PdfPortfolioItem _initialView;
		PdfPortfolioSortInformation _sortInformation;
		PdfPortfolioAttributeDefinitions _schema;
		PdfPortfolioFolder _rootFolder;
		
#endregion Private Fields

#region Constructors
		internal PortfolioCollection()
		{
			
			this._portfolioDictionary = new PdfCosDictionary();
			this._portfolioDictionary[PdfNames.Type] = PdfNames.Collection;
			// Going through the setter rather than the field writes /Folders into the new
			// dictionary at once.
			this.RootFolder = new PdfPortfolioFolder();
		}

		internal PortfolioCollection(PdfCosDictionary parentDict)
		{
			this._portfolioDictionary = parentDict;
			//initialize portfolio schema
			PdfCosDictionary sort = parentDict[PdfNames.Sort] as PdfCosDictionary;
			if (sort != null)
			{
				this._sortInformation = new PdfPortfolioSortInformation(sort);
			}
			//initialize attribute definitions
			PdfCosDictionary scheme = parentDict[PdfNames.Schema] as PdfCosDictionary;
			if (scheme != null)
			{
				this._schema = new PdfPortfolioAttributeDefinitions(scheme);
			}
			PdfCosDictionary folders = parentDict[PdfNames.Folders] as PdfCosDictionary;
			if (folders != null)
			{
				this._rootFolder = new PdfPortfolioFolder(folders);
			}
			else
			{
				// Without /Folders the empty root folder is kept unlinked, so reading the collection
				// leaves its dictionary as it is; RootFolder links it once it holds a folder.
				this._rootFolder = new PdfPortfolioFolder();
			}
		}
#endregion Constructors

#region Internal Properties
		internal PdfCosDictionary CollectionDictionary
		{
			get
			{
				return this._portfolioDictionary;
			}
		}
#endregion Internal Properties

#region Properties

		internal PdfPortfolioDisplayMode DisplayMode
		{
			get
			{
				PdfPortfolioDisplayMode localMode = PdfPortfolioDisplayMode.Details;
				// A missing /View reads as "/D", and a value outside the three cases also falls
				// back to Details.
				string mode = this._portfolioDictionary.GetKeyValueAsString("/View", "/D");
				switch (mode)
				{
					case "/D":
						localMode = PdfPortfolioDisplayMode.Details;
						break;
					case "/T":
						localMode = PdfPortfolioDisplayMode.Tile;
						break;
					case "/H":
						localMode = PdfPortfolioDisplayMode.Hidden;
						break;
				}
				return localMode;
			}
			set
			{
				// The name is built from the first letter of the enum member, so Tile gives "T"
				// and then "/T", which the getter reads back as Tile. Members must start with
				// distinct letters for a value to read back the same.
				string mode = "/" + value.ToString().Substring(0, 1);
				this._portfolioDictionary[PdfNames.View] = PdfNames.GetMatchingName(mode);
			}
		}

		/// <summary>
		/// The item is held only in the field; neither accessor reads or writes the dictionary.
		/// </summary>
		internal PdfPortfolioItem InitialItem
		{
			get
			{
				return this._initialView;
			}
			set
			{
				this._initialView = value;
			}
		}

		internal PdfPortfolioSortInformation SortInformation
		{
			get { return this._sortInformation; }
			set
			{
				// Assigning the wrapper already held does nothing, and null stores null under
				// /Sort instead of a dictionary.
				if (value != this._sortInformation)
				{
					this._sortInformation = value;
					if (this._sortInformation != null)
					{
						this._portfolioDictionary[PdfNames.Sort] = this._sortInformation.SortDictionary;
					}
					else
					{
						this._portfolioDictionary[PdfNames.Sort] = null;
					}
				}
			}
		}

		internal PdfPortfolioAttributeDefinitions Schema
		{
			get { return this._schema; }
			set
			{
				// This follows the same pattern as SortInformation, for the /Schema entry.
				if (value != this._schema)
				{
					this._schema = value;
					if (this._schema != null)
					{
						this._portfolioDictionary[PdfNames.Schema] = this._schema.SchemaDictionary;
					}
					else
					{
						this._portfolioDictionary[PdfNames.Schema] = null;
					}
				}
			}
		}

		internal PdfPortfolioFolder RootFolder
		{
			get
			{
				// A root folder that the loading constructor left unlinked is linked once it holds a folder.
				if (this._rootFolder != null && this._rootFolder.Folders.Count > 0 && this._portfolioDictionary[PdfNames.Folders] == null)
				{
					this._portfolioDictionary[PdfNames.Folders] = this._rootFolder.FolderDictionary;
				}
				return this._rootFolder;
			}
			set
			{
				// Unlike the getter, which links only once the folder has children, the setter
				// writes /Folders at once, even for an empty folder.
				if(value != this._rootFolder)
				{
					this._rootFolder = value;
					if (this._rootFolder != null)
					{
						this._portfolioDictionary[PdfNames.Folders] = this._rootFolder.FolderDictionary;
					}
					else
					{
						this._portfolioDictionary[PdfNames.Folders] = null;
					}
				}
			}
		}
#endregion Properties
	}
}
