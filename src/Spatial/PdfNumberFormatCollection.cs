using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial {
	/// <summary>
	/// Keeps the list and the underlying array in the same order; every change to one must be
	/// applied to the other.
	/// </summary>
	public class PdfNumberFormatCollection: Collection<PdfNumberFormat> {
		PdfCosArray cosArray;

		public PdfNumberFormatCollection() {
			cosArray = new PdfCosArray();
		}

		internal PdfNumberFormatCollection(PdfCosArray cosArray) {
			this.cosArray = cosArray;
			for (int i = 0; i < cosArray.Length; i++) {
				PdfCosDictionary formatD = cosArray[i] as PdfCosDictionary;
				if (formatD != null) {
					PdfNumberFormat format = new PdfNumberFormat(formatD);
					// Calls base.InsertItem so the existing array is not modified while loading;
					// non-dictionary elements are skipped, and each format goes at the end of the
					// list.
					base.InsertItem(Count, format);
				}
			}
		}

		internal PdfCosArray NumberFormatsCosArray {
			get {
				return cosArray;
			}
		}

		protected override void InsertItem(int index, PdfNumberFormat numberFormat) {
			// A dictionary already in the array is not inserted twice, to the list or the array.
			if (cosArray.IndexOf(numberFormat.NumberFormatCosDictionary) == -1) {
				base.InsertItem(index, numberFormat);
				cosArray.Insert(index, numberFormat.NumberFormatCosDictionary);
			}
		}

		protected override void SetItem(int index, PdfNumberFormat viewport) {
			// The old dictionary is replaced in the array as well.
			cosArray[cosArray.IndexOf(this[index].NumberFormatCosDictionary)] = viewport.NumberFormatCosDictionary;
			base.SetItem(index, viewport);
		}

		protected override void RemoveItem(int index) {
			PdfNumberFormat numberFormat = this[index];
			base.RemoveItem(index);
			// Removes by dictionary identity after the list removal.
			cosArray.Remove(numberFormat.NumberFormatCosDictionary);
		}
		
		protected override void ClearItems() {
			base.ClearItems();
			cosArray.Clear();
		}
	}
}
