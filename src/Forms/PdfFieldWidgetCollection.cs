using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a collection of field's widgets.
	/// </summary>
	public class PdfFieldWidgetCollection : Collection<PdfFieldWidget>
	{
		private PdfField field = null;

		internal PdfFieldWidgetCollection(PdfField field)
		{
			this.field = field;
		}

		/// <summary>
		/// Insert an item to the collection.
		/// </summary>
		/// <param name="index">The index at which to add the item.</param>
		/// <param name="newItem">The item being added.</param>
		protected override void InsertItem(int index, PdfFieldWidget newItem)
		{
			// A widget may belong to only one field at a time. It must be removed from its old
			// field first.
			if (newItem.Field != null)
			{
				if (newItem.Field == field)
				{
					throw new ArgumentException("The field widget cannot be added twice to the same field");
				}
				else
				{
					throw new ArgumentException("The field widget already belongs to another field. First remove the widget from the first field and then add it to this field.");
				}
			}

			// Each widget subtype may only join a field of the matching type.
			if ((field.Type != PdfFieldType.Signature) && (newItem is PdfSignatureWidget))
			{
				throw new ArgumentException("A PdfSignatureWidget can be added only to a PdfSignatureField.");
			}

			if ((field.Type != PdfFieldType.TextBox) && (newItem is PdfTextBoxWidget))
			{
				throw new ArgumentException("A PdfTextBoxWidget can be added only to a PdfTextBoxField.");
			}

			if ((field.Type != PdfFieldType.PushButton) && (newItem is PdfPushButtonWidget))
			{
				throw new ArgumentException("A PdfPushButtonWidget can be added only to a PdfPushButtonField.");
			}

			if ((field.Type != PdfFieldType.ComboBox) && (newItem is PdfComboBoxWidget))
			{
				throw new ArgumentException("A PdfDropDownListWidget can be added only to a PdfDropDownListField.");
			}

			if ((field.Type != PdfFieldType.CheckBox) && (newItem is PdfCheckBoxWidget))
			{
				throw new ArgumentException("A PdfCheckBoxWidget can be added only to a PdfCheckBoxField.");
			}

			if (newItem is PdfRadioButtonWidget)
			{
				if (field.Type != PdfFieldType.RadioButton)
				{
					throw new ArgumentException("A PdfRadioButtonItem can be added only to a PdfRadioButtonListField.");
				}

				// For radio buttons, the widget is linked into /Kids here only when /Kids already
				// exists. Otherwise the general path below creates it.
				PdfCosArray kids = field.FieldDictionary[PdfNames.Kids] as PdfCosArray;
				if (kids != null)
				{
					if (kids.IndexOf(newItem.AnnotationDictionary) == -1)
					{
						kids.Add(newItem.AnnotationDictionary);
						newItem.AnnotationDictionary[PdfNames.Parent] = field.FieldDictionary;
					}
				}
			}

			if (IndexOf(newItem) == -1)
			{
				// A widget whose dictionary is the field's own dictionary is a merged field and
				// widget, so it is not added to /Kids.
				if (newItem.AnnotationDictionary != field.FieldDictionary)
				{
					field.SplitWidgetFromField();
					PdfCosArray kids = field.FieldDictionary[PdfNames.Kids] as PdfCosArray;
					if (kids.IndexOf(newItem.AnnotationDictionary) == -1)
					{
						kids.Add(newItem.AnnotationDictionary);
						newItem.AnnotationDictionary[PdfNames.Parent] = field.FieldDictionary;
					}
				}

				// The widget is inserted before it is given its field. Setting Field earlier would
				// make the ownership check above reject it.
				base.InsertItem(index, newItem);

				newItem.Field = field;

				//init the appearance for a widget
				PdfAnnotationAppearance appearance = newItem.NormalAppearance;
			}
		}

		/// <summary>
		/// Replaces an item in collection.
		/// </summary>
		/// <param name="index">The index of the item to replace.</param>
		/// <param name="newItem">The new value for the item.</param>
		protected override void SetItem(int index, PdfFieldWidget newItem)
		{
			// The replaced widget is released from the field before the new one takes its slot,
			// and the new widget's dictionary takes the old one's place in /Kids.
			field.SplitWidgetFromField();
			PdfFieldWidget old = Items[index];
			old.Field = null;

			base.SetItem(index, newItem);

			newItem.Field = field;
			PdfCosArray kids = field.FieldDictionary[PdfNames.Kids] as PdfCosArray;
			kids[kids.IndexOf(old.AnnotationDictionary)] = newItem.AnnotationDictionary;
			newItem.AnnotationDictionary[PdfNames.Parent] = field.FieldDictionary;
			old.AnnotationDictionary[PdfNames.Parent] = null;
		}

		/// <summary>
		/// Removes an item from the collection.
		/// </summary>
		/// <param name="index">The index of the item to be removed.</param>
		protected override void RemoveItem(int index)
		{
			PdfFieldWidget oldItem = Items[index];

			// /Kids is ensured on the owning field before the widget's dictionary is removed from
			// it.
			oldItem.Field.SplitWidgetFromField();
			oldItem.Field = null;
			(field.FieldDictionary[PdfNames.Kids] as PdfCosArray).Remove(oldItem.AnnotationDictionary);

			// Removing /Parent, together with removing the widget from /Kids, leaves the widget's
			// dictionary unlinked from the field.
			oldItem.AnnotationDictionary[PdfNames.Parent] = null;

			if (oldItem.Page != null)
			{
			    // The widget is also taken off its page, so it no longer appears there.
			    bool found = oldItem.Page.Annotations.Remove(oldItem);
			}

			base.RemoveItem(index);
		}

		/// <summary>
		/// Removes all the items from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// Each widget goes as RemoveItem takes one: unlinked from the field and taken off its page.
			while (Count > 0)
			{
				RemoveItem(Count - 1);
			}

			base.ClearItems();
		}
	}
}
