using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Annotations;

/// <summary>
/// Represents a collection of <seealso cref="PdfAnnotation"/> that is used by the <seealso cref="PdfPage"/>.
/// </summary>
public class PdfAnnotationCollection : Collection<PdfAnnotation>
{
    /// <summary>
    /// The page whose dictionary holds the Annots array that this collection mirrors index for
    /// index.
    /// </summary>
    private PdfPage ownerPage;

    /// <summary>
    /// Initializes a new instance of the <seealso cref="PdfAnnotationCollection"/> using the specified <seealso cref="PdfPage"/>.
    /// </summary>
    internal PdfAnnotationCollection(PdfPage currentUrl)
    {
      this.ownerPage = currentUrl;
    }

    /// <summary>
    /// Inserts the specified <seealso cref="PdfAnnotation"/> in to the collection.
    /// </summary>
    /// <param name="index">The location in the collection where you want to add the <seealso cref="PdfAnnotation"/></param>
    /// <param name="newItem">An <seealso cref="PdfAnnotation"/> to be added to the collection.</param>
    protected override void InsertItem(int index, PdfAnnotation newItem)
    {
      // An annotation already in the collection is ignored, so adding it twice changes neither the
      // list nor the Annots array.
      if (IndexOf(newItem) != -1)
      {
        return;
      }

      // The Annots array is created on first insert, so a page without annotations carries no
      // empty array.
      var collection = ownerPage.ContentStreamContainer[Mivoza.Pdf.Core.PdfNames.Annots] as Pdf.Core.Cos.PdfCosArray;

      if (collection == null)
      {
        collection = new Mivoza.Pdf.Core.Cos.PdfCosArray();
        ownerPage.ContentStreamContainer[Mivoza.Pdf.Core.PdfNames.Annots] = collection;
      }

      base.InsertItem(index, newItem);
      newItem.Page = ownerPage;
      // The dictionary is written into Annots only when it is absent, and its P entry is pointed
      // back at the page dictionary.
      if (collection.IndexOf(newItem.AnnotationDictionary) == -1)
      {
        collection.Insert(index, newItem.AnnotationDictionary);
        newItem.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames.P] = ownerPage.ContentStreamContainer;
      }
    }

    /// <summary>
    /// Removes an <seealso cref="PdfAnnotation"/> at the specified index and inserts a specified <seealso cref="PdfAnnotation"/>.
    /// </summary> 
    /// <param name="index">The zero based index of the element to replace.</param>
    /// <param name="newItem">The new <seealso cref="PdfAnnotation"/>.</param>
    protected override void SetItem(int index, PdfAnnotation newItem)
    {
      // Detach the outgoing annotation from the page before the new one takes its slot.
      Items[index].Page = null;
      base.SetItem(index, newItem);
      newItem.Page = ownerPage;

      var collection = ownerPage.ContentStreamContainer[Mivoza.Pdf.Core.PdfNames.Annots] as Pdf.Core.Cos.PdfCosArray;

      if (collection == null)
      {
        collection = new Mivoza.Pdf.Core.Cos.PdfCosArray();
        ownerPage.ContentStreamContainer[Mivoza.Pdf.Core.PdfNames.Annots] = collection;
      }

      // Replacing at the same index keeps the list and the Annots array aligned.
      collection[index] = newItem.AnnotationDictionary;
      newItem.AnnotationDictionary[Mivoza.Pdf.Core.PdfNames.P] = ownerPage.ContentStreamContainer;
    }

    /// <summary>
    /// Removes the annotation at the specified index of the collection.
    /// </summary>
    /// <param name="index">The zero-based index of the annotation to remove.</param>
    protected override void RemoveItem(int index)
    {
      Items[index].Page = null;
      base.RemoveItem(index);
      (ownerPage.ContentStreamContainer[Mivoza.Pdf.Core.PdfNames.Annots] as Pdf.Core.Cos.PdfCosArray).RemoveAt(index);
    }

    /// <summary>
    /// Removes all elements from the collection.
    /// </summary>
    protected override void ClearItems()
    {
      // Clear each annotation's P back-reference, then drop the Annots entry from the page
      // entirely.
      for (int i = Count - 1; i >= 0; i--)
      {
        this[i].AnnotationDictionary[Mivoza.Pdf.Core.PdfNames.P] = null;
      }

      ownerPage.ContentStreamContainer[Mivoza.Pdf.Core.PdfNames.Annots] = null;
      base.ClearItems();
    }

    /// <summary>
    /// Moves the specified <seealso cref="PdfAnnotation"/> by the specified step in the collection.
    /// </summary>
    /// <param name="annotation">The <seealso cref="PdfAnnotation"/> to move.</param>
    /// <param name="step">A positive value results in a forward move and a negative value results in a backward move.</param>
    /// <returns>true if the item is moved; false if it is not found in the collection.</returns>
    public bool MoveAnnotation(PdfAnnotation annotation, int step)
    {
      var currentIndex = IndexOf(annotation);

      if (currentIndex == -1)
      {
        return false;
      }

      if (step == 0)
      {
        return false;
      }

      // A move that would leave the valid range is refused. For example, with Count 4, index 2 and
      // step 2 give 4, which is not below 4, so it returns false.
      if ((currentIndex + step < 0 && step < 0) || (currentIndex + step >= this.Count && step > 0))
      {
        return false;
      }

      // The base methods skip the overrides, so Page and P stay untouched. The Annots array is
      // then moved by the same indices. For example, index 1 and step 2 put the annotation at 3.
      base.RemoveItem(currentIndex);
      base.InsertItem(currentIndex + step, annotation);

      var collection = ownerPage.ContentStreamContainer[Mivoza.Pdf.Core.PdfNames.Annots] as Pdf.Core.Cos.PdfCosArray;

      var tmp = collection[currentIndex];
      collection.RemoveAt(currentIndex);
      collection.Insert(currentIndex + step, tmp);

      return true;
    }
}
