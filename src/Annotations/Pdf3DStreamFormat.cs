namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the format of 3D artwork data.
	/// </summary>
	public enum Pdf3DStreamFormat
	{
		/// <summary>
		/// Unknown format.
		/// </summary>
		Unknown,

		/// <summary>
		/// Universal 3D file format.
		/// </summary>
		U3D,

		/// <summary>
		/// Product Representation Compact format.
		/// </summary>
		PRC
	}
}
