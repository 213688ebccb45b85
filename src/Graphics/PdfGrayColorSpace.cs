using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents gray device color space.
	/// </summary>
	public class PdfGrayColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfGrayColorSpace"/> class.
		/// </summary>
		public PdfGrayColorSpace()
			: base(PdfNames.DeviceGray)
		{
			type = PdfColorSpaceType.Gray;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		public override bool Equals(object obj)
		{
			// Every gray space equals every other, since this type carries no parameters.
			return obj is PdfGrayColorSpace;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal override string ColorSpaceName
		{
			get { return "/DeviceGray"; }
		}

		/// <summary>
		/// Gets the number of color components defined in color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return 1; }
		}

		internal override PdfColorSpaceType SpaceType
		{
			get { return PdfColorSpaceType.Gray; }
		}

		/// <summary>
		/// Converts gray color to rgb color.
		/// </summary>
		/// <param name="color">The color to convert.</param>
		/// <param name="colorOffset">The offset in color indicating the start of the value to convert.</param>
		/// <param name="rgb">An array of three 8-bit color components representing the red, blue, and green components of a color.</param>
		/// <param name="rgbOffset">The offset in rgb indicating where to store the result of the conversion.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Scales 0..1 to 0..255, rounding half up, e.g. 0.5 gives 128. The same byte goes to
			// all three channels.
			rgb[rgbOffset] = rgb[rgbOffset + 1] = rgb[rgbOffset + 2] = (byte)(color[colorOffset] * 255 + 0.5);
		}

		internal override void ConvertToRgbComponents(double[] color, int colorOffset, double[] device, int deviceOffset)
		{
			// Writes one component only, not three.
			device[deviceOffset] = color[colorOffset];
		}

		internal override PdfColor CreateColor(double[] color)
		{
			// Null or empty input yields gray 0.
			if (color == null || color.Length == 0)
			{
				color = new double[1];
			}
			return new PdfGrayColor(color[0]);
		}
	}
}
