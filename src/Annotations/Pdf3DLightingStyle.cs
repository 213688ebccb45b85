namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the lighting applied to 3D artwork.
	/// </summary>
	public enum Pdf3DLightingStyle
	{
		/// <summary>
		/// The lights given by the artwork.
		/// </summary>
		Artwork,

		/// <summary>
		/// No lights.
		/// </summary>
		None,

		/// <summary>
		/// Three white infinite lights and a white ambient term.
		/// </summary>
		White,

		/// <summary>
		/// Three light-grey infinite lights and a dark ambient term.
		/// </summary>
		Day,

		/// <summary>
		/// One yellow, one aqua and one blue infinite light.
		/// </summary>
		Night,

		/// <summary>
		/// Three grey infinite lights and a moderate ambient term.
		/// </summary>
		Hard,

		/// <summary>
		/// One red, one green and one blue infinite light.
		/// </summary>
		Primary,

		/// <summary>
		/// Three blue infinite lights and a light-blue ambient term.
		/// </summary>
		Blue,

		/// <summary>
		/// Three red infinite lights and a light-red ambient term.
		/// </summary>
		Red,

		/// <summary>
		/// Six grey infinite lights along the axes.
		/// </summary>
		Cube,

		/// <summary>
		/// Three grey infinite lights and a light attached to the camera.
		/// </summary>
		CAD,

		/// <summary>
		/// A single infinite light attached to the camera.
		/// </summary>
		Headlamp
	}
}
