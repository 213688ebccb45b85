/*
 * Wraps a new or loaded PDF file as an editable document. InitDocument reads the catalog and
 * trailer into pages, outlines, form, actions, destinations, attachments, scripts and optional
 * content, limited by the document features; the properties write changes straight back into those
 * dictionaries. InsertFile and AppendFile copy pages, outlines, scripts, attachments and layer
 * order from a second file and rebind their targets to the shifted page positions. Save, or
 * BeginSave followed by EndSave, flushes the collections into catalog entries, prepares signatures
 * and encryption, writes the file, and then patches signature byte ranges and values into the
 * written stream.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using PdfNames = Mivoza.Pdf.Core.PdfNames;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Standards;
using Mivoza.Pdf.DigitalSignatures;


namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents fixed PDF document. Provides access to PDF document structure.
    /// </summary>
    public class PdfFixedDocument : PdfDocument
    {
        /// <summary>
        /// Creates PDF document with one page of letter size.
        /// </summary>
        public PdfFixedDocument()
        {
            //Create new, empty PDF file
            pdfFile = new PdfFile();

            // A new document has no feature set, so InitDocument falls back to a
            // PdfDocumentFeatures built with true, and totalPageCount stays 1.
            InitDocument(pdfFile);
        }

        /// <summary>
        /// Loads the document from stream. No password is required.
        /// </summary>
        /// <param name="stream">Stream that contains PDF document</param>
        public PdfFixedDocument(Stream stream)
            : this(stream, null, null)
        { }

        /// <summary>
        /// Loads without a password but with a feature set. When features are given, InitDocument
        /// builds only the enabled parts, and Save writes through SaveLoadedPages instead of a full
        /// save.
        /// </summary>
        public PdfFixedDocument(Stream stream, PdfDocumentFeatures documentFeatures)
            : this(stream, null, documentFeatures)
        { }

        /// <summary>
        /// Loads the document from stream with password specified.
        /// </summary>
        /// <param name="stream">Stream that contains PDF document</param>
        /// <param name="password">User or owner password</param>
        public PdfFixedDocument(Stream stream, string password)
            : this(stream, password, null)
        { }

        public PdfFixedDocument(Stream stream, string password, PdfDocumentFeatures documentFeatures)
        {
            pdfFile = new PdfFile(stream, password, documentFeatures);

            // docFeat has to be assigned before InitDocument runs, because InitDocument reads it
            // both to choose which parts to build and to take totalPageCount from the parser.
            docFeat = documentFeatures;

            InitDocument(pdfFile);
        }

        /// <summary>
        /// Appends by inserting at the current page count and outline count. For a document with 4
        /// pages and 2 top-level outline items, the new pages start at index 4 and the new outline
        /// items at index 2.
        /// </summary>
        public void AppendFile(Stream stream)
        {
            InsertFile(m_pages.Count, m_outline.Count, stream);
        }

        /// <summary>
        /// Allows to insert pages and outlines of another document into the current one.
        /// </summary>
        /// <param name="pageIndex">The index at which the appended pages should be inserted. To insert at the end, specify the total number of pages present in this document.</param>
        /// <param name="outlineIndex">The index at which the appended outlines should be inserted. To insert at the end, specify the total number of outlines present in this document.</param>
        /// <param name="stream">The input stream that contains the document to be inserted into this document.</param>
        public void InsertFile(int pageIndex, int outlineIndex, Stream stream)
        {
            // The source file is opened without a password or feature set. Each kind of content is
            // extracted from it separately and then inserted into this document's collections.
            PdfFile dataFile = new PdfFile(stream);

            PdfPage tmpPage = null;
            // ExtractPages takes an array of page numbers, so a one-slot array is reused to pull a
            // single page per call.
            int[] tmpPageNum = new int[1];
            int i;
            // Pages are inserted one at a time at pageIndex + i, which keeps source order. Three
            // source pages inserted at index 2 land at 2, 3 and 4 and push the former page 2 to
            // index 5. Every later step finds the inserted pages by this same offset.
            for (i = 0; i < dataFile.PageCount; i++)
            {
                //extract page
                tmpPageNum[0] = i;
                tmpPage = dataFile.ExtractPages(tmpPageNum, true)[0]; //last true = extract external resources refered to by this page too

                //now lets insert it into our file at the requested position
                m_pages.Insert((pageIndex + i), tmpPage);
            }

            //extract the outline of file
            PdfOutlineItemCollection outlines = dataFile.ExtractOutlines();
            //extract the named destinations of file
            PdfNamedDestinationCollection namedDestinations = dataFile.ExtractNamedDestinations(true);

            // The source's named destinations are used below to resolve names found in the
            // inserted links and outlines. Page-number entries are first rebound to the inserted
            // pages, so a name that resolves to them already points into this document.
            int m;
            for (m = 0; m < namedDestinations.Count; m++)
            {
                // Page-number destinations become direct destinations to the page shifted by the
                // insertion point. For example, source page 2 inserted at pageIndex 5 becomes page 7.
                PdfPageNumberDestination pndest = namedDestinations[m].Destination as PdfPageNumberDestination;
                // The shifted index has to name one of the pages inserted above, because m_pages
                // is indexed with it directly.
                if (pndest != null)
                    namedDestinations[m].Destination = new PdfPageDirectDestination(pndest.CosArray) { Page = m_pages[pndest.PageNumber + pageIndex] };
            }

            //go through pages and fix links and go to actions
            FixLinksAndGoToActions(this, pageIndex, dataFile.PageCount, namedDestinations);
            // Outlines are rewritten before they are inserted, so their page-number and named
            // targets already point at this document's page objects. The link fixing above works
            // on the annotations of pages that are already inserted.
            FixOutlines(this, pageIndex, outlines, namedDestinations);

            //add outline        
            int j;
            // Top-level outline items are inserted at outlineIndex + j in source order, and their
            // child items travel with them.
            for (j = 0; j < outlines.Count; j++)
            {
                m_outline.Insert((j + outlineIndex), outlines[j]);
            }

            //do the same with JavaScript fragments
            PdfJavaScriptBlockCollection scripts = dataFile.ExtractJavaScriptFragments();
            // l is the numeric suffix used to make clashing script and attachment names unique.
            int l;

            int k = 0;
            for (k = 0; k < scripts.Count; k++)
            {
                l = 0;
                // A name already used here gets "_0" appended, and each further clash appends the
                // next counter to the name that is already suffixed. A clashing "init" becomes
                // "init_0", then "init_0_1", then "init_0_1_2", until no script with that name
                // exists.
                if (m_scripts[scripts[k].Name] != null)
                {
                    scripts[k].Name = scripts[k].Name + "_" + l.ToString();

                    while (m_scripts[scripts[k].Name] != null)
                    {
                        l++;
                        scripts[k].Name = scripts[k].Name + "_" + l.ToString();
                    }
                }
                // The script is added under its final name, so a source script is kept even when
                // its original name collides.
                m_scripts.Add(scripts[k]);
            }
            //do the same with file attachments
            PdfDocumentFileAttachmentCollection attachments = dataFile.ExtractFileAttachments();

            int n = 0;
            for (n = 0; n < attachments.Count; n++)
            {
                l = 0;
                // Attachments use the same suffix scheme on Name.Value, so a clashing "a.txt"
                // becomes "a.txt_0", then "a.txt_0_1".
                if (m_fileAttachments[attachments[n].Name.Value] != null)
                {
                    attachments[n].Name.Value = attachments[n].Name.Value + "_" + l.ToString();

                    while (m_fileAttachments[attachments[n].Name.Value] != null)
                    {
                        l++;
                        attachments[n].Name.Value = attachments[n].Name.Value + "_" + l.ToString();
                    }
                }
                m_fileAttachments.Add(attachments[n]);
            }

            //handle opt. content groups
            if (m_optionalContentProperties != null)
            {
                // Optional content is merged only when both documents have optional content
                // properties. The source's default configuration /D and its /Order array are read
                // from the raw parser dictionary, not from a wrapper object.
                if (dataFile.Parser.OptionalContentProperties != null)
                {
                    PdfCosDictionary optDict = dataFile.Parser.OptionalContentProperties[PdfNames.D] as PdfCosDictionary;
                    if (optDict != null)
                    {
                        PdfCosArray orderArray = optDict[PdfNames.Order] as PdfCosArray;
                        if (orderArray != null)
                        {
                            // A throwaway root collects the resolved order tree. Its top-level
                            // children are then appended one by one to this document's display
                            // tree, and the dummy node itself is never added.
                            PdfOptionalContentDisplayTreeNode dummyNode = new PdfOptionalContentDisplayTreeNode("dummy");
                            ResolveOrderArray(dummyNode, orderArray);

                            int ii = 0;
                            while (ii < dummyNode.Nodes.Count)
                            {
                                m_optionalContentProperties.DisplayTree.Nodes.Add(dummyNode.Nodes[ii]);
                                ii++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Helper function when appending document using appendFile function.
        /// Adds group to dict. if not existing or alters display tree
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="orderArray"></param>
        private void ResolveOrderArray(PdfOptionalContentDisplayTreeNode parent, PdfCosArray orderArray)
        {
            //parent to add nodes to, could switch to if groups are nested
            PdfOptionalContentDisplayTreeNode thisParent = parent; //initialize

            int i;
            for (i = 0; i < orderArray.Length; i++)
            {
                // Each /Order entry is a reference to a group, a string label, or a nested array.
                // A reference is matched by comparing its object number with the original object
                // number of each group in this document's group list. Every match adds a node
                // under parent, and that node becomes thisParent.
                PdfCosIndirectReference cosRef = orderArray[i] as PdfCosIndirectReference;
                if (cosRef != null) //its a reference
                {
                    int f = 0;
                    while (f < m_optionalContentProperties.OptionalContentGroups.Count)
                    {
                        if ((m_optionalContentProperties.OptionalContentGroups[f].CosOptionalContentGroup as PdfCosDictionaryContainer).OriginalObjectNumber == cosRef.ObjectNumber)
                        {
                            thisParent = new PdfOptionalContentDisplayTreeNode(m_optionalContentProperties.OptionalContentGroups[f]);
                            parent.Nodes.Add(thisParent);
                        }

                        f++;
                    }
                }
                else
                {
                    // A label string adds a new node under parent, and that node becomes the
                    // target for a nested array that follows it.
                    PdfCosString cosString = orderArray[i] as PdfCosString;
                    if (cosString != null) //node label
                    { //add new node to display tree
                        thisParent = new PdfOptionalContentDisplayTreeNode(cosString.Value);
                        parent.Nodes.Add(thisParent);
                    }
                    else
                    {
                        // A nested array is resolved under the most recent node, so [A [B C]]
                        // gives A with children B and C. A nested array placed first is resolved
                        // under parent itself.
                        PdfCosArray cosArray = orderArray[i] as PdfCosArray;
                        if (cosArray != null) //recursively resolve display order tree nodes
                        { ResolveOrderArray(thisParent, cosArray); }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the annotations of the inserted range, pages pageNumber to pageNumber + pageCount
        /// - 1, and retargets link destinations and GoTo actions that came from the source file. A
        /// named destination is looked up in the source's collection and replaced by its
        /// destination; an unknown name leaves the link as it is. Page-number destinations become
        /// direct destinations to the shifted page.
        /// </summary>
        private void FixLinksAndGoToActions(PdfFixedDocument fixedDocument, int pageNumber, int pageCount, PdfNamedDestinationCollection namedDestination)
        {
            //loop throught pages of extraced document
            for (int i = 0; i < pageCount; i++)
            {
                PdfAnnotationCollection annots = m_pages[i + pageNumber].Annotations;
                int j = 0;
                while (j < annots.Count)
                {
                    PdfLinkAnnotation linkAnnot = annots[j] as PdfLinkAnnotation;

                    if (linkAnnot != null)
                    {
                        // The link's own Destination is handled first. Its GoTo action is examined
                        // only when the link has no Destination.
                        if (linkAnnot.Destination != null)
                        {
                            if (linkAnnot.Destination.Type == PdfDestinationType.NamedDestination)
                            {
                                PdfNamedDestination tn = namedDestination[((PdfNamedDestination)linkAnnot.Destination).Name];

                                if (tn != null)
                                { linkAnnot.Destination = tn.Destination; }
                            }

                            else if (linkAnnot.Destination.Type == PdfDestinationType.PageNumberDestination)
                            {
                                PdfPageNumberDestination pnd = linkAnnot.Destination as PdfPageNumberDestination;

                                // The destination array is copied entry by entry into a new array,
                                // so the new direct destination does not share its array object
                                // with the page-number destination.
                                PdfCosArray pndcopy = new PdfCosArray();
                                int k = 0;
                                while (k < pnd.CosArray.Length)
                                {
                                    pndcopy.Add(pnd.CosArray[k]);
                                    k++;
                                }
                                PdfPageDirectDestination pdd = null;
                                // The shifted page must exist in this document, or the destination
                                // becomes null. With pageNumber 5, source page 3 and 8 pages in
                                // total, index 8 is not below 8, so the link loses its target.
                                if (pageNumber + pnd.PageNumber < fixedDocument.Pages.Count)
                                {
                                    pdd = new PdfPageDirectDestination(pndcopy);
                                    pdd.Page = fixedDocument.Pages[(pageNumber + pnd.PageNumber)];
                                }

                                linkAnnot.Destination = pdd;
                            }
                        }

                        else if (linkAnnot.Action is PdfGoToAction)
                        {
                            PdfGoToAction gotoAction = linkAnnot.Action as PdfGoToAction;
                            if (gotoAction.Destination != null)
                            {

                                if (gotoAction.Destination.Type == PdfDestinationType.NamedDestination)
                                {
                                    PdfNamedDestination tn = namedDestination[((PdfNamedDestination)gotoAction.Destination).Name];

                                    if (tn != null)
                                    { gotoAction.Destination = tn.Destination; }
                                }

                                else if (gotoAction.Destination.Type == PdfDestinationType.PageNumberDestination)
                                {
                                    PdfPageNumberDestination pnd = gotoAction.Destination as PdfPageNumberDestination;

                                    PdfCosArray pndcopy = new PdfCosArray();
                                    int k = 0;
                                    while (k < pnd.CosArray.Length)
                                    {
                                        pndcopy.Add(pnd.CosArray[k]);
                                        k++;
                                    }
                                    // The same range rule as for link destinations applies: an
                                    // index at or past Pages.Count leaves the GoTo action with a
                                    // null destination.
                                    PdfPageDirectDestination pdd = null;
                                    if (pageNumber + pnd.PageNumber < fixedDocument.Pages.Count)
                                    {
                                        pdd = new PdfPageDirectDestination(pndcopy);
                                        pdd.Page = fixedDocument.Pages[(pageNumber + pnd.PageNumber)];
                                    }

                                    gotoAction.Destination = pdd;
                                }
                            }
                        }
                    }

                    j++;
                }
            }
        }

        /// <summary>
        /// Applies the same named and page-number rewriting to outline items and to their GoTo
        /// actions. It then recurses into each item's children, so the whole tree is rebound.
        /// </summary>
        void FixOutlines(PdfFixedDocument fixedDocument, int pageNumber, PdfOutlineItemCollection outline, PdfNamedDestinationCollection namedDestination)
        {
            for (int i = 0; i < outline.Count; i++)
            {
                if (outline[i].Destination != null)
                {
                    if (outline[i].Destination.Type == PdfDestinationType.NamedDestination)
                    {
                        PdfNamedDestination tn = namedDestination[((PdfNamedDestination)outline[i].Destination).Name];

                        if (tn != null)
                        { outline[i].Destination = tn.Destination; }
                    }

                    else if (outline[i].Destination.Type == PdfDestinationType.PageNumberDestination)
                    {
                        PdfPageNumberDestination pnd = outline[i].Destination as PdfPageNumberDestination;
                        PdfCosArray pndcopy = new PdfCosArray();

                        for (int j = 0; j < pnd.CosArray.Length; j++)
                        { pndcopy.Add(pnd.CosArray[j]); }

                        // The shifted index goes straight into Pages with no null fallback, so it
                        // must lie within Pages. For pageNumber 2 and source page 1, the item
                        // targets Pages[3].
                        PdfPageDirectDestination pdd = new PdfPageDirectDestination(pndcopy);
                        pdd.Page = fixedDocument.Pages[(pageNumber + pnd.PageNumber)];
                        outline[i].Destination = pdd;
                    }
                }
                else if (outline[i].Action is PdfGoToAction)
                {
                    PdfGoToAction gotoAction = outline[i].Action as PdfGoToAction;
                    if (gotoAction.Destination != null)
                    {
                        if (gotoAction.Destination.Type == PdfDestinationType.NamedDestination)
                        {
                            PdfNamedDestination tn = namedDestination[((PdfNamedDestination)gotoAction.Destination).Name];

                            if (tn != null)
                            {
                                gotoAction.Destination = tn.Destination;
                            }
                        }

                        else if (gotoAction.Destination.Type == PdfDestinationType.PageNumberDestination)
                        {
                            PdfPageNumberDestination pnd = gotoAction.Destination as PdfPageNumberDestination;
                            PdfCosArray pndcopy = new PdfCosArray();
                            for (int j = 0; j < pnd.CosArray.Length; j++)
                            {
                                pndcopy.Add(pnd.CosArray[j]);
                            }
                            PdfPageDirectDestination pdd = new PdfPageDirectDestination(pndcopy);

                            // The same direct indexing applies to GoTo actions on outline items.
                            pdd.Page = fixedDocument.Pages[(pageNumber + pnd.PageNumber)];

                            gotoAction.Destination = pdd;
                        }
                    }
                }

                // Recursion covers children at any depth, using the same page offset and the same
                // source name table.
                if (outline[i].Items.Count > 0)
                {
                    FixOutlines(fixedDocument, pageNumber, outline[i].Items, namedDestination);
                }
            }
        }

        /// <summary>
        /// Holds the writer returned by BeginSave. It is null until a BeginSave overload has run,
        /// and EndSave relies on it.
        /// </summary>
        internal PdfStreamingWriter StreamingWriter
        {
            get
            {
                return m_stream;
            }
        }

        /// <summary>
        /// Maps structure dictionaries to their element wrappers. InitDocument creates it empty, so
        /// each document starts with a fresh cache.
        /// </summary>
        internal Dictionary<PdfCosDictionary, PdfStructureElement> StructureElementCache
        {
            get
            {
                return m_structureElementCache;
            }
        }

        /// <summary>
        /// Gets or sets the pdf version.
        /// </summary>
        public PdfVersion PdfVersion
        {
            // The catalog /Version name takes precedence over the file header. When it is absent,
            // the parser's header version gets a slash prefix so that both sources match the same
            // names. A header of 1.7 with no catalog entry gives "/1.7" and Version17; an unlisted
            // value such as "/1.8" yields Unknown.
            get
            {
                PdfVersion version = PdfVersion.Unknown;

                string ver = m_catalogDictionary.GetKeyValueAsString(PdfNames.Version, "");
                if (ver == "")
                {
                    ver = "/" + pdfFile.Parser.FileVersion;
                }

                switch (ver)
                {
                    case "/1.0":
                        version = PdfVersion.Version10;
                        break;
                    case "/1.1":
                        version = PdfVersion.Version11;
                        break;
                    case "/1.2":
                        version = PdfVersion.Version12;
                        break;
                    case "/1.3":
                        version = PdfVersion.Version13;
                        break;
                    case "/1.4":
                        version = PdfVersion.Version14;
                        break;
                    case "/1.5":
                        version = PdfVersion.Version15;
                        break;
                    case "/1.6":
                        version = PdfVersion.Version16;
                        break;
                    case "/1.7":
                        version = PdfVersion.Version17;
                        break;
                    case "/2.0":
                        version = PdfVersion.Version20;
                        break;
                    default:
                        break;
                }

                return version;
            }
            set
            {
                // Unknown is rejected. Any other enum value not listed in the switch keeps the
                // "/1.4" start value. The result is stored as a catalog /Version name, which the
                // getter then reads ahead of the header.
                if (value == PdfVersion.Unknown) throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");

                string versionName = "/1.4";
                switch (value)
                {
                    case PdfVersion.Version10:
                        versionName = "/1.0";
                        break;
                    case PdfVersion.Version11:
                        versionName = "/1.1";
                        break;
                    case PdfVersion.Version12:
                        versionName = "/1.2";
                        break;
                    case PdfVersion.Version13:
                        versionName = "/1.3";
                        break;
                    case PdfVersion.Version14:
                        versionName = "/1.4";
                        break;
                    case PdfVersion.Version15:
                        versionName = "/1.5";
                        break;
                    case PdfVersion.Version16:
                        versionName = "/1.6";
                        break;
                    case PdfVersion.Version17:
                        versionName = "/1.7";
                        break;
                    case PdfVersion.Version20:
                        versionName = "/2.0";
                        break;
                }

                m_catalogDictionary[PdfNames.Version] = new PdfCosName(versionName);
            }
        }

        /// <summary>
        /// Returns the extension to PDF version which is currently applied to document.
        /// </summary>
        public PdfVersionExtension VersionExtension
        {
            get { return m_pdfVersionExtension; }
            set
            {
                // Only a change of reference does anything; assigning the same object again leaves
                // the catalog as it is.
                if (m_pdfVersionExtension != value)
                {
                    m_pdfVersionExtension = value;

                    if (m_pdfVersionExtension != null)
                    {
                        PdfCosDictionary extDict = m_catalogDictionary[PdfNames.Extensions] as PdfCosDictionary;
                        if (extDict == null)
                        {
                            extDict = new PdfCosDictionary();
                            m_catalogDictionary[PdfNames.Extensions] = extDict;
                        }

                        // An existing entry under the same developer ID is updated in place with
                        // the new level and base version, and keeps its other keys. A missing
                        // entry receives the extension's whole dictionary.
                        PdfCosDictionary exDict = extDict[m_pdfVersionExtension.ExtensionDeveloperID] as PdfCosDictionary;
                        if (exDict == null)
                        {
                            extDict[m_pdfVersionExtension.ExtensionDeveloperID] = m_pdfVersionExtension.ExtensionCosDictionary;
                        }
                        else
                        {
                            exDict[PdfNames.ExtensionLevel] = m_pdfVersionExtension.ExtensionCosDictionary[PdfNames.ExtensionLevel];
                            exDict[PdfNames.BaseVersion] = m_pdfVersionExtension.ExtensionCosDictionary[PdfNames.BaseVersion];
                        }
                    }
                    else
                    {
                        // Clearing the extension touches only the ADBE entry. It removes that
                        // entry's level and base version, and leaves both the /Extensions
                        // dictionary and the ADBE dictionary in the catalog.
                        PdfCosDictionary extDict = m_catalogDictionary[PdfNames.Extensions] as PdfCosDictionary;
                        if (extDict != null)
                        {
                            PdfCosDictionary exDict = extDict[PdfNames.ADBE] as PdfCosDictionary;
                            if (exDict != null)
                            {
                                exDict[PdfNames.ExtensionLevel] = null;
                                exDict[PdfNames.BaseVersion] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provides access to pages collection.
        /// </summary>
        public PdfPageCollection Pages
        {
            // Null when the features disable pages; otherwise built during InitDocument.
            get { return m_pages; }
        }

        /// <summary>
        /// Returns collection of outline items.
        /// </summary>
        public PdfOutlineItemCollection Outline
        {
            // Null when the features disable the document outline; otherwise built by
            // InitOutlines.
            get { return m_outline; }
        }

        /// <summary>
        /// Returns interactive form.
        /// </summary>
        public PdfForm Form
        { get { return m_form; } }

        /// <summary>
        /// Returns collection of named destinations.
        /// </summary>
        public PdfNamedDestinationCollection NamedDestinations
        {
            get
            {
                // Null when named destinations are disabled in the features; otherwise built by
                // ResolveNamedDestinations.
                return m_namedDestinations;
            }
        }

        /// <summary>
        /// Provides access to collection of JavaScript blocks.
        /// </summary>
        public PdfJavaScriptBlockCollection JavaScriptBlocks
        {
            get
            {
                return m_scripts;
            }
        }

        /// <summary>
        /// Provides access to collection of file attachments.
        /// </summary>
        public PdfDocumentFileAttachmentCollection FileAttachments
        {
            get
            {
                return m_fileAttachments;
            }
        }

        /// <summary>
        /// Provides access to colleciton of output intents.
        /// </summary>
        public PdfOutputIntentCollection OutputIntents
        {
            get
            {
                return m_outputIntents;
            }

            set
            {
                // The catalog /OutputIntents entry is set to the collection's CosArray, and a null
                // value removes the entry.
                m_outputIntents = value;

                if (m_outputIntents != null)
                {
                    pdfFile.PdfCatalog[PdfNames.OutputIntents] = m_outputIntents.CosArray;
                }
                else
                {
                    pdfFile.PdfCatalog[PdfNames.OutputIntents] = null;
                }
            }
        }

        /// <summary>
        /// Provides access to collection of page labeling ranges.
        /// </summary>
        public PdfPageLabelingRangeCollection PageLabelingRanges
        {
            get
            {
                // InitPageLabels runs on every InitDocument call, so this collection exists even
                // for files without page labels.
                return m_pageLabelingRangeCollection;
            }
        }

        /// <summary>
        /// Gets or sets object that provides access to optional content properties of document.
        /// </summary>
        public PdfOptionalContentProperties OptionalContentProperties
        {
            get
            {
                return m_optionalContentProperties;
            }

            set
            {
                // Assigning properties swaps the catalog /OCProperties entry. At save time,
                // WriteOptionalContentGroups still removes that entry when the new object holds no
                // groups.
                m_optionalContentProperties = value;

                if (m_optionalContentProperties != null)
                {
                    pdfFile.PdfCatalog[PdfNames.OCProperties] = m_optionalContentProperties.CosDictionary;
                }
                else
                {
                    pdfFile.PdfCatalog[PdfNames.OCProperties] = null;
                }
            }
        }

        public PdfXmpMetadata XmpMetadata
        {
            get
            {
                return m_xmpMetadata;
            }

            set
            {
                // The catalog /Metadata entry follows this property. Setting DocumentInformation
                // to null also removes that catalog entry, and at save CopyMetadata syncs this
                // object from the document information.
                m_xmpMetadata = value;

                if (m_xmpMetadata != null)
                {
                    pdfFile.PdfCatalog[PdfNames.Metadata] = m_xmpMetadata.CosDictionary;
                }
                else
                {
                    pdfFile.PdfCatalog[PdfNames.Metadata] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets PdfAction that should be performed when PDF document is opened.
        /// </summary>
        public PdfAction OpenAction
        {
            get
            {
                return m_openAction;
            }
            set
            {
                // The action's CosAction is stored under /OpenAction. InitActions reads it back
                // only when that entry is a dictionary.
                m_openAction = value;

                if (m_openAction != null)
                {
                    m_catalogDictionary[PdfNames.OpenAction] = m_openAction.CosAction;
                }
                else
                {
                    m_catalogDictionary[PdfNames.OpenAction] = null;
                }
            }
        }


        /// <summary>
        /// Gets or sets JavaScript action, which is to be performed before the document has been closed.
        /// </summary>
        public PdfJavaScriptAction BeforeCloseAction
        {

            get
            {
                return m_beforeCloseAction;
            }
            set
            {
                // Each document-level JavaScript action goes through SetAdditionalAction under its
                // own /AA trigger key: WC here, and WS, DS, WP and DP in the properties below.
                m_beforeCloseAction = value;
                SetAdditionalAction(PdfNames.WC, m_beforeCloseAction);
            }
        }

        /// <summary>
        /// Gets or sets JavaScript action, which is to be performed before the document has been saved.
        /// </summary>
        public PdfJavaScriptAction BeforeSaveAction
        {

            get
            {
                return m_beforeSaveAction;
            }
            set
            {
                m_beforeSaveAction = value;
                SetAdditionalAction(PdfNames.WS, m_beforeSaveAction);
            }
        }

        /// <summary>
        /// Gets or sets JavaScript action, which is to be performed after the document has been saved.
        /// </summary>
        public PdfJavaScriptAction AfterSaveAction
        {

            get
            {
                return m_afterSaveAction;
            }
            set
            {
                m_afterSaveAction = value;
                SetAdditionalAction(PdfNames.DS, m_afterSaveAction);
            }
        }

        /// <summary>
        /// Gets or sets JavaScript action, which is to be performed before the document has been printed.
        /// </summary>
        public PdfJavaScriptAction BeforePrintAction
        {

            get
            {
                return m_beforePrintAction;
            }
            set
            {
                m_beforePrintAction = value;
                SetAdditionalAction(PdfNames.WP, m_beforePrintAction);
            }
        }

        /// <summary>
        /// Gets or sets JavaScript action, which is to be performed after the document has been printed.
        /// </summary>
        public PdfJavaScriptAction AfterPrintAction
        {

            get
            {
                return m_afterPrintAction;
            }
            set
            {
                m_afterPrintAction = value;
                SetAdditionalAction(PdfNames.DP, m_afterPrintAction);
            }
        }

        /// <summary>
        /// Gets or sets document information dictionary.
        /// </summary>
        public PdfDocumentInformation DocumentInformation
        {
            get
            {
                return m_documentInformation;
            }

            set
            {
                // Only a new reference is written. A null value removes /Info from the trailer and
                // also /Metadata from the catalog.
                if (m_documentInformation != value)
                {
                    m_documentInformation = value;

                    if (m_documentInformation != null)
                    {
                        m_trailerDictionary[PdfNames.Info] = m_documentInformation.CosObject;
                    }
                    else
                    {
                        m_trailerDictionary[PdfNames.Info] = null;
                        m_catalogDictionary[PdfNames.Metadata] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets viewer preferences.
        /// </summary>
        public PdfViewerPreferences ViewerPreferences
        {
            get
            {
                return m_viewerPreferences;
            }

            set
            {
                // The catalog entry is replaced only when the reference changes, and a null value
                // removes /ViewerPreferences.
                if (m_viewerPreferences != value)
                {
                    m_viewerPreferences = value;

                    if (m_viewerPreferences != null)
                    {
                        m_catalogDictionary[PdfNames.ViewerPreferences] = m_viewerPreferences.CosDictionary;
                    }
                    else
                    {
                        m_catalogDictionary[PdfNames.ViewerPreferences] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets PDF file open display mode.
        /// </summary>
        public PdfDisplayMode DisplayMode
        {
            get
            {
                PdfDisplayMode pdm = PdfDisplayMode.UseNone;

                // A missing /PageMode reads as "/UseNone", and any name not listed here also falls
                // back to UseNone.
                string s = m_catalogDictionary.GetKeyValueAsString(PdfNames.PageMode, "/UseNone");

                if (s == "/UseNone")
                {
                    pdm = PdfDisplayMode.UseNone;
                }
                else if (s == "/UseOutlines")
                {
                    pdm = PdfDisplayMode.UseOutlines;
                }
                else if (s == "/UseThumbs")
                {
                    pdm = PdfDisplayMode.UseThumbs;
                }
                else if (s == "/FullScreen")
                {
                    pdm = PdfDisplayMode.FullScreen;
                }
                else if (s == "/UseOC")
                {
                    pdm = PdfDisplayMode.UseOC;
                }
                else if (s == "/UseAttachments")
                {
                    pdm = PdfDisplayMode.UseAttachments;
                }

                return pdm;
            }

            set
            {
                // The enum name is written with a leading slash, so UseOutlines becomes
                // "/UseOutlines". Because the current value is compared first, setting UseNone on
                // a catalog without /PageMode adds no entry.
                if (DisplayMode != value)
                {
                    m_catalogDictionary[PdfNames.PageMode] = new PdfCosName("/" + value.ToString());
                }

            }
        }

        /// <summary>
        /// Gets or sets pages layout.
        /// </summary>
        public PdfPageLayout PageLayout
        {
            get
            {
                PdfPageLayout pageLayout = PdfPageLayout.SinglePage;

                // A missing /PageLayout reads as "/SinglePage", and unrecognised names also map to
                // SinglePage.
                string s = m_catalogDictionary.GetKeyValueAsString(PdfNames.PageLayout, "/SinglePage");

                if (s == "/SinglePage")
                {
                    pageLayout = PdfPageLayout.SinglePage;
                }
                else if (s == "/OneColumn")
                {
                    pageLayout = PdfPageLayout.OneColumn;
                }
                else if (s == "/TwoColumnLeft")
                {
                    pageLayout = PdfPageLayout.TwoColumnLeft;
                }
                else if (s == "/TwoColumnRight")
                {
                    pageLayout = PdfPageLayout.TwoColumnRight;
                }
                else if (s == "/TwoPageLeft")
                {
                    pageLayout = PdfPageLayout.TwoPageLeft;
                }
                else if (s == "/TwoPageRight")
                {
                    pageLayout = PdfPageLayout.TwoPageRight;
                }

                return pageLayout;
            }

            set
            {
                // Written as "/" plus the enum name, and only when it differs from the value read
                // back. Setting SinglePage on a catalog without the entry leaves it absent.
                if (PageLayout != value)
                {
                    m_catalogDictionary[PdfNames.PageLayout] = new PdfCosName("/" + value.ToString());
                }

            }

        }

        /// <summary>
        /// Gets or sets structure tree
        /// </summary>
        public PdfStructureTree StructureTree
        {
            get
            {
                return m_structTreeRoot;
            }
            set
            {
                // A new tree is linked into the catalog and gets this document as its owner. Save
                // later calls BuildParentTree on it.
                m_structTreeRoot = value;

                if (m_structTreeRoot != null)
                {
                    m_catalogDictionary[PdfNames.StructTreeRoot] = m_structTreeRoot.CosDictionary;
                    m_structTreeRoot.OwnerDocument = this;
                }
                else
                {
                    m_catalogDictionary[PdfNames.StructTreeRoot] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets PdfMarkInformation. If null - no logical structure information is present.
        /// </summary>
        public PdfMarkInformation MarkInformation
        {
            get
            {
                return m_markInformation;
            }
            set
            {
                // A null value removes /MarkInfo, and a non-null one stores the object's
                // MarkInfoDictionary.
                m_markInformation = value;

                if (m_markInformation != null)
                {
                    m_catalogDictionary[PdfNames.MarkInfo] = m_markInformation.MarkInfoDictionary;
                }
                else
                {
                    m_catalogDictionary[PdfNames.MarkInfo] = null;
                }
            }
        }

        /// <summary>
        /// Keeps the catalog /AA dictionary in step with one trigger. A non-null action creates /AA
        /// on demand and stores its CosAction under the trigger. A null action removes the trigger
        /// and drops /AA once it has no keys left, so clearing all five actions leaves no empty /AA
        /// behind.
        /// </summary>
        private void SetAdditionalAction(PdfCosName trigger, PdfAction action)
        {
            PdfCosDictionary aaDict;

            if (action != null)
            {
                aaDict = m_catalogDictionary[PdfNames.AA] as PdfCosDictionary;

                if (aaDict == null)
                {
                    aaDict = new PdfCosDictionary();
                    m_catalogDictionary[PdfNames.AA] = aaDict;
                }

                aaDict[trigger] = action.CosAction;
            }

            else
            {
                aaDict = m_catalogDictionary[PdfNames.AA] as PdfCosDictionary;
                if (aaDict != null)
                {
                    aaDict[trigger] = null;
                    if (aaDict.Count == 0)
                    {
                        m_catalogDictionary[PdfNames.AA] = null;
                    }
                }
            }

        }

        /// <summary>
        /// Calls RemovePageCos on every page. Save and EndSave run it after all catalog-level
        /// writes and before signatures are prepared and objects are written.
        /// </summary>
        internal void RemoveReferenceToPageDictionary()
        {
            if (m_pages != null)
            {
                int i = 0;
                while (i < Pages.Count)
                {
                    Pages[i].RemovePageCos();
                    i++;
                }
            }
        }

        /// <summary>
        /// Merges the default resources of the form fields into the form resources.
        /// </summary>
        private void MergeFormResources()
        {
            // Merges the /DR of each dictionary listed directly in the form's /Fields into the
            // form-level /DR through AssemblyOptions.MergeResources, then writes the result back.
            // Each field's /Parent is cleared first, and its IsModified flag is saved and restored
            // so that this change alone does not mark the field as modified.
            if (Form != null)
            {
                PdfCosDictionary drDict = m_form.CosObject[PdfNames.DR] as PdfCosDictionary;
                if (Form != null)
                {

                    PdfCosArray fieldsArray = m_form.CosObject[PdfNames.Fields] as PdfCosArray;

                    if (fieldsArray != null)
                    {
                        int i = 0;
                        while (i < fieldsArray.Length)
                        {
                            PdfCosDictionary fieldDict = fieldsArray[i] as PdfCosDictionary;
                            if (fieldDict != null)
                            {
                                bool jc = fieldDict.IsModified;

                                fieldDict[PdfNames.Parent] = null;

                                fieldDict.IsModified = jc;

                                PdfCosDictionary fieldDr = fieldDict[PdfNames.DR] as PdfCosDictionary;
                                if (fieldDr != null)
                                {
                                    drDict = AssemblyOptions.MergeResources(drDict, fieldDr);
                                }
                            }
                            i++;
                        }
                    }

                    // The result is stored even when no field had resources, and in that case it
                    // is the form's original /DR value.
                    m_form.CosObject[PdfNames.DR] = drDict;
                }
            }
        }

        /// <summary>
        /// Saves the document to the specified stream.
        /// </summary>
        /// <param name="stream">Stream that document will be saved to.</param>
        /// <param name="securityHandler">Defines settings for encryption (user and owner passwords, permissions).</param>
        /// <param name="enableObjectCompression">Indicates whether objects are compressed.</param>
        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // Order matters here. The structure parent tree is built first, then each collection
            // is flushed into its catalog entry and metadata is synced. Signature dictionaries are
            // prepared and encryption is set up with the document id before any object is written.
            // Pending font subsets are written just before the file itself.
            if (m_structTreeRoot != null)
            {
                m_structTreeRoot.BuildParentTree();
            }

            MergeFormResources();

            RemoveSourceEntriesAndOutlinesIfNoOutlineItemsArePresent();

            //write page labeling ranges
            WritePageLabelingRanges();

            //write document scripts
            WriteDocumentScripts();

            //write document named destination
            WriteNamedDestinationDictionary();

            //write document file attachments
            UpdateFileAttachments();

            //write optional content groups
            WriteOptionalContentGroups();

            CopyMetadata();

            RemoveReferenceToPageDictionary();

            WriteSharedDictEntriesForSigCreation();

            // The handler receives this document's id before InitializeEncryption, and the same id
            // is passed to the file writer below.
            if (securityHandler != null)
            {
                securityHandler.DocumentId = id;
                securityHandler.InitializeEncryption();
            }

            WritePendingFontSubsets();

            //save document
            if (docFeat == null)
            {
                // Without a feature set the whole file is written. A feature-limited document
                // writes only its loaded pages, using the total page count taken from the parser.
                pdfFile.Save(stream, id, securityHandler, enableObjectCompression);
            }
            else //save only loaded pages
            {
                pdfFile.SaveLoadedPages(stream, id, securityHandler, totalPageCount);
            }

            // Signatures are resolved only after the file bytes exist, because the byte ranges and
            // the signature value are patched into the written stream at their recorded offsets.
            ResolveSignatures(stream);
        }

        /// <summary>
        /// Begins a streaming save operation.
        /// </summary>
        /// <param name="stream">Stream that document will be saved to.</param>
        public void BeginSave(Stream stream)
        {
            // A streaming save with no encryption.
            BeginSave(stream, (PdfSecurityHandler)null);
        }

        /// <summary>
        /// Begins a streaming save operation, encrypts document using specified security settings.
        /// </summary>
        /// <param name="stream">Stream that document will be saved to.</param>
        /// <param name="securityHandler">Defines settings for encryption (user and owner passwords, permissions).</param>
        public void BeginSave(Stream stream, PdfSecurityHandler securityHandler)
        {
            // Encryption is initialized with the document id before pdfFile.BeginSave creates the
            // streaming writer.
            if (securityHandler != null)
            {
                securityHandler.DocumentId = id;
                securityHandler.InitializeEncryption();
            }

            m_stream = pdfFile.BeginSave(stream, securityHandler, totalPageCount);
        }

        /// <summary>
        /// Begins a standards-based streaming save operation.
        /// </summary>
        /// <param name="stream">Stream that document will be saved to.</param>
        /// <param name="standardFormatter">Specifies standard to use by streaming save operation.</param>
        public void BeginSave(Stream stream, PdfStandardFormatter standardFormatter)
        {

            // This overload never encrypts. The formatter is attached to the writer so that
            // EndSave can validate the document and write conformance metadata.
            m_stream = pdfFile.BeginSave(stream, null, totalPageCount);

            m_stream.standardFormatter = standardFormatter;
        }

        /// <summary>
        /// Finishes streaming save operation, has to be called when streaming operation is over.
        /// </summary>
        public void EndSave()
        {
            // Needs a preceding BeginSave, since m_stream supplies the formatter, the pending font
            // resources and the output stream. The catalog flush steps run in the same order as in
            // Save, and font subsets are then finished for the resources the writer collected.
            MergeFormResources();
            RemoveSourceEntriesAndOutlinesIfNoOutlineItemsArePresent();
            WritePageLabelingRanges();
            WriteDocumentScripts();
            WriteNamedDestinationDictionary();
            UpdateFileAttachments();
            WriteOptionalContentGroups();

            // With a formatter, WriteConformanceMetadata runs twice: once before metadata is copied, and
            // again after ValidateDocument has prepared the document.
            if (m_stream.standardFormatter != null) { m_stream.standardFormatter.WriteConformanceMetadata(this); }

            CopyMetadata();
            RemoveReferenceToPageDictionary();
            WriteSharedDictEntriesForSigCreation();
            WritePendingFontSubsets();
            AssemblyOptions.FinishFontSubsets(m_stream.pendingFontResources, new Dictionary<PdfCosDictionary, PdfCosDictionary>());

            if (m_stream.standardFormatter != null)
            {
                m_stream.standardFormatter.ValidateDocument(this, true);
                m_stream.standardFormatter.WriteConformanceMetadata(this);
            }

            //save document

            pdfFile.FinishSave(m_stream, id);

            // Signatures are patched into the writer's realTrueStream, the stream that actually
            // received the file bytes.
            ResolveSignatures(m_stream.realTrueStream);
        }

        /// <summary>
        /// Writes the font subsets that are still pending into the fonts of every page and of its
        /// annotations' appearances, so that the font data is complete when the objects are written.
        /// </summary>
        internal void WritePendingFontSubsets()
        {
            // Does nothing when pages are disabled and m_pages is null.
            if (m_pages != null)
            {
                for (int i = 0; i < m_pages.Count; i++)
                {
                    m_pages[i].WriteFontSubsets();
                }
            }
        }

        /// <summary>
        /// Returns total count of cos objects that are in cache.
        /// </summary>
        /// <returns></returns>
        public int GetCosObjectCount()
        {
            // Counts cache slots, one per cross-reference entry, including slots whose entry was
            // null. Returns 0 when no cache was built.
            int ret = 0;

            if (cosCache != null)
            {
                ret = cosCache.Length;
            }

            return ret;
        }

        /// <summary>
        /// Provides direct access to file objects.
        /// </summary>
        /// <param name="objectNumber"></param>
        /// <param name="loadStreamContent">Indicates whether to load whole stream content or only positions. Ignored if CosObject is not a stream.</param>
        /// <returns>CosObject found at specified object number, null if cos object is not found.</returns>
        public PdfCosObject GetCosObjectByNumber(uint objectNumber, bool loadStreamContent = true)
        {
            PdfCosObject cosObj = null;

            // Numbers at or beyond the cache length return null even if the file could resolve
            // them; with 120 slots, object 120 is not looked up. A cached object is fetched from
            // the file instead when its slot is empty, or when it is a stream whose content is
            // still pending and loadStreamContent is true.
            if ((cosCache != null) && (objectNumber < cosCache.Length))
            {
                cosObj = cosCache[(int)objectNumber];

                PdfCosStream cosStream = cosObj as PdfCosStream;

                if ((cosObj == null) || ((cosStream != null) && cosStream.IsContentPending && loadStreamContent))
                {
                    cosObj = pdfFile.GetCosObjectByNumber(objectNumber, loadStreamContent);
                }
            }

            return cosObj;
        }

        /// <summary>
        /// Adds /DR and /SigFlags dictionaries to shared dictionary if not existing
        /// </summary>
        private void WriteSharedDictEntriesForSigCreation()
        {
            // Does nothing without a form. For each signature field holding a PdfDigitalSignature,
            // /SigFlags 3 is added to the form dictionary only if absent, so an existing value is
            // kept. The field and signature dictionaries are prepared only when the signature has
            // a certificate or is a document timestamp.
            if (m_form == null)
            {
                return;
            }

            int formFieldIndex = 0;
            while (formFieldIndex < m_form.Fields.Count)
            {
                PdfSignatureField signatureField = m_form.Fields[formFieldIndex] as PdfSignatureField;
                if (signatureField != null && signatureField.Signature != null)
                {
                    PdfDigitalSignature digitalSignature = signatureField.Signature as PdfDigitalSignature;
                    if (digitalSignature != null)
                    {
                        if (m_form.CosObject[PdfNames.SigFlags] == null)
                        {
                            m_form.CosObject[PdfNames.SigFlags] = new PdfCosNumber(3);
                        }
                        
                        if ((digitalSignature.Certificate != null) || (signatureField.Signature is PdfDocumentTimeStamp))
                        {
                            digitalSignature.PrepareSignatureField();
                            digitalSignature.PrepareSignatureDictionary();
                        }
                    }
                }

                formFieldIndex++;
            }
        }

        /// <summary>
        /// Signs documents with signature fields that have empty (by-pass) signatures, should be executed after any other manipulation concerning the signatures has been done
        /// </summary>
        private void ResolveSignatures(Stream stream)
        {
            if (m_form == null)
            {
                return;
            }

            // The stream position on entry marks the end of the written file. It sets the length
            // of the second byte range for every signature.
            long streamPosOrig = stream.Position;

            for (int i = 0; i < m_form.Fields.Count; i++)
            {
                PdfSignatureField signatureField = m_form.Fields[i] as PdfSignatureField;

                if (signatureField != null)
                {
                    if (signatureField.Signature != null)
                    {
                        PdfBaseDigitalSignature signature = signatureField.Signature;

                        long signatureOffset = signature.ByteRange1;
                        long signatureEnd = signature.ByteRange2;
                        // The second range runs from the end of the signature value to the end of
                        // the file. With the stream at 100000, ByteRange1 5000 and ByteRange2
                        // 21386, the text is "[0 5000 21386 78614]", which covers bytes 0 to 4999
                        // and 21386 to 99999.
                        long byteRangeLength = streamPosOrig - signatureEnd;


                        long byteRangeStreamPos = signature.ByteRange0;

                        if (signatureOffset > 0) //test if offset is bigger then zero because info is prewritten to filestream
                        {
                            string byteRange = string.Format(CultureInfo.InvariantCulture, "[0 {0} {1} {2}]", signatureOffset, signatureEnd, byteRangeLength);

                            //make sure that byteRange string is at least 34 chars long because of padding
                            if (byteRange.Length < 34)
                                byteRange = byteRange.PadRight(34, ' ');

                            // The byte range text overwrites the reserved slot in place at
                            // ByteRange0. Shorter text is padded with spaces so that the
                            // whole 34-character slot is rewritten.
                            stream.Seek(byteRangeStreamPos, SeekOrigin.Begin);
                            byte[] binfleInByteArr = System.Text.Encoding.ASCII.GetBytes(byteRange);
                            stream.Write(binfleInByteArr, 0, binfleInByteArr.Length);
                        }

                        bool computeSignature = false;


                        PdfCmsDigitalSignature cms = signatureField.Signature as PdfCmsDigitalSignature;
                        if (cms != null)
                        {
                            if (cms.OnComputeSignature != null)
                            {
                                computeSignature = true;
                            }
                        }

                        // A signature is skipped after its byte range is written when it is a
                        // PdfComputedDigitalSignature, has no certificate, or has a certificate
                        // without a private key and no OnComputeSignature handler. Document
                        // timestamps and custom signatures are signed regardless.
                        if ((signature is PdfComputedDigitalSignature) || (signature.Certificate == null || (!signature.Certificate.HasPrivateKey && !computeSignature)))
                        {
                            if ((!(signatureField.Signature is PdfDocumentTimeStamp)) && (!(signatureField.Signature is PdfCustomDigitalSignature)))
                            {
                                continue;
                            }
                        }


                        // The signer reads only the two byte ranges of the written stream, which
                        // leaves out the placeholder being filled.
                        PdfByteRangeStream cosIF = new PdfByteRangeStream(stream, new long[] { 0, signatureOffset, signatureEnd, byteRangeLength });

                        byte[] fsigned = signature.GetSignatureBytes(new PdfSignerInfo(cosIF));

                        if (fsigned != null)
                        {
                            //pad to the reserved signature size
                            if (fsigned.Length < signature.GetSignatureReserveSize())
                            {
                                // The value is zero-padded to the reserved size so that the hex
                                // text fills the whole placeholder. Each byte becomes two hex
                                // digits, so a reserve size of 8192 writes 16384 characters.
                                byte[] newBuffer = new byte[signature.GetSignatureReserveSize()];
                                Array.Copy(fsigned, newBuffer, fsigned.Length);
                                fsigned = newBuffer;
                            }

                            // The hex text is written as ASCII at signatureOffset, over the
                            // reserved placeholder.
                            string cmsStr = QueueOptions.ToHexString(fsigned);
                            long pos = stream.Seek(signatureOffset, SeekOrigin.Begin);
                            byte[] binfleInByteArr = System.Text.Encoding.ASCII.GetBytes(cmsStr);
                            stream.Write(binfleInByteArr, 0, binfleInByteArr.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Certifies the document using the specified signature field.
        /// </summary>
        /// <param name="signatureField">Certification signature field</param>
        /// <param name="allowedChanges">Defines the allowed changes for the document</param>
        public void CertifyDocument(PdfSignatureField signatureField, PdfDigitalSignatureAllowedChanges allowedChanges)
        {
            // The field must carry a signature. That signature is cast to PdfDigitalSignature to
            // prepare its DocMDP reference for the allowed changes, and its dictionary is then
            // placed under /Perms /DocMDP in the catalog, with /Perms created if absent.
            // InitDocument removes any loaded /Perms, so certification is set through this method.
            if (signatureField.Signature == null)
            {
                throw new ArgumentException("The signature field does not include a valid signature.");
            }

            PdfDigitalSignature signature = signatureField.Signature as PdfDigitalSignature;

            signature.PrepareDocMDPReferenceIfNecessary(allowedChanges);

            PdfCosDictionary permDict = pdfFile.PdfCatalog[PdfNames.Perms] as PdfCosDictionary;
            if (permDict == null)
            {
                permDict = new PdfCosDictionary();
                pdfFile.PdfCatalog[PdfNames.Perms] = permDict;
            }

            permDict[PdfNames.DocMDP] = signatureField.Signature.CosDictionary;
        }

        #region InitDocument
        /// <summary>
        /// Builds every wrapper from the catalog in dependency order. Pages come first, because
        /// outlines, form fields, annotations, named destinations and optional content all bind to
        /// page objects. The catalog's modified flag is cleared near the end so that loading alone
        /// does not count as an edit, and cosCache then takes a snapshot of the parser's
        /// cross-reference objects.
        /// </summary>
        protected override void InitDocument(PdfFile file)
        {
            base.InitDocument(file);

            securityHandler = file.SecurityHandler;

            m_structureElementCache = new Dictionary<PdfCosDictionary, PdfStructureElement>();

            PdfDocumentFeatures features = docFeat ?? new PdfDocumentFeatures(true);

            // Any /Perms entry from the loaded file is removed from the catalog before anything
            // else is read.
            file.PdfCatalog[PdfNames.Perms] = null;

            if (features.EnablePages)
            {
                this.m_pages = new PdfPageCollection(this, features.EnablePageGraphics, features.EnablePageAnnotations, features.EnableDocumentFormFields);
            }

            ResolveExtensions();

            if (features.EnableDocumentOutline)
            {
                InitOutlines();
            }
            if (features.EnablePages)
            {
                if (features.EnableDocumentFormFields)
                {
                    ReInitForm(file.PdfCatalog);
                }
            }
            if (features.EnablePages)
            {
                if (features.EnablePageAnnotations)
                {
                    ResolvePageAnnotations();
                }
            }
            if (features.EnableDocumentFileAttachments)
            {
                ResolveFileAttachments();
            }
            if (features.EnableDocumentNamedDestinations)
            {
                ResolveNamedDestinations();
            }
            if (features.EnableDocumentJavaScriptBlocks)
            {
                ResolveJavaScriptBlocks();
            }

            // These steps run whatever the features say, so page labels, actions, output intents,
            // optional content and document information are always read.
            InitPageLabels();
            InitActions();
            ResolveOutputIntents();
            ResolveOptionalContentProperties();
            ResolveDocumentInformation();

            // A tagged file keeps its mark information and structure tree.
            PdfCosDictionary markInfoDict = m_catalogDictionary[PdfNames.MarkInfo] as PdfCosDictionary;
            if (markInfoDict != null)
            {
                m_markInformation = new PdfMarkInformation(markInfoDict);
            }
            PdfCosDictionary structTreeDict = m_catalogDictionary[PdfNames.StructTreeRoot] as PdfCosDictionary;
            if (structTreeDict != null)
            {
                m_structTreeRoot = new PdfStructureTree(structTreeDict, this);
                m_structTreeRoot.OwnerDocument = this;
                // New marked content on a loaded page takes the MCIDs after those its parent tree
                // entry already holds, so the two never share an identifier.
                for (int i = 0; m_pages != null && m_structTreeRoot.ParentTree != null && i < m_pages.Count; i++)
                {
                    // A page whose parent tree array holds 4 entries gets McidCount 4. A page with
                    // no array there, or with null Graphics, keeps its count.
                    PdfCosArray marked = m_structTreeRoot.ParentTree.FindValue(m_pages[i].StructParentID) as PdfCosArray;
                    if (marked != null && m_pages[i].Graphics != null)
                        m_pages[i].Graphics.McidCount = marked.Length;
                }
            }

            // The document security store is wrapped only when the catalog has a /DSS dictionary.
            PdfCosDictionary dssDict = pdfFile.PdfCatalog[PdfNames.DSS] as PdfCosDictionary;

            if (dssDict != null)
            {
                documentSecurityStore = new PdfDocumentSecurityStore(dssDict);
            }


            // clear modified flag
            pdfFile.PdfCatalog.IsModified = false;

            // totalPageCount stays 1 for documents built without a feature set and comes from the
            // parser otherwise. Save and BeginSave pass it to the writer.
            totalPageCount = 1;
            if (docFeat != null)
            {
                totalPageCount = pdfFile.Parser.TotalPageCount;
            }

            //we are creating a cache of dictionaries to make checking for inheritence
            //of object attributes easier

            if (pdfFile.Parser != null)
            {
                // There is one slot per cross-reference entry, indexed by object number. A null
                // entry leaves its slot null, and for such a slot GetCosObjectByNumber asks the
                // file instead.
                cosCache = new PdfCosObject[pdfFile.Parser.CrossReferenceEntries.Length];

                for (int i = 0; i < cosCache.Length; i++)
                {
                    if (pdfFile.Parser.CrossReferenceEntries[i] != null)
                    {
                        cosCache[i] = pdfFile.Parser.CrossReferenceEntries[i].CosObject;
                    }
                }
            }
        }
        #endregion

        #region ResolveFileAttachments
        private void ResolveFileAttachments()
        {
            // Reads the attachment name tree from the catalog into the collection that
            // UpdateFileAttachments writes back at save.
            m_fileAttachments = new PdfDocumentFileAttachmentCollection(pdfFile.PdfCatalog);
        }
        #endregion

        #region ResolveExtensions
        private void ResolveExtensions()
        {
            // Only the ADBE entry of /Extensions is read. Other developer entries stay in the
            // catalog untouched and get no wrapper.
            PdfCosDictionary extensions = m_catalogDictionary[PdfNames.Extensions] as PdfCosDictionary; //7.12 document catalog
            if (extensions != null)
            {
                PdfCosDictionary adobeExtDictionary = extensions[PdfNames.ADBE] as PdfCosDictionary;

                if (adobeExtDictionary != null)
                {
                    //we have adobe extension in document
                    m_pdfVersionExtension = new PdfVersionExtension(adobeExtDictionary);
                }
            }
        }
        #endregion

        #region ResolveOptionalContentProperties
        private void ResolveOptionalContentProperties()
        {
            PdfCosDictionary optional = pdfFile.PdfCatalog[PdfNames.OCProperties] as PdfCosDictionary;
            if (optional != null)
            {
                // For each page, dictionaries in its resource /Properties whose /Type is /OCG are
                // mapped back to the document's group objects and added to the page's group list.
                // IsInternalAccess is turned on around these adds and off afterwards. Non-group
                // entries, and groups not found in the document list, are skipped.
                m_optionalContentProperties = new PdfOptionalContentProperties(optional);

                //assign the optional content groups used in page resources to the pages
                for (int i = 0; i < m_pages.Count; i++)
                {
                    PdfCosDictionary resources = m_pages[i].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary properties = resources[PdfNames.Properties] as PdfCosDictionary;
                        if (properties != null)
                        {
                            m_pages[i].OptionalContentGroups.IsInternalAccess = true;

                            foreach (string key in properties.Keys)
                            {
                                PdfCosDictionary ocgDict = properties[key] as PdfCosDictionary;
                                if (ocgDict != null)
                                {
                                    if (ocgDict.GetKeyValueAsString(PdfNames.Type, "") == "/OCG")
                                    {
                                        PdfOptionalContentGroup group = m_optionalContentProperties.OptionalContentGroups.GetOptionalContentGroupForCosObject(ocgDict);
                                        if (group != null)
                                        {
                                            m_pages[i].OptionalContentGroups.Add(group);
                                        }
                                    }
                                }
                            }

                            m_pages[i].OptionalContentGroups.IsInternalAccess = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region ResolvePageAnnotations
        /// <summary>
        /// Loads each page's annotations and binds link targets to page objects, using the page
        /// dictionary in the first entry of the destination array. A GoTo action with a non-named
        /// destination is bound, and continue then skips the link's own Destination. Otherwise the
        /// link's direct destination, if any, is bound the same way. Dictionaries not found in
        /// Pages leave the destination without a Page.
        /// </summary>
        private void ResolvePageAnnotations()
        {
            int k = 0;
            while (k < this.m_pages.Count)
            {
                m_pages[k].LoadAnnotations();

                PdfAnnotationCollection annots = m_pages[k].Annotations;
                for (int j = 0; j < annots.Count; j++)
                {
                    PdfLinkAnnotation linkAnnot = annots[j] as PdfLinkAnnotation;

                    if (linkAnnot != null)
                    {
                        PdfGoToAction gotoAction = linkAnnot.Action as PdfGoToAction;
                        if (gotoAction != null)
                        {
                            if (gotoAction.Destination != null)
                            {
                                if (gotoAction.Destination.Type != PdfDestinationType.NamedDestination)
                                {
                                    PdfCosDictionary pageDict = gotoAction.Destination.CosArray[0] as PdfCosDictionary;
                                    if (pageDict != null)
                                    {
                                        int pageIndex = Pages.IndexOfPageDictionary(pageDict);
                                        if (pageIndex != -1)
                                        {
                                            if (pageIndex < Pages.Count)
                                            {
                                                ((PdfPageDirectDestination)gotoAction.Destination).Page = Pages[pageIndex];
                                            }
                                        }
                                    }
                                    continue;
                                }
                            }
                        }

                        PdfPageDirectDestination pageDirectDest = linkAnnot.Destination as PdfPageDirectDestination;
                        if (pageDirectDest != null)
                        {
                            PdfCosDictionary pageDict = pageDirectDest.CosArray[0] as PdfCosDictionary;
                            if (pageDict != null)
                            {
                                int pageIndex = Pages.IndexOfPageDictionary(pageDict);
                                if (pageIndex != -1)
                                {
                                    if (pageIndex < Pages.Count)
                                    {
                                        pageDirectDest.Page = Pages[pageIndex];
                                    }
                                }
                            }
                        }
                    }
                }
                k++;
            }
        }
        #endregion

        #region InitOutlines
        /// <summary>
        /// A file with an /Outlines dictionary has its tree loaded and the dictionary's modified
        /// flag cleared. Without one, a placeholder with zero /Count and a marker key is added so
        /// that items can be added later. At save, the marker is stripped and the placeholder is
        /// dropped if the outline is still empty.
        /// </summary>
        private void InitOutlines()
        {
            this.m_outline = new PdfOutlineItemCollection(null);
            this.m_outline.Document = this;

            PdfCosDictionary outlinesDictionary = m_catalogDictionary[PdfNames.Outlines] as PdfCosDictionary;
            if (outlinesDictionary != null)
            {
                //load outline tree
                PdfCosDictionary first = outlinesDictionary[PdfNames.First] as PdfCosDictionary;

                // The table holds the first item of every list visited during the recursive load
                // and is shared across levels. A /Next that points back to any of these items ends
                // that list.
                Dictionary<PdfCosDictionary, PdfCosDictionary> hashTable = new Dictionary<PdfCosDictionary, PdfCosDictionary>();

                InitOutlines(first, this.m_outline, hashTable);

                outlinesDictionary.IsModified = false;
            }
            else
            {
                //no outlines dict
                //we must add empty dict manually, because user can dynamically add outline

                outlinesDictionary = new PdfCosDictionaryContainer();
                outlinesDictionary[PdfNames.Type] = PdfNames.Outlines;
                outlinesDictionary[PdfNames.Count] = new PdfCosNumber(0);

                //to differentiate object total count and outline items loaded into collection
                outlinesDictionary["/Source:MIVOZA.Pdf"] = new PdfCosBoolean(true);

                outlinesDictionary.IsModified = false;
                m_catalogDictionary[PdfNames.Outlines] = outlinesDictionary;
            }
        }
        #endregion

        #region InitOutlines
        /// <summary>
        /// Loads one sibling list by following /Next from outlineItem, and recurses into each
        /// item's /First for children. Page-direct destinations, on the item or in its GoTo action,
        /// are bound to the page whose dictionary is the same object as the array's first entry.
        /// Modified flags are cleared on each item and on the parent item.
        /// </summary>
        private void InitOutlines(PdfCosDictionary outlineItem, PdfOutlineItemCollection parent, Dictionary<PdfCosDictionary, PdfCosDictionary> hash)
        {
            if (outlineItem != null)
            {
                hash[outlineItem] = outlineItem;
            }

            // Tracks the items met in this sibling list. A /Next that repeats one of them, or any
            // first item in the shared table, returns at once, so a cyclic list ends. For A -> B
            // -> A, A is in the shared table, and the walk stops after B.
            Dictionary<PdfCosDictionary, PdfCosDictionary> rdered = new Dictionary<PdfCosDictionary, PdfCosDictionary>();

            // The collection is flagged as modified while items are added, and the flag is reset
            // when the list ends with a null /Next.
            parent.modified = true;

            while (outlineItem != null)
            {
                PdfCosDictionary nextOutlineItem = outlineItem[PdfNames.Next] as PdfCosDictionary;
                PdfOutlineItem outline = new PdfOutlineItem(outlineItem);

                parent.Add(outline);
                if (parent.ParentItem != null)
                {
                    parent.ParentItem.CosDictionary.IsModified = false;
                }

                if (outline.Destination is PdfPageDirectDestination)
                {
                    PdfPageDirectDestination dest = (PdfPageDirectDestination)outline.Destination;
                    if (dest.CosArray[0] is PdfCosDictionary)
                    {
                        PdfCosDictionary pageDict = (PdfCosDictionary)dest.CosArray[0];
                        for (int i = 0; i < m_pages.Count; i++)
                        {
                            // Pages are compared by reference to the loaded page dictionary, and
                            // the first match is taken.
                            if (pageDict == m_pages[i].m_pageCosDictionary)
                            {
                                dest.Page = m_pages[i];
                                break;
                            }
                        }
                    }
                }
                else if (outline.Action is PdfGoToAction)
                {
                    PdfGoToAction goto_ = (PdfGoToAction)outline.Action;

                    if (goto_.Destination is PdfPageDirectDestination)
                    {
                        PdfPageDirectDestination dest = (PdfPageDirectDestination)goto_.Destination;
                        if (dest.CosArray[0] is PdfCosDictionary)
                        {
                            PdfCosDictionary pageDict = (PdfCosDictionary)dest.CosArray[0];
                            for (int i = 0; i < m_pages.Count; i++)
                            {
                                if (pageDict == m_pages[i].m_pageCosDictionary)
                                {
                                    dest.Page = m_pages[i];
                                    break;
                                }
                            }
                        }
                    }
                }

                //load child items
                InitOutlines(outlineItem[PdfNames.First] as PdfCosDictionary, outline.Items, hash);

                outlineItem = nextOutlineItem;

                outline.CosDictionary.IsModified = false;

                if (outlineItem != null)
                {
                    if (hash.ContainsKey(outlineItem) || rdered.ContainsKey(outlineItem))
                    {
                        return;
                    }
                    else
                    {
                        rdered[outlineItem] = outlineItem;
                    }
                }
            }

            parent.modified = false;

            if (outlineItem != null)
            {
                hash.Remove(outlineItem);
            }
        }
        #endregion

        #region ReInitForm
        private void ReInitForm(PdfCosDictionary CosDictionary)
        {
            // The form is built from the catalog and then initialized. InitDocument calls this
            // only when both pages and form fields are enabled.
            m_form = new PdfForm(this, CosDictionary);
            m_form.Initialize();
        }
        #endregion

        #region InitActions
        /// <summary>
        /// The open action is parsed only when /OpenAction is a dictionary. Each /AA trigger is
        /// parsed through CreateAction and kept only if the result is a PdfJavaScriptAction; any
        /// other action type leaves the matching property null.
        /// </summary>
        private void InitActions()
        {
            //Parse open action and additional actions
            PdfCosDictionary openActionDictionary = m_catalogDictionary[PdfNames.OpenAction] as PdfCosDictionary;

            if (openActionDictionary != null)
            {
                this.m_openAction = PdfAction.CreateAction(openActionDictionary);
            }

            PdfCosDictionary aaDict = m_catalogDictionary[PdfNames.AA] as PdfCosDictionary;
            if (aaDict != null)
            {
                PdfCosDictionary wcDict = aaDict[PdfNames.WC] as PdfCosDictionary;
                if (wcDict != null)
                {
                    m_beforeCloseAction = PdfAction.CreateAction(wcDict) as PdfJavaScriptAction;
                }

                PdfCosDictionary wsDict = aaDict[PdfNames.WS] as PdfCosDictionary;
                if (wsDict != null)
                {
                    m_beforeSaveAction = PdfAction.CreateAction(wsDict) as PdfJavaScriptAction;
                }

                PdfCosDictionary dsDict = aaDict[PdfNames.DS] as PdfCosDictionary;
                if (dsDict != null)
                {
                    m_afterSaveAction = PdfAction.CreateAction(dsDict) as PdfJavaScriptAction;
                }

                PdfCosDictionary wpDict = aaDict[PdfNames.WP] as PdfCosDictionary;
                if (wpDict != null)
                {
                    m_beforePrintAction = PdfAction.CreateAction(wpDict) as PdfJavaScriptAction;
                }

                PdfCosDictionary dpDict = aaDict[PdfNames.DP] as PdfCosDictionary;
                if (dpDict != null)
                {
                    m_afterPrintAction = PdfAction.CreateAction(dpDict) as PdfJavaScriptAction;
                }
            }
        }
        #endregion

        #region ResolveDocumentInformation
        private void ResolveDocumentInformation()
        {
            // Document information comes from the trailer /Info entry. Viewer preferences and XMP
            // metadata come from the catalog, and metadata is read only when /Metadata is a
            // stream.
            if (m_trailerDictionary[PdfNames.Info] != null)
            {
                m_documentInformation = new PdfDocumentInformation(m_trailerDictionary[PdfNames.Info]);
            }

            PdfCosDictionary vdict = m_catalogDictionary[PdfNames.ViewerPreferences] as PdfCosDictionary;
            if (vdict != null)
            {
                m_viewerPreferences = new PdfViewerPreferences(vdict);
            }

            PdfCosStream metaSream = m_catalogDictionary[PdfNames.Metadata] as PdfCosStream;
            if (metaSream != null)
            {
                m_xmpMetadata = new PdfXmpMetadata(metaSream);
            }
        }
        #endregion

        #region ResolveJavaScript
        private void ResolveJavaScriptBlocks()
        {
            m_scripts = new PdfJavaScriptBlockCollection(pdfFile.PdfCatalog);
        }
        #endregion

        #region ResolveNamedDestinations
        private void ResolveNamedDestinations()
        {
            // Page-direct named destinations are bound through the original object number of their
            // page dictionary, which the parser maps to a page index. A negative index leaves the
            // destination unbound; any other index goes directly into m_pages.
            m_namedDestinations = new PdfNamedDestinationCollection(pdfFile.PdfCatalog, false);

            for (int i = 0; i < m_namedDestinations.Count; i++)
            {
                PdfPageDirectDestination pageDest = m_namedDestinations[i].Destination as PdfPageDirectDestination;
                if (pageDest != null)
                {
                    PdfCosDictionaryContainer pageDictionary = pageDest.CosArray[0] as PdfCosDictionaryContainer;
                    if (pageDictionary != null)
                    {
                        int pageIndex = pdfFile.Parser.GetPageIndex(pageDictionary.OriginalObjectNumber);
                        if (pageIndex >= 0)
                        {
                            pageDest.Page = this.m_pages[pageIndex];
                        }
                    }
                }
            }
        }
        #endregion

        #region ResolveOutputIntents
        private void ResolveOutputIntents()
        {
            // The collection exists only when the catalog holds an /OutputIntents array, so
            // OutputIntents stays null otherwise.
            PdfCosArray tmparray = m_catalogDictionary[PdfNames.OutputIntents] as PdfCosArray;
            if (tmparray != null)
            {
                m_outputIntents = new PdfOutputIntentCollection(tmparray);
            }
        }
        #endregion

        #region WriteOptionalContentGroups
        /// <summary>
        /// Rebuilds the default configuration from the group objects. Each group's default state
        /// feeds the on or off list, locked groups feed the locked list, and /Order is rebuilt from
        /// the display tree. A group whose view, print or export state differs from the plain
        /// visible behaviour is listed in a usage entry for that event under /AS. With no
        /// properties or no groups, /OCProperties is removed and the catalog's modified flag is
        /// restored.
        /// </summary>
        private void WriteOptionalContentGroups()
        {
            bool jc = pdfFile.PdfCatalog.IsModified;

            if (m_optionalContentProperties != null)
            {
                if (m_optionalContentProperties.OptionalContentGroups.Count > 0)
                {
                    var viewArray = new PdfCosArray();
                    var printArray = new PdfCosArray();
                    var exportArray = new PdfCosArray();

                    for (int i = 0; i < m_optionalContentProperties.OptionalContentGroups.Count; i++)
                    {
                        if (m_optionalContentProperties.OptionalContentGroups[i].DefaultState == PdfOptionalContentGroupDefaultState.On)
                        {
                            m_optionalContentProperties.OnGroups.Add(m_optionalContentProperties.OptionalContentGroups[i]);
                        }
                        else if (m_optionalContentProperties.OptionalContentGroups[i].DefaultState == PdfOptionalContentGroupDefaultState.Off)
                        {
                            m_optionalContentProperties.OffGroups.Add(m_optionalContentProperties.OptionalContentGroups[i]);
                        }
                        if (m_optionalContentProperties.OptionalContentGroups[i].Locked == true)
                        {
                            m_optionalContentProperties.LockedGroups.Add(m_optionalContentProperties.OptionalContentGroups[i]);
                        }

                        if (m_optionalContentProperties.OptionalContentGroups[i].VisibilityState != PdfOptionalContentGroupVisibilityState.VisibleWhenOn)
                        {
                            viewArray.Add(m_optionalContentProperties.OptionalContentGroups[i].CosOptionalContentGroup);
                        }
                        if (m_optionalContentProperties.OptionalContentGroups[i].PrintState != PdfOptionalContentGroupPrintState.PrintWhenVisible)
                        {
                            printArray.Add(m_optionalContentProperties.OptionalContentGroups[i].CosOptionalContentGroup);
                        }
                        if (m_optionalContentProperties.OptionalContentGroups[i].ExportState != PdfOptionalContentGroupExportState.ExportWhenVisible)
                        {
                            exportArray.Add(m_optionalContentProperties.OptionalContentGroups[i].CosOptionalContentGroup);
                        }
                    }

                    // The default configuration /D is taken from the properties' own dictionary
                    // and is used here as a dictionary.
                    PdfCosDictionary opDict = m_optionalContentProperties.CosDictionary[PdfNames.D] as PdfCosDictionary;
                    opDict[PdfNames.Order] = m_optionalContentProperties.DisplayTree.Nodes.BuildOrderArray();

                    PdfCosArray usageArray = null;

                    // /AS is created only when at least one of the three arrays holds a group. Two
                    // groups where only the second has a print state other than PrintWhenVisible
                    // give one /AS entry with /Event /Print, /OCGs holding that group and
                    // /Category [/Print].
                    if (viewArray.Length > 0 || printArray.Length > 0 || exportArray.Length > 0)
                    {
                        usageArray = new PdfCosArray();
                        opDict[PdfNames.AS] = usageArray;
                    }

                    if (viewArray.Length > 0)
                    {
                        var cat = new PdfCosArray();
                        cat.Add(PdfNames.View);

                        var replaces = new PdfCosDictionary();
                        replaces[PdfNames.Event] = PdfNames.View;
                        replaces[PdfNames.OCGs] = viewArray;
                        replaces[PdfNames.Category] = cat;

                        usageArray.Add(replaces);
                    }
                    if (printArray.Length > 0)
                    {
                        var cat = new PdfCosArray();
                        cat.Add(PdfNames.Print);

                        var replaces = new PdfCosDictionary();
                        replaces[PdfNames.Event] = PdfNames.Print;
                        replaces[PdfNames.OCGs] = printArray;
                        replaces[PdfNames.Category] = cat;

                        usageArray.Add(replaces);
                    }
                    if (exportArray.Length > 0)
                    {
                        var cat = new PdfCosArray();
                        cat.Add(PdfNames.Export);

                        var replaces = new PdfCosDictionary();
                        replaces[PdfNames.Event] = PdfNames.Export;
                        replaces[PdfNames.OCGs] = exportArray;
                        replaces[PdfNames.Category] = cat;

                        usageArray.Add(replaces);
                    }

                    // Returning here keeps the catalog modified flag as the writes left it; only
                    // the removal path below restores it.
                    return;
                }
            }

            pdfFile.PdfCatalog[PdfNames.OCProperties] = null;
            pdfFile.PdfCatalog.IsModified = jc;
        }
        #endregion

        #region WriteDocumentScripts
        private void WriteDocumentScripts()
        {
            // With no scripts, nothing is written or removed, so a loaded JavaScript name tree
            // stays as it was. Otherwise /Names and its /JavaScript entry are created on demand,
            // and the collection's rebuilt names array replaces the tree's /Names.
            if (m_scripts != null)
            {
                if (m_scripts.Count > 0)
                {
                    PdfCosDictionary namesDictionary = pdfFile.PdfCatalog[PdfNames.Names] as PdfCosDictionary;
                    if (namesDictionary == null)
                    {
                        namesDictionary = new PdfCosDictionary();
                        pdfFile.PdfCatalog[PdfNames.Names] = namesDictionary;
                    }

                    PdfCosDictionary jsCosDictionary = namesDictionary[PdfNames.JavaScript] as PdfCosDictionary;
                    if (jsCosDictionary == null)
                    {
                        jsCosDictionary = new PdfCosDictionaryContainer();
                        namesDictionary[PdfNames.JavaScript] = jsCosDictionary;
                    }

                    m_scripts.UpdateNamesArray();

                    jsCosDictionary[PdfNames.Names] = m_scripts.NamesArray;
                }
            }
        }
        #endregion

        #region WriteNamedDestinationDictionary
        /// <summary>
        /// Follows the same pattern for /Dests. /Kids is cleared so that the rebuilt flat /Names
        /// array is the only content of the tree.
        /// </summary>
        private void WriteNamedDestinationDictionary()
        {
            if (m_namedDestinations != null)
            {
                if (m_namedDestinations.Count > 0)
                {
                    PdfCosDictionary namesDictionary = pdfFile.PdfCatalog[PdfNames.Names] as PdfCosDictionary;
                    if (namesDictionary == null)
                    {
                        namesDictionary = new PdfCosDictionary();
                        pdfFile.PdfCatalog[PdfNames.Names] = namesDictionary;
                    }

                    PdfCosDictionary dests = namesDictionary[PdfNames.Dests] as PdfCosDictionary;
                    if (dests == null)
                    {
                        dests = new PdfCosDictionaryContainer();
                        namesDictionary[PdfNames.Dests] = dests;
                    }

                    m_namedDestinations.UpdateNamesArray();

                    dests[PdfNames.Names] = m_namedDestinations.NamesArray;

                    dests[PdfNames.Kids] = null;
                }
            }
        }
        #endregion

        #region UpdateFileAttachments
        /// <summary>
        /// Follows the same on-demand pattern for /EmbeddedFiles. An empty or missing collection
        /// leaves the catalog unchanged.
        /// </summary>
        protected override void UpdateFileAttachments()
        {
            if (m_fileAttachments != null)
            {
                if (m_fileAttachments.Count > 0)
                {
                    PdfCosDictionary namesDictionary = m_catalogDictionary[PdfNames.Names] as PdfCosDictionary;
                    if (namesDictionary == null)
                    {
                        namesDictionary = new PdfCosDictionary();
                        m_catalogDictionary[PdfNames.Names] = namesDictionary;
                    }

                    PdfCosDictionary efiles = namesDictionary[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                    if (efiles == null)
                    {
                        efiles = new PdfCosDictionaryContainer();
                        namesDictionary[PdfNames.EmbeddedFiles] = efiles;
                    }

                    m_fileAttachments.UpdateNamesArray();

                    efiles[PdfNames.Names] = m_fileAttachments.NamesArray;
                }
            }
        }
        #endregion

        #region RemoveSourceEntriesAndOutlinesIfNoOutlineItemsArePresent
        private void RemoveSourceEntriesAndOutlinesIfNoOutlineItemsArePresent()
        {
            // Acts only on an /Outlines dictionary that carries the marker key, which InitOutlines
            // adds to the placeholder it creates. The marker is always removed, and the dictionary
            // itself is removed only when the outline collection is empty. The catalog's modified
            // flag is restored, so this cleanup does not mark the catalog as changed.
            PdfCosDictionary outlinesDictionary = pdfFile.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;

            //remove outlines dictionary
            if (outlinesDictionary != null)
            {
                if (outlinesDictionary["/Source:MIVOZA.Pdf"] != null)
                {
                    bool jc = pdfFile.PdfCatalog.IsModified;

                    if (m_outline.Count == 0)
                    {
                        pdfFile.PdfCatalog[PdfNames.Outlines] = null;
                    }
                    //to differentiate object total count and outline items loaded into collection
                    outlinesDictionary["/Source:MIVOZA.Pdf"] = null;

                    pdfFile.PdfCatalog.IsModified = jc;
                }
            }
        }
        #endregion

        #region CopyMetadata
        /// <summary>
        /// XMP metadata is synchronized from document information only when both exist.
        /// </summary>
        private void CopyMetadata()
        {
            if (m_xmpMetadata != null)                           
            {
                if (m_documentInformation != null)
                {
                    m_xmpMetadata.SynchronizeWithDocumentInformation(m_documentInformation);
                }
            }
        }
        #endregion

        #region WritePageLabelingRanges
        /// <summary>
        /// An empty range collection removes /PageLabels and restores the catalog's modified flag;
        /// nothing is done here for a non-empty collection.
        /// </summary>
        private void WritePageLabelingRanges()
        {
            if (m_pageLabelingRangeCollection.Count == 0)
            {
                bool jc = pdfFile.PdfCatalog.IsModified;

                m_catalogDictionary[PdfNames.PageLabels] = null;

                pdfFile.PdfCatalog.IsModified = jc;
            }
        }
        #endregion

        /// <summary>
        /// Set by BeginSave and read by EndSave and StreamingWriter; null until a streaming save
        /// starts.
        /// </summary>
        private PdfStreamingWriter m_stream;

        /// <summary>
        /// Null for new documents and for loads without a feature set. A non-null value limits
        /// InitDocument to the enabled parts and switches Save to SaveLoadedPages.
        /// </summary>
        private PdfDocumentFeatures docFeat;

        /// <summary>
        /// 1 unless a feature set was given; then it is the parser's total page count.
        /// </summary>
        private long totalPageCount;

        /// <summary>
        /// Indexed by object number and filled from the parser's cross-reference entries in
        /// InitDocument.
        /// </summary>
        private PdfCosObject[] cosCache;

        Dictionary<PdfCosDictionary, PdfStructureElement> m_structureElementCache;

        #region private members
        private PdfVersionExtension m_pdfVersionExtension;
        private PdfPageCollection m_pages;
        private PdfOutlineItemCollection m_outline;
        private PdfForm m_form;

        private PdfNamedDestinationCollection m_namedDestinations;
        private PdfJavaScriptBlockCollection m_scripts;
        private PdfDocumentFileAttachmentCollection m_fileAttachments;
        private PdfOutputIntentCollection m_outputIntents;
        private PdfPageLabelingRangeCollection m_pageLabelingRangeCollection;
        private PdfOptionalContentProperties m_optionalContentProperties;
        private PdfXmpMetadata m_xmpMetadata;

        private PdfAction m_openAction;

        private PdfJavaScriptAction m_beforeCloseAction;
        private PdfJavaScriptAction m_beforeSaveAction;
        private PdfJavaScriptAction m_afterSaveAction;
        private PdfJavaScriptAction m_beforePrintAction;
        private PdfJavaScriptAction m_afterPrintAction;

        private PdfDocumentInformation m_documentInformation;
        private PdfViewerPreferences m_viewerPreferences;

        private PdfStructureTree m_structTreeRoot;

        private PdfMarkInformation m_markInformation;

        private PdfDocumentSecurityStore documentSecurityStore;
        #endregion

        /// <summary>
        /// WritePageLabelingRanges reads this collection's Count directly, which depends on it
        /// being created here on every load.
        /// </summary>
        private void InitPageLabels()
        {
            //page labeling ranges collection will be created even 
            //if no page labeling ranges exist in opened pdf file

            this.m_pageLabelingRangeCollection = new PdfPageLabelingRangeCollection(pdfFile.PdfCatalog);
        }
    }
}

#pragma warning restore 1591
