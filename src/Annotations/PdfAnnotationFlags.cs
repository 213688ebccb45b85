namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Bits of the annotation flags word (/F).
	/// </summary>
	internal enum PdfAnnotationFlags
	{
		/// <summary>
		/// The annotation is printed when the page is printed.
		/// </summary>
		Print = 4
	}
}
