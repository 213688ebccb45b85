using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Represents a JPEG2000 image.
	/// </summary>
	/// <remarks>
	/// Use this class when you need control over the decoding process.
	/// This also means that you should dispose of the decoder after you are finished with tile decoding.
	/// </remarks>
	[ComVisible(false)]
  public class J2kImage : IDisposable
  {
    /// <summary>
    /// All members delegate to this decoder, which is created in the constructor and released by
    /// Dispose.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ImageDecoder m_container;

    /// <summary>
    /// Initializes a new instance of the <see cref="J2kImage"/> class for the specified JPEG200 file.
    /// </summary>
    /// <param name="fileName">The file name.</param>
    /// <exception cref="ArgumentException"><paramref name="fileName"/> is <see langword="null"/> or empty.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="fileName"/> is <see langword="null"/></exception>
    /// <exception cref="ArgumentException"><paramref name="fileName"/> is empty</exception>
    /// <exception cref="FileNotFoundException"><paramref name="fileName"/> contains a file name that does not exist.</exception>
    /// <exception cref="DirectoryNotFoundException"><paramref name="fileName"/> is not a valid one.</exception>
    /// <exception cref="J2kException">The file isn't a valid JPEG2000 file.</exception>
    public J2kImage(string fileName)
      : this(fileName, new J2kOpenOptions()) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="J2kImage"/> class for the specified JPEG200 file and opening options.
    /// </summary>
    /// <param name="fileName">The file name.</param>
    /// <param name="options">The JPEG2000 decoding options.</param>
    /// <exception cref="ArgumentNullException"><paramref name="options"/> is <see langword="null"/></exception>
    /// <exception cref="ArgumentException"><paramref name="fileName"/> is <see langword="null"/> or empty.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="fileName"/> is <see langword="null"/></exception>
    /// <exception cref="ArgumentException"><paramref name="fileName"/> is empty</exception>
    /// <exception cref="FileNotFoundException"><paramref name="fileName"/> contains a file name that does not exist.</exception>
    /// <exception cref="DirectoryNotFoundException"><paramref name="fileName"/> is not a valid one.</exception>
    /// <exception cref="J2kException">The file isn't a valid JPEG2000 file.</exception>
    public J2kImage(string fileName, J2kOpenOptions options)
    {
      // File opening and header parsing happen here, so an invalid file fails at construction.
      m_container = new ImageDecoder(fileName, options);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="J2kImage"/> class for the specified stream.
    /// </summary>
    /// <param name="stream">The stream containing a JPEG2000 data.</param>
    /// <exception cref="ArgumentNullException"><paramref name="stream"/> is <see langword="null"/></exception>
    /// <exception cref="J2kException">The file isn't a valid JPEG2000 record.</exception>
    public J2kImage(Stream stream)
      : this(stream, new J2kOpenOptions()) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="J2kImage"/> class for the specified stream and opening options.
    /// </summary>
    /// <param name="stream">The stream containing a JPEG2000 data.</param>
    /// <param name="options">The JPEG2000 decoding options.</param>
    /// <exception cref="ArgumentNullException"><paramref name="options"/> is <see langword="null"/></exception>
    /// <exception cref="ArgumentNullException"><paramref name="stream"/> is <see langword="null"/></exception>
    /// <exception cref="J2kException">The file isn't a valid JPEG2000 record.</exception>
    public J2kImage(Stream stream, J2kOpenOptions options)
    {
      // The stream is read by the decoder; the caller keeps ownership of it.
      m_container = new ImageDecoder(stream, options);
    }

    /// <summary>
    /// Gets the width of the entire JPEG2000 image.
    /// </summary>
    public int Width
    {
			get
			{
				return m_container.Width;
			}
    }

    /// <summary>
    /// Gets the height of the entire JPEG2000 image.
    /// </summary>
    public int Height
    {
			get
			{
				return m_container.Height;
			}
		}

    /// <summary>
    /// Gets the color space of the JPEG2000 image.
    /// </summary>
    public J2kColorSpace ColorSpace
    {
			get
			{
				return m_container.ColorSpace;
			}
    }

    /// <summary>
    /// Gets the components info of the JPEG2000 image.
    /// </summary>
    public ReadOnlyCollection<J2kImageComponentInfo> ComponentsInfo
    {
			get
			{
				return m_container.ComponentsInfo;
			}
    }

    /// <summary>
    /// Gets the width of a single image tile.
    /// </summary>
    public int TileWidth
    {
			get
			{
				return m_container.TileWidth;
			}
    }

    /// <summary>
    /// Gets the height of a single image tile.
    /// </summary>
    public int TileHeight
    {
			get
			{
				return m_container.TileHeight;
			}
    }

    /// <summary>
    /// Gets the total count of tiles image contains.
    /// </summary>
    public int TileCount
    {
			get
			{
				return m_container.TileCount;
			}
    }

    /// <summary>
    /// Gets the information about the first tile.
    /// </summary>
    /// <remarks>
    /// If <see cref="TileCount"/> is equal to 1, then the tile information actually describes
    /// the encoding parameters of the whole image.
    /// Use this property when <see cref="TileCount"/> is equal to 1.
    /// </remarks>
    public J2kTileInfo DefaultTileInfo
    {
			get
			{
				return m_container.DefaultTileInfo;
			}
		}

    /// <summary>
    /// Releases all the resources used by this <see cref="J2kImage"/>.
    /// </summary>
    public void Dispose()
    {
      // Instances are meant to be disposed once tile decoding is finished, since the decoder holds
      // the source.
      m_container.Dispose();
    }

    /// <summary>
    /// Decodes the specified tile using default decoding options.
    /// </summary>
    /// <param name="tileIndex">Index of the tile to decode.</param>
    /// <returns>The decoded tile.</returns>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="tileIndex"/> is out of range.</exception>
    public J2kImageData DecodeTile(int tileIndex)
    {
      // A fresh options object per call gives defaults: one thread, original color space, no
      // upsampling.
      return DecodeTile(tileIndex, new J2kDecodingOptions());
    }

    /// <summary>
    /// Decodes the specified tile using specified options.
    /// </summary>
    /// <param name="tileIndex">Index of the tile.</param>
    /// <param name="options">Decoding options.</param>
    /// <returns>The decoded tile.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="options"/> is <see langword="null"/></exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="tileIndex"/> is out of range.</exception>
    public J2kImageData DecodeTile(int tileIndex, J2kDecodingOptions options)
    {
      // Tile index range and options are checked by the decoder.
      return m_container.DecodeTile(tileIndex, options);
    }

    /// <summary>
    /// Decodes the whole jpeg2000 image using default decoding options.
    /// </summary>
    /// <returns>The decoded image.</returns>
    public J2kImageData Decode()
    {
			// Uses a fresh default options object so no settings carry over between calls.
			return Decode(new J2kDecodingOptions());
    }

    /// <summary>
    /// Decodes the whole jpeg2000 image using specified options.
    /// </summary>
    /// <param name="options">The decoding options.</param>
    /// <returns>The decoded image.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="options"/> is <see langword="null"/></exception>
    /// <exception cref="J2kException">Decoding error.</exception>
    /// <exception cref="ArgumentException">The value of <see cref="J2kDecodingOptions.ComponentPrecision"/> property has an incorrect number of elements.</exception>
    public J2kImageData Decode(J2kDecodingOptions options)
    {
			// ComponentPrecision must have the element count the decoder expects, or an
			// ArgumentException is raised.
			return m_container.Decode(options);
		}

    /// <summary>
    /// Decodes the specified rectangle region of an image using specified options.
    /// </summary>
    /// <param name="left">The X coordinate of the top-left image corner.</param>
    /// <param name="top">The Y coordinate of the top-left image corner.</param>
    /// <param name="width">The width of the rectangle.</param>
    /// <param name="height">The height of the rectangle.</param>
    /// <param name="options">The decoding options.</param>
    /// <returns>The decoded image.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="options"/> is <see langword="null"/></exception>
    /// <exception cref="ArgumentException">The rectangle isn't valid.</exception>
    public J2kImageData DecodeArea(int left, int top, int width, int height, J2kDecodingOptions options)
    {
      // The rectangle is given in image coordinates and is validated by the decoder.
      return m_container.DecodeArea(left, top, width, height, options);
    }
  }
}
