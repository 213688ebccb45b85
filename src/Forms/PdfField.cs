namespace Mivoza.Pdf.Forms
{
	using Actions;
	using Annotations;
	using Core;
	using Core.Cos;
	using System;
	using System.Collections.Generic;

	using Mivoza.Pdf.NetStandard;

	/// <summary>
	/// Represents a field in a PDF form.
	/// </summary>
	public class PdfField
	{
		#region Fields

		/// <summary>
		/// The field's own dictionary. For a field that is also its widget, it holds the annotation
		/// keys too.
		/// </summary>
		private PdfCosDictionary cosDictionary;

		private PdfCosDictionary fieldCosDictionary;

		/// <summary>
		/// A flag representing if a widget is being updated. 
		/// </summary>
		protected bool updateInProgress = false;

		private PdfForm form;

		private PdfFieldWidgetCollection widgets = null;

		private PdfFieldType fieldType;

		/// <summary>
		/// Name of the field.
		/// </summary>
		protected string name = null;

		/// <summary>
		/// Field value.
		/// </summary>
		protected object value;

		/// <summary>
		/// Field default value.
		/// </summary>
		protected object defaultValue;

		private PdfJavaScriptAction keyPressAction = null;

		private PdfJavaScriptAction formatAction = null;

		private PdfJavaScriptAction validateAction = null;

		private PdfJavaScriptAction calculateAction = null;

		#endregion

		#region PdfField(string name)

		internal PdfField(string name)
		{
			this.name = name;
			widgets = new PdfFieldWidgetCollection(this);
			fieldType = PdfFieldType.Unknown;
			this.cosDictionary = new PdfCosDictionaryContainer();
		}

		#endregion

		#region FieldDictionary

		internal PdfCosDictionary FieldDictionary
		{
			get
			{
				return cosDictionary;
			}

			set
			{
				cosDictionary = value;

				// Build the field name by traversing parents and concatenating node names with DOT separator.
				string fieldName = "";
				PdfCosDictionary node = cosDictionary;
				bool nodeChanged = true;
				// Walks up through /Parent, putting each /T in front of the name, until it reaches
				// a parent with no /T, a missing parent, or a parent that points to itself. The
				// starting node is always included, even without /T. Example: "b" under "a" gives
				// "a.b".
				while (true)
				{
					string name = node.GetKeyValueAsString("/T", "");
					// The nodeChanged check ensures the starting node is never skipped for having
					// an empty name.
					if (name == "" && nodeChanged == false) // Field name is empty, stop travering since we have reached the parent with no name.
					{
						break;
					}

					if (fieldName != "")
					{
						fieldName = name + "." + fieldName;
					}
					else
					{
						fieldName = name;
					}

					PdfCosDictionary pnt = node[PdfNames.Parent] as PdfCosDictionary;
					nodeChanged = false;
					// Only a direct self-reference is caught. A longer /Parent cycle keeps
					// looping.
					if (pnt == null || pnt == node) // We have reached the last parent or cycling parent - stop.
					{
						break;
					}

					node = pnt;
				}

				this.name = fieldName;

				// Any /AA actions found in the new dictionary are loaded. Actions missing from /AA
				// keep their earlier values.
				UpdateActions(); // Update field actions
			}
		}

		#endregion

		#region TopFieldDictionary

		internal PdfCosDictionary TopFieldDictionary
		{
			get
			{
				return fieldCosDictionary;
			}

			set
			{
				this.fieldCosDictionary = value;
			}
		}

		#endregion

		#region DictionaryPath

		/// <summary>
		/// Returns the chain of dictionaries from the topmost ancestor down to this field. The loop
		/// stops at the first node holding a /Fields array, and that node is left out.
		/// </summary>
		internal List<PdfCosDictionary> DictionaryPath
		{
			get
			{
				List<PdfCosDictionary> path = new List<PdfCosDictionary>();
				path.Add(cosDictionary);

				PdfCosDictionary node = cosDictionary;

				while (true)
				{
					PdfCosDictionary pnt = node[PdfNames.Parent] as PdfCosDictionary;
					if (pnt == null)
					{
						break;
					}

					node = pnt;

					// Stop at the declaring node.
					if (node[PdfNames.Fields] is PdfCosArray)
					{
						break;
					}

					path.Insert(0, node);
				}

				return path;
			}
		}

		#endregion

		#region FieldFlagBits

		internal int FieldFlagBits
		{
			get
			{
				// Defaults to 0 when /Ff is missing.
				return cosDictionary.GetKeyValueAsInt("/Ff", 0);
			}

			set
			{
				cosDictionary[PdfNames.Ff] = new PdfCosNumber(value);
			}
		}

		#endregion

		#region IsUpdateInProgress

		internal bool IsUpdateInProgress
		{
			get
			{
				return this.updateInProgress;
			}

			set
			{
				this.updateInProgress = value;
			}
		}

		#endregion

		#region Properties

		#region CosDictionary

		/// <summary>
		/// Gets a PdfCosDictionary object associated with this PdfField.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return cosDictionary;
			}
		}

		#endregion

		#region Form

		/// <summary>
		/// Gets PdfForm to which field belongs.
		/// </summary>
		public PdfForm Form
		{
			get
			{
				return this.form;
			}

			internal set
			{
				this.form = value;
			}
		}

		#endregion

		#region FieldWidgets

		/// <summary>
		/// Gets collection of Widgets of form field.
		/// </summary>
		public PdfFieldWidgetCollection Widgets
		{
			get
			{
				return widgets;
			}
		}

		#endregion

		#region Type

		/// <summary>
		/// Determines the type of a PdfField.
		/// </summary>
		public PdfFieldType Type
		{
			get
			{
				return fieldType;
			}

			internal set
			{
				this.fieldType = value;
			}
		}

		#endregion

		#region Name

		/// <summary>
		/// Gets or sets the fully qualified partial name of the field.
		/// </summary>
		/// <remarks>
		/// T must be a byte string, except that if it contains an ASCII representation of a 
		/// document date string and its use as a byte string would 
		/// otherwise be ambiguous.In such a case, T must be a text string.
		/// </remarks>
		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				// Validates the name before any form bookkeeping, so an invalid name leaves the
				// form unchanged.
				ValidateFieldName(value);
				if (Form != null)
				{
					// Remove old name.
					if (Form.Fields[value] != null)
					{
						Form.Fields.DetachField(this);
						for (int i = 0; i < Form.Document.Pages.Count; i++)
						{
							Form.Document.Pages[i].Fields.DetachField(this);
						}
					}

					Form.DeleteField(this);
				}

				FieldDictionary[PdfNames.T] = new PdfCosString(value);
				// The reduced dictionary is rebuilt after /T changes so it carries the new name.
				fieldCosDictionary = VectorToken.ReduceTemplate(cosDictionary);
				if (Form != null)
				{
					Form.AddField(this, value);
				}

				name = value;
			}
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets value of a PdfField.
		/// </summary>
		public object Value
		{
			get
			{
				return GetFieldValue();
			}

			set
			{
				SetFieldValue(value);
			}
		}

		#endregion

		#region DefaultValue

		/// <summary>
		/// Gets or sets default value of a PdfField.
		/// </summary>
		public object DefaultValue
		{
			get
			{
				return GetFieldDefaultValue();
			}

			set
			{
				SetFieldDefaultValue(value);
			}
		}

		#endregion

		#region AlternateName

		/// <summary>
		/// Gets or sets an alternate field name which can be used by assistive technologies to facilitate form filling.
		/// </summary>
		public virtual string AlternateName
		{
			get
			{
				return cosDictionary.GetKeyValueAsString("/TU", null);
			}

			set
			{
				// Setting the same value does nothing. A null value deletes the /TU entry.
				if (value != AlternateName)
				{
					if (value != null)
					{
						cosDictionary[PdfNames.TU] = new PdfCosString(value);
					}
					else
					{
						cosDictionary[PdfNames.TU] = null;
					}
				}
			}
		}

		#endregion

		#region MappingName

		/// <summary>
		/// Gets or sets the mapping name of the field, used when exporting form field data.
		/// </summary>
		public string MappingName
		{
			get
			{
				return cosDictionary.GetKeyValueAsString("/TM", null);
			}

			set
			{
				if (value != MappingName)
				{
					if (value != null)
					{
						cosDictionary[PdfNames.TM] = new PdfCosString(value);
					}
					else
					{
						cosDictionary[PdfNames.TM] = null;
					}
				}
			}
		}

		#endregion

		#region ReadOnly

		/// <summary>
		/// Gets or sets 'ReadOnly' flag of the field.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return (this.FieldFlagBits & 1) == 1;
			}

			set
			{
				int ff = this.FieldFlagBits;
				if (value)
				{
					ff |= 1;
				}
				else
				{
					ff &= ~1;
				}

				this.FieldFlagBits = ff;
			}
		}

		#endregion

		#region Required

		/// <summary>
		/// Gets or sets 'Required' flag of the field.
		/// </summary>
		public bool Required
		{
			get
			{
				return (this.FieldFlagBits & 2) == 2;
			}

			set
			{
				int ff = this.FieldFlagBits;
				if (value)
				{
					ff |= 2;
				}
				else
				{
					ff &= ~2;
				}

				this.FieldFlagBits = ff;
			}
		}

		#endregion

		#region Export

		/// <summary>
		/// Gets or sets 'NoExport' flag of the field.
		/// </summary>
		public bool Export
		{
			get
			{
				// The stored bit is NoExport, so the result is the inverse of the bit.
				return (this.FieldFlagBits & 4) != 4;
			}

			set
			{
				int ff = this.FieldFlagBits;
				if (value)
				{
					ff &= ~4;
				}
				else
				{
					ff |= 4;
				}

				this.FieldFlagBits = ff;
			}
		}

		#endregion

		#region Actions

		#region KeyPressAction

		/// <summary>
		/// Gets or sets 'key press' action of the field.
		/// </summary>
		public PdfJavaScriptAction KeyPressAction
		{
			get
			{
				return keyPressAction;
			}

			set
			{
				keyPressAction = value;
				SetActionForKey("/K", keyPressAction);
			}
		}

		#endregion

		#region FormatAction

		/// <summary>
		/// Gets or sets 'Format' action of the field.
		/// </summary>
		public PdfJavaScriptAction FormatAction
		{
			get
			{
				return formatAction;
			}

			set
			{
				formatAction = value;
				SetActionForKey("/F", formatAction);
			}
		}

		#endregion

		#region ValidateAction

		/// <summary>
		/// Gets or sets 'Validate' action of the field.
		/// </summary>
		public PdfJavaScriptAction ValidateAction
		{
			get
			{
				return validateAction;
			}

			set
			{
				validateAction = value;
				SetActionForKey("/V", validateAction);
			}
		}

		#endregion

		#region CalculateAction

		/// <summary>
		/// Gets or sets 'Calculate' action of the field.
		/// </summary>
		public PdfJavaScriptAction CalculateAction
		{
			get
			{
				return calculateAction;
			}

			set
			{
				calculateAction = value;
				SetActionForKey("/C", calculateAction);
			}
		}

		#endregion

		#endregion

		#endregion

		#region GetFieldValue()

		/// <summary>
		/// The derived class can implement getting value from appropriate field's property.
		/// </summary>
		/// <returns>The field value.</returns>
		protected virtual object GetFieldValue()
		{
			return cosDictionary.GetKeyValueAsString("/V", "");
		}

		#endregion

		#region SetFieldValue(object value)

		/// <summary>
		/// The derived class can implement setting value from appropriate field's property.
		/// </summary>
		/// <param name="value">The field value to set.</param>
		protected virtual void SetFieldValue(object value)
		{
			// This compares object references, so an equal string held in a different instance is
			// still written. A null value is stored as an empty string.
			if (value != Value)
			{
				string valueString = value != null ? value.ToString() : "";
				cosDictionary[PdfNames.V] = new PdfCosString(valueString);
			}
		}
		#endregion

		#region GetFieldDefaultValue()

		/// <summary>
		/// The derived class can implement getting default value from appropriate field's property.
		/// </summary>
		/// <returns>The field default value.</returns>
		protected virtual object GetFieldDefaultValue()
		{
			return cosDictionary.GetKeyValueAsString("/DV", "");
		}

		#endregion

		#region SetFieldDefaultValue(object value)

		/// <summary>
		/// The derived class can implement setting default value from appropriate field's property.
		/// </summary>
		/// <param name="value">The field default value to set.</param>
		protected virtual void SetFieldDefaultValue(object value)
		{
			// This compares object references with the current default, as SetFieldValue does with
			// Value.
			if (value != DefaultValue)
			{
				string valueString = value != null ? value.ToString() : "";
				cosDictionary[PdfNames.DV] = new PdfCosString(valueString);
			}
		}

		#endregion

		#region CreateAppearance()

		/// <summary>
		/// Creates field appearance.
		/// </summary>
		protected internal virtual void CreateAppearance()
		{
		}

		#endregion

		#region UpdateValue()

		/// <summary>
		/// Writes the value shown by the widgets back into the field dictionary.
		/// </summary>
		internal void UpdateValue()
		{
			SetFieldValue(GetFieldValue());
		}

		#endregion

		#region SplitWidgetFromField()

		internal void SplitWidgetFromField()
		{
			// Applies only when the field dictionary is itself the widget. The replacement
			// dictionary is written into the same slot of the page's /Annots array, so the page
			// keeps referencing it.
			if (cosDictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
			{
				int position = -1;

				if (widgets[0].Page != null)
				{
					if (widgets[0].Page.Annotations != null)
					{
						position = widgets[0].Page.Annotations.IndexOf(widgets[0]);
					}
				}

				PdfCosDictionary dct = VectorToken.BatchBuildGroup(cosDictionary);

				if (dct != null)
				{
					widgets[0].AnnotationDictionary = dct;
					// update the Annots array
					if (position != -1)
					{
						(widgets[0].Page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray)[position] = dct;
					}
				}
			}
		}
		#endregion

		#region ValidateFieldName(string name)

		/// <summary>
		/// Check whether field name is valid.
		/// </summary>
		/// <param name="name">Field name to check.</param>
		internal void ValidateFieldName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name", "Name cannot be null or empty.");
			}

			// Example: "a..b" or "a. .b" throw, because the split yields an empty or blank
			// segment.
			string[] names = name.Split(new char[] { '.' });
			foreach (string n in names)
			{
				if (n.Trim() == "")
				{
					throw new ArgumentException("Invalid field name \"" + name + "\". Empty string is not allowed between dots (.)", "name");
				}
			}
		}

		#endregion

		#region LoadWidgets()

		internal void LoadWidgets()
		{
			PdfFieldWidget pdfW;

			if (cosDictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
			{
				pdfW = CreateWidget(cosDictionary);
				widgets.Add(pdfW);
			}
			else
			{
				// Each kid is treated as a widget. A kid that is not a dictionary is passed on as
				// null.
				PdfCosArray kids = cosDictionary[PdfNames.Kids] as PdfCosArray;
				if (kids != null)
				{
					for (int i = 0; i < kids.Length; i++)
					{
						PdfCosDictionary kidField = kids[i] as PdfCosDictionary;
						pdfW = CreateWidget(kidField);
						widgets.Add(pdfW);
					}
				}
			}
		}
		#endregion

		#region CreateWidget(PdfCosDictionary widgetDictionary)

		private PdfFieldWidget CreateWidget(PdfCosDictionary widgetDictionary)
		{
			PdfFieldWidget fd = null;

			// Field types not covered here give a null widget.
			switch (fieldType)
			{
				case PdfFieldType.TextBox:
					fd = new PdfTextBoxWidget(widgetDictionary);
					break;

				case PdfFieldType.PushButton:
					fd = new PdfPushButtonWidget(widgetDictionary);
					break;

				case PdfFieldType.CheckBox:
					fd = new PdfCheckBoxWidget(widgetDictionary);
					break;

				case PdfFieldType.RadioButton:
					fd = new PdfRadioButtonWidget(widgetDictionary);
					break;

				case PdfFieldType.ComboBox:
					fd = new PdfComboBoxWidget(widgetDictionary);
					break;

				case PdfFieldType.ListBox:
					fd = new PdfListBoxWidget(widgetDictionary);
					break;

				case PdfFieldType.Signature:
					fd = new PdfSignatureWidget(widgetDictionary);
					break;
				case PdfFieldType.Unknown:
					fd = new PdfFieldWidget(widgetDictionary);
					break;
				default:
					break;
			}

			return fd;
		}
		#endregion

		#region UpdateActions()

		private void UpdateActions()
		{
			PdfCosDictionary actions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;
			if (actions != null)
			{
				// Loads calculate (/C), format (/F), validate (/V) and keystroke (/K) actions from
				// the /AA dictionary.
				PdfCosDictionary action = actions[PdfNames.C] as PdfCosDictionary;
				if (action != null)
				{
					calculateAction = new PdfJavaScriptAction(action);
				}

				action = actions[PdfNames.F] as PdfCosDictionary;
				if (action != null)
				{
					formatAction = new PdfJavaScriptAction(action);
				}

				action = actions[PdfNames.V] as PdfCosDictionary;
				if (action != null)
				{
					validateAction = new PdfJavaScriptAction(action);
				}

				action = actions[PdfNames.K] as PdfCosDictionary;
				if (action != null)
				{
					keyPressAction = new PdfJavaScriptAction(action);
				}
			}
		}

		#endregion

		#region SetActionForKey(string key, PdfAction action)

		private void SetActionForKey(string key, PdfAction action)
		{
			if (action != null)
			{
				PdfCosDictionary actions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;
				if (actions == null)
				{
					actions = new PdfCosDictionary();
					FieldDictionary[PdfNames.AA] = actions;
				}

				actions[key] = action.CosAction;
			}
			else
			{
				PdfCosDictionary actions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;
				if (actions != null)
				{
					// Clearing one key leaves the others in place. /AA is removed once it is
					// empty.
					actions[key] = null;
					if (actions.Count == 0)
					{
						FieldDictionary[PdfNames.AA] = null;
					}
				}
			}
		}

		#endregion

		#region ImportValue(FdfFieldEntry fieldInfo)

		internal virtual void ImportValue(FdfFieldEntry fieldInfo)
		{
            // /Ff sets the flags directly and takes priority. /SetFf turns on the flags whose bits
            // it holds, and then /ClrFf turns off those whose bits it holds. long.MaxValue marks an
            // absent source.
            if (fieldInfo.Flags != long.MaxValue) {
                ReadOnly = (fieldInfo.Flags & 1L) == 1L;
                Required = (fieldInfo.Flags & 2L) == 2L;
                Export = !((fieldInfo.Flags & 4L) == 4L);
            }
            else {
                if (fieldInfo.SetFlags != long.MaxValue) {
                    ReadOnly = ReadOnly || (fieldInfo.SetFlags & 1L) == 1L;
                    Required = Required || (fieldInfo.SetFlags & 2L) == 2L;
                    Export = Export && !((fieldInfo.SetFlags & 4L) == 4L);
                }

                if (fieldInfo.ClearFlags != long.MaxValue) {
                    ReadOnly = ReadOnly && !((fieldInfo.ClearFlags & 1L) == 1L);
                    Required = Required && !((fieldInfo.ClearFlags & 2L) == 2L);
                    Export = Export || (fieldInfo.ClearFlags & 4L) == 4L;
                }
            }
        }

		#endregion

		#region ImportValue(XfdfFieldEntry fieldNode)

		internal virtual void ImportValue(XfdfFieldEntry fieldNode)
		{
			Value = fieldNode.Value;
		}
		#endregion

		#region ImportValue(string[] values)

		internal virtual void ImportValue(string[] values)
		{
			// Only the first element is used, so an empty array throws.
			Value = values[0];
		}
		#endregion
	}
}
