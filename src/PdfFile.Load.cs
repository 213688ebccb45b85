using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.NetStandard;
using PdfNames = Mivoza.Pdf.Core.PdfNames;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The reading side of a PDF file: the parser and what is taken out of a loaded file.
    /// </summary>
    public partial class PdfFile
    {
        private EditorInfo parser;

        /// <summary>
        /// Opens a file whose objects are read only when asked for, to take pages, outlines,
        /// named destinations, scripts and attachments out of it.
        /// </summary>
        /// <param name="stream">Stream that contains the PDF file.</param>
        internal PdfFile(Stream stream)
        {
            this.parser = Open(stream, null);
        }

        /// <summary>
        /// Loads the whole file: every object is read and every indirect reference is replaced
        /// by the object it points to.
        /// </summary>
        /// <param name="stream">Stream that contains the PDF file.</param>
        /// <param name="password">User or owner password, null when the file is not encrypted.</param>
        /// <param name="documentFeatures">The parts of the document to load.</param>
        internal PdfFile(Stream stream, string password, PdfDocumentFeatures documentFeatures)
        {
            this.parser = Open(stream, password);

            this.parser.SplitLine();
            this.parser.DisconnectContext();
            this.parser.RegisterBuilder();

            this.PdfCatalog = this.parser.Root;
            this.SecurityHandler = this.parser.SecurityHandler;
            this.Trailer = new PdfCosDictionary();
            this.Trailer[PdfNames.Info] = this.parser.RemoveReference;
            this.Trailer[PdfNames.ID] = this.parser.Trailer[PdfNames.ID];
        }

        private static EditorInfo Open(Stream stream, string password)
        {
            EditorInfo fileParser = new EditorInfo(stream);

            // A damaged cross-reference section is rebuilt from the objects found in the file.
            if (!fileParser.HideTemplate())
            {
                fileParser.ConnectCondition(0);
            }

            fileParser.AttachConnection(password);
            fileParser.TestFile();
            fileParser.ClearVector();
            fileParser.FormatNode();
            fileParser.SearchEmulator();

            return fileParser;
        }

        internal EditorInfo Parser
        {
            get { return this.parser; }
            set { this.parser = value; }
        }

        /// <summary>
        /// Saves a loaded file. Every page of it is loaded, so the whole file is written.
        /// </summary>
        internal void SaveLoadedPages(Stream stream, byte[] id, PdfSecurityHandler securityHandler, long totalPageCount)
        {
            this.Save(stream, id, securityHandler, false);
        }

        /// <summary>
        /// Gets the number of pages in the file.
        /// </summary>
        public int PageCount
        {
            get { return this.parser.TotalPageCount; }
        }

        /// <summary>
        /// Takes copies of the given pages out of the file.
        /// </summary>
        /// <param name="pageNumbers">Zero based numbers of the pages.</param>
        /// <param name="withResources">True to take the resources, annotations and contents of the pages too.</param>
        /// <returns>The pages, destinations in their links pointing at page numbers of this file.</returns>
        internal PdfPage[] ExtractPages(int[] pageNumbers, bool withResources)
        {
            PdfCosDictionary[] pageDictionaries = this.parser.EnableQueue(pageNumbers, withResources, false);
            PdfPage[] pages = new PdfPage[pageDictionaries.Length];

            for (int i = 0; i < pages.Length; i++)
            {
                PdfCosArray annotations = pageDictionaries[i][PdfNames.Annots] as PdfCosArray;
                if (annotations != null)
                {
                    for (int j = 0; j < annotations.Length; j++)
                    {
                        ToPageNumberDestination(annotations[j] as PdfCosDictionary);
                    }
                }

                pages[i] = new PdfPage(pageDictionaries[i] as PdfCosDictionaryContainer, false, true, false);
            }

            return pages;
        }

        /// <summary>
        /// Takes the outline tree out of the file.
        /// </summary>
        internal PdfOutlineItemCollection ExtractOutlines()
        {
            PdfOutlineItemCollection outlines = new PdfOutlineItemCollection(null);
            PdfCosDictionary outlinesDictionary = this.parser.ExtractContext();

            if (outlinesDictionary != null)
            {
                ExtractOutlines(outlinesDictionary[PdfNames.First] as PdfCosDictionary, outlines, 0);
            }

            return outlines;
        }

        private void ExtractOutlines(PdfCosDictionary item, PdfOutlineItemCollection outlines, int depth)
        {
            // The count and the depth stop /Next and /First chains that loop back.
            for (int count = 0; item != null && count < this.parser.CrossReferenceEntries.Length && depth < 64; count++)
            {
                ToPageNumberDestination(item);

                PdfOutlineItem outline = new PdfOutlineItem(item);
                outlines.Add(outline);
                ExtractOutlines(item[PdfNames.First] as PdfCosDictionary, outline.Items, depth + 1);

                item = item[PdfNames.Next] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Takes the named destinations out of the file.
        /// </summary>
        /// <param name="copyDestinations">True to copy the destination arrays.</param>
        internal PdfNamedDestinationCollection ExtractNamedDestinations(bool copyDestinations)
        {
            this.parser.ChangeReference();
            this.parser.EnableIcon("/Dests");

            PdfNamedDestinationCollection namedDestinations = new PdfNamedDestinationCollection(this.parser.Root, copyDestinations);
            for (int i = 0; i < namedDestinations.Count; i++)
            {
                PdfPageDirectDestination destination = namedDestinations[i].Destination as PdfPageDirectDestination;
                if ((destination != null) && ToPageNumber(destination.CosArray))
                {
                    namedDestinations[i].Destination = new PdfPageNumberDestination(destination.CosArray);
                }
            }

            return namedDestinations;
        }

        /// <summary>
        /// Takes the document level JavaScript out of the file.
        /// </summary>
        internal PdfJavaScriptBlockCollection ExtractJavaScriptFragments()
        {
            this.parser.RemoveDisk();
            return new PdfJavaScriptBlockCollection(this.parser.Root);
        }

        /// <summary>
        /// Takes the embedded files of the document out of the file.
        /// </summary>
        internal PdfDocumentFileAttachmentCollection ExtractFileAttachments()
        {
            this.parser.FindProject();
            return new PdfDocumentFileAttachmentCollection(this.parser.Root);
        }

        /// <summary>
        /// Reads the object with the given number from the file.
        /// </summary>
        internal PdfCosObject GetCosObjectByNumber(uint objectNumber, bool loadStreamContent)
        {
            return this.parser.ResolveReference(new PdfCosIndirectReference((int)objectNumber, 0), this.parser.SecurityHandler, loadStreamContent);
        }

        /// <summary>
        /// Points the /Dest of a link or outline item, or the /D of its go-to action, at a page
        /// number instead of a page of this file.
        /// </summary>
        private void ToPageNumberDestination(PdfCosDictionary dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            ToPageNumber(dictionary[PdfNames.Dest] as PdfCosArray);

            PdfCosDictionary action = dictionary[PdfNames.A] as PdfCosDictionary;
            if ((action != null) && (action.GetKeyValueAsString(PdfNames.S, "") == "/GoTo"))
            {
                ToPageNumber(action[PdfNames.D] as PdfCosArray);
            }
        }

        private bool ToPageNumber(PdfCosArray destination)
        {
            if ((destination == null) || (destination.Length == 0))
            {
                return false;
            }

            long objectNumber;
            PdfCosIndirectReference reference = destination[0] as PdfCosIndirectReference;
            PdfCosDictionaryContainer page = destination[0] as PdfCosDictionaryContainer;
            if (reference != null)
            {
                objectNumber = reference.ObjectNumber;
            }
            else if (page != null)
            {
                objectNumber = page.OriginalObjectNumber;
            }
            else
            {
                return false;
            }

            int pageIndex = this.parser.GetPageIndex(objectNumber);
            if (pageIndex < 0)
            {
                return false;
            }

            destination[0] = new PdfCosNumber(pageIndex);
            return true;
        }
    }
}
