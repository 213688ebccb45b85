using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Portfolios;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Slouží pro práci s kolekcí.
    /// </summary>
    internal class AspectStream
    {
        private PdfCosDictionary collectionDictionary;

        PdfPortfolioItem initialItem;
        PdfPortfolioSortInformation sortInformation;
        PdfPortfolioAttributeDefinitions attributeDefinitions;
        PdfPortfolioFolder folders;

        #region Metody

        /// <summary>
        /// Vytvoří a inicializuje instanci kolekce portfolia.
        /// </summary>
        internal AspectStream()
        {
            this.collectionDictionary = new PdfCosDictionary();
            this.collectionDictionary[PdfNames.Type] = PdfNames.Collection;
            // A new collection always gets an empty folder set, which also writes /Folders.
            this.ResolveProcess = new PdfPortfolioFolder();
        }

        /// <summary>
        /// Vytvoří a inicializuje instanci kolekce portfolia na základě zadaného cos objektu.
        /// </summary>
        /// <param name="collectionDictionary">Cos objekt pro inicializaci.</param>
        internal AspectStream(PdfCosDictionary collectionDictionary)
        {
            // The existing dictionary is wrapped and not copied, so changes made through the
            // setters go straight into the document.
            this.collectionDictionary = collectionDictionary;
            PdfCosDictionary sort = this.collectionDictionary[PdfNames.Sort] as PdfCosDictionary;
            if (sort != null)
            {
                this.sortInformation = new PdfPortfolioSortInformation(sort);
            }
            PdfCosDictionary schema = this.collectionDictionary[PdfNames.Schema] as PdfCosDictionary;
            if (schema != null)
            {
                this.attributeDefinitions = new PdfPortfolioAttributeDefinitions(schema);
            }
            PdfCosDictionary folders = this.collectionDictionary[PdfNames.Folders] as PdfCosDictionary;
            if (folders != null)
            {
                this.folders = new PdfPortfolioFolder(folders);
            }
            else
            {
                // When /Folders is absent an empty folder is created but not written, so loading a
                // collection leaves its dictionary as it is; ResolveProcess links the folder once it
                // holds one.
                this.folders = new PdfPortfolioFolder();
            }
        }

        #endregion //Metody

        #region Vlastnosti

        /// <summary>
        /// Cos slovník použitý pro inicializaci a zachování integrity kolekce při uložení dokumentu.
        /// </summary>
        internal PdfCosDictionary ExitForm
        {
            get { return this.collectionDictionary; }
        }

        /// <summary>
        /// Get or set `PdfPortfolioDisplayMode` that specifies how a portfolio should be presented to user. Return `PdfPortfolioDisplayMode` value.
        /// </summary>
        internal PdfPortfolioDisplayMode EditEditor
        {
            get
            {
                PdfPortfolioDisplayMode display = PdfPortfolioDisplayMode.Details;
                // /D is the default view, and unknown names also resolve to Details.
                string viewName = this.collectionDictionary.GetKeyValueAsString("/View", "/D");
                if (viewName != null)
                {
                    switch (viewName)
                    {
                        case "/D":
                            display = PdfPortfolioDisplayMode.Details;
                            break;
                        case "/T":
                            display = PdfPortfolioDisplayMode.Tile;
                            break;
                        case "/H":
                            display = PdfPortfolioDisplayMode.Hidden;
                            break;
                    }
                }
                return display;
            }
            set
            {
                // Writes the first letter of the enum name as a name, so each display mode has to
                // begin with a different letter for reading back to work.
                string viewName = "/" + value.ToString().Substring(0, 1);
                this.collectionDictionary[PdfNames.View] = PdfNames.GetMatchingName(viewName);
            }
        }

        /// <summary>
        /// Get or set initial item of portfolio. Return `PdfPortfolioItem` object.
        /// </summary>
        internal PdfPortfolioItem HidePane
        {
            get
            {
                return this.initialItem;
            }
            set
            {
                // The initial item is held only in this object and is not written into the
                // collection dictionary.
                if (this.initialItem != value)
                {
                    this.initialItem = value;
                }
            }
        }

        /// <summary>
        /// Get or set `PdfPortfolioSortInformation` object that represents sort information that determine how items in portfolio are sorted in user interface. Return `PdfPortfolioSortInformation` object. Set null to remove current sort information.
        /// </summary>
        internal PdfPortfolioSortInformation SortOutline
        {
            get
            {
                return this.sortInformation;
            }
            set
            {
                // Assigning the same instance again skips the write; null removes /Sort from the
                // dictionary.
                if (this.sortInformation != value)
                {
                    this.sortInformation = value;
                    if (this.sortInformation != null)
                    {
                        this.collectionDictionary[PdfNames.Sort] = this.sortInformation.SortDictionary;
                    }
                    else
                    {
                        this.collectionDictionary[PdfNames.Sort] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Get or set `PdfPortfolioAttributeDefinitions` object that represents definitions of user editable custom attributes for collection items. Return `PdfPortfolioAttributeDefinitions` object. Set null to remove current attribute definitions.
        /// </summary>
        internal PdfPortfolioAttributeDefinitions ConnectDirectory
        {
            get
            {
                return this.attributeDefinitions;
            }
            set
            {
                if (this.attributeDefinitions != value)
                {
                    this.attributeDefinitions = value;
                    if (this.attributeDefinitions != null)
                    {
                        this.collectionDictionary[PdfNames.Schema] = this.attributeDefinitions.SchemaDictionary;
                    }
                    else
                    {
                        this.collectionDictionary[PdfNames.Schema] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Get or set `PdfPortfolioFolder` object that represents virtual folders in portfolio. Return `PdfPortfolioFolder` object. Set null to remove current portfolio folders.
        /// </summary>
        internal PdfPortfolioFolder ResolveProcess
        {
            get
            {
                // A folder that the loading constructor left unlinked is linked once it holds a folder.
                if (this.folders != null && this.folders.Folders.Count > 0 && this.collectionDictionary[PdfNames.Folders] == null)
                {
                    this.collectionDictionary[PdfNames.Folders] = this.folders.FolderDictionary;
                }
                return this.folders;
            }
            set
            {
                // Only the field and /Folders are changed; null removes the entry.
                if (this.folders != value)
                {
                    this.folders = value;
                    if (this.folders != null)
                    {
                        this.collectionDictionary[PdfNames.Folders] = this.folders.FolderDictionary;
                    }
                    else
                    {
                        this.collectionDictionary[PdfNames.Folders] = null;
                    }
                }
            }
        }

        #endregion //Vlastnosti

    }
}
