using System.Collections.ObjectModel;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a collection of form fields, either the fields of a document form or the fields that have widgets on a page.
	/// </summary>
	public class PdfFieldCollection : Collection<PdfField>
	{
		private PdfForm form;
		private PdfPage page;
		private bool loading;

		internal PdfFieldCollection(PdfForm form)
		{
			this.form = form;
		}

		/// <summary>
		/// The page whose fields this collection holds; null for the fields of a document form.
		/// </summary>
		internal PdfPage OwnerPage
		{
			get { return page; }
			set { page = value; }
		}

		/// <summary>
		/// While true, fields read from a file are only listed; neither the page nor the form is changed.
		/// </summary>
		internal bool LoadInProgress
		{
			get { return loading; }
			set { loading = value; }
		}

		/// <summary>
		/// Gets the field with the specified fully qualified name, or null if there is none.
		/// </summary>
		/// <param name="name">The fully qualified name of the field.</param>
		public PdfField this[string name]
		{
			get
			{
				for (int i = 0; i < Count; i++)
				{
					if (Items[i].Name == name)
					{
						return Items[i];
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Lists a field that is already part of the form tree.
		/// </summary>
		internal void AttachField(PdfField field)
		{
			if (IndexOf(field) == -1)
			{
				base.InsertItem(Count, field);
			}
		}

		/// <summary>
		/// Adds a field of a page to the fields of the document form.
		/// </summary>
		internal void AddIfMissing(PdfField field)
		{
			if (IndexOf(field) == -1)
			{
				Add(field);
			}
		}

		/// <summary>
		/// Takes a field off the list without changing the page or the form tree.
		/// </summary>
		internal void DetachField(PdfField field)
		{
			int index = IndexOf(field);
			if (index != -1)
			{
				base.RemoveItem(index);
			}
		}

		/// <summary>
		/// Lists a field at the given index without changing the page or the form tree.
		/// </summary>
		internal void AttachFieldAt(int index, PdfField field)
		{
			base.InsertItem(index, field);
		}

		/// <summary>
		/// Returns the widget of a listed field whose dictionary is the given one, or null.
		/// </summary>
		internal PdfAnnotation AddAnnotation(PdfCosDictionary widgetDictionary)
		{
			for (int i = 0; i < Count; i++)
			{
				for (int j = 0; j < Items[i].Widgets.Count; j++)
				{
					if (Items[i].Widgets[j].AnnotationDictionary == widgetDictionary)
					{
						return Items[i].Widgets[j];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Inserts a field into the collection.
		/// </summary>
		/// <param name="index">The index at which to add the field.</param>
		/// <param name="newItem">The field being added.</param>
		protected override void InsertItem(int index, PdfField newItem)
		{
			if (loading)
			{
				base.InsertItem(index, newItem);
				return;
			}

			if (form != null)
			{
				// A field whose name is already in the form gives its widgets to that field.
				bool exists = this[newItem.Name] != null;
				form.AddField(newItem, newItem.Name);
				newItem.Form = form;
				if (!exists)
				{
					base.InsertItem(index, newItem);
				}

				return;
			}

			base.InsertItem(index, newItem);
			if (page != null)
			{
				for (int i = 0; i < newItem.Widgets.Count; i++)
				{
					page.Annotations.Add(newItem.Widgets[i]);
				}

				if (page.Document != null)
				{
					page.Document.Form.Fields.AddIfMissing(newItem);
				}
			}
		}

		/// <summary>
		/// Removes the field at the specified index from the collection.
		/// </summary>
		/// <param name="index">The index of the field to remove.</param>
		protected override void RemoveItem(int index)
		{
			PdfField field = Items[index];
			base.RemoveItem(index);
			if (loading)
			{
				return;
			}

			if (form != null)
			{
				form.DeleteField(field);
				field.Form = null;
				return;
			}

			if (page != null)
			{
				for (int i = 0; i < field.Widgets.Count; i++)
				{
					if (field.Widgets[i].Page == page)
					{
						page.Annotations.Remove(field.Widgets[i]);
					}
				}

				if (page.Document != null)
				{
					page.Document.Form.Fields.Remove(field);
				}
			}
		}
	}
}
