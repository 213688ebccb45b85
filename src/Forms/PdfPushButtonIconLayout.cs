namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies where the caption of a push button is placed relative to its icon; each value is the /TP value it stands for.
	/// </summary>
	public enum PdfPushButtonIconLayout
	{
		/// <summary>
		/// Caption only, no icon.
		/// </summary>
		NoIcon = 0,

		/// <summary>
		/// Icon only, no caption.
		/// </summary>
		IconOnly = 1,

		/// <summary>
		/// Icon above the caption.
		/// </summary>
		IconTop = 2,

		/// <summary>
		/// Icon below the caption.
		/// </summary>
		IconBottom = 3,

		/// <summary>
		/// Icon to the left of the caption.
		/// </summary>
		IconLeft = 4,

		/// <summary>
		/// Icon to the right of the caption.
		/// </summary>
		IconRight = 5,

		/// <summary>
		/// Caption drawn over the icon.
		/// </summary>
		IconOverlay = 6
	}
}
