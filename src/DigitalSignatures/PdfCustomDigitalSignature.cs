namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Base class for signatures whose value is computed by user code, under a filter and sub-filter the user chooses.
	/// </summary>
	public abstract class PdfCustomDigitalSignature : PdfDigitalSignature
	{
		/// <summary>
		/// Initializes a new instance of the PdfCustomDigitalSignature class.
		/// </summary>
		/// <param name="filter">The name of the signature handler, without the leading slash.</param>
		/// <param name="subFilter">The encoding of the signature value, without the leading slash.</param>
		protected PdfCustomDigitalSignature(string filter, string subFilter)
			: base("/" + subFilter)
		{
			CosDictionary[Core.PdfNames.Filter] = new Core.Cos.PdfCosName("/" + filter);
		}

		/// <summary>
		/// Computes the signature value of the signed bytes of the document.
		/// </summary>
		/// <param name="signedData">The signed bytes of the document (its byte ranges).</param>
		/// <returns>The signature value written into /Contents.</returns>
		protected abstract byte[] ComputeSignature(byte[] signedData);

		internal override byte[] GetSignatureBytes(PdfSignerInfo signerInfo)
		{
			return ComputeSignature(signerInfo.ReadAll());
		}
	}
}
