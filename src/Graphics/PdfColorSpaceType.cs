namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the family of a color space.
	/// </summary>
	public enum PdfColorSpaceType
	{
		/// <summary>Unknown color space.</summary>
		Unknown,
		/// <summary>DeviceGray color space.</summary>
		Gray,
		/// <summary>DeviceRGB color space.</summary>
		Rgb,
		/// <summary>DeviceCMYK color space.</summary>
		Cmyk,
		/// <summary>CalGray color space.</summary>
		CalGray,
		/// <summary>CalRGB color space.</summary>
		CalRgb,
		/// <summary>Lab color space.</summary>
		Lab,
		/// <summary>ICCBased color space.</summary>
		IccBased,
		/// <summary>Indexed color space.</summary>
		Indexed,
		/// <summary>Separation color space.</summary>
		Separation,
		/// <summary>DeviceN color space.</summary>
		DeviceN,
		/// <summary>Pattern color space.</summary>
		Pattern
	}
}
