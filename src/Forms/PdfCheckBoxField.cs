using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents check box field which can be visualized with widgets (A widget only one the page).
	/// </summary>
	public class PdfCheckBoxField : PdfField
	{
		/// <summary>
		/// Initializes a new instance of the PdfCheckBoxField class. This constructor creates new check box field.
		/// </summary>
		public PdfCheckBoxField(string name) : base(name)
		{
			ValidateFieldName(name);

			Type = PdfFieldType.CheckBox;

			// The field and its single widget share one dictionary, so widget keys such as Type,
			// Subtype and Rect sit beside the field keys.
			FieldDictionary[PdfNames.FT] = PdfNames.Btn;

			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			FieldDictionary[PdfNames.H] = PdfNames.I;

			// A new box starts unchecked, with both the appearance state and the value Off.
			FieldDictionary[PdfNames.AS] = PdfNames.Off;
			FieldDictionary[PdfNames.V] = PdfNames.Off;
			// A 1 by 1 rectangle, the same size as the two appearances created at the end of the
			// constructor.
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[4] { 0, 0, 1, 1 });

			FieldDictionary[PdfNames.F] = new PdfCosNumber(4);

			FieldDictionary[PdfNames.T] = new PdfCosString(name);

			PdfCosDictionary borderStyleDictionary = new PdfCosDictionary();
			borderStyleDictionary[PdfNames.S] = PdfNames.S;
			borderStyleDictionary[PdfNames.W] = new PdfCosNumber(1);
			FieldDictionary[PdfNames.BS] = borderStyleDictionary;

			PdfCosDictionary yesNormalDictionary = new PdfCosDictionary();
			// The normal appearance dictionary names the on state /Yes before any appearance has
			// been assigned.
			yesNormalDictionary[PdfNames.Yes] = PdfCosNull.SharedInstance;
			PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
			appearanceDictionary[PdfNames.N] = yesNormalDictionary;

			FieldDictionary[PdfNames.AP] = appearanceDictionary;

			TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);

			// This must run after the dictionary is complete, because Widgets[0] is used right
			// after it and needs at least one widget.
			LoadWidgets();

			this.Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			this.Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
			(this.Widgets[0] as PdfCheckBoxWidget).CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
			(this.Widgets[0] as PdfCheckBoxWidget).UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
		}

		internal PdfCheckBoxField(string fullPath, PdfCosDictionary fieldDictionary, bool firstTime) : base(fullPath)
		{
			Type = PdfFieldType.CheckBox;
			FieldDictionary = fieldDictionary;
			// The name and TopFieldDictionary are set only when firstTime is true.
			if (firstTime)
			{
				this.name = fullPath;
				TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
			}
			LoadWidgets();
		}

		/// <summary>
		/// Gets or sets the value that determines whether the check box is in the "Checked" state.
		/// </summary>
		public bool Checked
		{
			get
			{
				// this is a proxy property for the field value.
				bool result = false;
				// True if any widget is checked. A field with no widgets reports false.
				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;
					result = result || widget.Checked;
				}
				return result;
			}
			set
			{
				// Every widget gets the same state.
				for (int i = 0; i < Widgets.Count; i++)
				{
					(Widgets[i] as PdfCheckBoxWidget).Checked = value;
				}
			}
		}

		/// <summary>
		/// Gets the export value of the first checked widget.
		/// </summary>
		protected override object GetFieldValue()
		{
			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;
				if (widget.Checked)
				{
					// this is a proxy property for the field state.
					return widget.ExportValue;
				}
			}

			// Returns an empty string when no widget is checked or there are no widgets.
			return "";

		}

		/// <summary>
		/// Sets the checked state of the widgets from the specified value.
		/// </summary>
		protected override void SetFieldValue(object value)
		{
			if (value == null)
			{
				Checked = false;
			}
			else
			{
				// Only an exact Boolean sets the state directly. Any other value is matched as a
				// string against the widgets' export values.
				if (value.GetType() == typeof(Boolean))
				{
					Checked = (Boolean)value;
				}
				else
				{
					string stringValue = value.ToString();

					// All widgets are cleared first, and only the first widget whose export value
					// matches is checked. With no match the box stays unchecked.
					Checked = false;
					for (int i = 0; i < Widgets.Count; i++)
					{
						PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;
						if (widget.ExportValue == stringValue)
						{
							widget.Checked = true;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the default value of the field.
		/// </summary>
		protected override void SetFieldDefaultValue(object value)
		{
			// The operands are compared as objects with !=, so DV is skipped only when value is
			// the same object as Value.
			if (value != Value)
			{
				// this is a proxy property for the field default state.
				string stringValue = value != null ? value.ToString() : "";
				// A null default is written as an empty name.
				FieldDictionary[PdfNames.DV] = new PdfCosName(stringValue);
			}
		}

		internal override void ImportValue(FdfFieldEntry keyVal)
		{

			// ReadOnly is cleared only for the assignment and then restored to its earlier
			// setting.
			bool readOnly = ReadOnly;
			ReadOnly = false;
			// An empty FDF value leaves the state unchanged. A leading slash is dropped, so "/Yes"
			// becomes "Yes".
			if (keyVal.FieldValue.Length > 0)
			{
				int pos = keyVal.FieldValue.StartsWith("/") ? 1 : 0;
				Value = keyVal.FieldValue.Substring(pos);
			}
			ReadOnly = readOnly;
			// The base import runs after the flag has been restored.
			base.ImportValue(keyVal);
		}

		internal override void ImportValue(XfdfFieldEntry keyVal)
		{
			bool readOnly = ReadOnly;
			ReadOnly = false;
			Value = keyVal.Value;
			ReadOnly = readOnly;
		}
	}

	/// <summary>
	/// Represents the check box widget annotations associated which are associated with PdfCheckBoxField.
	/// </summary>
	public class PdfCheckBoxWidget : PdfCheckWidget
	{
		/// <summary>
		/// Initializes a new instance of the PdfCheckBoxWidget class.
		/// </summary>
		public PdfCheckBoxWidget()
		{
		}

		internal PdfCheckBoxWidget(PdfCosDictionary dictionary) : base(dictionary)
		{
		}

	}
}
