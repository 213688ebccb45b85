/*
 * Copies a page dictionary so the copy can be edited without changing the source: the copy gets
 * its own key map and its own Annots and Contents arrays, and each annotation dictionary held
 * directly in Annots is copied one level deep. All other values, including indirect references and
 * content streams, are shared with the source page. ClonePageDictionary copies the page first
 * because the two array helpers write their new arrays back into whichever dictionary they are
 * given.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class XmlFileEditor
    {
        public XmlFileEditor()
        {
        }

        internal static PdfCosDictionary ClonePageDictionary(PdfCosDictionary cosPage)
        {
            // Reassigning the parameter makes the helpers below write into the copy, so the
            // caller's dictionary is left untouched.
            cosPage = ShallowCloneDictionary(cosPage);
            CloneAnnotsArray(cosPage);
            CloneContentsArray(cosPage);
            return cosPage; 
        }

        internal static PdfCosDictionary ShallowCloneDictionary(PdfCosDictionary cosDictionary)
        {
            PdfCosDictionary aPageClone;
            // The container subtype is kept, so a copied container is still a container.
            if (cosDictionary is PdfCosDictionaryContainer)
            {
                aPageClone = new PdfCosDictionaryContainer();
            }
            else
            {
                aPageClone = new PdfCosDictionary();
            }
            foreach (KeyValuePair<PdfCosName, PdfCosObject> aKeyValue in cosDictionary.BackingDictionary)
            {   
                aPageClone[aKeyValue.Key] = aKeyValue.Value;
            }
            return aPageClone;
        }

        internal static void CloneAnnotsArray(PdfCosDictionary cosPage)
        {
            PdfCosArray aAnnots = cosPage[PdfNames.Annots] as PdfCosArray;
            if (aAnnots != null)
            {
                PdfCosArray aAnnotsClone = new PdfCosArray();
                for (int i = 0; i < aAnnots.Length; i++)
                {
                    // Annotation dictionaries held directly are copied one level deep, and
                    // indirect references are kept so they still point at the shared objects. Any
                    // other kind of entry is left out of the new array.
                    PdfCosDictionary aaAnnot = aAnnots[i] as PdfCosDictionary;
                    if (aaAnnot != null)
                    {
                        aaAnnot = ShallowCloneDictionary(aaAnnot);
                        aAnnotsClone.Add(aaAnnot);
                    }
                    else
                    {
                        PdfCosIndirectReference aaAnnotRef = aAnnots[i] as PdfCosIndirectReference;
                        if (aaAnnotRef != null)
                        {
                            aAnnotsClone.Add(aaAnnotRef);
                        }
                    }
                }
                cosPage[PdfNames.Annots] = aAnnotsClone;
            }
        }

        internal static void CloneContentsArray(PdfCosDictionary cosPage)
        {
            // Only an array is rebuilt; any other Contents value stays shared with the source
            // page.
            PdfCosArray content = cosPage[Core.PdfNames.Contents] as PdfCosArray;
            if (content != null)
            {
                PdfCosArray contentArray = new PdfCosArray();
                for (int i = 0; i < content.Length; i++)
                {
                    contentArray.Add(content[i]);
                }
                cosPage[Core.PdfNames.Contents] = contentArray;
            }
        }
    }
}
