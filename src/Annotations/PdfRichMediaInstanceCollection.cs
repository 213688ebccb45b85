/*
 * Keeps a list of rich media instance wrappers in step with the /Instances array of the owning
 * configuration's dictionary, and creates that array when it is missing. Existing dictionaries are
 * wrapped at construction with the shared asset collection. Later insert, replace and remove calls
 * change the list and the array at the same index.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Pdf RichMedia Instance collection.
	/// </summary>
	public class PdfRichMediaInstanceCollection : Collection<PdfRichMediaInstance>
	{
		private PdfRichMediaConfiguration _owner;

		internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration owner, PdfRichMediaAssetCollection assetCollection)
		{
			this._owner = owner;

			PdfCosArray instanceArray = owner.ConfigurationCosDictionary[PdfNames.Instances] as PdfCosArray;
			if (instanceArray == null)
			{
				instanceArray = new PdfCosArray();
				owner.ConfigurationCosDictionary[PdfNames.Instances] = instanceArray;
			}

			// Non-dictionary entries are skipped, and index advances only when a wrapper is added.
			for (int i = 0, index = 0; i < instanceArray.Length; i++)
			{
				PdfCosDictionary instanceElement = instanceArray[i] as PdfCosDictionary;
				if (instanceElement != null)
				{
					PdfRichMediaInstance instance = new PdfRichMediaInstance(instanceElement, assetCollection);
					// Calling the base method bypasses the override, which would insert the loaded
					// dictionary into the array again.
					base.InsertItem(index, instance);
					index++;
				}
			}
		}

		protected override void InsertItem(int index, PdfRichMediaInstance newItem)
		{
			// Duplicates are ignored silently; the element goes to the same index in the array.
			if (IndexOf(newItem) == -1)
			{
				// ClearItems assigns null to /Instances, so the array is recreated here on the
				// first insert afterwards.
				PdfCosArray instanceArray = _owner.ConfigurationCosDictionary[PdfNames.Instances] as PdfCosArray;
				if (instanceArray == null)
				{
					instanceArray = new PdfCosArray();
					_owner.ConfigurationCosDictionary[PdfNames.Instances] = instanceArray;
				}

				base.InsertItem(index, newItem);
				instanceArray.Insert(index, newItem.InstanceCosDictionary);
			}
		}

		protected override void SetItem(int index, PdfRichMediaInstance newItem)
		{
			base.SetItem(index, newItem);

			PdfCosArray instanceArray = _owner.ConfigurationCosDictionary[PdfNames.Instances] as PdfCosArray;
			if (instanceArray == null)
			{
				instanceArray = new PdfCosArray();
				_owner.ConfigurationCosDictionary[PdfNames.Instances] = instanceArray;
			}

			instanceArray[index] = newItem.InstanceCosDictionary;
		}

		protected override void RemoveItem(int index)
		{
			// The base removal runs first, so an out-of-range index throws before the array is
			// touched.
			base.RemoveItem(index);
			((PdfCosArray) _owner.ConfigurationCosDictionary[PdfNames.Instances]).RemoveAt(index);
		}

		protected override void ClearItems()
		{
			_owner.ConfigurationCosDictionary[PdfNames.Instances] = null;
			base.ClearItems();
		}
	}
}
