using System;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents PDF list form field widget item.
	/// </summary>
	public class PdfListItem
	{
        private string displayName;
        private string exportValue;
		/// <summary>
		/// Creates new instance of the <see cref="PdfListItem"/> class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public PdfListItem(string name, string value)
		{
			// A null export value is rejected, while a null name becomes an empty string.
			if (value == null)
			{
				throw new ArgumentNullException("Value cannot be null.");
			}

			this.displayName = (name != null) ? name : "";
			this.exportValue = value;
		}

		internal static PdfListItem CreateItem(string name, string value)
		{
			return new PdfListItem(name, value);
		}

	    /// <summary>
        /// Gets or sets the list widget item name that is displayed in acrobat forms.
        /// </summary>
        public string Name
		{
			get
			{
				return displayName;
			}
			set
			{
				this.displayName = (value != null) ? value : "";
			}
		}

		/// <summary>
		/// Gets or set the value of the list field.
		/// The value is persisted with the document when the list value is set or changed.
		/// </summary>
		public string Value
		{
			get
			{
				return exportValue;
			}
			set
			{
				// After construction the setter also rejects empty strings, which the constructor
				// accepts.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Value", "Value cannot be null or empty.");
				}

				this.exportValue = value;
			}
		}
	}
}
