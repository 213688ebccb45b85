namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies when a rich media annotation is activated.
	/// </summary>
	public enum PdfRichMediaActivationCondition
	{
		/// <summary>
		/// The annotation is activated by a user action or script.
		/// </summary>
		ExplicitActivation,

		/// <summary>
		/// The annotation is activated when the page that holds it is opened.
		/// </summary>
		PageOpen,

		/// <summary>
		/// The annotation is activated when the page that holds it becomes visible.
		/// </summary>
		PageVisible
	}
}
