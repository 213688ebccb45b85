/*
 * Models the fixed DeviceCMYK colour space, which reports four components and needs no dictionary
 * of its own. It turns CMYK values into RGB bytes through PdfColorUtility.ConvertCmykToRgb and
 * into PdfCmykColor objects through CreateColor. Any two instances compare equal, since the space
 * carries no per-instance settings.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Class representation of PDF "DeviceCMYK" color space.</summary>
	public class PdfCmykColorSpace : PdfColorSpace
	{
		#region Public Constructors

		/// <summary>Initializes a new instance of PdfCmykColorSpace class.</summary>
		public PdfCmykColorSpace() : base(PdfNames.DeviceCMYK)
		{
			// The base constructor stores the name as the COS object and sets Type to Unknown, so
			// Type is overwritten here to report Cmyk.
			type = PdfColorSpaceType.Cmyk;
		}

		#endregion Public Constructors

		#region Public Methods

		public override bool Equals(object obj)
		{
			return (obj is PdfCmykColorSpace);
		}

		#endregion Public Methods

		#region Internal Properties

		internal override string ColorSpaceName
		{
			get
			{
				// A fixed name replaces the generated "/CS_..." name the base assigns, so every
				// CMYK space is referred to by the same device name.
				return "/DeviceCMYK";
			}
		}

		#endregion Internal Properties

		#region Public Methods

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion Public Methods

		#region Public Properties

		#region [Public] {Properties} : Implemented

		/// <summary>Gets number of color components in the color space.</summary>
		public override int ColorComponentCount
		{
			get
			{
				return 4;
			}
		}

		internal override PdfColorSpaceType SpaceType
		{
			get
			{
				return PdfColorSpaceType.Cmyk;
			}
		}

		#endregion [Public] {Properties} : Implemented

		#endregion Public Properties

		#region Public Methods

		#region [Public] {Methods} : Implemented

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// convert color components [0..1] to RGB [0..255] bytes.
			double r = 0;
			double g = 0;
			double b = 0;
			PdfColorUtility.ConvertCmykToRgb(color, colorOffset, ref r, ref g, ref b);
			// Each channel from the utility lies in 0..1, and scaling by 255 then adding 0.5
			// rounds it to the nearest byte. For example, 0.1373 gives 35.51, which is stored as
			// 35.
			rgb[rgbOffset] = (byte)(r * 255 + 0.5);
			rgb[rgbOffset + 1] = (byte)(g * 255 + 0.5);
			rgb[rgbOffset + 2] = (byte)(b * 255 + 0.5);
		}

		#endregion [Public] {Methods} : Implemented

		#endregion Public Methods

		#region Internal Methods

		internal override void ConvertToRgbComponents(double[] source, int sourceOffset, double[] destination, int destinationOffset)
		{
			destination[destinationOffset] = source[sourceOffset];
			destination[destinationOffset + 1] = source[sourceOffset + 1];
			destination[destinationOffset + 2] = source[sourceOffset + 2];
			destination[destinationOffset + 3] = source[sourceOffset + 3];
		}

		internal override PdfColor CreateColor(double[] components)
		{
			// Components are read in C, M, Y, K order, so the array needs at least four entries.
			return new PdfCmykColor(components[0], components[1], components[2], components[3]);
		}

		#endregion Internal Methods
	}
}
