using System;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Keeps a list of rich media assets in step with the flat Names array of its COS dictionary,
    /// where each asset takes two slots: its name string, then its dictionary.
    /// </summary>
    public class PdfRichMediaAssetCollection : Collection<PdfRichMediaAsset>
    {
        private PdfCosDictionary cosDictionary;

        internal PdfRichMediaAssetCollection()
        {
            // A new collection starts with an empty Names array so later inserts can always cast
            // it to an array.
            this.cosDictionary = new PdfCosDictionaryContainer();
            this.cosDictionary[PdfNames.Names] = new PdfCosArray();
        }

        internal PdfRichMediaAssetCollection(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
            // A missing or non-array Names entry is replaced by an empty array, so the overrides
            // below never see null.
            var currentNamesArray = cosDictionary[PdfNames.Names] as PdfCosArray;
            if (currentNamesArray == null)
            {
                currentNamesArray = new PdfCosArray();
                cosDictionary[PdfNames.Names] = currentNamesArray;
            }

            int cursorPos = 0;
            // Only whole pairs are read; with an odd length the trailing name is ignored, e.g.
            // length 5 gives 2 pairs.
            for (int i = 0; i < currentNamesArray.Length / 2; ++i)
            {
                var nameObject = currentNamesArray[2 * i] as PdfCosString;
                // Pairs whose key is not a string or whose value is not a dictionary are skipped,
                // so list index and pair index can differ after loading.
                if (nameObject != null)
                {
                    var current = currentNamesArray[2 * i + 1] as PdfCosDictionary;
                    if (current != null)
                    {
                        var asset = new PdfRichMediaAsset(nameObject.Value, current);
                        // The base insert is called so that loading does not write the pairs back
                        // into the array a second time.
                        base.InsertItem(cursorPos++, asset);
                    }
                }
            }
        }

        internal PdfCosDictionary AssetsCosDictionary
        {
            get { return this.cosDictionary; }
        }

        /// <summary>
        /// Inserts new rich media asset to the specified position.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="newItem"/> should be inserted.</param>
        /// <param name="newItem">The <see cref="PdfRichMediaAsset"/> to insert.</param>
        protected override void InsertItem(int index, PdfRichMediaAsset newItem)
        {
            var currentNamesArray = this.cosDictionary[PdfNames.Names] as PdfCosArray;
            // An asset whose dictionary is already in the array is ignored, so adding the same
            // asset twice leaves one entry.
            if (currentNamesArray.IndexOf(newItem.AssetFileSpecification.Dictionary) == -1)
            {
                // Asset index i maps to array slots 2*i and 2*i+1, e.g. index 3 gives slots 6 and
                // 7.
                currentNamesArray.Insert(2 * index, new PdfCosString(newItem.AssetName));
                currentNamesArray.Insert(2 * index + 1, newItem.AssetFileSpecification.Dictionary);

                base.InsertItem(index, newItem);
            }
        }

        /// <summary>
        /// Replaces the element at the specified index with new.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">New element.</param>
        protected override void SetItem(int index, PdfRichMediaAsset newItem)
        {
            var currentNamesArray = this.cosDictionary[PdfNames.Names] as PdfCosArray;
            // A replacement whose dictionary is already in the array is ignored, and the old item
            // stays.
            if (currentNamesArray.IndexOf(newItem.AssetFileSpecification.Dictionary) == -1)
            {
                currentNamesArray[2 * index] = new PdfCosString(newItem.AssetName);
                currentNamesArray[2 * index + 1] = newItem.AssetFileSpecification.Dictionary;

                base.SetItem(index, newItem);
            }
        }

        /// <summary>
        /// Removes the rich media asset at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            var currentNamesArray = this.cosDictionary[PdfNames.Names] as PdfCosArray;
            // The dictionary slot is removed first, because removing 2*index first would shift the
            // dictionary down onto 2*index.
            currentNamesArray.RemoveAt(2 * index + 1);
            currentNamesArray.RemoveAt(2 * index);
        }

        /// <summary>
        /// Removes all items from the <see cref="PdfRichMediaAssetCollection"/>
        /// </summary>
        protected override void ClearItems()
        {
            (this.cosDictionary[PdfNames.Names] as PdfCosArray).Clear();
            base.ClearItems();
        }
    }
}
