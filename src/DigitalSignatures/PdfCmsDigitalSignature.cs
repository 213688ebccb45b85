namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Computes the CMS signature of the signed bytes of a document.
	/// </summary>
	/// <param name="signature">The signature being computed.</param>
	/// <param name="signedData">The signed bytes of the document (its byte ranges).</param>
	/// <returns>The DER encoded CMS (PKCS#7) signature.</returns>
	public delegate byte[] PdfComputeSignatureHandler(PdfCmsDigitalSignature signature, byte[] signedData);

	/// <summary>
	/// Represents a CMS digital signature whose signature value can be computed outside the library, for example with a key held in a device.
	/// </summary>
	public class PdfCmsDigitalSignature : PdfDigitalSignature
	{
		/// <summary>
		/// Gets or sets the handler that computes the signature; when it is null the certificate's private key signs.
		/// </summary>
		public PdfComputeSignatureHandler OnComputeSignature { get; set; }

		internal override byte[] GetSignatureBytes(PdfSignerInfo signerInfo)
		{
			if (OnComputeSignature != null)
			{
				return OnComputeSignature(this, signerInfo.ReadAll());
			}

			return base.GetSignatureBytes(signerInfo);
		}
	}
}
