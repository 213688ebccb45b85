/*
 * Makes a shallow copy of a page dictionary so the copy gets its own Annots and Contents arrays.
 * ClonePage copies the top level, then replaces Annots with a new array of copied annotation
 * dictionaries and Contents with a new array holding the same items. Other entries are copied as
 * they are.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	internal class PageDictionaryCloner
	{
		internal static PdfCosDictionary ClonePage(PdfCosDictionary pageObject)
		{
			pageObject = CloneDictionary(pageObject);
			CloneAnnotations(pageObject);
			CloneContents(pageObject);
			return pageObject;
		}

		internal static PdfCosDictionary CloneDictionary(PdfCosDictionary source)
		{
			// The copy keeps the container type of the source.
			PdfCosDictionary result = source is PdfCosDictionaryContainer ? new PdfCosDictionaryContainer() : new PdfCosDictionary();

			foreach(KeyValuePair<PdfCosName, PdfCosObject> kvp in source.BackingDictionary)
			{
				// Values are assigned as they are, not cloned here.
				result[kvp.Key] = kvp.Value;
			}

			return result;
		}

		/// <summary>
		/// Adjusts reference in annotations.
		/// </summary>
		/// <param name="pageObject">Page dictionary holding the Annots array.</param>
		internal static void CloneAnnotations(PdfCosDictionary pageObject)
		{
			PdfCosArray annotsObject = pageObject[PdfNames.Annots] as PdfCosArray;
			if(annotsObject != null)
			{
				PdfCosArray modifiedAnnotsObject = new PdfCosArray();

				int index = 0;
				while(index < annotsObject.Length)
				{
					// Direct dictionaries are copied; indirect references are kept as they are, so
					// their targets stay shared; any other item is left out of the new array.
					PdfCosDictionary annotationObject = annotsObject[index] as PdfCosDictionary;
					if(annotationObject != null)
					{
						annotationObject = PageDictionaryCloner.CloneDictionary(annotationObject);
						modifiedAnnotsObject.Add(annotationObject);
					}
					else
					{
						PdfCosIndirectReference indirectReference = annotsObject[index] as PdfCosIndirectReference;
						if(indirectReference != null)
						{
							modifiedAnnotsObject.Add(indirectReference);
						}
					}
					++index;
				}

				pageObject[PdfNames.Annots] = modifiedAnnotsObject;
			}
		}

		internal static void CloneContents(PdfCosDictionary pageObject)
		{
			// A Contents entry that is a single stream is not an array and stays as it is.
			PdfCosArray contentsObject = pageObject[PdfNames.Contents] as PdfCosArray;

			if(contentsObject != null)
			{
				PdfCosArray modifiedContentsObject = new PdfCosArray();

				for(int i = 0; i < contentsObject.Length; ++i)
				{
					modifiedContentsObject.Add(contentsObject[i]);
				}

				pageObject[PdfNames.Contents] = modifiedContentsObject;
			}
		}
	}
}
