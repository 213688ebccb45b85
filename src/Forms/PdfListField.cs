using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents PDF list form field.
	/// </summary>
	public abstract class PdfListField : PdfField
    {
        /// <summary>
        /// True when the field holds a string that matches no item; SelectedExportValue then
        /// returns that raw value instead of an item's export value, and every selection setter
        /// resets it.
        /// </summary>
        protected bool isUnlistedValue;
        
		/// <summary>
		/// Copied from field flag bit 18 by PopulateField; when set, SelectedExportValue keeps a
		/// value that no item matches instead of only clearing the selection.
		/// </summary>
		protected bool edit;
		internal PdfListItemCollection listItems;
        
		/// <summary>
		/// -1 means nothing is selected, and selectedIndexes is then null.
		/// </summary>
		protected int selectedIndex;
		protected int[] selectedIndexes;
		internal PdfListField(string fieldName)
			: base(fieldName)
        {
            edit = false;
            isUnlistedValue = false;
            // The collection gets this field as owner so that item edits also update the Opt
            // array.
            listItems = new PdfListItemCollection(this);
			selectedIndex = -1;
			selectedIndexes = null;
        }

		/// <summary>
		/// Gets the list of the field's items.
		/// </summary>
		public PdfListItemCollection Items { get { return listItems; } }

		/// <summary>
		/// Gets or sets a value indicating whether the field's items is displayed in alphabetical order.
		/// </summary>
		public bool Sort
		{
			get { return (FieldFlagBits & (1 << 19)) == (1 << 19); }
			set
			{
				// Read-modify-write of the flag word, so only bit 19 changes and the other field
				// flags keep their values.
				int ff = FieldFlagBits;
				if (value)
				{
					ff |= (1 << 19);
				}
				else
				{
					ff &= ~(1 << 19);
				}
				FieldFlagBits = ff;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to process the list's selection change event.
		/// </summary>
		public bool CommitOnSelectionChange
		{
			get { return (FieldFlagBits & (1 << 26)) == (1 << 26); }

			set
			{
				int ff = FieldFlagBits;
				if (value)
				{
					ff |= (1 << 26);
				}
				else
				{
					ff &= ~(1 << 26);
				}
				FieldFlagBits = ff;
			}
		}

		/// <summary>
		/// Acts only when the index really changes: it collapses selectedIndexes to that one index,
		/// stores the item's export value (or null) through the base setter, and redraws every
		/// widget. It neither checks the range nor writes I, so callers must do both.
		/// </summary>
		private int SelectedIndexCore
		{
			get { return selectedIndex; }
			set
			{
				if (selectedIndex != value)
				{
					selectedIndex = value;
					selectedIndexes = (value != -1) ? new int[] { value } : null;
					// selectedIndex is assigned first because SelectedItem reads it to find the
					// export value.
					base.SetFieldValue((selectedIndex != -1) ? SelectedItem.Value : null);
					for (int i = 0; i < Widgets.Count; i++)
					{
						Widgets[i].CreateAppearanceStream();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the zero-based index of the currently selected item.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				// -1 is allowed and clears the selection; with 3 items the valid range is -1 to 2.
				if (value >= this.listItems.Count || value < -1)
				{
					throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex can not be lower than -1 or greater than or equal to Items.Count");
				}
				//force interpretation of I and V values
				isUnlistedValue = false;
				SelectedIndexCore = value;

				PdfCosArray idxArr = null;
				if (selectedIndex >= 0)
				{
					idxArr = new PdfCosArray(new double[] { selectedIndex });
				}

				FieldDictionary[PdfNames.I] = idxArr;
			}
		}

		/// <summary>
		/// Gets or sets the zero-based indexes of the currently selected items.
		/// </summary>
		public int[] SelectedIndexes
		{
			get
			{
				return selectedIndexes;
			}
			set
			{
				isUnlistedValue = false;

				PdfCosArray idxArr = null;
				PdfCosArray valueArr = null;

				List<int> selIdxsTmp = new List<int>();

				if (value != null)
				{
					// Sorts the caller's array in place, and entries outside 0..Count-1 are
					// dropped silently. Example with 3 items: {5, 1, -2} sorts to {-2, 1, 5}, only
					// 1 survives, so I = [1], V = [export value of item 1] and selectedIndex = 1.
					Array.Sort(value);

					idxArr = new PdfCosArray();
					valueArr = new PdfCosArray();

					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] >= 0)
						{
							if (value[i] < this.listItems.Count)
							{
								idxArr.Add(new PdfCosNumber(value[i]));
								valueArr.Add(new PdfCosString(this.listItems[value[i]].Value));
								selIdxsTmp.Add(value[i]);
							}
						}
					}

					if (idxArr.Length == 0)
					{
						idxArr = null;
					}

					if (valueArr.Length == 0)
					{
						valueArr = null;
					}

					if (selIdxsTmp.Count != 0)
					{
						selectedIndex = selIdxsTmp[0];
						selectedIndexes = selIdxsTmp.ToArray();
					}
					else
					{
						selectedIndex = -1;
						selectedIndexes = null;
					}
				}
				else
				{
					selectedIndex = -1;
					selectedIndexes = null;
				}

				// V is written directly as an array of export values here, not through
				// SetFieldValue.
				FieldDictionary[PdfNames.I] = idxArr;
				FieldDictionary[PdfNames.V] = valueArr;

				// Widgets are redrawn on every assignment, even when the selection is unchanged.
				for (int i = 0; i < Widgets.Count; i++)
				{
					Widgets[i].CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets the currently selected item in the field.
		/// </summary>
		public PdfListItem SelectedItem
		{
			get { 
				if (selectedIndex == -1)
				{
					return null;
				}

				return this.listItems[selectedIndex];
			}
			set {
				// A null item gives -1 and clears the selection without throwing; only a non-null
				// item not in the list throws.
				int selIdx = this.listItems.IndexOf(value);
				if (selIdx == -1)
				{
					if(value!=null)
						throw new ArgumentOutOfRangeException("SelectedItem", "The item does not exist in the field.");
				}

				isUnlistedValue = false;
				this.SelectedIndex = selIdx;
				
			}
		}

		internal string SelectedExportValue
		{
			get
			{
				// The stored field value is returned as text, and null becomes an empty string.
				if (isUnlistedValue)
				{
					if (value == null)
					{
						return "";
					}
					return value.ToString();
				}

				if (selectedIndex == -1)
				{
					return null;
				}
				return listItems[selectedIndex].Value;
			}
			set
			{
				if (!ReadOnly)
				{
					if (value == null)
					{
						isUnlistedValue = false;
						SelectedIndexCore = -1;
					}
					else
					{
						bool found = false;
						for (int i = 0; i < listItems.Count; i++)
						{
							// Picks the first item whose export value equals the string exactly;
							// going through SelectedIndex also writes I.
							if (listItems[i].Value == value)
							{
								SelectedIndex = i;
								found = true;
								break;
							}
						}

						if (!found)
						{
							// No item matches, so the selection is cleared; only when edit is set
							// is the string kept as the field value and marked unlisted.
							SelectedIndexCore = -1;

							if (edit)
							{
								isUnlistedValue = true;
								base.SetFieldValue(value);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Initializes the field.
		/// </summary>
		protected internal void PopulateField()
		{
			bool auto = true;
			string tmpStrV = null;
			List<string> valueArr = new List<string>();
			List<int> idxArr = new List<int>();
			List<int> selIdxsTmp = new List<int>();

			PdfCosString valObjStr = FieldDictionary[PdfNames.V] as PdfCosString;
			if (valObjStr != null)
			{
				tmpStrV = valObjStr.Value;
				valueArr.Add(tmpStrV);
			}

			PdfCosArray valObjArr = FieldDictionary[PdfNames.V] as PdfCosArray;
			if (valObjArr != null)
			{
				auto = false;
				for (int i = 0; i < valObjArr.Length; i++)
				{
					valObjStr = valObjArr[i] as PdfCosString;
					if (valObjStr != null)
					{
						valueArr.Add(valObjStr.Value);
					}
				}
			}

			PdfCosArray idxObjArr = FieldDictionary[PdfNames.I] as PdfCosArray;
			if (idxObjArr != null)
			{
				auto = false;
				idxArr.AddRange(idxObjArr.ToIntArray());
			}

			if (idxArr.Count != valueArr.Count)
			{
				idxArr.Clear();
			}

			edit = (this.FieldFlagBits & (1 << 18)) == (1 << 18);

			// Items read from Opt are already stored there, so syncing is turned off to stop the
			// collection from inserting them a second time.
			listItems.SuppressSync = true;
			PdfCosArray optObj = FieldDictionary[PdfNames.Opt] as PdfCosArray;
			if (optObj != null)
			{
				for (int i = 0; i < optObj.Length; i++)
				{
					// option can be in array format
					PdfListItem tmpLI = null;

					// An array option holds [export, display]; a missing part copies the other,
					// and an option with neither string, or of any other type, is skipped.
					PdfCosArray tmpOpt = optObj.GetElement(i) as PdfCosArray;
					if (tmpOpt != null)
					{
						string exportVal = null;
						string dispVal = null;
						PdfCosString tmpOStr = tmpOpt.GetElement(0) as PdfCosString;
						if (tmpOStr != null)
						{
							exportVal = tmpOStr.Value;
						}

						tmpOStr = tmpOpt.GetElement(1) as PdfCosString;
						if (tmpOStr != null)
						{
							dispVal = tmpOStr.Value;
						}

						if (exportVal == null)
						{
							exportVal = dispVal;
						}

						if (dispVal == null)
						{
							dispVal = exportVal;
						}

						if (exportVal != null && dispVal != null)
						{
							tmpLI = new PdfListItem(dispVal, exportVal);
						}
					}
					else
					{
						// Or in string format
						PdfCosString tmpOStr = optObj.GetElement(i) as PdfCosString;
						// A plain string option is rewritten in Opt as a two-element array holding
						// the string twice, matching the pair form the collection writes.
						if (tmpOStr != null)
						{
							tmpLI = new PdfListItem(tmpOStr.Value, tmpOStr.Value);
							tmpOpt = new PdfCosArray();
							tmpOpt.Add(new PdfCosString(tmpOStr.Value));
							tmpOpt.Add(new PdfCosString(tmpOStr.Value));
							optObj[i] = tmpOpt;
						}
					}

					if (tmpLI != null)
					{
						listItems.Add(tmpLI);
					}
				}
			}


			for (int i = 0; i < listItems.Count; i++)
			{
				if (auto)
				{
					if (listItems[i].Value == tmpStrV)
					{
						selIdxsTmp.Add(i);
						break;
					}
				}
				else
				{
					if (idxArr.Contains(i))
					{
						selIdxsTmp.Add(i);
					}
					else if (valueArr.Contains(listItems[i].Value) && idxArr.Count == 0)
					{
						selIdxsTmp.Add(i);
					}
				}
			}

			// When nothing matched, the selection fields keep their current values.
			if (selIdxsTmp.Count > 0)
			{
				selectedIndex = selIdxsTmp[0];
				selectedIndexes = selIdxsTmp.ToArray();
			}
			// From here on, item edits update Opt again.
			listItems.SuppressSync = false;
		}

		protected override void SetFieldValue(object value)
		{
			if (value == null)
			{
				SelectedIndexCore = -1;
				selectedIndexes = null;
			}
			else if (value is int)
			{
				SelectedIndexCore = (int)value;
			}
			else if (value is int[])
			{
				SelectedIndexes = (int[])value;
			}
			else
			{
				SelectedExportValue = value.ToString();
			}
		}

		/// <summary>
		/// A single value is matched by export value; for a list, each value maps to the first item
		/// with that export value, unmatched values are dropped, and if none match the selection is
		/// left as it was.
		/// </summary>
		internal override void ImportValue(XfdfFieldEntry treeNodeStream)
		{
			bool ro = ReadOnly;
			ReadOnly = false;
			if (treeNodeStream.Values == null)
			{
				SelectedExportValue = treeNodeStream.Value;
			}
			else
			{
				List<int> tmpSelIdxs = new List<int>();
				int tmpIdx = -1;
				for (int i = 0; i < treeNodeStream.Values.Length; i++)
				{
					tmpIdx = listItems.IndexOfValue(treeNodeStream.Values[i]);
					if (tmpIdx != -1)
					{
						tmpSelIdxs.Add(tmpIdx);
					}
				}

				if (tmpSelIdxs.Count > 0)
				{
					SelectedIndexes = tmpSelIdxs.ToArray();
				}
			}

			ReadOnly = ro;
		}

		/// <summary>
		/// Works like the list case of the XFDF import: values map to the indexes of matching
		/// items, and no match leaves the selection unchanged.
		/// </summary>
		internal override void ImportValue(string[] values)
		{
			bool ro = ReadOnly;
			ReadOnly = false;
			List<int> tmpSelIdxs = new List<int>();
			int tmpIdx = -1;
			for (int i = 0; i < values.Length; i++)
			{
				tmpIdx = listItems.IndexOfValue(values[i]);
				if (tmpIdx != -1)
				{
					tmpSelIdxs.Add(tmpIdx);
				}
			}

			if (tmpSelIdxs.Count > 0)
			{
				SelectedIndexes = tmpSelIdxs.ToArray();
			}
			ReadOnly = ro;
		}
	}
}
