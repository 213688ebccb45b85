using System;
using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Describes extended options that can be used when JPEG200 image is being decoded.
	/// </summary>
	[ComVisible(false)]
	public class J2kDecodingOptions
	{
		/// <summary>
		/// Gets or sets the value which indicates whether to force using RGB color space 
		/// when original JPEG2000 image has different color space.
		/// The default value is <see langword="false"/> (original color space will be used).
		/// </summary>
		public bool ForceRgbColorSpace { get; set; }
		/// <summary>
		/// Gets or sets the value which indicates whether to upsample components with separation (resample to the same resolution).
		/// Only first component upsampled is upsampled. All other components will be upsampled with no interpolation algorithm.
		/// The default is <see langword="false"/> (components aren't being upsampled).
		/// </summary>
		public bool UpsampleComponents { get; set; }
		/// <summary>
		/// Gets the precision values for each image component. If null then original precision values are used.
		/// </summary>
		/// <remarks>
		/// The values of this property are ignored if <see cref="UpsampleComponents"/> isn't set to <see langword="true"/>.
		/// </remarks>
		public J2kImageComponentPrecision[] ComponentPrecision { get; set; }
		/// <summary>
		/// Gets or sets the value which indicates the number of threads that should be started when decoding image.
		/// The default value is <see langword="1"/>.
		/// </summary>
		public int ThreadCount
		{
			// Always at least 1 because the setter rejects smaller values.
			get
			{
				return m_threadCount;
			}

			set
			{
				// Zero or negative thread counts are rejected here rather than when decoding
				// starts.
				if (value < 1)
					throw new ArgumentOutOfRangeException("value", "The value should be greater than or equal to 1");

				m_threadCount = value;
			}
		}

		private int m_threadCount = 1;
	}
}
