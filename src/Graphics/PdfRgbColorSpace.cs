using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines PostScript RGB (Red-Green-Blue) color space.
	/// </summary>
	public class PdfRgbColorSpace : PdfColorSpace
	{
		#region Constructors

		/// <summary>
		/// Creates instance of class.
		/// </summary>
		public PdfRgbColorSpace() : base(PdfNames.DeviceRGB)
		{
			// The type is set after the base constructor, which only receives the DeviceRGB name.
			this.type = PdfColorSpaceType.Rgb;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Determines whether the specified Object is equal to the current PdfRgbColorSpace.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// DeviceRGB has no parameters, so every PdfRgbColorSpace instance counts as equal to
			// every other.
			PdfRgbColorSpace colorSpace = obj as PdfRgbColorSpace;
			if (colorSpace == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Serves as a hash function for a PdfRgbColorSpace object.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
        
		internal override string ColorSpaceName
		{
			get { return "/DeviceRGB"; }
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets value which show how many color components have this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return 3; }
		}

		internal override PdfColorSpaceType SpaceType
		{
			get { return PdfColorSpaceType.Rgb; }
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Converts color in color space to RGB color.
		/// </summary>
		/// <param name="color">Color array, from which to convert color.</param>
		/// <param name="colorOffset">Offset in color array from where to take color components.</param>
		/// <param name="rgb">Rgb array where to write RGB color.</param>
		/// <param name="rgbOffset">Offset in RGB color array where to write RGB color components.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Scales 0..1 to 0..255 and adds 0.5 so the byte cast rounds instead of truncating.
			// For example, 0.5 * 255 + 0.5 = 128.0 gives 128.
			rgb[rgbOffset] = (byte)(color[colorOffset] * 255 + 0.5);
			rgb[rgbOffset + 1] = (byte)(color[colorOffset + 1] * 255 + 0.5);
			rgb[rgbOffset + 2] = (byte)(color[colorOffset + 2] * 255 + 0.5);
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Device RGB is already its own target form, so the three values are copied unchanged.
		/// </summary>
		internal override void ConvertToRgbComponents(double[] source, int sourceOffset, double[] destination, int destinationOffset)
		{
			destination[destinationOffset] = source[sourceOffset];
			destination[destinationOffset + 1] = source[sourceOffset + 1];
			destination[destinationOffset + 2] = source[sourceOffset + 2];
		}

		internal override PdfColor CreateColor(double[] components)
		{
			// A null array, or one without exactly three values, gives the default color, which is
			// black (0,0,0).
			if (components == null || components.Length != 3)
			{
				return new PdfRgbColor();
			}

			// Uses the same rounding as ConvertToRgb. For example, 0.2 * 255 + 0.5 = 51.5 gives
			// 51.
			return new PdfRgbColor((byte)(255 * components[0] + 0.5), (byte)(255 * components[1] + 0.5), (byte)(255 * components[2] + 0.5));
		}

		#endregion
	}
}
