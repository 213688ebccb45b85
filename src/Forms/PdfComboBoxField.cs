namespace Mivoza.Pdf.Forms
{
	using Annotations;
	using Core;
	using Core.Cos;
	using Graphics;
	using NetStandard;

	/// <summary>
	/// Represents combo box field in PDF AcroForm.
	/// </summary>
	public class PdfComboBoxField : PdfListField
	{
		#region PdfComboBoxField()

		/// <summary>
		/// Initializes new instance of PdfComboBoxField.
		/// </summary>
		/// <param name="name">Field name.</param>
		public PdfComboBoxField(string name)
			: base(name)
		{
			// Rejects a null or empty name, or one with an empty segment between dots, before the
			// base dictionary is touched.
			ValidateFieldName(name);
			Type = PdfFieldType.ComboBox;
			ValidateFieldName(name);

			Type = PdfFieldType.ComboBox;

			// Ff 0x00020000 is bit 18 (Combo), which turns the choice field into a combo box.
			// Editable (262144) and the other flags are added on top of it later.
			FieldDictionary[PdfNames.FT] = PdfNames.Ch;
			FieldDictionary[PdfNames.Ff] = new PdfCosNumber(0x00020000);

			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			// A 1x1 placeholder rectangle. It is expected to be replaced once the widget is placed
			// on a page.
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4); // Print flag
			FieldDictionary[PdfNames.T] = new PdfCosString(name);
			FieldDictionary[PdfNames.Opt] = new PdfCosArray();

			PdfCosDictionary borderStyleDictionary = new PdfCosDictionary();
			borderStyleDictionary[PdfNames.S] = PdfNames.S; // solid dashe, beveled, inset, underline
			borderStyleDictionary[PdfNames.W] = new PdfCosNumber(1);

			FieldDictionary[PdfNames.BS] = borderStyleDictionary;

			// Must come after every FieldDictionary key is set, because the reduced field
			// dictionary is derived from the dictionary as it is at this point.
			TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
			// Widgets[0] only exists after this call. Because the dictionary's Subtype is /Widget,
			// exactly one widget is built from it.
			LoadWidgets();
			Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}

		#endregion

		#region PdfComboBoxField(string name, PdfCosDictionary fieldDictionary, bool isNewField)

		/// <summary>
		/// When isNewField is false, the existing TopFieldDictionary and the name built from the parent
		/// chain are kept.
		/// </summary>
		internal PdfComboBoxField(string name, PdfCosDictionary fieldDictionary, bool isNewField)
			: base(name)
		{
			Type = PdfFieldType.ComboBox;

			// A missing /Opt is created empty and written back into the source dictionary, so the
			// caller's dictionary changes too.
			PdfCosArray options = fieldDictionary[PdfNames.Opt] as PdfCosArray;
			if (options == null)
			{
				options = new PdfCosArray();
				fieldDictionary[PdfNames.Opt] = options;
			}

			// Assigning FieldDictionary rebuilds the dotted name from the /Parent chain and reloads
			// the actions. For a new field, the explicit name then overrides that result.
			FieldDictionary = fieldDictionary;

			if (isNewField)
			{
				this.name = name;
				TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
			}

			// Widgets must exist before PopulateField runs.
			LoadWidgets();
			PopulateField();
		}

		#endregion

		#region Editable

		/// <summary>
		/// Gets or sets 'Editable' flag of the field.
		/// </summary>
		public bool Editable
		{
			get
			{
				return (this.FieldFlagBits & 262144) == 262144;
			}

			set
			{
				int ff = this.FieldFlagBits;
				if (value)
				{
					ff |= 262144;
				}
				else
				{
					ff &= ~262144;
				}

				this.FieldFlagBits = ff;
				// Reads the flag back from /Ff instead of from value, so edit always matches what
				// was stored.
				edit = Editable;
			}
		}

		#endregion

		#region EnableSpellCheck

		/// <summary>
		/// Gets or sets 'DoNotSpellCheck' flag of the text field.
		/// </summary>
		public bool EnableSpellCheck
		{
			get
			{
				// The stored bit means "do not spell check", so the result is the inverse of the
				// bit.
				return !((this.FieldFlagBits & 4194304) == 4194304);
			}

			set
			{
				int ff = this.FieldFlagBits;
				if (value)
				{
					ff &= ~4194304;
				}
				else
				{
					ff |= 4194304;
				}

				this.FieldFlagBits = ff;
			}
		}

		#endregion

		#region ImportValue(FdfFieldEntry fieldInfo)

		internal override void ImportValue(FdfFieldEntry fieldInfo)
		{
			// ReadOnly is cleared for a moment so SelectedExportValue can be assigned, then restored. The
			// field's read-only state is therefore unchanged by the time the base flags are
			// applied.
			bool readOnly = ReadOnly;
			ReadOnly = false;
			SelectedExportValue = fieldInfo.FieldValue;
			ReadOnly = readOnly;

			base.ImportValue(fieldInfo);

			// long.MaxValue means "not supplied". A set ReduceAction takes priority over both
			// other sources.
			if (fieldInfo.Flags != long.MaxValue)
			{
				Editable = (fieldInfo.Flags & 262144L) == 262144L;
				Sort = (fieldInfo.Flags & 524288L) == 524288L;
				EnableSpellCheck = !((fieldInfo.Flags & 4194304L) == 4194304L);
				CommitOnSelectionChange = (fieldInfo.Flags & 67108864L) == 67108864L;
			}
			else
			{
				if (fieldInfo.SetFlags != long.MaxValue)
				{
					Editable = Editable || (fieldInfo.SetFlags & 262144L) == 262144L;
					Sort = Sort || (fieldInfo.SetFlags & 524288L) == 524288L;
					EnableSpellCheck = EnableSpellCheck && !((fieldInfo.SetFlags & 4194304L) == 4194304L);
					CommitOnSelectionChange = CommitOnSelectionChange || (fieldInfo.SetFlags & 67108864L) == 67108864L;
				}

				// /ClrFf acts as a clear mask, so only the flags whose bits it holds are turned off.
				// When both masks are supplied, it runs after /SetFf and its values win.
				if (fieldInfo.ClearFlags != long.MaxValue)
				{
					Editable = Editable && !((fieldInfo.ClearFlags & 262144L) == 262144L);
					Sort = Sort && !((fieldInfo.ClearFlags & 524288L) == 524288L);
					EnableSpellCheck = EnableSpellCheck || (fieldInfo.ClearFlags & 4194304L) == 4194304L;
					CommitOnSelectionChange = CommitOnSelectionChange && !((fieldInfo.ClearFlags & 67108864L) == 67108864L);
				}
			}
		}

		#endregion

	}
}
