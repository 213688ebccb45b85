namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the projection of a 3D view.
	/// </summary>
	public enum Pdf3DProjectionType
	{
		/// <summary>
		/// Orthographic projection.
		/// </summary>
		Orthographic,

		/// <summary>
		/// Perspective projection.
		/// </summary>
		Perspective
	}
}
