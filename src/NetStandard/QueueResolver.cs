/*
 * Decodes a JBIG2 image stream into a 1-bit-per-pixel bitmap. The constructor keeps the optional
 * JBIG2Globals data from the decode parameters, and DecodeJbig2 reads the whole source, decodes it
 * with those globals and writes packed rows to the output.
 */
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

        /// <summary>
        /// globals stays null when decodeParms is null or its JBIG2Globals entry is not a stream;
        /// otherwise it holds that stream's decoded bytes.
        /// </summary>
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

        internal void DecodeJbig2(Stream source, PdfBlockStream output)
        {
            // The whole source is read into one array sized by source.Length, so the stream must
            // support Length.
            byte[] input = new byte[source.Length];

            int bytesRead = source.Read(input, 0, input.Length);

            JBIG2StreamDecoder decoder = new JBIG2StreamDecoder();
            if (this.globals != null)
            {
                decoder.SetGlobalData(this.globals);
            }

            int width, height;
            byte[] encoded = decoder.DecodeJBIG2(input, out width, out height);

            // the package gives 3 bytes (RGB) a pixel; pack them to 1 bit a pixel, 0 for black.
            int stride = (width + 7) / 8;
            // Rows are padded to whole bytes, e.g. width 10 gives stride (10+7)/8 = 2, and every
            // bit starts at 1.
            byte[] packed = new byte[stride * height];
            for (int i = 0; i < packed.Length; i++)
            {
                packed[i] = 0xFF;
            }
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Only the first of each pixel's three bytes is tested; pixel x=10 clears bit
                    // 0x80 >> 2 = 0x20 of byte 1 in its row.
                    if (encoded[(y * width + x) * 3] == 0)
                    {
                        packed[y * stride + x / 8] &= (byte)~(0x80 >> (x % 8));
                    }
                }
            }

            output.Write(packed, 0, packed.Length);
        }
    }
}
