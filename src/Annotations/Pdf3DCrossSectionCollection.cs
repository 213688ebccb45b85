/*
 * Keeps a list of cross-section wrappers in step with the /SA array of an owning view dictionary.
 * The constructor loads the dictionary entries already in /SA. The overridden mutators change the
 * list and the array together, create /SA on the first insert, and drop it once it becomes empty.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DCrossSectionCollection : Collection<Pdf3DCrossSection>
  {
    private PdfCosDictionary ownerViewDictionary;

    internal Pdf3DCrossSectionCollection(PdfCosDictionary currentUrl)
    {
      this.ownerViewDictionary = currentUrl;
      if (!(currentUrl.GetKeyValueAsArray("/SA", null) is PdfCosArray pdfCosArray))
        return;
      for (var index = 0; index < pdfCosArray.Length; ++index)
      {
        if (pdfCosArray[index] is PdfCosDictionary crossSectionDictionary)
        {
          Pdf3DCrossSection newItem = new Pdf3DCrossSection(crossSectionDictionary);
          // Adds through Items to bypass InsertItem. That method would find each loaded dictionary
          // already in /SA and skip it.
          Items.Add(newItem);
        }
      }
    }

    protected override void InsertItem(int index, Pdf3DCrossSection newItem)
    {
      // Creates and attaches an empty /SA on demand, so the first insert into a view without
      // sections still links the array.
      if (!(ownerViewDictionary.GetKeyValueAsArray("/SA", null) is PdfCosArray pdfCosArray))
      {
        pdfCosArray = new PdfCosArray();
        ownerViewDictionary[PdfNames.SA] = pdfCosArray;
      }
      // A section whose dictionary is already in /SA is silently ignored, and the list stays
      // unchanged.
      if (pdfCosArray.IndexOf(newItem.CrossSectionCosDictionary) != -1)
        return;
      base.InsertItem(index, newItem);
      pdfCosArray.Insert(index, newItem.CrossSectionCosDictionary);
    }

    protected override void SetItem(int index, Pdf3DCrossSection newItem)
    {
      if (!(ownerViewDictionary.GetKeyValueAsArray("/SA", null) is PdfCosArray pdfCosArray))
      {
        pdfCosArray = new PdfCosArray();
        ownerViewDictionary[PdfNames.SA] = pdfCosArray;
      }
      base.SetItem(index, newItem);
      pdfCosArray[index] = newItem.CrossSectionCosDictionary;
    }

    protected override void RemoveItem(int index)
    {
      // The item is read before the base removal, because its dictionary is needed afterwards to
      // find the array entry.
      Pdf3DCrossSection removedItem = this[index];
      base.RemoveItem(index);
      if (!(ownerViewDictionary[PdfNames.SA] is PdfCosArray pdfCosArray))
        return;
      pdfCosArray.Remove(removedItem.CrossSectionCosDictionary);
      // When the last section is removed, /SA is deleted instead of being left as an empty array.
      if (pdfCosArray.Length != 0)
        return;
      ownerViewDictionary[PdfNames.SA] = null;
    }

    protected override void ClearItems()
    {
      base.ClearItems();
      ownerViewDictionary[PdfNames.SA] = null;
    }
  }
}
