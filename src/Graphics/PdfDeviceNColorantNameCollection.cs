/*
 * Presents the colorant names of a DeviceN space as strings while keeping the underlying array of
 * PDF names in step. Every insert, replace, remove or clear is applied to both.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Represents collection of color names used by color model in PdfDeviceNColorSpace.</summary>
	public class PdfDeviceNColorantNameCollection : Collection<string>
	{
		#region Private Fields

		private PdfCosArray colorantsArray;

		#endregion Private Fields

		#region Internal Constructors

		internal PdfDeviceNColorantNameCollection(PdfCosArray colorantsArray)
		{
			this.colorantsArray = colorantsArray;
			int count = 0;
			for (int i = 0; i < colorantsArray.Length; i++)
			{
				PdfCosName name = colorantsArray.GetElement(i) as PdfCosName;
				if (name != null)
				{
					// The leading slash is dropped and escapes are undone, so callers see plain
					// names.
					string colorName = AssemblySerializer.UnescapeName(name.Value.Substring(1));
					// base.InsertItem bypasses the override, so loading doesn't write the names
					// back into the array a second time.
					base.InsertItem(count, colorName);

					count++;
				}
			}
		}

		#endregion Internal Constructors

		#region Protected Methods

		protected override void InsertItem(int index, string newItem)
		{
			base.InsertItem(index, newItem);
			// Names are stored escaped and with a leading slash, the reverse of the decoding done
			// in the constructor.
			this.colorantsArray.Insert(index, new PdfCosName(@"/" + AssemblySerializer.EscapeName(newItem)));
		}

		protected override void SetItem(int index, string newItem)
		{
			base.SetItem(index, newItem);
			this.colorantsArray[index] = new PdfCosName(@"/" + AssemblySerializer.EscapeName(newItem));
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			this.colorantsArray.RemoveAt(index);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			this.colorantsArray.Clear();
		}

		#endregion Protected Methods
	}
}
