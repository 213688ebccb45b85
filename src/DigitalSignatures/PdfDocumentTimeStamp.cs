using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures.Asn1;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Represents a document time stamp: an RFC 3161 time stamp token over the document, asked of a time stamp authority.
	/// </summary>
	public class PdfDocumentTimeStamp : PdfDigitalSignature
	{
		/// <summary>
		/// Initializes a new instance of the PdfDocumentTimeStamp class.
		/// </summary>
		/// <param name="timeStampServerUrl">The URL of the time stamp authority.</param>
		public PdfDocumentTimeStamp(string timeStampServerUrl)
			: base("/ETSI.RFC3161")
		{
			CosDictionary[PdfNames.Type] = new PdfCosName("/DocTimeStamp");
			TimeStampServerUrl = timeStampServerUrl;
		}

		/// <summary>
		/// Gets or sets the URL of the time stamp authority.
		/// </summary>
		public string TimeStampServerUrl { get; set; }

		internal override int GetSignatureReserveSize()
		{
			// A token carries the authority's certificates, so more room is kept.
			return 8192;
		}

		internal override byte[] GetSignatureBytes(PdfSignerInfo signerInfo)
		{
			byte[] request = BuildRequest(signerInfo.ReadAll());
			using (HttpClient client = new HttpClient())
			{
				ByteArrayContent content = new ByteArrayContent(request);
				content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/timestamp-query");
				HttpResponseMessage response = client.PostAsync(TimeStampServerUrl, content).GetAwaiter().GetResult();
				response.EnsureSuccessStatusCode();
				return ReadToken(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
			}
		}

		/// <summary>
		/// TimeStampReq: version 1, the message imprint (digest algorithm and digest of the data) and certReq true.
		/// </summary>
		private byte[] BuildRequest(byte[] data)
		{
			HashAlgorithm hash;
			switch (digestAlgorithm)
			{
				case PdfDigitalSignatureDigestAlgorithm.SHA1: hash = SHA1.Create(); break;
				case PdfDigitalSignatureDigestAlgorithm.SHA384: hash = SHA384.Create(); break;
				case PdfDigitalSignatureDigestAlgorithm.SHA512: hash = SHA512.Create(); break;
				default: hash = SHA256.Create(); break;
			}

			byte[] digest = hash.ComputeHash(data);
			hash.Dispose();

			Asn1Sequence algorithm = new Asn1Sequence();
			algorithm.Add(new Asn1EncodedData(EncodeObjectIdentifier(GetDigestAlgorithmOid(digestAlgorithm))));
			algorithm.Add(new Asn1EncodedData(new byte[] { (byte)Asn1Tag.Null, 0 }));

			Asn1Sequence imprint = new Asn1Sequence();
			imprint.Add(algorithm);
			imprint.Add(new Asn1EncodedData(Encode(Asn1Tag.OctetString, digest)));

			Asn1Sequence request = new Asn1Sequence();
			request.Add(new Asn1EncodedData(new byte[] { (byte)Asn1Tag.Integer, 1, 1 }));
			request.Add(imprint);
			request.Add(new SymbolFactory(true));
			return request.GetEncoded();
		}

		/// <summary>
		/// TimeStampResp: the status, then the token; a status other than granted (0, 1) is an error.
		/// </summary>
		private static byte[] ReadToken(byte[] response)
		{
			int position = 0;
			ReadHeader(response, ref position);
			int statusStart = position;
			int statusLength = ReadHeader(response, ref position);
			int status = -1;
			if (response[position] == (byte)Asn1Tag.Integer)
			{
				int p = position;
				int length = ReadHeader(response, ref p);
				status = length == 1 ? response[p] : -1;
			}

			if (status != 0 && status != 1)
			{
				throw new InvalidOperationException("The time stamp authority refused the request.");
			}

			position += statusLength;
			byte[] token = new byte[response.Length - position];
			Array.Copy(response, position, token, 0, token.Length);
			return new Asn1EncodedData(token).Value;
		}

		/// <summary>
		/// Steps over a tag and its length; returns the length and leaves position on the content.
		/// </summary>
		private static int ReadHeader(byte[] data, ref int position)
		{
			position++;
			int length = data[position++];
			if (length > 127)
			{
				int count = length & 127;
				length = 0;
				for (int i = 0; i < count; i++)
				{
					length = (length << 8) | data[position++];
				}
			}

			return length;
		}

		private static byte[] Encode(Asn1Tag tag, byte[] content)
		{
			byte[] lengthBytes = Asn1Object.GetLengthBytes(content.Length);
			byte[] result = new byte[1 + lengthBytes.Length + content.Length];
			result[0] = (byte)tag;
			Array.Copy(lengthBytes, 0, result, 1, lengthBytes.Length);
			Array.Copy(content, 0, result, 1 + lengthBytes.Length, content.Length);
			return result;
		}

		private static byte[] EncodeObjectIdentifier(string oid)
		{
			string[] parts = oid.Split('.');
			MemoryStream content = new MemoryStream();
			content.WriteByte((byte)(int.Parse(parts[0]) * 40 + int.Parse(parts[1])));
			for (int i = 2; i < parts.Length; i++)
			{
				long value = long.Parse(parts[i]);
				byte[] buffer = new byte[10];
				int n = 0;
				do
				{
					buffer[n++] = (byte)(value & 0x7F);
					value >>= 7;
				}
				while (value > 0);

				for (int j = n - 1; j >= 0; j--)
				{
					content.WriteByte((byte)(buffer[j] | (j > 0 ? 0x80 : 0)));
				}
			}

			return Encode(Asn1Tag.ObjectIdentifier, content.ToArray());
		}
	}
}
