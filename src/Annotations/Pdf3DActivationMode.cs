namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies when a 3D annotation is activated.
	/// </summary>
	public enum Pdf3DActivationMode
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
