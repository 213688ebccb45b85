using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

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

            // Nodes are compared by reference, so a tree whose /Kids point back is walked once.
            List<PdfCosDictionary> visited = new List<PdfCosDictionary>();
            Stack<PdfCosDictionary> pending = new Stack<PdfCosDictionary>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                PdfCosDictionary current = pending.Pop();
                if (current == null || visited.Exists(v => ReferenceEquals(v, current)))
                {
                    continue;
                }
                visited.Add(current);

                PdfCosArray names = current[PdfNames.Names] as PdfCosArray;
                if (names != null)
                {
                    for (int i = 0; i + 1 < names.Length; i += 2)
                    {
                        PdfCosString name = names[i] as PdfCosString;
                        PdfCosDictionary fileSpecification = names[i + 1] as PdfCosDictionary;
                        if (name != null && fileSpecification != null)
                        {
                            base.InsertItem(Count, new PdfDocumentFileAttachment(name, fileSpecification));
                        }
                    }
                }

                PdfCosArray kids = current[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    for (int i = kids.Length - 1; i >= 0; i--)
                    {
                        pending.Push(kids[i] as PdfCosDictionary);
                    }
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
