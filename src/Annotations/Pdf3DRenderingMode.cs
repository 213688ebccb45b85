namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies how 3D artwork is rendered.
	/// </summary>
	public enum Pdf3DRenderingMode
	{
		/// <summary>
		/// Textured and lit faces.
		/// </summary>
		Solid,

		/// <summary>
		/// Textured and lit faces with edges drawn as lines.
		/// </summary>
		SolidWireframe,

		/// <summary>
		/// Textured and lit faces drawn transparent.
		/// </summary>
		Transparent,

		/// <summary>
		/// Transparent faces with edges drawn as lines.
		/// </summary>
		TransparentWireframe,

		/// <summary>
		/// The bounding box edges of each node.
		/// </summary>
		BoundingBox,

		/// <summary>
		/// The bounding box faces of each node, transparent.
		/// </summary>
		TransparentBoundingBox,

		/// <summary>
		/// The bounding box edges and transparent faces of each node.
		/// </summary>
		TransparentBoundingBoxOutline,

		/// <summary>
		/// Edges only.
		/// </summary>
		Wireframe,

		/// <summary>
		/// Edges only, shaded.
		/// </summary>
		ShadedWireframe,

		/// <summary>
		/// Edges only, with hidden edges removed.
		/// </summary>
		HiddenWireframe,

		/// <summary>
		/// Vertices only.
		/// </summary>
		Vertices,

		/// <summary>
		/// Vertices only, shaded.
		/// </summary>
		ShadedVertices,

		/// <summary>
		/// Silhouette edges with filled faces in the background colour.
		/// </summary>
		Illustration,

		/// <summary>
		/// Silhouette edges with textured and lit faces.
		/// </summary>
		SolidOutline,

		/// <summary>
		/// Silhouette edges with lit faces.
		/// </summary>
		ShadedIllustration
	}
}
