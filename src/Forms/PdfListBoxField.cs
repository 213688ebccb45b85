using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents PDF list box field.
	/// </summary>
	public class PdfListBoxField : PdfListField
	{
		/// <summary>
		/// Creates new instance of the <see cref="PdfListBoxWidget"/> class to be added using the <see cref="PdfForm.Fields"/>.Add(<see cref="PdfField"/>).
		/// </summary>
		/// <param name="name">Name of the field.</param>
		public PdfListBoxField(string name)
			: base(name)
		{
			// Registers the name before the field dictionary is filled in, so the entries below
			// are written for this field.
			ValidateFieldName(name);
			// set field type
			Type = PdfFieldType.ListBox;
			FieldDictionary[PdfNames.FT] = PdfNames.Ch;
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			// A 1x1 rectangle at the origin is a placeholder size until the widget is given real
			// bounds.
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
			FieldDictionary[PdfNames.T] = new PdfCosString(name);
			// Starts with an empty option array so the item collection always finds an Opt array
			// to insert into.
			FieldDictionary[PdfNames.Opt] = new PdfCosArray();

			PdfCosDictionary bsDictionary = new PdfCosDictionary();
			bsDictionary[PdfNames.S] = PdfNames.S;
			bsDictionary[PdfNames.W] = new PdfCosNumber(1);
			FieldDictionary[PdfNames.BS] = bsDictionary;

			// Built only after the dictionary is complete, so the template reflects every entry
			// set above.
			TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
			LoadWidgets();
			// Setting the font and color requires the widget created by LoadWidgets, so these lines
			// must follow it.
			Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}

		/// <summary>
		/// Creates preset listbox field.
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="fieldDictionary"></param>
		/// <param name="isNamed"></param>
		internal PdfListBoxField(string fieldName, PdfCosDictionary fieldDictionary, bool isNamed)
			: base(fieldName)
		{
			// set field type
			Type = PdfFieldType.ListBox;

			// A preset dictionary may lack Opt; an empty one is added so item inserts and removals
			// never meet a missing array.
			PdfCosArray opt = fieldDictionary[PdfNames.Opt] as PdfCosArray;
			if (opt == null)
			{
				opt = new PdfCosArray();
				fieldDictionary[PdfNames.Opt] = opt;
			}

			FieldDictionary = fieldDictionary;

			// Only named fields get their name and template set here.
			if (isNamed)
			{
				name = fieldName;
				TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
			}

			LoadWidgets();
			// Must run after FieldDictionary is assigned, because it reads V, I, Opt and the flags
			// from that dictionary.
			PopulateField();
		}

		/// <summary>
		/// Gets or sets a value indicating whether more than one list item in the <see cref="PdfListField"/> may be selected at the same time.
		/// </summary>
		public bool MultiSelect
		{
			// Bit 21 of the field flags holds the multiple-selection setting; the other bits are
			// kept as they are.
			get { return (FieldFlagBits & (1 << 21)) == (1 << 21); }
			set
			{
				int ff = FieldFlagBits;
				if (value)
				{
					ff |= (1 << 21);
				}
				else
				{
					ff &= ~(1 << 21);
				}
				FieldFlagBits = ff;
			}
		}

		internal override void ImportValue(FdfFieldEntry streamEditor)
		{
			// ReadOnly is lifted while values are imported, because the SelectedExportValue setter ignores
			// writes to read-only fields, and it is restored afterwards.
			bool ro = ReadOnly;
			ReadOnly = false;
			if (streamEditor.FieldValues == null)
			{
				SelectedExportValue = streamEditor.FieldValue;
			}
			else
			{
				List<int> tmpSelIdxs = new List<int>();
				int tmpIdx = -1;
				for (int i = 0; i < streamEditor.FieldValues.Length; i++)
				{
					// Values that match no item export value give -1 and are skipped, so unknown
					// values leave the selection unchanged.
					tmpIdx = listItems.IndexOfValue(streamEditor.FieldValues[i]);
					if (tmpIdx != -1)
					{
						tmpSelIdxs.Add(tmpIdx);
					}
				}

				// When no imported value matches, the previous selection is kept rather than
				// cleared.
				if (tmpSelIdxs.Count > 0)
				{
					SelectedIndexes = tmpSelIdxs.ToArray();
				}
			}
			ReadOnly = ro;

			base.ImportValue(streamEditor);

			// store sort and commitonselectionchange flags
			if (streamEditor.Flags != long.MaxValue)
			{
				this.Sort = (streamEditor.Flags & (1 << 19)) == (1 << 19);
				this.CommitOnSelectionChange = (streamEditor.Flags & (1 << 26)) == (1 << 26);
				return;
			}
			else if (streamEditor.SetFlags != long.MaxValue)
			{
				this.Sort = this.Sort || (streamEditor.SetFlags & (1 << 19)) == (1 << 19);
				this.CommitOnSelectionChange = this.CommitOnSelectionChange || (streamEditor.SetFlags & (1 << 26)) == (1 << 26);
			}
			if (streamEditor.ClearFlags != long.MaxValue)
			{
				this.Sort = this.Sort && !((streamEditor.ClearFlags & (1 << 19)) == (1 << 19));
				this.CommitOnSelectionChange = this.CommitOnSelectionChange && !((streamEditor.ClearFlags & (1 << 26)) == (1 << 26));
			}
		}
	}
}
