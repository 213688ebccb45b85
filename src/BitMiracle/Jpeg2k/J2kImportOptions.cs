using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// 	Describes the options that can be used when importing an image.
	/// </summary>
	/// <seealso cref="J2kImageData.FromImage(string, J2kImportOptions)"/>
	/// <seealso cref="J2kImageData.FromImage(System.IO.Stream, J2kImportOptions)"/>
	[ComVisible(false)]
  public class J2kImportOptions
  {
    /// <summary>
    /// Gets or sets the X coordinate of the top-left image corner.
    /// </summary>
    /// <remarks>
    /// The default value is 0.
    /// </remarks>
    public int ImageLeft { get; set; }

    /// <summary>
    /// Gets or sets the Y coordinate of the top-left image corner.
    /// </summary>
    /// <remarks>
    /// The default value is 0.
    /// </remarks>
    public int ImageTop { get; set; }

    /// <summary>
    /// Gets or sets the sub-sampling value in X direction.
    /// </summary>
    /// <remarks>
    /// The default value is 1.
    /// </remarks>
    public int SubsamplingDx { get; set; } = 1;

    /// <summary>
    /// Gets or sets the sub-sampling value in Y direction.
    /// </summary>
    /// <remarks>
    /// The default value is 1.
    /// </remarks>
    public int SubsamplingDy { get; set; } = 1;
  }
}
