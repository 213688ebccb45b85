namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the state of the 3D artwork when the annotation is activated.
	/// </summary>
	public enum Pdf3DActivationState
	{
		/// <summary>
		/// The artwork is instantiated but not live.
		/// </summary>
		Instantiated,

		/// <summary>
		/// The artwork is instantiated and live (animations run).
		/// </summary>
		Live
	}
}
