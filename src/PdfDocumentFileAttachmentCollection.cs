using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The files embedded in a document (the /EmbeddedFiles name tree).
    /// </summary>
    public class PdfDocumentFileAttachmentCollection : Collection<PdfDocumentFileAttachment>
    {
        /// <summary>
        /// Flat names array: entry 2*i is the name and 2*i+1 the file specification of item i.
        /// </summary>
        private PdfCosArray namesArray = new PdfCosArray();

        internal PdfDocumentFileAttachmentCollection(PdfCosDictionary catalog)
        {
            PdfCosDictionary namesDictionary = catalog[PdfNames.Names] as PdfCosDictionary;
            PdfCosDictionary root = namesDictionary != null ? namesDictionary[PdfNames.EmbeddedFiles] as PdfCosDictionary : null;

            foreach (KeyValuePair<PdfCosString, PdfCosObject> pair in PcitureResolver.EnumeratePairs(root))
            {
                PdfCosDictionary fileSpecification = pair.Value as PdfCosDictionary;
                if (fileSpecification != null)
                {
                    base.InsertItem(Count, new PdfDocumentFileAttachment(pair.Key, fileSpecification));
                }
            }
        }

        /// <summary>
        /// The flat names array written as the /Names entry of the /EmbeddedFiles name tree.
        /// </summary>
        internal PdfCosArray NamesArray
        {
            get { return namesArray; }
        }

        /// <summary>
        /// Rebuilds the names array from the collection, sorted by name as a name tree requires.
        /// </summary>
        internal void UpdateNamesArray()
        {
            List<PdfDocumentFileAttachment> sorted = new List<PdfDocumentFileAttachment>(this);
            sorted.Sort((a, b) => string.CompareOrdinal(a.Name.Value, b.Name.Value));

            namesArray.Clear();
            for (int i = 0; i < sorted.Count; i++)
            {
                namesArray.Add(sorted[i].Name);
                namesArray.Add(sorted[i].CosDictionary);
            }
        }

        /// <summary>
        /// Gets the attachment with the given name, null if there is none.
        /// </summary>
        public PdfDocumentFileAttachment this[string name]
        {
            get
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Name.Value == name)
                    {
                        return this[i];
                    }
                }
                return null;
            }
        }
    }
}
