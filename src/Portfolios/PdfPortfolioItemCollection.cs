using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Provides collection for portfolio items.
    /// </summary>
    public class PdfPortfolioItemCollection : Collection<PdfPortfolioItem>
    {
        #region Fields

        /// <summary>
        /// Holds name/value pairs flattened as [key0, value0, key1, value1, ...], so item i always
        /// sits at positions 2i and 2i+1.
        /// </summary>
        PdfCosArray _cosArray; // backing cos array

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the Names/EmbeddedFiles name tree; if either level is missing the collection
        /// starts empty over a new array.
        /// </summary>
        internal PdfPortfolioItemCollection(PdfCosDictionary cosDictionary)
        {
            PdfCosDictionary names = cosDictionary[PdfNames.Names] as PdfCosDictionary;

            if (names != null)
            {
                PdfCosDictionary embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;

                if (embeddedFiles != null)
                {
                    _cosArray = ReduceStream(embeddedFiles);
                }
            }

            // if cos array is null
            // create new instance
            if (_cosArray == null)
            {
                _cosArray = new PdfCosArray();
            }

            // append new items
            for (int i = 0; i < _cosArray.Length; i += 2)
            {
                // Builds items straight from the pairs through base.InsertItem, so the pairs are
                // not inserted a second time into the backing array.
                PdfPortfolioItem item = new PdfPortfolioItem(_cosArray[i + 1] as PdfCosDictionary);
                item.FileSpecification = _cosArray[i] as PdfCosString;
                // Pair index i maps to item i/2, e.g. positions 4 and 5 become item 2.
                base.InsertItem(i / 2, item);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Flattens a whole name tree into one pair array in depth-first order.
        /// </summary>
        PdfCosArray ReduceStream(PdfCosDictionary nameTree)
        {
            PdfCosArray entries = new PdfCosArray();
            ProcessQueue(entries, nameTree);
            return entries;
        }

        void ProcessQueue(PdfCosArray entries, PdfCosDictionary node)
        {
            ProcessQueue(entries, node, new List<PdfCosDictionary>());
        }

        /// <summary>
        /// The ancestors list holds only the current path, so a kid that points back to an ancestor
        /// is skipped instead of recursing forever.
        /// </summary>
        void ProcessQueue(PdfCosArray entries, PdfCosDictionary node, List<PdfCosDictionary> ancestors)
        {
            PdfCosArray names = node[PdfNames.Names] as PdfCosArray;

            if (names != null)
            {
                for (int i = 0; i < names.Length; i += 2)
                {
                    PdfCosString key = names[i] as PdfCosString;
                    PdfCosDictionary value = names[i + 1] as PdfCosDictionary;

                    // Pairs whose value is not a dictionary are dropped, which keeps the flattened
                    // array strictly paired.
                    if (value != null)
                    {
                        entries.Add(key);
                        entries.Add(value);
                    }
                }
            }

            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;

            if (kids != null)
            {
                ancestors.Add(node);

                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;

                    // skip kids that refer back to a node on the current path
                    if (!ancestors.Exists(a => ReferenceEquals(a, kid)))
                    {
                        ProcessQueue(entries, kid, ancestors);
                    }
                }

                // Pops this node after its kids are visited, so a node reached again by a
                // different path is still walked.
                ancestors.RemoveAt(ancestors.Count - 1);
            }
        }

        /// <summary>
        /// Inserts an element into the <see cref="Collection&lt;T&gt;" /> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, PdfPortfolioItem newItem)
        {
            // An item already in the collection is ignored, which keeps duplicates out of both
            // lists.
            if (this.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);

                // An empty key is filled from the current ticks plus the count, so new items get a
                // key that differs from existing ones.
                if (String.IsNullOrEmpty(newItem.FileSpecification.Value))
                {
                    newItem.FileSpecification.Value = DateTime.Now.Ticks.ToString() + this.Count.ToString();
                }

                // The key goes in before the value so the pair order stays key, value.
                _cosArray.Insert(index * 2, newItem.FileSpecification);
                _cosArray.Insert((index * 2) + 1, newItem.EmbeddedFile.Dictionary);
            }
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, PdfPortfolioItem newItem)
        {
            base.SetItem(index, newItem);

            _cosArray[index * 2] = newItem.FileSpecification;
            _cosArray[index * 2 + 1] = newItem.EmbeddedFile.Dictionary;
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="Collection&lt;T&gt;" />.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            // The value at 2i+1 is removed before the key at 2i; doing it the other way would
            // shift the value onto 2i and remove the wrong entry.
            _cosArray.RemoveAt(index * 2 + 1);
            _cosArray.RemoveAt(index * 2);
        }

        /// <summary>
        /// Removes all elements from the <see cref="Collection&lt;T&gt;" />.
        /// </summary>
        protected override void ClearItems()
        {
            _cosArray.Clear();
            base.ClearItems();
        }

        /// <summary>
        /// Rewrites every key and then sorts the items by ordinal comparison of the new keys; each
        /// swap goes through SetItem, so the backing array is reordered too.
        /// </summary>
        internal void NormalizeAndSortKeys()
        {
            PcitureSettings sysObj = Mivoza.Pdf.NetStandard.PcitureSettings.ReduceAction;

            for (int i = 0; i < this.Count; i++)
            {
                byte[] deploy = sysObj.EncodeText(this[i].FileSpecification.Value);
                this[i].FileSpecification.Value = sysObj.DecodeBytes(deploy);
            }

            // bubble sort
            bool sorted = false;
            while (!sorted)
            {
                sorted = true;
                for (int i = 0; i < this.Count - 1; i++)
                {
                    // Uses ordinal comparison, so the order is by character code and does not
                    // depend on culture.
                    if (string.CompareOrdinal(this[i].FileSpecification.Value, this[i + 1].FileSpecification.Value) > 0)
                    {
                        PdfPortfolioItem item = this[i];
                        this[i] = this[i + 1];
                        this[i + 1] = item;
                        sorted = false;
                    }
                }
            }
        }

        #endregion

        #region Properties

        internal PdfCosArray ItemsArray
        {
            get { return _cosArray; }
        }

        /// <summary>
        /// Gets portfolio item at the specified name.
        /// </summary>
        /// <param name="name">The name of the portfolio item to locate.</param>
        /// <returns>Portfolio item if item name is found, otherwise null.</returns>
        public PdfPortfolioItem this[string name]
        {
            // Linear search by exact key; the first match wins and null is returned when nothing
            // matches.
            get
            {
                PdfPortfolioItem item = null;

                for (int i = 0; i < Count; i++)
                {
                    if (this[i].FileSpecification.Value == name)
                    {
                        item = this[i];
                        break;
                    }
                }

                return item;
            }
        }

        #endregion
    }
}
