namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies when a rich media annotation is deactivated.
	/// </summary>
	public enum PdfRichMediaDeactivationCondition
	{
		/// <summary>
		/// The annotation is deactivated by a user action or script.
		/// </summary>
		ExplicitDeactivation,

		/// <summary>
		/// The annotation is deactivated when the page that holds it is closed.
		/// </summary>
		PageClose,

		/// <summary>
		/// The annotation is deactivated when the page that holds it becomes invisible.
		/// </summary>
		PageInvisible
	}
}
