using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using System;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Dotted object identifiers used when building and reading CMS signatures: content types,
	/// digest and cipher algorithms, signed attributes and certificate extensions.
	/// </summary>
	internal class BitmapLoader
	{
		/**
		 * id-data OBJECT IDENTIFIER ::=
		 *       { iso(1) member-body(2) us(840) rsadsi(113549) pkcs(1)
		 *         pkcs7(7) 1 }
		 */
		internal const string id_cms_data = "1.2.840.113549.1.7.1";
		/**
		 * id-signedData OBJECT IDENTIFIER ::=
		 *       { iso(1) member-body(2) us(840) rsadsi(113549) pkcs(1)
		 *         pkcs7(7) 2 }
		 */
		internal const string id_cms_signedData = "1.2.840.113549.1.7.2";
		/**
		 * id-envelopedData OBJECT IDENTIFIER ::=
		 *       { iso(1) member-body(2) us(840) rsadsi(113549) pkcs(1)
		 *         pkcs7(7) 3 }
		 */
		internal const string id_cms_envelopedData = "1.2.840.113549.1.7.3";

		//
		// id-sha1 OBJECT IDENTIFIER ::=
		//       { iso(1) identified-organization(3) oiw(14) secsig(3)
		//         algorithms(2) 26 }
		//
		internal const string SHA1 = "1.3.14.3.2.26";
		//
		// id-sha256 OBJECT IDENTIFIER ::= { joint-iso-itu-t(2) country(16)
		//           us(840) organization(1) gov(101) csor(3) nistalgorithms(4)
		//           hashalgs(2) 1 }
		//
		internal const string SHA256 = "2.16.840.1.101.3.4.2.1";
		/// <summary>
		/// SHA-384 and SHA-512 sit under the same NIST hash arc as SHA-256.
		/// </summary>
		internal const string SHA384 = "2.16.840.1.101.3.4.2.2";
		internal const string SHA512 = "2.16.840.1.101.3.4.2.3";
		//
		// RACE Integrity Primitives Evaluation (RIPE) algorithm object id.
		//
		internal const string RIPEMD160 = "1.3.36.3.2.1";
		/// <summary>
		/// AES-128 in CBC mode, under the NIST AES arc.
		/// </summary>
		internal const string AES128_CBC = "2.16.840.1.101.3.4.1.2";

		/**
		 * id-contentType OBJECT IDENTIFIER ::=
		 *       { iso(1) member-body(2) us(840) rsadsi(113549) pkcs(1)
		 *         pkcs9(9) 3 }
		 */
		internal const string id_contentType = "1.2.840.113549.1.9.3";    // Content Type

		/**
		 * id-messageDigest OBJECT IDENTIFIER ::=
		 *       { iso(1) member-body(2) us(840) rsadsi(113549) pkcs(1)
		 *         pkcs9(9) 4 }
		 */
		internal const string id_messageDigest = "1.2.840.113549.1.9.4";    // Message Digest

		/// <summary>
		/// Signed attribute that binds the signing certificate through a hash other than SHA-1.
		/// </summary>
		internal const string id_aa_signingCertificateV2 = "1.2.840.113549.1.9.16.2.47";

		/**
		* id-aa-timeStampToken OBJECT IDENTIFIER ::= {iso(1) member-body(2)
		* 	us(840) rsadsi(113549) pkcs(1) pkcs9(9) archive(16) attributes(2) 14}
		*/
		internal const string id_aa_timeStampToken = "1.2.840.113549.1.9.16.2.14";

		/// <summary>
		/// Signed attribute naming the signature policy.
		/// </summary>
		internal const string id_aa_ets_sigPolicyId = "1.2.840.113549.1.9.16.2.15";

		// Authority information access
		internal const string id_pe_authorityInfoAccess = "1.3.6.1.5.5.7.1.1";

		//https://tools.ietf.org/html/rfc5280#section-4.2.1.13
		internal const string id_ce_cRLDistributionPoints = "2.5.29.31";

		// Adobe revocation information archival
		internal const string Adobe_RevocationInfoArchival = "1.2.840.113583.1.1.8";
	}
}
