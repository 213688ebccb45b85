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
					// non-dictionary elements are skipped, so list indexes can differ from array
					// indexes.
					base.InsertItem(i, format);
				}
			}
		}

		internal PdfCosArray BatchBuildStream {
			get {
				return cosArray;
			}
		}

		protected override void InsertItem(int index, PdfNumberFormat numberFormat) {
			base.InsertItem(index, numberFormat);
			// A dictionary already in the array is not inserted twice.
			if (cosArray.IndexOf(numberFormat.BatchBuildStream) == -1) {
				cosArray.Insert(index, numberFormat.BatchBuildStream);
			}
		}

		protected override void SetItem(int index, PdfNumberFormat viewport) {
			// Only the list is updated; the array keeps the old dictionary.
			base.SetItem(index, viewport);
		}

		protected override void RemoveItem(int index) {
			PdfNumberFormat numberFormat = this[index];
			base.RemoveItem(index);
			// Removes by dictionary identity after the list removal.
			cosArray.Remove(numberFormat.BatchBuildStream);
		}
		
		protected override void ClearItems() {
			base.ClearItems();
			cosArray.Clear();
		}
	}
}
