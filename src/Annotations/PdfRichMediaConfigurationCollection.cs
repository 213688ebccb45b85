/*
 * Keeps a list of rich media configuration wrappers in step with the /Configurations array of the
 * owning content's dictionary. The constructor wraps each dictionary already in that array and
 * creates an empty array when the key is missing. After that, each insert, replace or remove is
 * applied to both the list and the array at the same index.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Pdf RichMedia Configuration collection.
	/// </summary>
	public class PdfRichMediaConfigurationCollection : Collection<PdfRichMediaConfiguration>
	{
		private PdfRichMediaContent _owner;

		internal PdfRichMediaConfigurationCollection(PdfRichMediaContent owner, PdfRichMediaAssetCollection assetCollection)
		{
			this._owner = owner;

			PdfCosArray configurationArray = owner.ContentCosDictionary[PdfNames.Configurations] as PdfCosArray;
			if (configurationArray == null)
			{
				configurationArray = new PdfCosArray();
				owner.ContentCosDictionary[PdfNames.Configurations] = configurationArray;
			}

			// Entries that are not dictionaries are skipped, so index counts only the wrapped
			// items.
			for (int i = 0, index = 0; i < configurationArray.Length; i++)
			{
				PdfCosDictionary configurationElement = configurationArray[i] as PdfCosDictionary;
				if (configurationElement != null)
				{
					PdfRichMediaConfiguration configuration = new PdfRichMediaConfiguration(configurationElement, assetCollection);
					// base.InsertItem is called directly so that loading existing entries does not
					// insert their dictionaries into the array a second time.
					base.InsertItem(index, configuration);
					index++;
				}
			}
		}

		protected override void InsertItem(int index, PdfRichMediaConfiguration newItem)
		{
			// The same configuration object is never added twice, and a duplicate is ignored
			// silently. The element goes to the same index in the array.
			if (IndexOf(newItem) == -1)
			{
				// The array is looked up again because ClearItems assigns null to the key, and
				// this recreates it for the first insert after a clear.
				PdfCosArray configurationArray = _owner.ContentCosDictionary[PdfNames.Configurations] as PdfCosArray;
				if (configurationArray == null)
				{
					configurationArray = new PdfCosArray();
					_owner.ContentCosDictionary[PdfNames.Configurations] = configurationArray;
				}

				base.InsertItem(index, newItem);
				configurationArray.Insert(index, newItem.ConfigurationCosDictionary);
			}
		}

		protected override void SetItem(int index, PdfRichMediaConfiguration newItem)
		{
			base.SetItem(index, newItem);

			PdfCosArray configurationArray = _owner.ContentCosDictionary[PdfNames.Configurations] as PdfCosArray;
			if (configurationArray == null)
			{
				configurationArray = new PdfCosArray();
				_owner.ContentCosDictionary[PdfNames.Configurations] = configurationArray;
			}

			configurationArray[index] = newItem.ConfigurationCosDictionary;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			((PdfCosArray)_owner.ContentCosDictionary[PdfNames.Configurations]).RemoveAt(index);
		}

		protected override void ClearItems()
		{
			_owner.ContentCosDictionary[PdfNames.Configurations] = null;
			base.ClearItems();
		}
	}
}
