using System;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Represents an image, tile or couple of tiles.
	/// </summary>
	[ComVisible(false)]
  public class J2kImageData
  {
    /// <summary>
    /// Wraps decoded or imported image data; every operation delegates to this container.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ImageDataContainer m_container;

    /// <summary>
    /// Instances are made only from inside the library, by decoding or FromImage.
    /// </summary>
    internal J2kImageData(ImageDataContainer container)
    {
      m_container = container;
    }

    /// <summary>
    /// Gets the X coordinate of the top-left image corner.
    /// </summary>
    public int Left
    {
      get
      {
        return m_container.Left;
      }
    }

    /// <summary>
    /// Gets the Y coordinate of the top-left image corner.
    /// </summary>
    public int Top
    {
      get
      {
        return m_container.Top;
      }
    }

    /// <summary>
    /// Gets the image width.
    /// </summary>
    public int Width
    {
      get
      {
        return m_container.Width;
      }
    }

    /// <summary>
    /// Gets the image height.
    /// </summary>
    public int Height
    {
      get
      {
        return m_container.Height;
      }
    }

    /// <summary>
    /// Gets the image color space.
    /// </summary>
    public J2kColorSpace ColorSpace
    {
      get
      {
        return m_container.ColorSpace;
      }
    }

    /// <summary>
    /// Gets the image components.
    /// </summary>
    public ReadOnlyCollection<J2kImageComponent> Components
    {
      get
      {
        return m_container.Components;
      }
    }

    /// <summary>
    /// Builds JPEG2000 image or several tiles from the specified image file.
    /// </summary>
    /// <param name="fileName">The file containing JPEG2000 image.</param>
    /// <returns>A <see cref="J2kImageData"/> that represents an image file.</returns>
    /// <exception cref="System.ArgumentException"><paramref name="fileName"/> is <see langword="null"/> or empty.</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="fileName"/> is <see langword="null"/></exception>
    /// <exception cref="System.ArgumentException"><paramref name="fileName"/> is empty</exception>
    /// <exception cref="System.IO.FileNotFoundException"><paramref name="fileName"/> contains a file name that does not exist.</exception>
    /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="fileName"/> is not a valid one.</exception>
    /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
    public static J2kImageData FromImage(String fileName)
    {
      // Default import options place the image at the origin with subsampling 1 in both
      // directions.
      return FromImage(fileName, new J2kImportOptions());
    }

    /// <summary>
    /// Builds JPEG2000 image or several tiles from the specified image file using the specified options.
    /// </summary>
    /// <param name="fileName">The file containing a raw image data.</param>
    /// <param name="options">The options.</param>
    /// <returns>A <see cref="J2kImageData"/> that represents an image file.</returns>
    /// <exception cref="System.ArgumentException"><paramref name="fileName"/> is <see langword="null"/> or empty.</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="fileName"/> or <paramref name="options"/> is <see langword="null"/></exception>
    /// <exception cref="System.ArgumentException"><paramref name="fileName"/> is empty</exception>
    /// <exception cref="System.IO.FileNotFoundException"><paramref name="fileName"/> contains a file name that does not exist.</exception>
    /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="fileName"/> is not a valid one.</exception>
    /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
    public static J2kImageData FromImage(String fileName, J2kImportOptions options)
    {
      // Import of raw image files goes through the container, which reads the file format.
      return ImageDataContainer.FromImage(fileName, options);
    }

    /// <summary>
    /// Builds JPEG2000 image or several tiles from the specified data stream.
    /// </summary>
    /// <param name="stream">Data stream that contains JPEG2000 image.</param>
    /// <returns>A <see cref="J2kImageData"/> that represents an image file.</returns>
    /// <exception cref="System.IO.InvalidDataException">There are some errors in the data stream.</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="stream"/> is <see langword="null"/></exception>
    public static J2kImageData FromImage(Stream stream)
    {
      return FromImage(stream, new J2kImportOptions());
    }

    /// <summary>
    /// Builds JPEG2000 image or several tiles from the specified data stream using specified options.
    /// </summary>
    /// <param name="stream">Data stream that contains JPEG2000 image.</param>
    /// <param name="options">The options.</param>
    /// <returns>A <see cref="J2kImageData"/> that represents an image file.</returns>
    /// <exception cref="System.ArgumentNullException"><paramref name="stream"/> or <paramref name="options"/> is <see langword="null"/></exception>
    /// <exception cref="System.IO.InvalidDataException">There are some errors in the data stream.</exception>
    public static J2kImageData FromImage(Stream stream, J2kImportOptions options)
    {
      // Reads the stream from its current state; errors in the data surface as
      // InvalidDataException.
      return ImageDataContainer.FromImage(stream, options);
    }

    /// <summary>
    /// Encodes the image using the default encoding options and saves it in the specified file.
    /// </summary>
    /// <param name="fileName">The name of the file.</param>
    /// <exception cref="System.ArgumentException"><paramref name="fileName"/> is <see langword="null"/> or empty.</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="fileName"/> is <see langword="null"/></exception>
    /// <exception cref="System.ArgumentException"><paramref name="fileName"/> is empty</exception>
    /// <exception cref="System.IO.FileNotFoundException"><paramref name="fileName"/> contains a file name that does not exist.</exception>
    /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="fileName"/> is not a valid one.</exception>
    /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
    public void Encode(String fileName)
    {
      // Default encoding uses 512 by 512 tiles, 6 resolution levels, 64 by 64 code blocks and
      // quality 0.
      Encode(fileName, new J2kEncodingOptions());
    }

    /// <summary>
    /// Encodes the image using the specified encoding options and saves it in the specified file.
    /// </summary>
    /// <param name="fileName">The name of the file.</param>
    /// <param name="options">The encoding options.</param>
    /// <exception cref="J2kException">The encoding error.</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="fileName"/> or <paramref name="options"/> is <see langword="null"/></exception>
    /// <exception cref="System.ArgumentException"><paramref name="fileName"/> is empty</exception>
    /// <exception cref="System.IO.FileNotFoundException"><paramref name="fileName"/> contains a file name that does not exist.</exception>
    /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="fileName"/> is not a valid one.</exception>
    /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
    public void Encode(String fileName, J2kEncodingOptions options)
    {
      // Code block sizes must be powers of two between 4 and 4096 whose exponents sum to at most
      // 12.
      m_container.Encode(fileName, options);
    }

    /// <summary>
    /// Encodes the image using the default encoding options and saves it to the specified stream.
    /// </summary>
    /// <param name="stream">The destination stream.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="stream"/> is <see langword="null"/></exception>
    /// <exception cref="T:System.ArgumentException">The value of <see cref="J2kEncodingOptions.InitialCodeBlockHeight"/> or <see cref="J2kEncodingOptions.InitialCodeBlockWidth"/> is not equal to 2n and 2 &lt;= n &lt;= 12 or the sum of their logarithms to base 2 is greater than 12.</exception>
    public void Encode(Stream stream)
    {
      // Same defaults as the file overload; the stream is written and not closed here.
      Encode(stream, new J2kEncodingOptions());
    }

    /// <summary>
    /// Encodes the image using the specified encoding options and saves it to the specified stream.
    /// </summary>
    /// <param name="stream">The destination stream.</param>
    /// <param name="options">The encoding options.</param>
    /// <exception cref="T:System.ArgumentException">The wavelet transformation wasn't performed.</exception>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="options"/> or <paramref name="stream"/> is <see langword="null"/></exception>
    /// <exception cref="T:System.ArgumentException">The value of <see cref="J2kEncodingOptions.InitialCodeBlockHeight"/> or <see cref="J2kEncodingOptions.InitialCodeBlockWidth"/> is not equal to 2n and 2 &lt;= n &lt;= 12 or the sum of their logarithms to base 2 is greater than 12.</exception>
    public void Encode(Stream stream, J2kEncodingOptions options)
    {
      // Options are validated by the container before any data is written.
      m_container.Encode(stream, options);
    }
    /// <summary>
    /// Records the image in a jpeg2k fileFormat.
    /// </summary>
    ///
    /// <param name="fileName">
    /// A <see cref="System.String"/>
    /// A file name as a <see cref="System.String"/> for the image being save
    /// </param>
    ///
    /// <param name="format">
    /// A <see cref="J2kOutputFormat"/>
    /// A <see cref="J2kOutputFormat"/> output fileFormat of image
    /// </param>
    ///
    public void Save(String fileName, J2kOutputFormat format)
    {
      // Writes the decoded samples in the chosen output format rather than encoding them as JPEG
      // 2000.
      m_container.SaveImageFile(fileName, format);
    }

    /// <summary>
    /// Records the image in a jpeg2k fileFormat.
    /// </summary>
    ///
    /// <param name="stream">
    /// A <see cref="Stream"/>
    /// The destination stream for the image being saved
    /// </param>
    /// <param name="format">
    /// A <see cref="J2kOutputFormat"/>
    /// A <see cref="J2kOutputFormat"/> output fileFormat of image
    /// </param>
    ///
    public void Save(Stream stream, J2kOutputFormat format)
    {
      // The destination stream is written in the chosen format; the caller keeps ownership of it.
      m_container.SaveImageFile(stream, format);
    }
  }
}
