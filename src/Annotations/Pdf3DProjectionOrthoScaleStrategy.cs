namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies how the scale of an orthographic 3D projection follows the annotation size.
	/// </summary>
	public enum Pdf3DProjectionOrthoScaleStrategy
	{
		/// <summary>
		/// The scale follows the width of the annotation.
		/// </summary>
		Width,

		/// <summary>
		/// The scale follows the height of the annotation.
		/// </summary>
		Height,

		/// <summary>
		/// The scale follows the smaller of width and height.
		/// </summary>
		Min,

		/// <summary>
		/// The scale follows the larger of width and height.
		/// </summary>
		Max,

		/// <summary>
		/// The scale does not follow the annotation size.
		/// </summary>
		Absolute
	}
}
