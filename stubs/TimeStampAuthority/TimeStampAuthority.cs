// Stand-in for an RFC 3161 time stamp authority, for tests of PdfDocumentTimeStamp: no outside
// authority can be reached here. It listens on the loopback interface only, signs each request
// with a throw-away certificate made at start-up, and answers with a granted TimeStampResp.
using System;
using System.Formats.Asn1;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Mivoza.Pdf.Stubs
{
    /// <summary>
    /// A loopback RFC 3161 time stamp authority. Url is the address to give PdfDocumentTimeStamp.
    /// </summary>
    public sealed class TimeStampAuthority : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly X509Certificate2 certificate;
        private long serial;

        public TimeStampAuthority()
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=Loopback Time Stamp Authority", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.8") }, true));
                certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            }

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The address of the authority.
        /// </summary>
        public string Url { get; }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                MemoryStream body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                byte[] answer = Answer(body.ToArray());
                context.Response.ContentType = "application/timestamp-reply";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private byte[] Answer(byte[] requestBytes)
        {
            // The decode result is not checked, and no hash algorithm or policy is refused: every
            // request gets status 0, granted. An RFC 3161 authority instead answers a request it
            // cannot parse or serve with a rejection status and failure information.
            Rfc3161TimestampRequest.TryDecode(requestBytes, out Rfc3161TimestampRequest request, out _);
            Rfc3161TimestampTokenInfo info = new Rfc3161TimestampTokenInfo(
                new Oid("1.3.6.1.4.1.0.1"),
                request.HashAlgorithmId,
                request.GetMessageHash(),
                new BigInteger(Interlocked.Increment(ref serial)).ToByteArray(),
                DateTimeOffset.UtcNow,
                nonce: request.GetNonce());
            SignedCms signedCms = new SignedCms(new ContentInfo(new Oid("1.2.840.113549.1.9.16.1.4"), info.Encode()));
            CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
            signer.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.UtcNow));
            // A token names its signing certificate (ESS signing-certificate-v2, SHA-256 hash).
            AsnWriter essCertId = new AsnWriter(AsnEncodingRules.DER);
            using (essCertId.PushSequence())
            using (essCertId.PushSequence())
            using (essCertId.PushSequence())
            {
                essCertId.WriteOctetString(SHA256.HashData(certificate.RawData));
            }

            signer.SignedAttributes.Add(new AsnEncodedData(new Oid("1.2.840.113549.1.9.16.2.47"), essCertId.Encode()));
            signer.IncludeOption = request.RequestSignerCertificate ? X509IncludeOption.EndCertOnly : X509IncludeOption.None;
            signedCms.ComputeSignature(signer);

            AsnWriter writer = new AsnWriter(AsnEncodingRules.DER);
            using (writer.PushSequence())
            {
                using (writer.PushSequence())
                {
                    writer.WriteInteger(0);
                }

                writer.WriteEncodedValue(signedCms.Encode());
            }

            return writer.Encode();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
