using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a radio button form field.
	/// </summary>
	public class PdfRadioButtonField : PdfField
	{
		/// <summary>
		/// Initializes new instance of PdfRadioButtonField class.
		/// </summary>
		/// <param name="name">Radio button field name.</param>
		public PdfRadioButtonField(string name)
			: base(name)
		{
			// The flag 1 << 15 is the Radio bit of the button field flags. The value starts as
			// /Off, and /Kids starts empty until widgets are added.
			ValidateFieldName(name);

			Type = PdfFieldType.RadioButton;
			FieldDictionary[PdfNames.FT] = PdfNames.Btn;
			FieldDictionary[PdfNames.T] = new PdfCosString(name);
			FieldDictionary[PdfNames.V] = PdfNames.Off;
			FieldDictionary[PdfNames.Kids] = new PdfCosArray();
			FieldDictionary[PdfNames.Ff] = new PdfCosNumber(1 << 15);

			TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
		}


		/// <summary>
		/// Initializes new instance of PdfRadioButtonField class.
		/// </summary>
		internal PdfRadioButtonField(string name, PdfCosDictionary fieldDictionary, bool assignName)
			: base(name)
		{
			ValidateFieldName(name);
			Type = PdfFieldType.RadioButton;
			FieldDictionary = fieldDictionary;
			if (assignName)
			{
				this.name = name;
				TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
			}
			// The assignName flag decides whether this object adopts the given name and rebuilds
			// TopFieldDictionary. Otherwise the dictionary is kept with its own name.
			LoadWidgets();
		}


		/// <summary>
		/// Gets or sets whether to uncheck radio button, by selecting the same button again.
		/// </summary>
		public bool NoToggleToOff
		{
			get
			{
				// Bit 1 << 14 is the NoToggleToOff button flag.
				return (this.FieldFlagBits & (1 << 14)) == (1 << 14);
			}
			set
			{
				int flags = this.FieldFlagBits;
				if (value)
					flags = flags | (1 << 14);
				else
					flags = flags & ~(1 << 14);
				this.FieldFlagBits = flags;
			}
		}


		/// <summary>
		/// Gets or sets if the all radio buttons within a field change together, for example if a button is selected in one field, the same button is selected in all other fields 
		/// as well. 
		/// </summary>
		public bool RadiosInUnison
		{
			get
			{
				// Bit 1 << 25 is the RadiosInUnison button flag.
				return (this.FieldFlagBits & (1 << 25)) == (1 << 25);
			}
			set
			{
				int flags = this.FieldFlagBits;
				if (value)
					flags = flags | (1 << 25);
				else
					flags = flags & ~(1 << 25);
				this.FieldFlagBits = flags;
			}
		}


		/// <summary>
		/// Gets or sets the selected index of the radio button widget within the field.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				// The first checked widget wins, and -1 means none of the widgets is checked.
				int selectedIndex = -1;

				for (int i = 0; i < Widgets.Count; i++)
				{
					if ((Widgets[i] as PdfRadioButtonWidget).Checked)
					{
						selectedIndex = i;
						break;
					}
				}
				return selectedIndex;
			}
			set
			{
				// The only allowed values are -1 (clear every widget) and valid widget indexes.
				// Anything else throws.
				if (value < -1 || value >= Widgets.Count)
				{
					throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex is out of range.");
				}

				if (value == -1)
				{
					Checked = false;
				}
				else
				{
					(Widgets[value] as PdfRadioButtonWidget).Checked = true;
				}
			}
		}


		internal string SelectedExportValue
		{
			get
			{
				if (SelectedIndex != -1)
				{
					return (Widgets[SelectedIndex] as PdfCheckWidget).ExportValue;
				}
				return null;
			}
			set
			{
				// Both null and the name Off clear the selection. An empty string clears it too,
				// but only when no widget exports an empty value.
				if (value == null || value == "Off")
				{
					SelectedIndex = -1;
				}
				else
				{
					bool done = false;

					for (int i = 0; i < Widgets.Count; i++)
					{
						if ((Widgets[i] as PdfCheckWidget).ExportValue == value)
						{
							SelectedIndex = i;
							done = true;
							break;
						}
					}

					if (!done)
					{
						if (value != String.Empty)
						{

							throw new ArgumentOutOfRangeException("SelectedValue", "Field \"" + this.Name + "\" does not contain the value \"" + value + "\"");

						}
						else
						{

							SelectedIndex = -1;
						}
					}
				}
			}
		}


		/// <summary>
		/// Gets or sets the checked state of the radio button field.
		/// </summary>
		public bool Checked
		{
			get
			{
				bool checkStatus = false;

				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfRadioButtonWidget s_Widget = Widgets[i] as PdfRadioButtonWidget;

					checkStatus = checkStatus || s_Widget.Checked;
				}

				return checkStatus;
			}
			set
			{
				for (int i = 0; i < Widgets.Count; i++)
				{
					(Widgets[i] as PdfRadioButtonWidget).Checked = value;
				}
			}
		}


		protected override object GetFieldValue()
		{
			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfRadioButtonWidget s_Widget = Widgets[i] as PdfRadioButtonWidget;

				if (s_Widget.Checked)
				{
					return s_Widget.ExportValue;
				}
			}

			// An empty string is returned, rather than null, when no widget is checked.
			return "";
		}


		protected override void SetFieldValue(object value)
		{
			if (value == null)
			{
				Checked = false;

				return;
			}

			// A bool checks or unchecks every widget. Any other value is matched by its string
			// form against the export values.
			if (value.GetType() == typeof(bool))
			{
				Checked = (bool)value;

				return;
			}

			string t_Value = value.ToString();

			// All widgets are cleared first, so a value that no widget exports leaves the field
			// with nothing selected.
			Checked = false;

			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfRadioButtonWidget s_Widget = Widgets[i] as PdfRadioButtonWidget;

				if (s_Widget.ExportValue == t_Value)
				{
					s_Widget.Checked = true;
					break;
				}
			}
		}


		protected override void SetFieldDefaultValue(object value)
		{
			if (value != Value)
			{
				string t_Value = value != null ? value.ToString() : "";

				FieldDictionary[PdfNames.DV] = new PdfCosName(t_Value);
			}
		}


		internal override void ImportValue(FdfFieldEntry stream)
		{
			// ReadOnly is turned off for a moment so that the imported value can be applied, and
			// then the earlier setting is restored.
			var readOnly = ReadOnly;
			ReadOnly = false;

			if (stream.FieldValue.Length > 0)
			{
				// A leading slash in the imported name is removed, so /Yes and Yes choose the same
				// widget.
				int index = stream.FieldValue.StartsWith("/") ? 1 : 0;
				SelectedExportValue = stream.FieldValue.Substring(index);
			}

			ReadOnly = readOnly;

			base.ImportValue(stream);

			// A flag value of long.MaxValue means "not given". /Ff, when given, decides alone;
			// otherwise /SetFf turns the flag on if it holds its bit, and then /ClrFf turns it off
			// if it holds its bit.
			if (stream.Flags != long.MaxValue)
			{
				NoToggleToOff = (stream.Flags & (1L << 14)) == (1L << 14);
				return;
			}

			if (stream.SetFlags != long.MaxValue)
			{
				NoToggleToOff = NoToggleToOff || (stream.SetFlags & (1L << 14)) == (1L << 14);
			}

			if (stream.ClearFlags != long.MaxValue)
			{
				NoToggleToOff = NoToggleToOff && !((stream.ClearFlags & (1L << 14)) == (1L << 14));
			}
		}


		internal override void ImportValue(XfdfFieldEntry stream)
		{
			var readOnly = ReadOnly;
			ReadOnly = false;

			SelectedExportValue = stream.Value;

			ReadOnly = readOnly;
		}
	}
}
