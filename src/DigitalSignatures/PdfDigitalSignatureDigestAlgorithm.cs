namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Specifies the digest algorithm used to hash the signed bytes.
	/// </summary>
	public enum PdfDigitalSignatureDigestAlgorithm
	{
		/// <summary>
		/// Unknown algorithm.
		/// </summary>
		Unknown,

		/// <summary>
		/// SHA-1.
		/// </summary>
		SHA1,

		/// <summary>
		/// SHA-256.
		/// </summary>
		SHA256,

		/// <summary>
		/// SHA-384.
		/// </summary>
		SHA384,

		/// <summary>
		/// SHA-512.
		/// </summary>
		SHA512
	}
}
