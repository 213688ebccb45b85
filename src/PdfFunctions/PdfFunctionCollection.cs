/*
 * Keeps a list of PdfFunction objects in step with an underlying PdfCosArray. The constructor
 * wraps each dictionary entry of the array as a function, and each later insert, replace, remove
 * or clear made through the collection is copied onto the array.
 */
namespace Mivoza.Pdf.PdfFunctions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Core.Cos;

    public class PdfFunctionCollection : Collection<PdfFunction>
    {
        private PdfCosArray array;

        /// <summary>
        /// Entries that are neither containers nor dictionaries are skipped, so Count can be
        /// smaller than the array's Length. Loading calls base.InsertItem directly, which bypasses
        /// the override, so nothing is written back to the array.
        /// </summary>
        internal PdfFunctionCollection(PdfCosArray currentArray)
        {
            array = currentArray;

            for (int i = 0; i < currentArray.Length; i++)
            {
                PdfCosDictionaryContainer cosFunction = currentArray[i] as PdfCosDictionaryContainer;

                if (cosFunction == null)
                {
                    PdfCosDictionary cosFunctionDictionary = currentArray.GetElement(i) as PdfCosDictionary;

                    if (cosFunctionDictionary != null)
                    {
                        cosFunction = cosFunctionDictionary.ToContainer();
                    }
                }

                if (cosFunction != null)
                {
                    PdfFunction currentFunction = PdfFunction.CreateFromCosFunction(cosFunction);
                    base.InsertItem(Count, currentFunction);
                }
            }
        }

        protected override void InsertItem(int index, PdfFunction newItem)
        {
            base.InsertItem(index, newItem);

            if (array.IndexOf(newItem.FunctionCosDictionary) == -1)
            {
                array.Insert(index, newItem.FunctionCosDictionary);
            }
        }

        protected override void SetItem(int index, PdfFunction newItem)
        {
            base.SetItem(index, newItem);

            array[index] = newItem.FunctionCosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            PdfFunction removedItem = this[index];

            base.RemoveItem(index);

            // The array entry is removed by value, not by index.
            array.Remove(removedItem.FunctionCosDictionary);
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            array.Clear();
        }
    }
}
