/*
 * Builds a PDF by flowing content objects down the pages of a wrapped PdfFixedDocument, and opens
 * a new page when the current one fills. AddContent goes through AddContentInternal, which lays
 * out and draws content at a running vertical offset. At page breaks it calls ClosePageInternal
 * and AddNewPageInternal, and each new page gets its footer and header drawn through the same path
 * and raises the page and draw events. Headings are recorded in order, so GenerateTableOfContents
 * can later build the outline and a contents page inserted into the page list. With automatic
 * tagging on, content is attached to a structure tree created in the constructor, and Save closes
 * any open page before writing.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Mivoza.Pdf;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a PDF document.
    /// </summary>
    public class PdfFlowDocument : PdfDocument
    {
        /// <summary>
        /// Underlying fixed document that receives every page and named destination; the settings
        /// and object properties below forward to it.
        /// </summary>
        private PdfFixedDocument pdfDocument;

        /// <summary>
        /// Structure element that new content is tagged under; it is null when tagging was off at
        /// construction, since the public setter rejects null.
        /// </summary>
        private PdfStructureElement parentStructureElementForContent;

        /// <summary>
        /// Document-wide settings; its PageDefaults is the template copied for every new page.
        /// </summary>
        private PdfFlowDocumentDefaults documentDefaults;

        /// <summary>
        /// Settings of the page being filled, rebuilt from the document defaults for each page, so
        /// changes made during PageCreated or footer drawing stay on that page.
        /// </summary>
        private PdfFlowPageDefaults pageDefaults;

        /// <summary>
        /// Page being filled; null before the first content or StartNewPage call, and again after
        /// CloseCurrentPage.
        /// </summary>
        private PdfPage currentPage;

        /// <summary>
        /// True once the current page has been closed by ClosePageInternal, false after a new page
        /// opens; CloseCurrentPage, StartNewPage and Save test it so a page is not closed twice.
        /// </summary>
        private bool documentSaved;

        /// <summary>
        /// Distance in page units from the top edge to where the next content starts; it begins at
        /// the top margin or below a header and grows by each drawn height.
        /// </summary>
        private double currentMarginTop;

        /// <summary>
        /// Every heading passed to AddContentInternal, in order of addition; numbering, parent
        /// links, outline and contents page are all derived from it.
        /// </summary>
        private List<PdfFlowHeadingContent> headingContentList;

        /// <summary>
        /// Backing delegate for PageCreated; each event below has its own field, changed only
        /// through the retry loops in its accessors.
        /// </summary>
        private EventHandler<PdfFlowPageCreatedEventArgs> pageCreated;

        private EventHandler<PdfFlowPageEventArgs> pageComplete;

        private EventHandler<PdfFlowContentDrawEventArgs> beforeDrawContent;

        private EventHandler<PdfFlowContentDrawEventArgs> afterDrawContent;

        /// <summary>
        /// Header and footer definitions looked up in ProcessHeadersFooters for every page opened.
        /// </summary>
        private PdfFlowDocumentHeadersFooters headersFooters;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowDocument"/> class.
        /// </summary>
        public PdfFlowDocument()
            : this(new PdfFlowDocumentDefaults())
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowDocument"/> class.
        /// </summary>
        /// <param name="documentDefaults">Default document settings.</param>
        public PdfFlowDocument(PdfFlowDocumentDefaults documentDefaults)
        {
            // A null defaults object is rejected here, before any field or the fixed document is
            // set up.
            if (documentDefaults == null)
            {
                throw new ArgumentNullException("documentDefaults cannot be null");
            }

            this.documentDefaults = documentDefaults;

            // Created before the tagging setup because the mark information and structure tree are
            // stored on it.
            this.pdfDocument = new PdfFixedDocument();

            // Tagging marks the document as tagged and builds a Document root with one Part child;
            // content added later hangs under that Part unless ParentStructureElementForContent is
            // replaced.
            if (documentDefaults.EnableAutomaticTagging)
            {
                pdfDocument.MarkInformation = new PdfMarkInformation();
                pdfDocument.MarkInformation.IsTaggedPdf = true;

                pdfDocument.StructureTree = new PdfStructureTree();
                pdfDocument.StructureTree.StructureElements = new PdfStructureElement("Document");

                this.parentStructureElementForContent = new PdfStructureElement("Part");
                (pdfDocument.StructureTree.StructureElements as PdfStructureElement).Children = parentStructureElementForContent;
            }

            // Initial page settings; AddNewPageInternal replaces them with a fresh copy whenever a
            // page opens.
            this.pageDefaults = new PdfFlowPageDefaults(documentDefaults.PageDefaults);

            this.headingContentList = new List<PdfFlowHeadingContent>();

            this.headersFooters = new PdfFlowDocumentHeadersFooters();
        }

        /// <summary>
        /// Gets or sets a parent structure element tag to which the FlowContent elements content should be added.
        /// </summary>
        public PdfStructureElement ParentStructureElementForContent
        {
            get { return parentStructureElementForContent; }
            set
            {
                // Null is rejected, so after construction the field can only become null through
                // the constructor path with tagging off.
                if (value == null)
                {
                    throw new ArgumentNullException("ParentStructureElementForContent");
                }

                parentStructureElementForContent = value;
            }
        }

        /// <summary>
        /// Content width between the side margins: a 612-wide page with left and right margins of
        /// 50 gives 512. It reads currentPage, so a page must be open.
        /// </summary>
        private double AvailableWidth
        {
            get { return currentPage.Width - this.pageDefaults.Margins.Left - this.pageDefaults.Margins.Right; }
        }

        /// <summary>
        /// Height left below the current offset and above the bottom margin: a 792-high page with
        /// currentMarginTop 700 and bottom margin 72 gives 20. AddContentInternal treats zero or
        /// less as a full page.
        /// </summary>
        private double AvailableHeight
        {
            get { return currentPage.Height - currentMarginTop - this.pageDefaults.Margins.Bottom; }
        }

        #region Events

        /// <summary>
        /// Event occurs when new page is created.
        /// </summary>
        public event EventHandler<PdfFlowPageCreatedEventArgs> PageCreated
        {
            add
            {
                // Subscribing is lock-free: a combined delegate is built from the list read, and
                // CompareExchange stores it only if the field still holds that list; otherwise the
                // loop retries with the newer list, so concurrent subscribers are not lost.
                EventHandler<PdfFlowPageCreatedEventArgs> invocationList = this.pageCreated;
                EventHandler<PdfFlowPageCreatedEventArgs> comparand;
                do
                {
                    comparand = invocationList;
                    EventHandler<PdfFlowPageCreatedEventArgs> value2 = (EventHandler<PdfFlowPageCreatedEventArgs>)Delegate.Combine(comparand, value);
                    invocationList = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageCreatedEventArgs>>(
                        ref this.pageCreated, value2, comparand);
                }
                while (invocationList != comparand);
            }

            remove
            {
                // Same compare-and-swap retry as add, removing the handler from the list instead.
                EventHandler<PdfFlowPageCreatedEventArgs> invocationList = this.pageCreated;
                EventHandler<PdfFlowPageCreatedEventArgs> comparand;
                do
                {
                    comparand = invocationList;
                    EventHandler<PdfFlowPageCreatedEventArgs> value2 = (EventHandler<PdfFlowPageCreatedEventArgs>)Delegate.Remove(comparand, value);
                    invocationList = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageCreatedEventArgs>>(
                        ref this.pageCreated, value2, comparand);
                }
                while (invocationList != comparand);
            }
        }

        /// <summary>
        /// Event occurs when page is completed.
        /// </summary>
        public event EventHandler<PdfFlowPageEventArgs> PageCompleted
        {
            add
            {
                // Same lock-free retry as PageCreated, for page-completed handlers.
                EventHandler<PdfFlowPageEventArgs> invocationList = this.pageComplete;
                EventHandler<PdfFlowPageEventArgs> comparand;
                do
                {
                    comparand = invocationList;
                    EventHandler<PdfFlowPageEventArgs> value2 = (EventHandler<PdfFlowPageEventArgs>)Delegate.Combine(comparand, value);
                    invocationList = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageEventArgs>>(
                        ref this.pageComplete, value2, comparand);
                }
                while (invocationList != comparand);
            }

            remove
            {
                EventHandler<PdfFlowPageEventArgs> invocationList = this.pageComplete;
                EventHandler<PdfFlowPageEventArgs> comparand;
                do
                {
                    comparand = invocationList;
                    EventHandler<PdfFlowPageEventArgs> value2 = (EventHandler<PdfFlowPageEventArgs>)Delegate.Remove(comparand, value);
                    invocationList = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageEventArgs>>(
                        ref this.pageComplete, value2, comparand);
                }
                while (invocationList != comparand);
            }
        }

        /// <summary>
        /// Event occurs before content is drawn.
        /// </summary>
        public event EventHandler<PdfFlowContentDrawEventArgs> BeforeContentDraw
        {
            add
            {
                // Same lock-free retry as PageCreated, for handlers run before each draw.
                EventHandler<PdfFlowContentDrawEventArgs> invocationList = this.beforeDrawContent;
                EventHandler<PdfFlowContentDrawEventArgs> comparand;
                do
                {
                    comparand = invocationList;
                    EventHandler<PdfFlowContentDrawEventArgs> value2 = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Combine(comparand, value);
                    invocationList = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(
                        ref this.beforeDrawContent, value2, comparand);
                }
                while (invocationList != comparand);
            }

            remove
            {
                EventHandler<PdfFlowContentDrawEventArgs> invocationList = this.beforeDrawContent;
                EventHandler<PdfFlowContentDrawEventArgs> comparand;
                do
                {
                    comparand = invocationList;
                    EventHandler<PdfFlowContentDrawEventArgs> value2 = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Remove(comparand, value);
                    invocationList = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(
                        ref this.beforeDrawContent, value2, comparand);
                }
                while (invocationList != comparand);
            }
        }

        /// <summary>
        /// Event occures after content is drawn.
        /// </summary>
        public event EventHandler<PdfFlowContentDrawEventArgs> AfterContentDraw
        {
            add
            {
                // Same lock-free retry as PageCreated, for handlers run after each draw.
                EventHandler<PdfFlowContentDrawEventArgs> invocationList = this.afterDrawContent;
                EventHandler<PdfFlowContentDrawEventArgs> comparand;
                do
                {
                    comparand = invocationList;
                    EventHandler<PdfFlowContentDrawEventArgs> value2 = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Combine(comparand, value);
                    invocationList = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(
                        ref this.afterDrawContent, value2, comparand);
                }
                while (invocationList != comparand);
            }

            remove
            {
                EventHandler<PdfFlowContentDrawEventArgs> invocationList = this.afterDrawContent;
                EventHandler<PdfFlowContentDrawEventArgs> comparand;
                do
                {
                    comparand = invocationList;
                    EventHandler<PdfFlowContentDrawEventArgs> value2 = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Remove(comparand, value);
                    invocationList = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(
                        ref this.afterDrawContent, value2, comparand);
                }
                while (invocationList != comparand);
            }
        }
        #endregion

        #region PDFSettings
        /// <summary>
        /// Gets the PDF version of this <see cref="PdfFlowDocument"/>.
        /// </summary>
        public PdfVersion PdfVersion
        {
            // Every property in this settings region passes straight through to the underlying
            // fixed document, which is what Save writes.
            get { return pdfDocument.PdfVersion; }
            set { pdfDocument.PdfVersion = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="PdfVersionExtension"/> of this <see cref="PdfFlowDocument"/>.
        /// </summary>
        public PdfVersionExtension VersionExtension
        {
            get { return pdfDocument.VersionExtension; }
            set { pdfDocument.VersionExtension = value; }
        }

        /// <summary>
        ///Gets the collection of outline items that make up the outline of this <see cref="PdfFlowDocument"/>.
        /// </summary>
        public PdfOutlineItemCollection Outline
        {
            get { return pdfDocument.Outline; }
        }

        /// <summary>
        /// Gets the collection of Java Scripts associated with this <see cref="PdfFlowDocument"/>.
        /// </summary>
        public PdfJavaScriptBlockCollection JavaScriptBlocks
        {
            get { return pdfDocument.JavaScriptBlocks; }
        }

        /// <summary>
        /// Gets the collection of file attachments included in this <see cref="PdfFlowDocument"/>.
        /// </summary>
        public PdfDocumentFileAttachmentCollection FileAttachments
        {
            get { return pdfDocument.FileAttachments; }
        }

        /// <summary>
        /// Gets or sets the collection of output intents associated with this document.
        /// </summary>
        public PdfOutputIntentCollection OutputIntents
        {
            get { return pdfDocument.OutputIntents; }
            set { pdfDocument.OutputIntents = value; }
        }

        /// <summary>
        /// Gets the collection of page labeling ranges included in this <see cref="PdfFlowDocument"/>.
        /// </summary>
        public PdfPageLabelingRangeCollection PageLabelingRanges
        {
            get { return pdfDocument.PageLabelingRanges; }
        }

        /// <summary>
        /// Gets or sets xmp metadata stream  associated with this <see cref="PdfFlowDocument"/>.
        /// </summary>
        public PdfXmpMetadata XmpMetadata
        {
            get { return pdfDocument.XmpMetadata; }
            set { pdfDocument.XmpMetadata = value; }
        }

        /// <summary>
        /// Gets or sets an action which is performed when the document is opened.
        /// </summary>
        public PdfAction OpenAction
        {
            get { return pdfDocument.OpenAction; }
            set { pdfDocument.OpenAction = value; }
        }

        /// <summary>
        /// Gets or sets action which is performed before document will close.
        /// </summary>
        public PdfJavaScriptAction BeforeCloseAction
        {
            get { return pdfDocument.BeforeCloseAction; }
            set { pdfDocument.BeforeCloseAction = value; }
        }

        /// <summary>
        /// Gets or sets an action performed before save.
        /// </summary>
        public PdfJavaScriptAction BeforeSaveAction
        {
            get { return pdfDocument.BeforeSaveAction; }
            set { pdfDocument.BeforeSaveAction = value; }
        }

        /// <summary>
        /// Gets or sets an action performed after save.
        /// </summary>
        public PdfJavaScriptAction AfterSaveAction
        {
            get { return pdfDocument.AfterSaveAction; }
            set { pdfDocument.AfterSaveAction = value; }
        }

        /// <summary>
        /// Gets or sets an action performed before document is printed.
        /// </summary>
        public PdfJavaScriptAction BeforePrintAction
        {
            get { return pdfDocument.BeforePrintAction; }
            set { pdfDocument.BeforePrintAction = value; }
        }

        /// <summary>
        /// Gets or sets an action performed after document is printed.
        /// </summary>
        public PdfJavaScriptAction AfterPrintAction
        {
            get { return pdfDocument.AfterPrintAction; }
            set { pdfDocument.AfterPrintAction = value; }
        }

        /// <summary>
        /// Gets or sets the document information.
        /// </summary>
        public PdfDocumentInformation DocumentInformation
        {
            get { return pdfDocument.DocumentInformation; }
            set { pdfDocument.DocumentInformation = value; }
        }

        /// <summary>
        /// Gets or sets the document viewer preferences.
        /// </summary>
        public PdfViewerPreferences ViewerPreferences
        {
            get { return pdfDocument.ViewerPreferences; }
            set { pdfDocument.ViewerPreferences = value; }
        }

        /// <summary>
        /// Gets or sets the default page display mode when the document is first displayed.
        /// </summary>
        public PdfDisplayMode DisplayMode
        {
            get { return pdfDocument.DisplayMode; }
            set { pdfDocument.DisplayMode = value; }
        }

        /// <summary>
        /// Gets or sets the default page layout when the document is first displayed.
        /// </summary>
        public PdfPageLayout PageLayout
        {
            get { return pdfDocument.PageLayout; }
            set { pdfDocument.PageLayout = value; }
        }

        #endregion

        #region PDF Objects

        /// <summary>
        /// Gets headers and footers object for this <see cref="PdfFlowDocument"/>.
        /// </summary>
        public PdfFlowDocumentHeadersFooters HeadersFooters
        {
            // The same object is read for each new page, so changes to it affect pages opened
            // afterward; pages already opened keep what was drawn.
            get { return headersFooters; }
        }

        /// <summary>
        /// Gets or sets the natural language for the document.
        /// </summary>
        public override string Language
        {
            get { return pdfDocument.Language; }
            set { pdfDocument.Language = value; }
        }

        /// <summary>
        /// Gets or sets the document level marked structure content.
        /// </summary>
        public PdfMarkInformation MarkInformation
        {
            // Replacing the mark information or structure tree does not update
            // ParentStructureElementForContent, which still refers to the element set in the
            // constructor or through its setter.
            get { return pdfDocument.MarkInformation; }
            set { pdfDocument.MarkInformation = value; }
        }

        /// <summary>
        /// Gets or sets the document level structure tree.
        /// </summary>
        public PdfStructureTree StructureTree
        {
            get { return pdfDocument.StructureTree; }
            set { pdfDocument.StructureTree = value; }
        }
        #endregion        

        /// <summary>
        /// Opens a page at the given index, makes it current, applies page defaults, lets
        /// PageCreated handlers adjust it, resets the vertical offset and draws footer and header.
        /// Callers pass the list end for appended pages, or the slot after the current page when
        /// content overflows.
        /// </summary>
        private void AddNewPageInternal(int currentPageIndex)
        {
            // A fresh copy each time, so margins or sizes changed for one page by a handler or by
            // footer processing do not carry to the next.
            pageDefaults = new PdfFlowPageDefaults(documentDefaults.PageDefaults);

            currentPage = new PdfPage();

            pdfDocument.Pages.Insert(currentPageIndex, currentPage);

            currentPage.Width = pageDefaults.Width;
            currentPage.Height = pageDefaults.Height;
            currentPage.Rotation = pageDefaults.Rotation;

            if (documentDefaults.EnableAutomaticTagging)
            {
                // Tagged documents use structure order for tabbing on every page they create.
                currentPage.TabOrder = PdfPageTabOrder.Structure;
            }

            if (pageCreated != null)
            {
                // Size and rotation are remembered before handlers run, to tell which values a
                // handler changed on the page itself.
                double width = currentPage.Width;
                double height = currentPage.Height;
                int rotation = currentPage.Rotation;

                PdfFlowPageCreatedEventArgs createdArgs = new PdfFlowPageCreatedEventArgs(currentPage, pageDefaults);

                pageCreated(this, createdArgs);

                // A value the handler left untouched on the page is refreshed from pageDefaults,
                // which the handler received in the event args and may have edited; a value set
                // directly on the page wins. Example: a handler that only sets pageDefaults.Width
                // to 842 gets an 842-wide page.
                if (width == currentPage.Width)
                {
                    currentPage.Width = pageDefaults.Width;
                }

                if (height == currentPage.Height)
                {
                    currentPage.Height = pageDefaults.Height;
                }

                if (rotation == currentPage.Rotation)
                {
                    currentPage.Rotation = pageDefaults.Rotation;
                }
            }

            // Body content starts at the top margin; the header drawn next may push it lower.
            // Clearing documentSaved marks the page as open.
            currentMarginTop = pageDefaults.Margins.Top;
            documentSaved = false;

            // Footer and header are drawn as soon as the page exists, before any body content, and
            // this overwrites currentMarginTop only temporarily.
            ProcessHeadersFooters(currentPage);
        }

        private void ClosePageInternal()
        {
            // The flag is set before handlers run; afterward the page counts as closed for
            // CloseCurrentPage, StartNewPage and Save.
            documentSaved = true;
    
            if (pageComplete != null)
            {
                PdfFlowPageEventArgs pageCompleteEventArgs = new PdfFlowPageEventArgs(currentPage);

                pageComplete(this, pageCompleteEventArgs);
            }

            // Compression runs after PageCompleted, so anything a handler draws on the page
            // graphics comes before it.
            currentPage.Graphics.Compress();
        }

        /// <summary>
        /// Draws the footer and then the header of a newly opened page through AddContentInternal
        /// without structure elements, leaving currentMarginTop at the start of the body area.
        /// </summary>
        private void ProcessHeadersFooters(PdfPage page)
        {
            // Page position picks which header and footer apply: isFirstPage for index 0,
            // isOddPage when the zero-based index is odd, which is the second, fourth and later
            // one-based even pages.
            bool isFirstPage = pdfDocument.Pages.IndexOf(page) == 0;
            bool isOddPage = pdfDocument.Pages.IndexOf(page) % 2 == 1;

            // With tagging, the footer is drawn inside marked content of type Artifact with
            // Pagination and Footer properties, which keeps it out of the logical structure.
            if (documentDefaults.EnableAutomaticTagging)
            {
                var propertyList = new PdfCosDictionary();
                propertyList[PdfNames.Type] = PdfNames.Pagination;
                propertyList[PdfNames.Subtype] = PdfNames.Footer;

                page.Graphics.BeginMarkedContent("/Artifact", propertyList);
            }

            // A null footer means nothing is drawn for this page, and margins and offset stay as
            // they are.
            PdfFlowDocumentFooter footer = this.headersFooters.GetPageFooter(isFirstPage, isOddPage);

            if (footer != null)
            {
                // The bottom margin is swapped for the footer's own margin while drawing, so
                // AvailableHeight reaches down to the footer area; the original is restored
                // afterward.
                double originalBottomMargin = this.pageDefaults.Margins.Bottom;
                this.pageDefaults.Margins.Bottom = footer.BottomMargin;

                double footerHeight = 0;
                int i = 0;

                // The whole footer height is measured first, at the body width, so the footer can
                // be placed against the bottom edge.
                for (i = 0; i < footer.Content.Count; i++)
                {
                    footerHeight += footer.Content[i].GetContentHeight(AvailableWidth);
                }

                // The footer top is set so its content ends at the footer margin: page height 792,
                // footer margin 20 and measured height 30 give 741.8, with 0.2 of extra room
                // above.
                currentMarginTop = page.Height - footer.BottomMargin - footerHeight - 0.2;

                for (i = 0; i < footer.Content.Count; i++)
                {
                    // Passing false keeps footer content out of the structure tree.
                    AddContentInternal(footer.Content[i], false);
                }

                this.pageDefaults.Margins.Bottom = originalBottomMargin;
                // Body content then starts at the regular top margin, unless the header below
                // moves it.
                currentMarginTop = pageDefaults.Margins.Top;
            }

            if (documentDefaults.EnableAutomaticTagging)
            {
                page.Graphics.EndMarkedContent();
            }

            if (documentDefaults.EnableAutomaticTagging)
            {
                // With tagging, the header is wrapped in its own Artifact marked content with
                // Pagination and Header properties.
                var propertyList = new PdfCosDictionary();
                propertyList[PdfNames.Type] = PdfNames.Pagination;
                propertyList[PdfNames.Subtype] = PdfNames.Header;

                page.Graphics.BeginMarkedContent("/Artifact", propertyList);
            }

            PdfFlowDocumentHeader header = this.headersFooters.GetPageHeader(isFirstPage, isOddPage);

            if (header != null)
            {
                // The header starts at its own top margin; after drawing, currentMarginTop sits
                // just below it.
                currentMarginTop = header.TopMargin;

                for (int i = 0; i < header.Content.Count; i++)
                {
                    AddContentInternal(header.Content[i], false);
                }

                // The body never starts above the page's top margin: a header ending at 40 with a
                // top margin of 72 leaves the body at 72, while one ending at 90 leaves it at 90.
                if (currentMarginTop < this.pageDefaults.Margins.Top)
                {
                    currentMarginTop = this.pageDefaults.Margins.Top;
                }
            }

            if (documentDefaults.EnableAutomaticTagging)
            {
                page.Graphics.EndMarkedContent();
            }
        }

        #region Bookmarks

        /// <summary>
        /// Fills HeadingNumbers for an auto-numbered heading from earlier headings and prefixes its
        /// first paragraph with the numbering text. The heading must already be the last entry of
        /// headingContentList.
        /// </summary>
        private void AddHeadingInformationInternal(PdfFlowHeadingContent heading)
        {
            int i = 0;

            bool foundPreviousNumbered = false;
            bool isPreviousHeadingLower = false;

            // The scan starts at Count - 2 because the heading itself is the last entry. It stops
            // at the nearest earlier numbered heading of the same level, a sibling, or the nearest
            // shallower heading, a parent; deeper headings and unnumbered same-level headings are
            // passed over. i keeps the index where it stopped.
            for (i = headingContentList.Count - 2; i >= 0; i--)
            {
                if (headingContentList[i].Level == heading.Level)
                {
                    if (headingContentList[i].AutoNumber)
                    {
                        foundPreviousNumbered = true;
                        break;
                    }
                }

                if (headingContentList[i].Level < heading.Level)
                {
                    isPreviousHeadingLower = true;
                    break;
                }
            }

            // HeadingNumbers holds one counter per level, so a level-3 heading carries three numbers.
            heading.HeadingNumbers = new int[heading.Level];

            if (isPreviousHeadingLower || foundPreviousNumbered)
            {
                // The found heading's numbers are copied as a prefix: the full list for a sibling,
                // the shorter list for a parent.
                Array.Copy(headingContentList[i].HeadingNumbers, heading.HeadingNumbers, headingContentList[i].HeadingNumbers.Length);

                if (isPreviousHeadingLower)
                {
                    // The loop start is read from the parent before i is reused, so levels below
                    // the parent start at 1: parent 2 at level 1 and a level-3 heading give 2.1.1.
                    for (i = headingContentList[i].HeadingNumbers.Length; i < heading.HeadingNumbers.Length; i++)
                    {
                        heading.HeadingNumbers[i] = 1;
                    }
                }
                else
                {
                    // Only the last counter grows: a sibling numbered 2.3 makes this heading 2.4.
                    heading.HeadingNumbers[heading.Level - 1] = heading.HeadingNumbers[heading.Level - 1] + 1;
                }
            }
            else
            {
                // With no sibling or parent found every level is 1, so a first level-2 heading
                // becomes 1.1.
                for (i = 0; i < heading.HeadingNumbers.Length; i++)
                {
                    heading.HeadingNumbers[i] = 1;
                }
            }

            // The numbering block is built from the first text block of the first paragraph, so it
            // carries that block's text settings, and is placed in front of it followed by a
            // space.
            PdfFormattedTextBlock numberingTextBlock = new PdfFormattedTextBlock(heading.FormattedContent.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock);
            numberingTextBlock.Text = heading.NumberingText + " ";

            heading.FormattedContent.Paragraphs[0].Blocks.Insert(0, numberingTextBlock);

        }

        

        /// <summary>
        /// Builds outline items for recorded headings up to MaxHeadingLevelForDocumentOutline,
        /// where 0 means no limit. Each item goes under its parent heading's item, or at the
        /// outline root when ParentHeading is null, and jumps to the heading's named destination.
        /// </summary>
        private void CreateDocumentOutline(PdfFlowDocumentTOCSettings tocSettings)
        {
            Dictionary<PdfFlowHeadingContent, PdfOutlineItem> contentMapping = new Dictionary<PdfFlowHeadingContent, PdfOutlineItem>();

            PdfOutlineItemCollection tempCollection = null;

            for (int i = 0; i < headingContentList.Count; i++)
            {
                if (headingContentList[i].Level <= tocSettings.MaxHeadingLevelForDocumentOutline || tocSettings.MaxHeadingLevelForDocumentOutline == 0)
                {
                    tempCollection = pdfDocument.Outline;

                    PdfOutlineItem outlineItem = new PdfOutlineItem();
                    outlineItem.Title = headingContentList[i].ToString();
                    // The name matches the destination AddContentInternal registered when the
                    // heading was first drawn.
                    outlineItem.Destination = new PdfNamedDestination() { Name = headingContentList[i].HeadingDestinationName };
                    
                    if (headingContentList[i].ParentHeading != null)
                    {
                       // The parent is found here because it comes earlier in the list with a
                       // smaller level, so it passed the same level filter and was mapped already.
                       tempCollection = contentMapping[headingContentList[i].ParentHeading].Items;
                    }

                    tempCollection.Add(outlineItem);
                    contentMapping[headingContentList[i]] = outlineItem;
                }
            }

            contentMapping.Clear();
        }
        #endregion

        #region TOC

        /// <summary>
        /// Lays the contents out twice. The first pass appends it at the end only to count its
        /// pages, then removes them; the second inserts it at ContentsPagePosition with page
        /// numbers shifted by that count, links and tags. The page, settings, offset and closed
        /// flag in use before the call are restored at the end, so later AddContent calls continue
        /// where they left off.
        /// </summary>
        private void CreateContentsPage(PdfFlowDocumentTOCSettings tocSettings)
        {
            // State of the body page in progress, saved because both passes open and close their
            // own pages.
            PdfPage tempCurrentPage = currentPage;
            PdfFlowPageDefaults tempPageDefaults = pageDefaults;
            double marginTop = currentMarginTop;
            bool isDocumentSaved = documentSaved;

            if (headingContentList.Count > 0)
            {
                // Without a parent in the settings, the contents is tagged under the same element
                // as ordinary content.
                PdfStructureElement parentStructureElementForToc = tocSettings.ParentStructureElementForTableOfContents;

                if (parentStructureElementForToc == null)
                {
                    parentStructureElementForToc = this.parentStructureElementForContent;
                }

                // The first pass starts on a new page at the end, so its pages can be counted and
                // removed as one block.
                int insertTocAtPage = pdfDocument.Pages.Count;
                AddNewPageInternal(pdfDocument.Pages.Count);

                PdfFormattedContent tableOfContents = new PdfFormattedContent();

                for (int i = 0; i < headingContentList.Count; i++)
                {
                    if (headingContentList[i].Level <= tocSettings.MaxHeadingLevelForContentsPage || tocSettings.MaxHeadingLevelForContentsPage == 0)
                    {
                        PdfFormattedTextBlock heading = new PdfFormattedTextBlock(headingContentList[i].FormattedContent.ToString(), tocSettings.ContentsTextFont);
                        heading.TextColor = tocSettings.ContentsTextColor;

                        // This pass only measures; its labels are one-based positions with no
                        // contents pages counted yet.
                        string pageNumberLabel = String.Format("{0}", pdfDocument.Pages.IndexOf(headingContentList[i].HeadingPage) + 1);

                        // An entry in ContentsPageNumbers for the heading's page replaces the
                        // numeric label.
                        if (tocSettings.ContentsPageNumbers != null)
                        {
                            if (tocSettings.ContentsPageNumbers.ContainsKey(headingContentList[i].HeadingPage))
                            {
                                pageNumberLabel = tocSettings.ContentsPageNumbers[headingContentList[i].HeadingPage];
                            }
                        }

                        ReferenceService serviceReference = new ReferenceService(pageNumberLabel, tocSettings.ContentsTextFont);
                        serviceReference.TextColor = tocSettings.ContentsTextColor;
                        serviceReference.SearchEmulator = tocSettings.ContentsEntryFiller;

                        PdfFormattedParagraph paragraph = new PdfFormattedParagraph();
                        paragraph.Blocks.Add(heading);
                        paragraph.Blocks.Add(serviceReference);

                        // Each level below 1 adds one ContentsHeadingIndent: a level-3 entry with
                        // an indent of 10 starts 20 units in.
                        paragraph.LeftIndentation = (headingContentList[i].Level - 1) * tocSettings.ContentsHeadingIndent;
                        paragraph.SpacingAfter = 3;

                        tableOfContents.Paragraphs.Add(paragraph);
                    }
                }

                if (tocSettings.ContentsTitle != null)
                {
                    // Titles and entries are drawn with false, as contents tagging is built
                    // separately in the second pass.
                    AddContentInternal(tocSettings.ContentsTitle, false);
                }

                PdfFlowTextContent flow = new PdfFlowTextContent(tableOfContents);
                AddContentInternal(flow, false);

                ClosePageInternal();

                // Every page from insertTocAtPage onward came from this pass, because overflow
                // pages are inserted right after the current page, which here is the last one; the
                // difference is the contents length.
                int totalTocPages = pdfDocument.Pages.Count - insertTocAtPage;

                while (insertTocAtPage < pdfDocument.Pages.Count)
                {
                    pdfDocument.Pages.RemoveAt(insertTocAtPage);
                }

                int insertPosition = tocSettings.ContentsPagePosition;

                // A negative position, or one at or past the page count, appends the contents at
                // the end instead.
                if ((tocSettings.ContentsPagePosition < 0) || (tocSettings.ContentsPagePosition >= pdfDocument.Pages.Count))
                {
                    insertPosition = pdfDocument.Pages.Count;
                }

                // Only the first contents page exists while page numbers are computed below;
                // further ones are inserted after it while the contents is drawn.
                AddNewPageInternal(insertPosition);

                // overallTOC is the root TOC element; tocStack holds the TOC element each new
                // entry goes under and tocLevels the heading level that opened it, with
                // int.MinValue under the root so the popping loop stops there.
                PdfStructureElement overallTOC = new PdfStructureElement("TOC");

                Stack<PdfStructureElement> tocStack = new Stack<PdfStructureElement>();
                tocStack.Push(overallTOC);
                Stack<int> tocLevels = new Stack<int>();
                tocLevels.Push(int.MinValue);

                tableOfContents = new PdfFormattedContent();

                for (int i = 0; i < headingContentList.Count; i++)
                {
                    if (headingContentList[i].Level <= tocSettings.MaxHeadingLevelForContentsPage || tocSettings.MaxHeadingLevelForContentsPage == 0)
                    {
                        PdfStructureElement linkStructureElement = null;

                        if (documentDefaults.EnableAutomaticTagging)
                        {
                            // When the level goes up, for example from 3 back to 1, every nested TOC
                            // element opened for a heading at the same or a deeper level is popped.
                            // This makes the next TOCI attach to the matching outer TOC.
                            if (i > 0)
                            {
                                if (headingContentList[i].Level < headingContentList[i - 1].Level)
                                {
                                    while (tocLevels.Peek() >= headingContentList[i].Level)
                                    {
                                        tocStack.Pop();
                                        tocLevels.Pop();
                                    }
                                }
                            }

                            PdfStructureElement currentTOCLevel = tocStack.Peek();

                            // Each entry becomes TOCI, then P, then Reference, then Link, and the
                            // Link element is what the text blocks below are tagged with.
                            PdfStructureElement TOCItem = new PdfStructureElement("TOCI");
                            currentTOCLevel.AppendChild(TOCItem);

                            PdfStructureElement paragraphStructElem = new PdfStructureElement("P");
                            TOCItem.AppendChild(paragraphStructElem);

                            PdfStructureElement referenceStructElem = new PdfStructureElement("Reference");
                            paragraphStructElem.AppendChild(referenceStructElem);

                            linkStructureElement = new PdfStructureElement("Link");
                            referenceStructElem.AppendChild(linkStructureElement);

                            // If the next heading is deeper, a nested TOC opens inside this entry
                            // and stays the parent for following entries until the level rises
                            // again.
                            if ((i + 1) < headingContentList.Count)
                            {
                                if (headingContentList[i + 1].Level > headingContentList[i].Level)
                                {
                                    PdfStructureElement nextLevelElement = new PdfStructureElement("TOC");

                                    tocStack.Push(nextLevelElement);
                                    tocLevels.Push(headingContentList[i].Level);
                                    TOCItem.AppendChild(nextLevelElement);
                                }
                            }
                        }

                        // Both the heading text and the page number link to the heading's named
                        // destination.
                        PdfNamedDestination linkTarger = new PdfNamedDestination();
                        linkTarger.Name = headingContentList[i].HeadingDestinationName;

                        PdfGoToAction link = new PdfGoToAction();
                        link.Destination = linkTarger;

                        PdfFormattedTextBlock heading = new PdfFormattedTextBlock(headingContentList[i].FormattedContent.ToString(), tocSettings.ContentsTextFont);
                        heading.TextColor = tocSettings.ContentsTextColor;
                        heading.Action = link;
                        heading.StructureElement = linkStructureElement;

                        // The index is read after the first contents page was inserted at
                        // insertPosition, so later pages have moved up by one. Those get the
                        // remaining contents pages added, the rest get 1 for a one-based number.
                        // Example: insertPosition 1 and 2 contents pages; a heading first on index
                        // 3 is now at 4 and is labelled 6, its one-based place once both pages are
                        // in.
                        int pageNumberValue = pdfDocument.Pages.IndexOf(headingContentList[i].HeadingPage);

                        if (pageNumberValue > insertPosition)
                        {
                            pageNumberValue += totalTocPages;
                        }
                        else
                        {
                            pageNumberValue += 1;
                        }

                        string pageNumberLabel = String.Format("{0}", pageNumberValue);

                        if (tocSettings.ContentsPageNumbers != null)
                        {
                            if (tocSettings.ContentsPageNumbers.ContainsKey(headingContentList[i].HeadingPage))
                            {
                                pageNumberLabel = tocSettings.ContentsPageNumbers[headingContentList[i].HeadingPage];
                            }
                        }

                        ReferenceService serviceReference = new ReferenceService(pageNumberLabel, tocSettings.ContentsTextFont);
                        serviceReference.TextColor = tocSettings.ContentsTextColor;
                        serviceReference.SearchEmulator = tocSettings.ContentsEntryFiller;
                        serviceReference.Action = link;
                        // Heading text and page number share one Link structure element and one
                        // action, so they form a single tagged link.
                        serviceReference.StructureElement = linkStructureElement;

                        PdfFormattedParagraph paragraph = new PdfFormattedParagraph();
                        paragraph.Blocks.Add(heading);
                        paragraph.Blocks.Add(serviceReference);

                        paragraph.LeftIndentation = (headingContentList[i].Level - 1) * tocSettings.ContentsHeadingIndent;
                        paragraph.SpacingAfter = 3;

                        tableOfContents.Paragraphs.Add(paragraph);
                    }
                }

                if (tocSettings.ContentsTitle != null)
                {
                    // With tagging, the title is given structure elements under the contents
                    // parent and measured with a large width before drawing.
                    if (documentDefaults.EnableAutomaticTagging)
                    {
                        tocSettings.ContentsTitle.AddStructureElements(parentStructureElementForToc);
                        tocSettings.ContentsTitle.GetContentHeight(999999, true);
                    }

                    AddContentInternal(tocSettings.ContentsTitle, false);
                }

                if (documentDefaults.EnableAutomaticTagging)
                {
                    // The finished TOC tree is attached to the chosen parent once all entries are
                    // built.
                    parentStructureElementForToc.AppendChild(overallTOC);
                }
                
                // The second pass draws the linked entries on the inserted pages.
                flow = new PdfFlowTextContent(tableOfContents);
                AddContentInternal(flow, false);

                ClosePageInternal();
            }

            // The body page and its offset are restored even when there were no headings and
            // nothing was drawn.
            currentPage = tempCurrentPage;
            pageDefaults = tempPageDefaults;
            currentMarginTop = marginTop;
            documentSaved = isDocumentSaved;
        }

        #endregion

        /// <summary>
        /// Gets the available space for content currently on the page.
        /// The size of the available area is calculated without frame area.
        /// </summary>
        /// <returns>The size of available area on the page.</returns>
        public PdfSize GetAvailableSpace()
        {
            // Both sizes read currentPage, so this requires an open page.
            return new PdfSize(AvailableWidth, AvailableHeight);
        }

        /// <summary>
        /// Adds flow content to the bottom of current page in current location.
        /// Paging is supported.
        /// </summary>
        /// <param name="flowContent">The <see cref="Pdf.FlowDocument.PdfFlowContent"/> object which content should be added to the document.</param>
        public void AddContent(PdfFlowContent flowContent)
        {
            // Public content is tagged only when automatic tagging is enabled.
            AddContentInternal(flowContent, documentDefaults.EnableAutomaticTagging);
        }

        /// <summary>
        /// Draws one content object from currentMarginTop, carrying it onto new pages until
        /// LayoutContent reports it finished. createStructureElement is false for headers, footers
        /// and contents pages, which are tagged as artifacts or by CreateContentsPage.
        /// </summary>
        private void AddContentInternal(PdfFlowContent flowContent, bool createStructureElement)
        {
            if (flowContent == null)
            {
                throw new ArgumentNullException("flowContent");
            }

            if (currentPage == null)
            {
                // With no open page, one is appended; this is how the first page of the document
                // is created.
                AddNewPageInternal(pdfDocument.Pages.Count);
            }

            PdfFlowHeadingContent heading = flowContent as PdfFlowHeadingContent;

            if (heading != null)
            {
                // ParentHeading is set to the nearest earlier heading with a smaller level. It
                // stays null for a heading with no shallower predecessor, which then sits at the
                // outline root.
                for (int i = headingContentList.Count - 1; i >= 0; i--)
                {
                    if (headingContentList[i].Level < heading.Level)
                    {
                        heading.ParentHeading = headingContentList[i];
                        break;
                    }
                }

                // Added before numbering, which expects the heading at the end of the list. The
                // destination name comes from the list count: the first heading is HC1, the second
                // HC2.
                headingContentList.Add(heading);
                heading.HeadingDestinationName = "HC" + headingContentList.Count.ToString();

                if (heading.AutoNumber)
                {
                    AddHeadingInformationInternal(heading);
                }

                // Drawing happens on a copy, while the original stays in headingContentList and
                // receives the numbering and HeadingPage page.
                flowContent = new PdfFlowHeadingContent(heading);
            }

            if (createStructureElement)
            {
                flowContent.AddStructureElements(this.parentStructureElementForContent);
            }

            bool namedDestinationAdded = false;
            bool pageDestinationAdded = false;

            int getPageResult = 0;

            double contentHeight = 0;
            // bounds is filled by LayoutContent with three rectangles that DrawContent and the
            // draw events use as content, inner and outer bounds.
            PdfVisualRectangle[] bounds = { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };


            // Layout is reset once; the loop then calls LayoutContent on the same object page
            // after page until it returns 1.
            flowContent.ResetLayout();

            do
            {
                // With no height left, layout is skipped and -1 forces a new page.
                if (AvailableHeight > 0)
                {
                    // The result drives the loop: 1 means the rest is drawn here and the loop
                    // ends, 0 means part is drawn here and a new page follows, -1 means nothing is
                    // drawn and a new page follows.
                    getPageResult = flowContent.LayoutContent(pageDefaults.Margins.Left, currentMarginTop, AvailableWidth, AvailableHeight, bounds, ref contentHeight);
                }
                else
                {
                    getPageResult = -1;
                }

                if (getPageResult == 0 || getPageResult == 1)
                {
                    // create named destinations
                    if (!namedDestinationAdded)
                    {
                        // The destination is made once, on the first page where anything is drawn,
                        // so content split across pages links to its start; blank or whitespace
                        // names are skipped.
                        if (flowContent.DestinationName != null)
                        {
                            if (!String.IsNullOrEmpty(flowContent.DestinationName.Trim()))
                            {
                                namedDestinationAdded = true;

                                PdfPageDirectDestination destination = new PdfPageDirectDestination();
                                destination.Page = currentPage;
                                destination.ZoomMode = PdfDestinationZoomMode.XYZ;
                                destination.Left = 0;
                                // PDF coordinates grow upward, so the offset from the top becomes
                                // a y value: a 792-high page with the offset at 72 gives Top 720.
                                destination.Top = currentPage.Height - currentMarginTop;
                                destination.Zoom = 0;

                                PdfNamedDestination namedDestination = new PdfNamedDestination();
                                namedDestination.Name = flowContent.DestinationName;
                                namedDestination.Destination = destination;

                                pdfDocument.NamedDestinations.Add(namedDestination);
                            }
                        }
                    }

                    // create page destinations
                    if (!pageDestinationAdded)
                    {
                        if (heading != null)
                        {
                            pageDestinationAdded = true;
                            // HeadingPage is set on the recorded heading, not the drawn copy, so
                            // the contents page can find it.
                            heading.HeadingPage = currentPage;

                            PdfPageDirectDestination destination = new PdfPageDirectDestination();
                            destination.Page = currentPage;
                            destination.ZoomMode = PdfDestinationZoomMode.XYZ;
                            destination.Left = 0;
                            destination.Top = currentPage.Height - currentMarginTop;
                            destination.Zoom = 0;

                            PdfNamedDestination namedDestination = new PdfNamedDestination();
                            namedDestination.Name = heading.HeadingDestinationName;
                            namedDestination.Destination = destination;

                            pdfDocument.NamedDestinations.Add(namedDestination);
                        }
                    }

                    if (beforeDrawContent != null)
                    {
                        PdfFlowContentDrawEventArgs drawArgs = new PdfFlowContentDrawEventArgs(currentPage, flowContent);
                        // Before handlers get rectangles built from bounds, while after handlers
                        // get the bounds entries themselves.
                        drawArgs.ContentBounds = new PdfVisualRectangle(bounds[0]);
                        drawArgs.ContentInnerBounds = new PdfVisualRectangle(bounds[1]);
                        drawArgs.ContentOuterBounds = new PdfVisualRectangle(bounds[2]);

                        this.beforeDrawContent(this, drawArgs);
                    }

                    flowContent.DrawContent(currentPage.Graphics, pageDefaults.Margins.Left, currentMarginTop, AvailableWidth, AvailableHeight, bounds);

                    if (afterDrawContent != null)
                    {
                        PdfFlowContentDrawEventArgs drawArgs = new PdfFlowContentDrawEventArgs(currentPage, flowContent);
                        drawArgs.ContentBounds = bounds[0];
                        drawArgs.ContentInnerBounds = bounds[1];
                        drawArgs.ContentOuterBounds = bounds[2];

                        this.afterDrawContent(this, drawArgs);
                    }

                    // The next content starts right below what was drawn on this page.
                    currentMarginTop += contentHeight;
                }

                if ((getPageResult == -1) || (getPageResult == 0))
                {
                    ClosePageInternal();
                    // The new page goes right after the current one rather than at the end, so
                    // contents placed mid-document continues in place.
                    AddNewPageInternal(pdfDocument.Pages.IndexOf(currentPage) + 1);
                }
            }
            while (getPageResult != 1);
        }

        /// <summary>
        /// Closes currently opened page.
        /// </summary>
        public void CloseCurrentPage()
        {
            // currentPage is cleared even when the page was already closed, so the next AddContent
            // appends a fresh page.
            if (!documentSaved && currentPage != null)
            {
                ClosePageInternal();
            }

            currentPage = null;
        }

        /// <summary>
        /// Closes the current page, if any, and creates a new page.
        /// </summary>
        public void StartNewPage()
        {
            // An already closed page is not closed again; the new page is always appended at the
            // end.
            if (!documentSaved)
            {
                if (currentPage != null)
                {
                    ClosePageInternal();
                }
            }

            AddNewPageInternal(pdfDocument.Pages.Count);
        }

        /// <summary>
        /// Gets the underlying PdfFixedDocument for this PdfFlowDocument. This method has the potential of breaking the flow document and should be used when you understand
        /// how it will effect the PdfDocument.
        /// </summary>
        public PdfFixedDocument GetFixedDocument()
        {
            // The returned document is the one this object keeps filling, so pages or settings
            // changed on it affect later flow output.
            return pdfDocument;
        }

        /// <summary>
        /// This method calls the GenerateTableOfContents(PdfFlowDocumentTOCSettings tocSettings) with the default settings which is to generate the Document Outline,
        /// The Contents page and headers.
        /// </summary>
        public void GenerateTableOfContents()
        {
            GenerateTableOfContents(new PdfFlowDocumentTOCSettings());
        }

        /// <summary>
        /// Generates the Table of Contents which include generation of the Document Outline and Contents Page based on the specified settings
        /// </summary>
        /// <param name="tocSettings"></param>
        public void GenerateTableOfContents(PdfFlowDocumentTOCSettings tocSettings)
        {
            if (tocSettings == null)
            {
                throw new ArgumentNullException("tocSettings");
            }

            // Both steps read headingContentList, so headings added after this call appear in
            // neither.
            if (tocSettings.GenerateDocumentOutline)
            {
                CreateDocumentOutline(tocSettings);
            }

            if (tocSettings.GenerateContentsPage)
            {
                CreateContentsPage(tocSettings);
            }
        }

        /// <summary>
        /// Saves document into PDF stream.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> where PDF document will be written.</param>
        /// <param name="securityHandler">The <see cref="PdfSecurityHandler"/> for document encryption or null if document will be unprotected.</param>
        /// <param name="enableObjectCompression">Indicates either object streams will be enabled.</param>
        /// <remarks>
        /// This method saves document but does not closes stream. You need to close stream manually after call of this method.
        /// </remarks>
        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // An open page is closed first so PageCompleted fires and its content is compressed
            // before writing.
            if (!documentSaved && currentPage != null)
            {
                ClosePageInternal();
            }

            pdfDocument.Save(stream, securityHandler, enableObjectCompression);
        }
    }
}
