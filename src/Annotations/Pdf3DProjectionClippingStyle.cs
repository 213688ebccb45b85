namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies how the near and far clipping planes of a 3D projection are set.
	/// </summary>
	public enum Pdf3DProjectionClippingStyle
	{
		/// <summary>
		/// The near and far planes are given by the projection.
		/// </summary>
		ExplicitNearFar,

		/// <summary>
		/// The near and far planes are worked out from the artwork.
		/// </summary>
		AutomaticNearFar
	}
}
