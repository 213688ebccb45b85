namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies which fields a signature locks; each name is the PDF name of the lock action.
	/// </summary>
	public enum PdfSignatureLockType
	{
		/// <summary>
		/// All fields in the document.
		/// </summary>
		All,

		/// <summary>
		/// The fields named in the lock.
		/// </summary>
		Include,

		/// <summary>
		/// All fields except those named in the lock.
		/// </summary>
		Exclude
	}
}
