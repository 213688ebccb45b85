namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the blend mode of an extended graphic state. The member names are the PDF names of the modes.
	/// </summary>
	public enum PdfBlendMode
	{
		/// <summary>No blend mode is specified.</summary>
		None,
		/// <summary>Normal blend mode.</summary>
		Normal,
		/// <summary>Multiply blend mode.</summary>
		Multiply,
		/// <summary>Screen blend mode.</summary>
		Screen,
		/// <summary>Overlay blend mode.</summary>
		Overlay,
		/// <summary>Darken blend mode.</summary>
		Darken,
		/// <summary>Lighten blend mode.</summary>
		Lighten,
		/// <summary>ColorDodge blend mode.</summary>
		ColorDodge,
		/// <summary>ColorBurn blend mode.</summary>
		ColorBurn,
		/// <summary>HardLight blend mode.</summary>
		HardLight,
		/// <summary>SoftLight blend mode.</summary>
		SoftLight,
		/// <summary>Difference blend mode.</summary>
		Difference,
		/// <summary>Exclusion blend mode.</summary>
		Exclusion,
		/// <summary>Hue blend mode.</summary>
		Hue,
		/// <summary>Saturation blend mode.</summary>
		Saturation,
		/// <summary>Color blend mode.</summary>
		Color,
		/// <summary>Luminosity blend mode.</summary>
		Luminosity
	}
}
