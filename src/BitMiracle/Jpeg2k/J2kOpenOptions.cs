using System;
using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Describes the options that can be used when opening a JPEG2k image.
	/// </summary>
	/// <seealso cref="J2kImage"/>
	[ComVisible(false)]
	public class J2kOpenOptions
	{
		/// <summary>
		/// Gets or sets the reducing factor.
		/// </summary>
		/// <remarks>
		/// The default value is 0. This property has no effect when decoding progressive bit-streams by pixel accuracy.
		/// </remarks>
		public int ResolutionLevelsToDiscard { get; set; }

		/// <summary>
		/// Gets or sets the maximal number of quality layers to decode.
		/// </summary>
		/// <remarks>
		/// The default is <see cref="Int32.MaxValue"/> (decode only available layers). This property has no effect when decoding progressive bit-streams by pixel accuracy.
		/// </remarks>
		public int QualityLayersToKeep
		{
			// Defaults to Int32.MaxValue, which means every available quality layer is decoded.
			get
			{
				return m_qualityLayersToKeep;
			}

			set
			{
				// No range check is done here; the value is passed to the decoder as given.
				m_qualityLayersToKeep = value;
			}
		}

		/// <summary>
		/// Gets or sets the value which indicates whether undecoded color information should be ignored when decoding the bit-stream.
		/// </summary>
		public bool IgnoreColorInformation { get; set; }

		private int m_qualityLayersToKeep = Int32.MaxValue;
	}
}
