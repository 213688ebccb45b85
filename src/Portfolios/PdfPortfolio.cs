/*
 * Builds and edits a PDF portfolio, which is a document whose catalog holds a /Collection
 * dictionary and an EmbeddedFiles name tree of attached items. Both constructors go through
 * InitDocument. It gives the document a random ID, marks it with an ADBE extension at level 3 over
 * PDF 1.7, makes sure a page exists, and then loads or creates the collection, items and folders.
 * Properties such as DisplayMode and StartupDocument read and write that collection wrapper. On
 * Save, UpdateFileAttachments rebuilds each item's name-tree key to encode its folder and points
 * /D at the startup item before the file is written.
 */
using System;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

using COSDictionary = Mivoza.Pdf.Core.Cos.PdfCosDictionary;
using COSObject = Mivoza.Pdf.Core.Cos.PdfCosObject;
using COSArray = Mivoza.Pdf.Core.Cos.PdfCosArray;
using COSStream = Mivoza.Pdf.Core.Cos.PdfCosStream;
using COSNumber = Mivoza.Pdf.Core.Cos.PdfCosNumber;
using COSString = Mivoza.Pdf.Core.Cos.PdfCosString;
using COSName = Mivoza.Pdf.Core.Cos.PdfCosName;

namespace Mivoza.Pdf.Portfolios {
    /// <summary>
    /// Represents a PDF Portfolio document.
    /// </summary>
    public class PdfPortfolio : PdfDocument {

        #region Fields
        /// <summary>
        /// Wrapper over the catalog's /Collection dictionary. LoadCollection takes it from the file
        /// or creates a new one and stores it in the catalog, so it is set once construction ends.
        /// </summary>
        PortfolioCollection collection;
        /// <summary>
        /// Holds the last value given to VersionExtension. The getter returns this field and does
        /// not read the catalog back.
        /// </summary>
        PdfVersionExtension versionExtension;
        /// <summary>
        /// Built over the catalog in LoadCollection. Its ItemsArray holds name-tree key/value
        /// pairs, so item n sits at indices 2n and 2n+1.
        /// </summary>
        PdfPortfolioItemCollection items;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initialize an instance of the PdfPortfolio class.
        /// </summary>
        public PdfPortfolio() {
            // A new empty file, to which InitDocument then adds the pages, extension and
            // collection a portfolio needs.
            pdfFile = new PdfFile();
            InitDocument(pdfFile);
        }

        /// <summary>
        /// Initialize an instance of the PdfPortfolio class that is populated with data from the specified stream.
        /// </summary>
        /// <param name="stream">Stream that contains data to be used to populate this instance.</param>
        /// <remarks>Length of the specified stream must be at least 108 bytes.</remarks>
        public PdfPortfolio(Stream stream)
            : this(stream, null) {
        }

        /// <summary>
        /// Initialize an instance of the PdfPortfolio class that is populated with data from the specified encrypted stream.
        /// </summary>
        /// <param name="stream">Stream that contains data to be used to populate this instance.</param>
        /// <param name="password">Password for the specified encrypted stream.</param>
        /// <remarks>Length of the specified stream must be at least 108 bytes.</remarks>
        public PdfPortfolio(Stream stream, string password) {
            // The password goes to the file for opening encrypted input, and InitDocument then
            // runs on the loaded catalog just as it does for a new file.
            this.pdfFile = new PdfFile(stream, password, null);
            InitDocument(pdfFile);
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the PDF version of current PdfDocument.
        /// </summary>
        /// <remarks>
        /// PDF Version can not be set to PdfVersion.Unknown.
        /// </remarks>
        public PdfVersion PdfVersion {
            get {
                // The version comes only from the catalog /Version name. If that entry is missing
                // or is not one of 1.0 to 1.7, Unknown is returned.
                PdfVersion retVal = PdfVersion.Unknown;
                string ver = pdfFile.PdfCatalog.GetKeyValueAsString("/Version", "");
                switch (ver) {
                    case "/1.0":
                        retVal = PdfVersion.Version10;
                        break;
                    case "/1.1":
                        retVal = PdfVersion.Version11;
                        break;
                    case "/1.2":
                        retVal = PdfVersion.Version12;
                        break;
                    case "/1.3":
                        retVal = PdfVersion.Version13;
                        break;
                    case "/1.4":
                        retVal = PdfVersion.Version14;
                        break;
                    case "/1.5":
                        retVal = PdfVersion.Version15;
                        break;
                    case "/1.6":
                        retVal = PdfVersion.Version16;
                        break;
                    case "/1.7":
                        retVal = PdfVersion.Version17;
                        break;
                }
                return retVal;
            }
            set {
                if (value == PdfVersion.Unknown) {
                    throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
                }
                // Starts as 1.4, so an enum value with no case below still writes a valid name.
                string verName = "/1.4";
                switch (value) {
                    case PdfVersion.Version10:
                        verName = "/1.0";
                        break;
                    case PdfVersion.Version11:
                        verName = "/1.1";
                        break;
                    case PdfVersion.Version12:
                        verName = "/1.2";
                        break;
                    case PdfVersion.Version13:
                        verName = "/1.3";
                        break;
                    case PdfVersion.Version14:
                        verName = "/1.4";
                        break;
                    case PdfVersion.Version15:
                        verName = "/1.5";
                        break;
                    case PdfVersion.Version16:
                        verName = "/1.6";
                        break;
                    case PdfVersion.Version17:
                        verName = "/1.7";
                        break;
                }
                // Written to the catalog /Version entry, which is the entry the getter reads,
                // replacing any value already there.
                pdfFile.PdfCatalog[PdfNames.Version] = new PdfCosName(verName);
            }
        }

        /// <summary>
        /// Gets or sets the PDF version extension of current PdfDocument.
        /// </summary>
        public PdfVersionExtension VersionExtension {
            get {
                return versionExtension;
            }
            set {
                // Assigning the value already held leaves the catalog untouched.
                if (versionExtension != value) {
                    versionExtension = value;
                    if (versionExtension != null) {
                        // The catalog /Extensions dictionary is created when missing, so the ADBE
                        // entry always has a parent.
                        COSDictionary extd = pdfFile.PdfCatalog[PdfNames.Extensions] as COSDictionary;
                        if (extd == null) {
                            extd = new PdfCosDictionary();
                            pdfFile.PdfCatalog[PdfNames.Extensions] = extd;
                        }
                        COSDictionary adbe = extd[PdfNames.ADBE] as COSDictionary;
                        if (adbe == null) {
                            // When there is no ADBE entry yet, the extension's own dictionary is
                            // placed in the catalog.
                            extd[PdfNames.ADBE] = versionExtension.ExtensionCosDictionary;
                        } else {
                            // An existing ADBE dictionary is kept and only its two level entries
                            // are overwritten, so any other keys in it stay.
                            adbe[PdfNames.ExtensionLevel] = versionExtension.ExtensionCosDictionary[PdfNames.ExtensionLevel];
                            adbe[PdfNames.BaseVersion] = versionExtension.ExtensionCosDictionary[PdfNames.BaseVersion];
                        }
                    } else {
                        // Setting null clears ExtensionLevel and BaseVersion from an existing ADBE
                        // dictionary but keeps the dictionary itself. Nothing is created when
                        // these entries are absent.
                        COSDictionary extCos = pdfFile.PdfCatalog[PdfNames.Extensions] as COSDictionary;
                        if (extCos != null) {
                            COSDictionary adbeCos = extCos[PdfNames.ADBE] as COSDictionary;
                            if (adbeCos != null) {
                                adbeCos[PdfNames.ExtensionLevel] = null;
                                adbeCos[PdfNames.BaseVersion] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the portfolio item added to this portfolio.
        /// </summary>
        public PdfPortfolioItemCollection Items {
            get {
                return items;
            }
        }

        /// <summary>
        /// Gets or sets portfolio display mode.
        /// </summary>
        public PdfPortfolioDisplayMode DisplayMode {
            get {
                return collection.DisplayMode;
            }
            set {
                collection.DisplayMode = value;
            }
        }

        /// <summary>
        /// Gets or sets a startup document.
        /// </summary>
        public PdfPortfolioItem StartupDocument {
            get {
                return collection.InitialItem;
            }
            set {
                collection.InitialItem = value;
            }
        }

        /// <summary>
        /// Gets or sets portfolio item sorting information.
        /// </summary>
        public PdfPortfolioSortInformation SortInformation {
            get {
                return collection.SortInformation;
            }
            set {
                collection.SortInformation = value;
            }
        }

        /// <summary>
        /// Gets or sets portfolio item attribute definitions.
        /// </summary>
        public PdfPortfolioAttributeDefinitions AttributeDefinitions {
            get {
                return collection.Schema;
            }
            set {
                collection.Schema = value;
            }
        }

        /// <summary>
        /// Gets a collection of portfolio folders;
        /// </summary>
        public PdfPortfolioFolderCollection Folders {
            get {
                // Top-level folders come from the collection's root folder. LoadCollection reads
                // which folder each item is in, and UpdateFileAttachments writes it back into the
                // keys.
                return collection.RootFolder.Folders;
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Updates current portfolio item attachments.
        /// </summary>
        protected override void UpdateFileAttachments() {
            // Folder IDs are renumbered from 0 before the keys are built, so the '<id>' prefixes
            // written below match the IDs the folders are saved with.
            if (collection.RootFolder != null) {
                int index = 0;
                collection.RootFolder.AssignIds(ref index);
            }
            if (items != null) {
                if (items.Count > 0) {
                    // Nothing is written when there are no items. Otherwise the catalog /Names
                    // dictionary and its EmbeddedFiles entry are created as needed.
                    COSDictionary namesCos = pdfFile.PdfCatalog[PdfNames.Names] as COSDictionary;
                    if (namesCos == null) {
                        namesCos = new PdfCosDictionary();
                        pdfFile.PdfCatalog[PdfNames.Names] = namesCos;
                    }

                    COSDictionary embeddedFilesCos = namesCos[PdfNames.EmbeddedFiles] as COSDictionary;
                    if (embeddedFilesCos == null) {
                        embeddedFilesCos = new PdfCosDictionaryContainer();
                        namesCos[PdfNames.EmbeddedFiles] = embeddedFilesCos;
                    }

                    // Steps by 2 over the key/value pairs and rebuilds each key from the item's
                    // folder ID and file name. For example, 'a.pdf' in a folder whose InternalId
                    // is 3 gets the key '<3>a.pdf', while an item outside any folder gets just
                    // 'a.pdf'.
                    for (int ind = 0; ind < items.ItemsArray.Length; ind += 2) {
                        string folderPath = "";
                        if (items[ind / 2].Folder != null) {
                            folderPath = "<" + items[ind / 2].Folder.InternalId + ">";
                        }
                        PdfCosString fileName = new PdfCosString(folderPath + items[ind / 2].FileName);
                        // The same string object is given to the item and to the array, so both
                        // refer to the new key.
                        items[ind / 2].FileSpecification = fileName;
                        items.ItemsArray[ind] = fileName;
                        if (collection != null) {
                            if (collection.InitialItem != null) {
                                // The startup item is found by comparing the value slot with its
                                // embedded file dictionary. Its new key is then written to the
                                // collection /D entry, which LoadCollection later looks up by
                                // name.
                                if (items.ItemsArray[ind + 1] == collection.InitialItem.EmbeddedFile.Dictionary) {
                                    collection.CollectionDictionary[PdfNames.D] = fileName;
                                }
                            }
                        }
                    }
                    // Keys are normalized and sorted only after all of them are rebuilt, because a
                    // PDF name tree keeps its keys in order. The array then becomes the
                    // EmbeddedFiles /Names entry.
                    items.NormalizeAndSortKeys();
                    embeddedFilesCos[PdfNames.Names] = items.ItemsArray;
                }
            }
        }

        /// <summary>
        /// Saves the document.
        /// </summary>
        /// <param name="stream">Document stream.</param>
        /// <param name="securityHandler">Security handler.</param>
        /// <param name="enableObjectCompression">Defines whether to compress cross-reference table.</param>
        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression) {
            // Keys and /D must be rebuilt before writing, or changes to folders and the startup
            // item made since loading would not reach the output.
            UpdateFileAttachments();
            pdfFile.Save(stream, id, securityHandler, enableObjectCompression);
        }

        /// <summary>
        /// Initializes PdfPortfolio document.
        /// </summary>
        /// <param name="file">PDF document file.</param>
        protected override void InitDocument(PdfFile file) {
            base.InitDocument(file);
            // The 16-byte document ID is filled from System.Random, one value from 0 to 255 per
            // byte, and is passed to the file on Save.
            Random rand = new Random();
            this.id = new byte[16];
            for (int i = 0; i < this.id.Length; i++) {
                this.id[i] = (byte)rand.Next(256);
            }
            PdfVersionExtension version = new PdfVersionExtension();
            // Every portfolio, new or loaded, gets ADBE extension level 3 on base version 1.7
            // through the VersionExtension setter, which writes the catalog entries.
            version.Level = 3;
            version.PdfVersion = Mivoza.Pdf.PdfVersion.Version17;
            this.VersionExtension = version;
            // The catalog is set to open in attachments mode, and any /Perms entry is removed.
            file.PdfCatalog[PdfNames.PageMode] = PdfNames.UseAttachments;
            file.PdfCatalog[PdfNames.Perms] = null;
            EnsurePages();
            LoadCollection();
            pdfFile.Parser = null;
        }

        /// <summary>
        /// Guarantees a page tree with at least one page. A missing /Pages is created, and when
        /// /Count is absent or 0 a single blank page is added.
        /// </summary>
        void EnsurePages() {
            COSDictionary pagesCos = pdfFile.PdfCatalog[PdfNames.Pages] as COSDictionary;
            if (pagesCos == null) {
                pagesCos = new PdfCosDictionaryContainer();
                pagesCos[PdfNames.Type] = PdfNames.Pages;
                pdfFile.PdfCatalog[PdfNames.Pages] = pagesCos;
            }
            // Kids is replaced by a new array holding one page, so any existing Kids entry is
            // dropped whenever Count reads as 0.
            if (pagesCos.GetKeyValueAsInt("/Count", 0) == 0) {
                pagesCos[PdfNames.Count] = new PdfCosNumber(1);
                PdfCosArray kidsCos = new PdfCosArray();
                pagesCos[PdfNames.Kids] = kidsCos;
                PdfCosDictionaryContainer pageCos = new PdfCosDictionaryContainer();
                pageCos[PdfNames.Type] = PdfNames.Page;
                // The page is 612 by 792 points, which is 8.5 by 11 inches at 72 points per inch.
                pageCos[PdfNames.MediaBox] = new PdfCosArray(new double[] { 0, 0, 612, 792 });
                pageCos[PdfNames.Resources] = new PdfCosDictionary();
                pageCos[PdfNames.Parent] = pagesCos;
                kidsCos.Add(pageCos);
            }
        }

        /// <summary>
        /// Reads the portfolio state from the catalog, or creates an empty collection in Details
        /// mode when /Collection is missing.
        /// </summary>
        void LoadCollection() {
            this.items = new PdfPortfolioItemCollection(pdfFile.PdfCatalog);
            COSDictionary collectionCos = pdfFile.PdfCatalog[PdfNames.Collection] as COSDictionary;
            if (collectionCos != null) {
                collection = new PortfolioCollection(collectionCos);
                // The startup item is the one whose key equals the /D string. With duplicate keys
                // the last match wins, and if no key matches, InitialItem is not assigned here.
                string docName = collection.CollectionDictionary.GetKeyValueAsString("/D", "");
                if (docName != "") {
                    for (int ind = 0; ind < items.ItemsArray.Length; ind += 2) {
                        COSString file = items.ItemsArray[ind] as COSString;
                        if (file != null) {
                            if (file.Value == docName) {
                                collection.InitialItem = this.items[ind / 2];
                            }
                        }
                    }
                }
                // Each item's folder is taken from a '<n>' prefix in its key.
                if (collection.RootFolder != null) {
                    for (int ind = 0; ind < items.ItemsArray.Length; ind += 2) {
                        COSString file = items.ItemsArray[ind] as COSString;
                        if (file != null) {
                            string folderName = file.Value;
                            int startC = folderName.IndexOf("<");
                            int endC = folderName.IndexOf(">");
                            // The first '<' and the first '>' in the key need at least one
                            // character between them. For '<12>report.pdf' the text '12' parses to
                            // 12, and the item is put in the folder that FindById(12) returns.
                            // Keys whose text there is not an integer, such as '<a>x', are
                            // skipped.
                            if (startC != -1 && endC != -1 && startC < endC - 1) {
                                string ind2 = folderName.Substring(startC + 1, endC - startC - 1);
                                int ind3 = -1;
                                if (int.TryParse(ind2, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out ind3)) {
                                    items[ind / 2].Folder = collection.RootFolder.FindById(ind3);
                                }
                            }
                        }
                    }
                }
            } else {
                collection = new PortfolioCollection();
                // A new collection starts in Details display mode, and its dictionary is stored at
                // once as the catalog /Collection entry.
                collection.DisplayMode = PdfPortfolioDisplayMode.Details;
                pdfFile.PdfCatalog[PdfNames.Collection] = collection.CollectionDictionary;
            }
        }
        #endregion Methods
    }
}
