namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the state of the 3D artwork when the annotation is deactivated.
	/// </summary>
	public enum Pdf3DDeactivationState
	{
		/// <summary>
		/// The artwork is uninstantiated.
		/// </summary>
		Uninstantiated,

		/// <summary>
		/// The artwork is instantiated but not live.
		/// </summary>
		Instantiated,

		/// <summary>
		/// The artwork stays instantiated and live.
		/// </summary>
		Live
	}
}
