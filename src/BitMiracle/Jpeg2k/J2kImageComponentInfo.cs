using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Represents an image component info.
	/// </summary>
	[ComVisible(false)]
  public class J2kImageComponentInfo
  {
    /// <summary>
    /// Read-only counterpart of J2kImageComponent, used before any pixel data is decoded.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ComponentData m_container;

    internal J2kImageComponentInfo(ComponentData container)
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
    /// Gets number of bits per pixel.
    /// </summary>
    public int BitsPerPixel
    {
      get
      {
        // Reports the depth stored in the file's component description.
        return m_container.BitDepth;
      }
    }

    /// <summary>
    /// Gets the horizontal separation of the specified component, expressed with respect to the reference grid.
    /// </summary>
    public int HorizontalSeparation
    {
      get
      {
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
  }
}
