using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Represents pixels array.
	/// </summary>
	/// <seealso cref="J2kImageComponent.GetPixels"/>
	[ComVisible(false)]
	public class J2kPixels
	{
		/// <summary>
		/// Shares the component buffer's array, so internal writes change the component's pixels.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly int[] m_container;
		
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly int m_shift;

		internal J2kPixels(ComponentBuffer container)
		{
			m_container = container.Data;
			// For signed data the shift is half the range; precision 8 gives 128, mapping
			// -128..127 onto 0..255.
			m_shift = container.Signed > 0 ? 1 << ((int)container.Precision - 1) : 0;
		}

		/// <summary>
		/// Represents number of pixels in the pixel array.
		/// </summary>
		public int Count
		{
			get
			{
				return m_container.Length;
			}
		}

		/// <summary>
		/// Gets the pixel value at the specified index.
		/// </summary>
		/// <param name="index">Pixel index to get.</param>
		/// <returns>The pixel value.</returns>
		public int this[int index]
		{
			get
			{
				// The public indexer returns stored values without the signed offset.
				return m_container[index];
			}

			internal set
			{
				m_container[index] = value;
			}
		}

		internal int get(int index)
		{
			// Internal access adds the offset so callers inside the library see unsigned values.
			return m_container[index] + m_shift;
		}

		internal void set(int index, int value)
		{
			// Removes the offset again, keeping get and set inverse to each other.
			m_container[index] = value - m_shift;
		}
	}
}
