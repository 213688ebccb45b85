using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a collection of <see cref="PdfAlternateImage"/> objects.
    /// </summary>
    public class PdfAlternateImageCollection : System.Collections.ObjectModel.Collection<PdfAlternateImage>
    {
        private PdfCosArray alternatesArray;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAlternateImageCollection"/> class.
		/// </summary>
        public PdfAlternateImageCollection()
        {
            alternatesArray = new PdfCosArray();
        }

		/// <summary>
		/// Gets cos representation of the alternative image collection.
		/// </summary>
        internal PdfCosArray AlternatesArray
        {
            get { return alternatesArray; }
        }

		/// <summary>
		/// Inserts alternative image at index.
		/// </summary>
		/// <param name="index">Index at which alternative image should be inserted.</param>
		/// <param name="alternateImage">Alternative image that should be inserted.</param>
        protected override void InsertItem(int index, PdfAlternateImage alternateImage)
        {
            // An alternate whose dictionary is already in the array is ignored without an error,
            // so indexes of the list and array stay aligned.
            if (alternatesArray.IndexOf(alternateImage.AlternateDictionary) == -1)
            {
                base.InsertItem(index, alternateImage);
                alternatesArray.Insert(index, alternateImage.AlternateDictionary);
            }
        }

		/// <summary>
		/// Sets alternative image at index.
		/// </summary>
		/// <param name="index">Index at which alternative image should be set.</param>
		/// <param name="alternateImage">Alternative image that should be set.</param>
        protected override void SetItem(int index, PdfAlternateImage alternateImage)
        {
            base.SetItem(index, alternateImage);
            // Replaces by index, which relies on the list and the array having the same order.
            alternatesArray[index] = alternateImage.AlternateDictionary;
        }

		/// <summary>
		/// Removes alternative image at specified index.
		/// </summary>
		/// <param name="index">Index of the alternative image that should be removed.</param>
        protected override void RemoveItem(int index)
        {
            PdfAlternateImage alternateImage = base[index];
            base.RemoveItem(index);
            // Removes by value, not by index, and is only valid because duplicates are never
            // inserted.
            alternatesArray.Remove(alternateImage.AlternateDictionary);
        }

		/// <summary>
		/// Clears alternative image collection.
		/// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            alternatesArray.Clear();
        }
    }
}
