using System;
using System.Security.Cryptography.Pkcs;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Represents a signature already present in a loaded document.
	/// </summary>
	public class PdfComputedDigitalSignature : PdfBaseDigitalSignature
	{
		internal PdfComputedDigitalSignature(PdfCosDictionary signatureDictionary)
		{
			CosDictionary = new CosDictionary(signatureDictionary);
			PdfCosString contents = signatureDictionary[PdfNames.Contents] as PdfCosString;
			if (contents != null)
			{
				try
				{
					// The signer's certificate is read from the CMS value, so it can be shown.
					SignedCms signedCms = new SignedCms();
					signedCms.Decode(contents.BinaryValue);
					if (signedCms.SignerInfos.Count > 0)
					{
						certificate = signedCms.SignerInfos[0].Certificate;
					}
				}
				catch (Exception)
				{
					// A value that is not CMS leaves Certificate null.
				}
			}
		}
	}
}
