/*
 * Keeps a list of PdfPage objects in step with the document's page tree, which is the catalog's
 * Pages dictionary with its Kids arrays, Count values and Parent links. The constructor fills the
 * list from the parser's page objects through the base insert, so loading leaves the tree
 * unchanged. Later inserts, replacements, removals and clears go through the overridden Collection
 * hooks. Each hook edits the list first and then patches Kids, Parent and Count, with ProcessQueue
 * and DeployIcon handling nested nodes. Inserting also merges a page's fields and optional content
 * groups into the document's shared ones, and removing clears outline destinations that point to
 * the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents the collection of document pages.
    /// </summary>
    public class PdfPageCollection : Collection<PdfPage>
    {
        /// <summary>
        /// Root Pages dictionary from the catalog; inserts into an empty tree, clears and the
        /// duplicate check all work on this node.
        /// </summary>
        PdfCosDictionaryContainer m_internalPageTreeNode;
        /// <summary>
        /// Owning document: given to inserted pages, and its Form, OptionalContentProperties and
        /// Outline are updated by the hooks below.
        /// </summary>
        PdfFixedDocument m_document;

        internal PdfPageCollection(PdfFixedDocument document, bool ignoreRendering, bool reorderDocumentParts, bool page)
        {
            m_document = document;
            m_internalPageTreeNode = document.pdfFile.PdfCatalog[PdfNames.Pages] as PdfCosDictionaryContainer;
            int pageCount = m_internalPageTreeNode.GetKeyValueAsInt("/Count", 0);
            PdfCosArray kids = m_internalPageTreeNode[PdfNames.Kids] as PdfCosArray;
            // A Pages node without Kids gets an empty array and a Count of 0, so later hooks
            // always find an array to edit.
            if (kids == null)
            {
                kids = new PdfCosArray();
                m_internalPageTreeNode[PdfNames.Kids] = kids;
                m_internalPageTreeNode[PdfNames.Count] = new PdfCosNumber(0);
            }
            // When a ReplacePackage exists, its PageObjects length overrides the tree's Count.
            // Without it, a nonzero Count still reads pages from ReplacePackage, so a null
            // ReplacePackage with pages fails here.
            if (document.pdfFile.Parser != null)
                pageCount = document.pdfFile.Parser.PageObjects.Count;
            for (int i = 0; i < pageCount; i++)
            {
                PdfPage page2 = new PdfPage(document.pdfFile.Parser.PageObjects[i] as PdfCosDictionaryContainer, ignoreRendering, reorderDocumentParts, page);
                page2.Document = document;
                page2.ContentStreamContainer.IsModified = false;
                // The base insert skips the override, which would throw because Document is
                // already set and which would also edit the page tree that already holds this
                // page.
                base.InsertItem(i, page2);
            }
        }

        protected override void InsertItem(int index, PdfPage item)
        {
            if (item.Document != null)
                throw new InvalidOperationException("Page already belongs to a document.");
            var kids = m_internalPageTreeNode[PdfNames.Kids] as PdfCosArray;
            // Only the root Kids array is searched; when the dictionary is already listed there,
            // the call returns without changing the list or the tree.
            if (kids.IndexOf(item.ContentStreamContainer) == -1)
            {
                // The list is updated before the tree because ProcessQueue reads the neighbour at
                // index - 1 or index + 1 from the list.
                base.InsertItem(index, item);
                // With an empty root Kids array there is no neighbour to follow, so the page goes
                // straight under the root and Count is taken from the array length.
                if (kids.Length == 0)
                {
                    kids.Insert(index, item.ContentStreamContainer);
                    item.ContentStreamContainer[PdfNames.Parent] = m_internalPageTreeNode;
                    m_internalPageTreeNode[PdfNames.Count] = new PdfCosNumber(kids.Length);
                }
                else
                {
                    ProcessQueue(index, item.CosDictionary);
                }
                item.Document = m_document;
                // Fields are matched by name against the document form; when the form already has
                // that name, the page's field at position i is swapped for the form's field, so
                // pages share one field object per name.
                for (int i = 0; i < item.Fields.Count; i++)
                {
                    var template = m_document.Form.Fields[item.Fields[i].Name];
                    m_document.Form.Fields.AddIfMissing(item.Fields[i]);
                    if (template != null)
                    {
                        item.Fields.DetachField(item.Fields[i]);
                        item.Fields.AttachFieldAt(i, template);
                    }
                }
                // Groups are matched by their COS object: unknown ones are added to the document,
                // known ones are replaced on the page by the document's instance, and the
                // properties object is created when first needed.
                if (item.OptionalContentGroups.Count > 0)
                {
                    if (m_document.OptionalContentProperties == null)
                        m_document.OptionalContentProperties = new PdfOptionalContentProperties();
                    for (int i = 0; i < item.OptionalContentGroups.Count; i++)
                    {
                        PdfOptionalContentGroup group = m_document.OptionalContentProperties.OptionalContentGroups.GetOptionalContentGroupForCosObject(item.OptionalContentGroups[i].CosOptionalContentGroup);
                        if (group == null)
                        {
                            m_document.OptionalContentProperties.OptionalContentGroups.Add(item.OptionalContentGroups[i]);
                        }
                        else
                        {
                            // IsInternalAccess is raised only around the swap, so the replacement
                            // is not treated as a new group on the page.
                            item.OptionalContentGroups.IsInternalAccess = true;
                            item.OptionalContentGroups[i] = group;
                            item.OptionalContentGroups.IsInternalAccess = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The new page takes the old page's place in the Kids of the old page's own parent, so
        /// nested page trees stay valid and no Count changes. The old page is detached.
        /// </summary>
        protected override void SetItem(int index, PdfPage item)
        {
            if (item.Document != null)
                throw new InvalidOperationException("Page already belongs to a document.");
            var old = this[index];
            base.SetItem(index, item);
            var parent = old.ContentStreamContainer[PdfNames.Parent] as PdfCosDictionary;
            var kids = parent[PdfNames.Kids] as PdfCosArray;
            // The new dictionary takes the old one's exact slot, e.g. position 2 of an
            // intermediate node's Kids, and that node becomes its Parent.
            kids[kids.IndexOf(old.ContentStreamContainer)] = item.ContentStreamContainer;
            item.ContentStreamContainer[PdfNames.Parent] = parent;
            old.Document = null;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Fields.Clear();
            this[index].Document = null;
            var page = this[index];
            base.RemoveItem(index);
            // DeployIcon unlinks the page dictionary and lowers Count on its ancestors; SaveIcon
            // then clears outline destinations that point to the page.
            DeployIcon(page);
            SaveIcon(m_document.Outline, page);
        }

        protected override void ClearItems()
        {
            // Only the root Kids and Count are reset; the page dictionaries keep their Parent
            // entries.
            base.ClearItems();
            var arr = m_internalPageTreeNode[PdfNames.Kids] as PdfCosArray;
            arr.Clear();
            m_internalPageTreeNode[PdfNames.Count] = new PdfCosNumber(0);
        }

        /// <summary>
        /// Compares by reference against each page's ContentStreamContainer and returns the first
        /// match's index, or -1.
        /// </summary>
        internal int IndexOfPageDictionary(PdfCosDictionary pageDictionary)
        {
            for (int i = 0; i < Count; i++)
            {
                var page = this[i];
                if (page.ContentStreamContainer == pageDictionary)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Adds a page to the end of the collection.
        /// </summary>
        /// <returns>The newly added page.</returns>
        public PdfPage Add()
        {
            var page = new PdfPage();
            this.Add(page);
            return page;
        }

        /// <summary>
        /// Places a new dictionary next to a neighbouring page's dictionary in that page's parent
        /// Kids. Example: at index 3, if page 2 sits at Kids position 5, the offset of 1 puts the
        /// new dictionary at position 6. At index 0 the next page is used instead; if it is first
        /// in its Kids, the offset becomes 0 and the new dictionary goes in at position 0.
        /// </summary>
        void ProcessQueue(int index, PdfCosDictionary dictionary)
        {
            PdfPage prevOrNextPage = null;
            int offSet = 1;
            if (index > 0)
            {
                prevOrNextPage = this[index - 1];
                offSet = 1;
            }
            else
            {
                prevOrNextPage = this[index + 1];
                offSet = -1;
            }
            var parent = prevOrNextPage.CosDictionary[PdfNames.Parent] as PdfCosDictionary;
            // When the neighbour has no Parent, neither Kids nor any Count changes.
            if (parent != null)
            {
                var kids = parent[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    int i = kids.IndexOf(prevOrNextPage.CosDictionary);
                    if (i == 0 && offSet == -1)
                        offSet = 0;
                    kids.Insert(i + offSet, dictionary);
                    dictionary[PdfNames.Parent] = parent;
                }
                // Count rises by one on every ancestor up to the root; a node without a numeric
                // Count is passed over, but the walk continues.
                while (parent != null)
                {
                    var count = parent[PdfNames.Count] as PdfCosNumber;
                    if (count != null)
                        parent[PdfNames.Count] = new PdfCosNumber(count.Value + 1);
                    parent = parent[PdfNames.Parent] as PdfCosDictionary;
                }
            }
        }

        /// <summary>
        /// Walks from the page's Parent up to the root, lowering each Count by one. A node whose
        /// Count reaches 0 becomes the kid removed at the next level up, so emptied intermediate
        /// nodes are pruned. Example: a page alone in a node with Count 1 drops it to 0, that node
        /// leaves the root's Kids, and the root goes from 5 to 4.
        /// </summary>
        void DeployIcon(PdfPage page)
        {
            PdfCosDictionary removeParent = null;
            var kid = page.CosDictionary;
            var parent = kid[PdfNames.Parent] as PdfCosDictionary;
            while (parent != null)
            {
                removeParent = null;
                var count = parent[PdfNames.Count] as PdfCosNumber;
                if (count != null)
                {
                    double newCount = count.Value - 1;
                    parent[PdfNames.Count] = new PdfCosNumber(newCount);
                    removeParent = newCount == 0 ? parent : null;
                }
                var kids = parent[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    if (kid != null)
                    {
                        kids.Remove(kid);
                        kid[PdfNames.Parent] = null;
                    }
                }
                // Once a node keeps a nonzero Count, kid becomes null and higher levels only lose
                // one from Count.
                kid = removeParent;
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Checks only the items of the given collection. A GoTo action's destination takes
        /// precedence over the item's own destination, and a direct page destination aimed at the
        /// removed page gets a null Page.
        /// </summary>
        void SaveIcon(PdfOutlineItemCollection arrayItem, PdfPage page)
        {
            for (int index = 0; index < arrayItem.Count; index++)
            {
                PdfPageDirectDestination destination = null;
                PdfGoToAction action = arrayItem[index].Action as PdfGoToAction;
                if (action != null)
                    destination = action.Destination as PdfPageDirectDestination;
                else
                    destination = arrayItem[index].Destination as PdfPageDirectDestination;
                if (destination != null)
                {
                    if (destination.Page == page)
                        destination.Page = null;
                }
            }
        }
    }
}
