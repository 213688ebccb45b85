namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies the type of a form field.
	/// </summary>
	public enum PdfFieldType
	{
		/// <summary>
		/// Field of an unknown type.
		/// </summary>
		Unknown,

		/// <summary>
		/// Text box field.
		/// </summary>
		TextBox,

		/// <summary>
		/// Check box field.
		/// </summary>
		CheckBox,

		/// <summary>
		/// Radio button field.
		/// </summary>
		RadioButton,

		/// <summary>
		/// Push button field.
		/// </summary>
		PushButton,

		/// <summary>
		/// Combo box field.
		/// </summary>
		ComboBox,

		/// <summary>
		/// List box field.
		/// </summary>
		ListBox,

		/// <summary>
		/// Signature field.
		/// </summary>
		Signature
	}
}
