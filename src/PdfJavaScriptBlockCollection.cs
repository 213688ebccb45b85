/*
 * Keeps a list of JavaScript blocks in step with a flat PDF names array of alternating name
 * strings and action dictionaries, so block i sits at array positions 2i and 2i+1. The constructor
 * reads the /JavaScript name tree under the catalog's /Names, flattens its leaves into that array
 * in tree order, and wraps each pair as a block. After that, each insert, replace, remove and
 * clear made through the collection repeats the same change on the array. UpdateNamesArray orders
 * the blocks by name through the indexer, so the array is reordered along with them.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents element of JavaScript Block Collection. 
    /// </summary>
    public class PdfJavaScriptBlockCollection : Collection<PdfJavaScriptBlock>
    {
        /// <summary>
        /// Holds the flat name/dictionary pairs. It is never null after the constructor, because an
        /// empty array stands in when the tree is missing.
        /// </summary>
        private PdfCosArray namesArray;

        #region ctor

        internal PdfJavaScriptBlockCollection(PdfCosDictionary catalog)
        {
            PdfCosDictionary namesDictionary = catalog[PdfNames.Names] as PdfCosDictionary;

            if (namesDictionary != null)
            {
                PdfCosDictionary jsNameTreRootNode = namesDictionary[PdfNames.JavaScript] as PdfCosDictionary;
                if (jsNameTreRootNode != null)
                {
                    this.namesArray = BuildNamesArray(jsNameTreRootNode);
                }
            }

            if (this.namesArray == null)
            {
                this.namesArray = new PdfCosArray();
            }

            for (int i = 0; i < this.namesArray.Length; i += 2)
            {
                PdfJavaScriptBlock jsBlock = new PdfJavaScriptBlock(this.namesArray[i + 1] as PdfCosDictionary);
                jsBlock.NameString = this.namesArray[i] as PdfCosString;
                // base.InsertItem is called so the override does not add the pair a second time;
                // the array already holds it.
                base.InsertItem(i / 2, jsBlock);
            }
        }

        #region names tree

        internal PdfCosArray NamesArray
        {
            get
            {
                return namesArray;
            }
        }

     

        private PdfCosArray BuildNamesArray(PdfCosDictionary rootNode)
        {
            PdfCosArray namesTreeArray = new PdfCosArray();
            CollectNames(namesTreeArray, rootNode);

            return namesTreeArray;
        }

        // every name-javascript record contains strictly 2 items, string name and java script object.
        private void CollectNames(PdfCosArray namesTreeArray, PdfCosDictionary node)
        {
            // Walks the tree depth-first with an explicit stack. Nodes already seen, compared by
            // reference, are skipped, so a /Kids loop cannot revisit nodes forever.
            List<PdfCosDictionary> visited = new List<PdfCosDictionary>();
            Stack<PdfCosDictionary> pending = new Stack<PdfCosDictionary>();
            pending.Push(node);

            while (pending.Count > 0)
            {
                PdfCosDictionary current = pending.Pop();
                if (visited.Exists(v => ReferenceEquals(v, current)))
                {
                    continue;
                }

                visited.Add(current);

                PdfCosArray names = current[PdfNames.Names] as PdfCosArray;
                if (names != null)
                {
                    // An odd trailing element is ignored, and a pair is dropped when its key is
                    // not a string or its value is not a dictionary.
                    int length = names.Length / 2;
                    for (int i = 0; i < length; i++)
                    {
                        PdfCosString name = names[2 * i] as PdfCosString;
                        PdfCosDictionary javaScript = names[2 * i + 1] as PdfCosDictionary;

                        if (name != null && javaScript != null)
                        {
                            namesTreeArray.Add(name); // name
                            namesTreeArray.Add(javaScript);
                        }
                    }
                }

                PdfCosArray kids = current[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    // Kids are pushed last to first so they pop first to last, which means leaves
                    // are collected in the order they appear in the tree.
                    for (int i = kids.Length - 1; i >= 0; i--)
                    {
                        PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                        pending.Push(kid);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region collection

        /// <summary>
        /// Inserts new item into javascript block collection. 
        /// </summary>
        /// <param name="index"></param>
        /// <param name="newItem"></param>
        protected override void InsertItem(int index, PdfJavaScriptBlock newItem)
        {
            // A block that is already in the list is not inserted again, and the call does
            // nothing.
            if (this.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
                if (string.IsNullOrEmpty(newItem.Name))
                {
                    // An unnamed block gets a key built from the current tick count and Count,
                    // which at this point already includes the new item. The key goes only into
                    // the array, not into the block's NameString.
                    namesArray.Insert(index * 2, new PdfCosString(DateTime.Now.Ticks.ToString() + Count.ToString()));
                }
                else
                {
                    namesArray.Insert(index * 2, newItem.NameString);
                }

                namesArray.Insert(index * 2 + 1, newItem.JavaScriptDictionary);
            }
        }

        /// <summary>
        /// Sets element at the specified index. 
        /// </summary>
        /// <param name="index"></param>
        /// <param name="newItem"></param>
        protected override void SetItem(int index, PdfJavaScriptBlock newItem)
        {
            PdfCosString key = newItem.NameString;
            if (string.IsNullOrEmpty(newItem.Name))
            {
                // An unnamed block keeps the key it already has in the list, or gets a new one.
                int oldIndex = this.IndexOf(newItem);
                // For example, an unnamed block that is already at position 3 reuses the key at
                // array position 6.
                key = oldIndex != -1
                    ? namesArray[oldIndex * 2] as PdfCosString
                    : new PdfCosString(DateTime.Now.Ticks.ToString() + Count.ToString());
            }

            base.SetItem(index, newItem);

            namesArray[index * 2] = key;
            namesArray[index * 2 + 1] = newItem.JavaScriptDictionary;
        }

        /// <summary>
        /// Removes element at the specified index.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            // The value at 2i+1 is removed before the key at 2i so that the first removal does not
            // shift the second; for index 1 that means position 3, then position 2.
            namesArray.RemoveAt(index * 2 + 1);
            namesArray.RemoveAt(index * 2);
        }

        /// <summary>
        /// Clears javascript block list.
        /// </summary>
        protected override void ClearItems()
        {
            // Both lists are emptied, so the pairing between blocks and array slots holds
            // trivially afterwards.
            namesArray.Clear();
            base.ClearItems();
        }

        #endregion
						
        internal void UpdateNamesArray()
        {
            bool sortDone = false;
            while (sortDone == false)
            {
                sortDone = true;
                for (int index = 0; index < Count - 1; index++)
                {
                    // Repeated passes swap neighbours whose names compare out of order under
                    // string.Compare, until a pass makes no swap. Each swap goes through SetItem,
                    // which rewrites both array slots.
                    if (string.Compare(this[index].Name, this[index + 1].Name) > 0)
                    {
                        PdfJavaScriptBlock jsTemp = this[index];
                        this[index] = this[index + 1];
                        this[index + 1] = jsTemp;
                        sortDone = false;
                    }
                }
            }
        }

        /// <summary>
        /// Adds JavaScript to document. 
        /// </summary>
        /// <param name="javaScript"></param>
        public void Add(string javaScript)
        {
            PdfJavaScriptBlock jsBlock = new PdfJavaScriptBlock();
            jsBlock.SourceCode = javaScript;
            this.Add(jsBlock);
        }

        /// <summary>
        /// Gets JavaScript with specific name. 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public PdfJavaScriptBlock this[string name]
        {
            get
            {
                PdfJavaScriptBlock result = null;
                // A linear search returns the first block whose name matches exactly, or null when
                // none does.
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Name == name)
                    {
                        result = this[i];
                        break;
                    }
                }

                return result;
            }
        }
    }
}
