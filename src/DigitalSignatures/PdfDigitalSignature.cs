using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Represents a digital signature that signs the document with a certificate that has a private key (a detached PKCS#7/CMS signature).
	/// </summary>
	public class PdfDigitalSignature : PdfBaseDigitalSignature
	{
		/// <summary>
		/// Initializes a new instance of the PdfDigitalSignature class.
		/// </summary>
		public PdfDigitalSignature()
			: this("/adbe.pkcs7.detached")
		{
		}

		internal PdfDigitalSignature(string subFilter)
		{
			CosDictionary = new CosDictionary();
			CosDictionary[PdfNames.Type] = PdfNames.Sig;
			CosDictionary[PdfNames.Filter] = new PdfCosName("/Adobe.PPKLite");
			CosDictionary[PdfNames.SubFilter] = new PdfCosName(subFilter);
			digestAlgorithm = PdfDigitalSignatureDigestAlgorithm.SHA256;
		}

		/// <summary>
		/// Stamps the signing time when none was set.
		/// </summary>
		internal void PrepareSignatureField()
		{
			if (CosDictionary[PdfNames.M] == null)
			{
				SignatureDate = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Puts the /ByteRange and /Contents placeholders into the signature dictionary.
		/// </summary>
		internal void PrepareSignatureDictionary()
		{
			CosDictionary.ReservePlaceholders(GetSignatureReserveSize());
		}

		/// <summary>
		/// Adds the DocMDP transform that makes this signature a certification signature.
		/// </summary>
		internal void PrepareDocMDPReferenceIfNecessary(PdfDigitalSignatureAllowedChanges allowedChanges)
		{
			PdfCosDictionary transformParams = new PdfCosDictionary();
			transformParams[PdfNames.Type] = new PdfCosName("/TransformParams");
			transformParams[PdfNames.P] = new PdfCosNumber((int)allowedChanges);
			transformParams[PdfNames.V] = new PdfCosName("/1.2");

			PdfCosDictionary reference = new PdfCosDictionary();
			reference[PdfNames.Type] = new PdfCosName("/SigRef");
			reference[new PdfCosName("/TransformMethod")] = PdfNames.DocMDP;
			reference[new PdfCosName("/TransformParams")] = transformParams;

			PdfCosArray references = new PdfCosArray();
			references.Add(reference);
			CosDictionary[new PdfCosName("/Reference")] = references;
		}

		internal override byte[] GetSignatureBytes(PdfSignerInfo signerInfo)
		{
			ContentInfo content = new ContentInfo(signerInfo.ReadAll());
			SignedCms signedCms = new SignedCms(content, true);
			CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
			signer.DigestAlgorithm = new Oid(GetDigestAlgorithmOid(digestAlgorithm));
			signer.IncludeOption = X509IncludeOption.EndCertOnly;
			signedCms.ComputeSignature(signer);
			return signedCms.Encode();
		}

		internal static string GetDigestAlgorithmOid(PdfDigitalSignatureDigestAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case PdfDigitalSignatureDigestAlgorithm.SHA1:
					return BitmapLoader.SHA1;
				case PdfDigitalSignatureDigestAlgorithm.SHA384:
					return BitmapLoader.SHA384;
				case PdfDigitalSignatureDigestAlgorithm.SHA512:
					return BitmapLoader.SHA512;
				default:
					return BitmapLoader.SHA256;
			}
		}
	}
}
