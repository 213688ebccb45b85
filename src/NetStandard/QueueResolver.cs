using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using JBig2Decoder.NETStandard;

namespace Mivoza.Pdf.NetStandard{
    /// <summary>
    /// JBIG2Decode filter; the JBIG2 decoding itself is done by the JBig2Decoder.NETStandard package.
    /// </summary>
    internal class QueueResolver
    {
        private byte[] globals;

        internal QueueResolver(PdfCosDictionary decodeParms)
        {
            this.globals = null;
            if (decodeParms != null)
            {
                PdfCosStream stream = decodeParms[PdfNames.JBIG2Globals] as PdfCosStream;
                if (stream != null)
                {
                    this.globals = (stream.DecodedStream as PdfBlockStream).ToArray();
                }
            }
        }

        internal void BatchBuildStream(Stream source, PdfBlockStream output)
        {
            byte[] input = new byte[source.Length];

            int bytesRead = source.Read(input, 0, input.Length);

            JBIG2StreamDecoder decoder = new JBIG2StreamDecoder();
            if (this.globals != null)
            {
                decoder.SetGlobalData(this.globals);
            }

            int width, height;
            byte[] encoded = decoder.DecodeJBIG2(input, out width, out height);

            // invert the bits.
            for (int i = 0; i < encoded.Length; i++)
            {
                encoded[i] = (byte)(encoded[i] ^ 0xFF);
            }

            output.Write(encoded, 0, encoded.Length);
        }
    }
}
