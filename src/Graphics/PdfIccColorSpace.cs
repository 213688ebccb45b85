using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents PDF ICC based color space.
	/// </summary>
	public class PdfIccColorSpace : PdfColorSpace
	{
		private PdfColorSpace _alternateColorSpace;

		internal PdfIccColorSpace(PdfCosArray rootArray)
			: base(rootArray)
		{
			// Index 1 holds the profile stream, whose dictionary carries the Alternate and N
			// entries.
			PdfCosStream iccProfile = Array[1] as PdfCosStream;

			// try to use alternateColorSpace
			PdfCosObject alternate = iccProfile[PdfNames.Alternate];
			if (alternate != null)
			{
				_alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(alternate);
			}

			// Falls back to a device space chosen by N: 1 gray, 3 RGB, 4 CMYK. Any other N leaves
			// the alternate null, yet SpaceType and both conversions call into it.
			if (_alternateColorSpace == null)
			{
				// if alternate color space cannot be used, try to use N
				int colorComponents = iccProfile.GetKeyValueAsInt("/N", 0);
				if (colorComponents == 1)
				{
					_alternateColorSpace = new PdfGrayColorSpace();
				}
				else if (colorComponents == 3)
				{
					_alternateColorSpace = new PdfRgbColorSpace();
				}
				else if (colorComponents == 4)
				{
					_alternateColorSpace = new PdfCmykColorSpace();
				}
			}

			type = PdfColorSpaceType.IccBased;
			strokeOperator = "SCN";
			fillOperator = "scn";
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfIccColorSpace"/> class.
		/// </summary>
		public PdfIccColorSpace()
			: base(new PdfCosArray())
		{
			Array.Add(new PdfCosName("/ICCBased"));

			PdfCosStream iccProfile = new PdfCosStream();

			Array.Add(iccProfile);

			// An RGB alternate paired with N = 3 keeps the new space consistent.
			this.AlternateColorSpace = new PdfRgbColorSpace();
			this.ColorComponents = 3;

			type = PdfColorSpaceType.IccBased;
			strokeOperator = "SCN";
			fillOperator = "scn";
		}

		internal PdfCosArray Array
		{
			get { return CosObject as PdfCosArray; }
		}

		#region ICC stream dictionary entries

		/// <summary>
		/// Gets or sets an ICC profile stream for current color space.
		/// The stream must contain at least 128 bytes.
		/// </summary>
		public byte[] IccProfile
		{
			get
			{
				PdfCosStream stream = Array[1] as PdfCosStream;
				return stream.Stream;
			}
			set
			{
				PdfCosStream stream = Array[1] as PdfCosStream;
				stream.Stream = value;
			}
		}

		/// <summary>
		/// Gets or sets an alternate color space that can be used in cases when the ICC profile is corrupted.
		/// </summary>
		public PdfColorSpace AlternateColorSpace
		{
			get { return _alternateColorSpace; }
			set
			{
				PdfCosStream stream = Array[1] as PdfCosStream;
				if (value == null)
				{
					// Null removes the Alternate entry from the profile dictionary.
					stream[PdfNames.Alternate] = null;
				}

				_alternateColorSpace = value;

				if (_alternateColorSpace != null)
				{
					stream[PdfNames.Alternate] = _alternateColorSpace.CosObject;
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of color components in the color space.
		/// </summary>
		public int ColorComponents
		{
			get
			{
				PdfCosStream stream = Array[1] as PdfCosStream;
				// A missing N reads as 0.
				return stream.GetKeyValueAsInt("/N", 0);
			}

			set
			{
				// Accepts only the counts that the N fallback in the cos constructor maps to a
				// device space.
				if (value != 1 && value != 3 && value != 4)
				{
					throw new System.ArgumentOutOfRangeException("ColorComponents", "ColorComponents must be 1, 3 or 4.");
				}

				PdfCosStream stream = Array[1] as PdfCosStream;
				stream[PdfNames.N] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the array of alternative colorants appended to the array that defines color space.
		/// </summary>
		public double[] Range
		{
			get
			{
				double[] range = null;
				PdfCosStream stream = Array[1] as PdfCosStream;
				PdfCosArray array = stream[PdfNames.Range] as PdfCosArray;
				if (array != null)
				{
					// Returns null, not an empty array, when the stream has no Range entry.
					range = array.ToDoubleArray();
				}
				return range;
			}

			set
			{
				PdfCosStream stream = Array[1] as PdfCosStream;
				if (value != null)
				{
					stream[PdfNames.Range] = new PdfCosArray(value);
				}
				else
				{
					stream[PdfNames.Range] = null;
				}
			}
		}
		#endregion

		/// <summary>
		/// Gets the number of color components defined in color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return this.ColorComponents; }
		}

		internal override PdfColorSpaceType SpaceType
		{
			get { return _alternateColorSpace.SpaceType; }
		}

		/// <summary>
		/// Converts ICC color to rgb color.
		/// </summary>
		/// <param name="color">The color to convert.</param>
		/// <param name="colorOffset">The offset in color indicating the start of the value to convert.</param>
		/// <param name="rgb">An array of three 8-bit color components representing the red, blue, and green components of a color.</param>
		/// <param name="rgbOffset">The offset in rgb indicating where to store the result of the conversion.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Conversion goes entirely through the alternate space. The profile bytes are not used
			// here.
			_alternateColorSpace.ConvertToRgb(color, colorOffset, rgb, rgbOffset);
		}

		internal override void ConvertToRgbComponents(double[] color, int colorOffset, double[] device, int deviceOffset)
		{
			_alternateColorSpace.ConvertToRgbComponents(color, colorOffset, device, deviceOffset);
		}

		internal override PdfColor CreateColor(double[] color)
		{
			PdfIccColor iccColor = new PdfIccColor(this);
			// Sized by N, so color must hold at least N values.
			iccColor.ColorComponents = new double[ColorComponents];
			System.Array.Copy(color, iccColor.ColorComponents, iccColor.ColorComponents.Length);
			return iccColor;
		}
	}
}
