using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using PdfNames = Mivoza.Pdf.Core.PdfNames;

namespace Mivoza.Pdf
{
    /// <summary>
    /// What is taken out of a loaded file: pages, outlines, named destinations, scripts and
    /// attachments, with destinations pointing at page numbers of the file.
    /// </summary>
    public partial class PdfFile
    {
        /// <summary>
        /// Takes copies of the given pages out of the file.
        /// </summary>
        /// <param name="pageNumbers">Zero based numbers of the pages.</param>
        /// <param name="withResources">True to take the resources, annotations and contents of the pages too.</param>
        /// <returns>The pages, destinations in their links pointing at page numbers of this file.</returns>
        internal PdfPage[] ExtractPages(int[] pageNumbers, bool withResources)
        {
            PdfCosDictionary[] pageDictionaries = this.parser.ReadPages(pageNumbers, withResources, false);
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

                pages[i] = new PdfPage(pageDictionaries[i] as PdfCosDictionaryContainer, true, true, true);
                if (withResources)
                {
                    // The annotations are resolved with the page, so they load without the file.
                    pages[i].LoadAnnotations();
                }
            }

            return pages;
        }

        /// <summary>
        /// Takes the outline tree out of the file.
        /// </summary>
        internal PdfOutlineItemCollection ExtractOutlines()
        {
            // The items hang under a stand-in root item until they are inserted into a document.
            PdfOutlineItemCollection outlines = new PdfOutlineItemCollection(new PdfOutlineItem());
            PdfCosDictionary outlinesDictionary = this.parser.ReadOutlines();

            if (outlinesDictionary != null)
            {
                ExtractOutlines(outlinesDictionary[PdfNames.First] as PdfCosDictionary, outlines, 0);
            }

            return outlines;
        }

        private void ExtractOutlines(PdfCosDictionary item, PdfOutlineItemCollection outlines, int depth)
        {
            // The /Count entries of the file are kept while its items are added.
            outlines.modified = true;

            // The count and the depth stop /Next and /First chains that loop back.
            for (int count = 0; item != null && count < this.parser.CrossReferenceEntries.Length && depth < 64; count++)
            {
                ToPageNumberDestination(item);

                // Adding an item relinks its /Next and /First, so they are read first.
                PdfCosDictionary next = item[PdfNames.Next] as PdfCosDictionary;
                PdfCosDictionary first = item[PdfNames.First] as PdfCosDictionary;
                PdfOutlineItem outline = new PdfOutlineItem(item);
                outlines.Add(outline);
                ExtractOutlines(first, outline.Items, depth + 1);

                item = next;
            }

            outlines.modified = false;
        }

        /// <summary>
        /// Takes the named destinations out of the file.
        /// </summary>
        /// <param name="copyDestinations">True to copy the destination arrays.</param>
        internal PdfNamedDestinationCollection ExtractNamedDestinations(bool copyDestinations)
        {
            this.parser.ReadDestinationNames();
            this.parser.ReadCatalogEntry("/Dests");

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
            this.parser.ReadJavaScriptNames();
            return new PdfJavaScriptBlockCollection(this.parser.Root);
        }

        /// <summary>
        /// Takes the embedded files of the document out of the file.
        /// </summary>
        internal PdfDocumentFileAttachmentCollection ExtractFileAttachments()
        {
            this.parser.ReadEmbeddedFileNames();
            return new PdfDocumentFileAttachmentCollection(this.parser.Root);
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
