using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// The named destinations of a document.
    /// </summary>
    public class PdfNamedDestinationCollection : Collection<PdfNamedDestination>
    {
        /// <summary>
        /// Flat names array: entry 2*i is the name and 2*i+1 the destination array of item i.
        /// </summary>
        private PdfCosArray namesArray;

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public PdfNamedDestinationCollection()
        {
            namesArray = new PdfCosArray();
        }

        /// <summary>
        /// Reads the /Dests name tree of the catalog's /Names dictionary and the older /Dests
        /// dictionary of the catalog. With copyDestinations the destination arrays are copied, so
        /// that changing them does not change the file they come from.
        /// </summary>
        internal PdfNamedDestinationCollection(PdfCosDictionary catalog, bool copyDestinations)
            : this()
        {
            PdfCosDictionary namesDictionary = catalog[PdfNames.Names] as PdfCosDictionary;
            if (namesDictionary != null)
            {
                PdfCosDictionary root = namesDictionary[PdfNames.Dests] as PdfCosDictionary;
                foreach (KeyValuePair<PdfCosString, PdfCosObject> pair in PcitureResolver.EnumeratePairs(root))
                {
                    AddLoaded(pair.Key, pair.Value, copyDestinations);
                }
            }

            PdfCosDictionary dests = catalog[PdfNames.Dests] as PdfCosDictionary;
            if (dests != null)
            {
                foreach (string key in dests.Keys)
                {
                    AddLoaded(new PdfCosString(key.Substring(1)), dests[key], copyDestinations);
                }
            }
        }

        private void AddLoaded(PdfCosString name, PdfCosObject value, bool copyDestinations)
        {
            // A destination is an array, or a dictionary whose /D entry is the array.
            PdfCosArray array = value as PdfCosArray;
            PdfCosDictionary dictionary = value as PdfCosDictionary;
            if (array == null && dictionary != null)
            {
                array = dictionary[PdfNames.D] as PdfCosArray;
            }
            if (array == null || array.Length == 0)
            {
                return;
            }

            if (copyDestinations)
            {
                PdfCosArray copy = new PdfCosArray();
                for (int i = 0; i < array.Length; i++)
                {
                    copy.Add(array[i]);
                }
                array = copy;
            }

            PdfNamedDestination namedDestination = new PdfNamedDestination();
            namedDestination.NameCosString = name;
            if (array[0] is PdfCosNumber)
            {
                namedDestination.Destination = new PdfPageNumberDestination(array);
            }
            else
            {
                namedDestination.Destination = new PdfPageDirectDestination(array);
            }
            base.InsertItem(Count, namedDestination);
        }

        /// <summary>
        /// The flat names array written as the /Names entry of the /Dests name tree.
        /// </summary>
        internal PdfCosArray NamesArray
        {
            get { return namesArray; }
        }

        /// <summary>
        /// Rebuilds the names array from the collection, sorted by name as a name tree requires.
        /// Entries without a destination are left out.
        /// </summary>
        internal void UpdateNamesArray()
        {
            List<PdfNamedDestination> sorted = new List<PdfNamedDestination>(this);
            sorted.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));

            namesArray.Clear();
            for (int i = 0; i < sorted.Count; i++)
            {
                if (sorted[i].Destination != null && sorted[i].Destination.CosArray != null)
                {
                    namesArray.Add(sorted[i].NameCosString);
                    namesArray.Add(sorted[i].Destination.CosArray);
                }
            }
        }

        /// <summary>
        /// Gets the named destination with the given name, null if there is none.
        /// </summary>
        public PdfNamedDestination this[string name]
        {
            get
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Name == name)
                    {
                        return this[i];
                    }
                }
                return null;
            }
        }
    }
}
