using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// The value of image component precision values.
	/// </summary>
	[ComVisible(false)]
	public class J2kImageComponentPrecision
	{
		/// <summary>
		/// Gets or sets the precision value.
		/// </summary>
		/// <remarks>
		/// The default is 0.
		/// </remarks>
		public int Precision { get; set; }

		/// <summary>
		/// Gets or sets the decoding mode.
		/// </summary>
		/// <seealso cref="J2kPrecisionMode"/>
		public J2kPrecisionMode Mode { get; set; }
	}
}
