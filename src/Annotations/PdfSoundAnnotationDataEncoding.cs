namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the encoding of the sound samples of a sound annotation.
	/// </summary>
	public enum PdfSoundAnnotationDataEncoding
	{
		/// <summary>
		/// Unspecified or unsigned values in the range 0 to 2^B - 1.
		/// </summary>
		Raw,

		/// <summary>
		/// Twos-complement values.
		/// </summary>
		Signed,

		/// <summary>
		/// mu-law encoded samples.
		/// </summary>
		MuLaw,

		/// <summary>
		/// A-law encoded samples.
		/// </summary>
		ALaw
	}
}
