using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	/// <summary>
	/// Describes the options that can be used when JPEG200 image is being encoded
	/// </summary>
	/// <seealso cref="J2kImageData.Encode(string, J2kEncodingOptions)"/>
	/// <seealso cref="J2kImageData.Encode(System.IO.Stream, J2kEncodingOptions)"/>
	[ComVisible(false)]
	public class J2kEncodingOptions
	{
		/// <summary>
		/// Gets or sets the value which indicates the type of codec that should be used.
		/// </summary>
		/// <remarks>
		/// If this property is set to <see cref="J2kCodec.Jp2"/> then JPEG2000 image is encoded in JP2 format,
		/// If this property is set to <see cref="J2kCodec.J2k"/> then JPEG2000 image is encoded in J2K codestream format.
		/// </remarks>
		public J2kCodec Codec { get; set; }
		/// <summary>
		/// Gets or sets the value which indicates whether to produce tiled image or not.
		/// </summary>
		public bool ProduceTiledImage { get; set; }
		/// <summary>
		/// Gets or sets the value which indicates the width of each tile.
		/// </summary>
		/// <remarks>
		/// This option is used when <see cref="ProduceTiledImage"/> flag is set.
		/// The default value is 512.
		/// </remarks>
		public int TileWidth { get; set; } = 512;
		/// <summary>
		/// Gets or sets the value which indicates the height of each tile.
		/// </summary>
		/// <remarks>
		/// This option is used when <see cref="ProduceTiledImage"/> flag is set.
		/// The default value is 512.
		/// </remarks>
		public int TileHeight { get; set; } = 512;
		/// <summary>
		/// Gets or sets the value which indicates the progression order.
		/// </summary>
		public J2kProgressionOrder ProgressionOrder { get; set; }
		/// <summary>
		/// Gets or sets the value which indicates the resolution levels count.
		/// </summary>
		/// <remarks>
		/// The default value is 6.
		/// </remarks>
		public int ResolutionLevelCount { get; set; } = 6;
		/// <summary>
		/// Gets or sets the value which indicates the initial code block width.
		/// </summary>
		/// <remarks>
		/// The default value is 64.
		/// </remarks>
		public int InitialCodeBlockWidth { get; set; } = 64;
		/// <summary>
		/// Gets or sets the value which indicates the initial code block height.
		/// </summary>
		/// <remarks>
		/// The default value is 64.
		/// </remarks>
		public int InitialCodeBlockHeight { get; set; } = 64;
		/// <summary>
		/// Gets or sets the quality mode.
		/// </summary>
		public J2kQualityMode QualityMode { get; set; }
		/// <summary>
		/// Gets or sets the quality values.
		/// </summary>
		/// <remarks>
		/// Depending on the <see cref="QualityMode"/>, this value can describe the compression ratio (PSNR) or quantization steps.
		/// The default value is a single-element array containing 0.
		/// </remarks>
		public float[] QualityValues { get; set; } = new float[1];
		/// <summary>
		/// Gets or sets the initial precint sizes.
		/// </summary>
		public int[] InitialPrecintSizes { get; set; }
	}
}
