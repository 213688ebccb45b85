using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Describes the encoding parameters for the tile.
	/// </summary>
	[ComVisible(false)]
  public class J2kTileInfo
  {
    /// <summary>
    /// Read-only view over one tile's coding parameters.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TileParameters m_container;

    internal J2kTileInfo(TileParameters container)
    {
      m_container = container;
    }

    /// <summary>
    /// Gets the tile coding style.
    /// </summary>
    /// <seealso cref="J2kTileCodingStyle"/>
    public J2kTileCodingStyle CodingStyle
    {
      get
      {
        return m_container.CodingStyle;
      }
    }

    /// <summary>
    /// Gets the progression order.
    /// </summary>
    /// <seealso cref="J2kProgressionOrder"/>
    public J2kProgressionOrder ProgressionOrder
    {
      get
      {
        return m_container.ProgressionOrder;
      }
    }

    /// <summary>
    /// Gets the number of quality layers.
    /// </summary>
    public int QualityLayerCount
    {
      get
      {
        // Counts the layers in the file, not the number kept by the open options.
        return m_container.QualityLayerCount;
      }
    }
  }
}
