using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Represents an image component.
	/// </summary>
	[ComVisible(false)]
  public class J2kImageComponent
  {
    /// <summary>
    /// Thin view over shared component data; changes made through it reach the underlying
    /// container.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ComponentData m_container;

    internal J2kImageComponent(ComponentData container)
    {
      m_container = container;
    }

    /// <summary>
    /// Gets the X coordinate of the top-left component corner.
    /// </summary>
    public int Left
    {
      get
      {
        return m_container.Left;
      }
    }

    /// <summary>
    /// Gets the Y coordinate of the top-left component corner.
    /// </summary>
    public int Top
    {
      get
      {
        return m_container.Top;
      }
    }

    /// <summary>
    /// Gets the width of this component.
    /// </summary>
    public int Width
    {
      get
      {
        return m_container.Width;
      }
    }

    /// <summary>
    /// Gets the height of this component.
    /// </summary>
    public int Height
    {
      get
      {
        return m_container.Height;
      }
    }

    /// <summary>
    /// Gets or sets the number of bits per pixel.
    /// </summary>
    public int BitsPerPixel
    {
      get
			{
				return m_container.BitDepth;
			}

			set
			{
				// Changing the bit depth alters the underlying component, so later pixel
				// conversion and encoding use the new depth.
				m_container.BitDepth = value;
			}
    }

    /// <summary>
    /// Gets a value indicating whether pixel values are signed.
    /// </summary>
    public bool PixelsAreSigned
    {
      get
      {
        return m_container.IsSigned;
      }
    }

    /// <summary>
    /// Gets the horizontal separation of the specified component, expressed with respect to the reference grid.
    /// </summary>
    public int HorizontalSeparation
    {
      get
      {
        // Separation 2 means one sample per two reference grid columns, halving the component
        // width.
        return m_container.HorizontalSeparation;
      }
    }

    /// <summary>
    /// Gets the vertical separation of the specified component, expressed with respect to the reference grid.
    /// </summary>
    /// <remarks>
    /// If this property is 2 and this component belongs to the red channel of 4:2:0 image,
    /// then this component is half of the original image size after the decoding process (770 instead of the 1540).
    /// </remarks>
    public int VerticalSeparation
    {
      get
      {
        return m_container.VerticalSeparation;
      }
    }

    /// <summary>
    /// Converts this instance to the <see cref="J2kPixels"/>.
    /// </summary>
    /// <returns><see cref="J2kPixels"/> instance that contains array of pixel's values.</returns>
    public J2kPixels GetPixels()
    {
      // A new pixel view is built over the component buffer each call.
      return m_container.GetPixels();
    }
  }
}
