namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the pattern drawn by a <see cref="PdfHatchBrush"/>.
	/// </summary>
	public enum PdfHatchBrushStyle
	{
		/// <summary>Horizontal and vertical lines that cross.</summary>
		Cross,
		/// <summary>Two diagonal lines that cross.</summary>
		DiagonalCross,
		/// <summary>Diagonal lines rising from the lower left to the upper right.</summary>
		ForwardDiagonal,
		/// <summary>Diagonal lines falling from the upper left to the lower right.</summary>
		BackwardDiagonal,
		/// <summary>Horizontal lines.</summary>
		Horizontal,
		/// <summary>Vertical lines.</summary>
		Vertical,
		/// <summary>A checkerboard.</summary>
		CheckerBoard,
		/// <summary>A diamond that fills the tile.</summary>
		LargeDiamond,
		/// <summary>A diamond in the middle of the tile.</summary>
		SmallDiamond,
		/// <summary>A filled circle that fills the tile.</summary>
		LargeDisc,
		/// <summary>A filled circle in the middle of the tile.</summary>
		SmallDisc,
		/// <summary>A circle outline that fills the tile.</summary>
		LargeCircle,
		/// <summary>A circle outline in the middle of the tile.</summary>
		SmallCircle
	}
}
