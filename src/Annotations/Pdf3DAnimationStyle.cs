namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies how the animations of 3D artwork are driven.
	/// </summary>
	public enum Pdf3DAnimationStyle
	{
		/// <summary>
		/// Animations are not driven.
		/// </summary>
		None,

		/// <summary>
		/// Animations run from start to end and then repeat.
		/// </summary>
		Linear,

		/// <summary>
		/// Animations run from start to end and back again.
		/// </summary>
		Oscillating
	}
}
