namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies how an image or form XObject is flipped when it is drawn.
	/// </summary>
	[System.Flags]
	public enum PdfFlipDirection
	{
		/// <summary>No flip.</summary>
		NoFlip = 0,
		/// <summary>Flips around the vertical axis (left and right are swapped).</summary>
		HorizontalFlip = 1,
		/// <summary>Flips around the horizontal axis (top and bottom are swapped).</summary>
		VerticalFlip = 2
	}
}
