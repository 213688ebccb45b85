using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a collection of calculated fields, a calculated field is a field whose value is calculated automatically as a result of value changing to other field in the collection.
	/// </summary>
	public class PdfCalculatedFieldCollection : Collection<PdfField>
	{
		private PdfForm document;
		/// <summary>
		/// With a document, a /CO array always exists after construction, so later inserts and
		/// replacements have an array to write into. A null document creates nothing.
		/// </summary>
		internal PdfCalculatedFieldCollection(PdfForm document)
		{
			this.document = document;
			if (document != null)
			{
				PdfCosArray fieldsArray = document.CosObject[PdfNames.CO] as PdfCosArray;
				if (fieldsArray == null)
				{
					fieldsArray = new PdfCosArray();
					document.CosObject[PdfNames.CO] = fieldsArray;
				}
			}
		}

		/// <summary>
		/// Lists the fields that the /CO array of a loaded form names, without changing the array.
		/// </summary>
		internal void Load(PdfFieldCollection fields)
		{
			// The base method is called so the override does not remove the /CO array that is read
			// on the next line.
			base.ClearItems();
			PdfCosArray fieldsArray = document.CosObject[PdfNames.CO] as PdfCosArray;
			for (int i = 0; fieldsArray != null && i < fieldsArray.Length; i++)
			{
				for (int j = 0; j < fields.Count; j++)
				{
					// Entries are matched by comparing dictionaries with ==, and an entry with no
					// matching field is skipped. The collection can then hold fewer items than the
					// array.
					if (fields[j].FieldDictionary == fieldsArray[i])
					{
						// The base method is called so the field is listed without being written
						// into /CO a second time.
						base.InsertItem(Count, fields[j]);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Inserts a field as a calculated field at the specified index.
		/// </summary>
		/// <param name="index">The index at which the field should be inserted.</param>
		/// <param name="newItem">The field to insert.</param>
		protected override void InsertItem(int index, PdfField newItem)
		{
			// A field already in the collection is ignored without an error, so each field appears
			// at most once through this path.
			if (IndexOf(newItem) == -1)
			{
				PdfCosArray fieldsArray = document.CosObject[PdfNames.CO] as PdfCosArray;
				if (fieldsArray == null)
				{
					fieldsArray = new PdfCosArray();
					document.CosObject[PdfNames.CO] = fieldsArray;
				}
				// The list and the array are inserted at the same index so their positions stay
				// aligned.
				base.InsertItem(index, newItem);
				fieldsArray.Insert(index, newItem.FieldDictionary);
			}
		}

		/// <summary>
		/// Replaces the field as a calculated field at the specified index.
		/// </summary>
		/// <param name="index">The index of item to replace.</param>
		/// <param name="newItem">The new value for the element at the specified index.</param>
		protected override void SetItem(int index, PdfField newItem)
		{
			base.SetItem(index, newItem);
			PdfCosArray fieldsArray = document.CosObject[PdfNames.CO] as PdfCosArray;
			if (fieldsArray == null)
			{
				fieldsArray = new PdfCosArray();
				document.CosObject[PdfNames.CO] = fieldsArray;
			}
			fieldsArray[index] = newItem.FieldDictionary;
		}

		/// <summary>
		/// Removes the field at the specified index from the calculated fields collection.
		/// </summary>
		/// <param name="index">The index of the field to remove.</param>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			(document.CosObject[PdfNames.CO] as PdfCosArray).RemoveAt(index);
		}

		/// <summary>
		/// Removes all fields from the calculated fields collection.
		/// </summary>
		protected override void ClearItems()
		{
			// /CO is removed rather than emptied. InsertItem and SetItem create a new array on
			// next use.
			document.CosObject[PdfNames.CO] = null;
			base.ClearItems();
		}
	}
}
