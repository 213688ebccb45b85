/*
 * Writes raw pixel rows from the input stream as a PNG. The output is the signature, an IHDR
 * chunk, a PLTE chunk when palette bytes were set, a single IDAT holding all rows deflated, and an
 * empty IEND. CreateHeaderData picks the colour type and bytes per pixel from the palette,
 * ColorSpaceType, bit depth and input length. That byte count then sizes each row in
 * WriteImageData. Every chunk is a four-byte big-endian length, the type, the data and a CRC-32
 * over type and data. PaletteData and ColorSpaceType must be set before Encode is called.
 */
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Imaging.Png
{
    /// <summary>
    /// Encodes raw data as a PNG image into the stream using deflate compression.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PngEncoder : ImageEncoder
    {
        private byte[] m_Palette;
        private PdfColorSpaceType m_PdfColorSpaceType;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PngEncoder(int width, int height, PdfStream input)
            : base(width, height, input)
        {
            // Bit depth defaults to 8 per sample; CreateHeaderData treats a depth of 1 as
            // greyscale.
            bitsPerComponent = 8;
        }

        /// <summary>
        /// The eight-byte PNG file signature, written before any chunk.
        /// </summary>
        private static byte[] PNGHeader = {137, 80, 78, 71, 13, 10, 26, 10};

        internal byte[] PaletteData
        {
            get { return m_Palette; }
            set { m_Palette = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfColorSpaceType ColorSpaceType
        {
            get { return m_PdfColorSpaceType; }
            set { m_PdfColorSpaceType = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Encode(Stream outputStream)
        {
            outputStream.Write(PNGHeader, 0, PNGHeader.Length);

            // CreateHeaderData sets this to bytes per pixel: 1 for palette or grey, 3 for RGB, 4
            // for RGBA.
            int bytesPerRow = 1;

            byte[] headerData = CreateHeaderData(ref bytesPerRow);

            WriteChunk(outputStream, "IHDR", headerData);

            // PLTE has to precede IDAT, so it is written between the header and the image data.
            if (m_Palette != null)
            {
                WriteChunk(outputStream, "PLTE", m_Palette);
            }

            WriteImageData(outputStream, bytesPerRow);

            // IEND carries no data, so its CRC covers only the type bytes.
            WriteChunk(outputStream, "IEND", null);
        }

        private void WriteChunk(Stream output, string type, byte[] data)
        {
            // The length counts data bytes only; for example, IHDR's 13 data bytes are written as
            // 00 00 00 0D.
            int dataLength = (data == null ? 0 : data.Length);
            output.WriteByte((byte) ((dataLength >> 24) & 0xff));
            output.WriteByte((byte) ((dataLength >> 16) & 0xff));
            output.WriteByte((byte) ((dataLength >> 8) & 0xff));
            output.WriteByte((byte) ((dataLength >> 0) & 0xff));

            var typeBytes = PcitureSettings.ReduceAction.EncodeText(type);
            output.Write(typeBytes, 0, typeBytes.Length);

            if (data != null)
            {
                output.Write(data, 0, data.Length);
            }

            // The CRC runs over the type bytes followed by the data, not over the length.
            var crc32Helper = new AspectQueue();
            crc32Helper.AddBytes(typeBytes, 0, typeBytes.Length);
            if (data != null)
            {
                crc32Helper.AddBytes(data, 0, data.Length);
            }

            int crc32Value = crc32Helper.Crc32Result;

            output.WriteByte((byte) ((crc32Value >> 24) & 0xff));
            output.WriteByte((byte) ((crc32Value >> 16) & 0xff));
            output.WriteByte((byte) ((crc32Value >> 8) & 0xff));
            output.WriteByte((byte) ((crc32Value >> 0) & 0xff));
        }

        private void WriteImageData(Stream output, int bytesPerRow)
        {
            // Read buffer for the CRC pass over the compressed data.
            var buffer = new byte[65536];

            var dataStream = new PdfBlockStream();

            // Row length in bytes, rounded up: 10 pixels at 4 bytes per pixel and 8 bits gives
            // (10*4*8 + 7)/8 = 40.
            var row = new byte[(width*bytesPerRow*bitsPerComponent + 7)/8];

            int i = 0;
            for (i = 0; i < height; i++)
            {
                // Each row gets filter type 0, so the row bytes are stored unchanged.
                dataStream.WriteByte(0);
                input.Read(row, 0, row.Length);
                dataStream.Write(row, 0, row.Length);
            }

            // All rows are compressed together, so the chunk length is known only afterwards and
            // is written from the compressed size.
            dataStream = PluginHelper.DeflateData(dataStream);

            var dataLength = dataStream.Length;
            output.WriteByte((byte) ((dataLength >> 24) & 0xff));
            output.WriteByte((byte) ((dataLength >> 16) & 0xff));
            output.WriteByte((byte) ((dataLength >> 8) & 0xff));
            output.WriteByte((byte) ((dataLength >> 0) & 0xff));

            // IDAT.
            var typeBytes = new byte[] {73, 68, 65, 84};
            output.Write(typeBytes, 0, typeBytes.Length);

            dataStream.WriteTo(output);

            var crc32Helper = new AspectQueue();
            crc32Helper.AddBytes(typeBytes, 0, typeBytes.Length);

            // Rewound so that the CRC loop reads the compressed bytes from their start.
            dataStream.Position = 0;

            // The CRC is fed in pieces of up to 65536 bytes until Read returns 0.
            int readedLength = dataStream.Read(buffer, 0, buffer.Length);
            while (readedLength > 0)
            {
                crc32Helper.AddBytes(buffer, 0, readedLength);
                readedLength = dataStream.Read(buffer, 0, buffer.Length);
            }

            int crc32Value = crc32Helper.Crc32Result;

            output.WriteByte((byte) ((crc32Value >> 24) & 0xff));
            output.WriteByte((byte) ((crc32Value >> 16) & 0xff));
            output.WriteByte((byte) ((crc32Value >> 8) & 0xff));
            output.WriteByte((byte) ((crc32Value >> 0) & 0xff));
        }

        private byte[] CreateHeaderData(ref int bytesPerRow)
        {
            bytesPerRow = 1;

            byte colorType = 0;
            // A palette takes precedence over everything else: colour type 3, one index byte per
            // pixel.
            if (m_Palette != null)
            {
                colorType = 3;
                bytesPerRow = 1;
            }
            else if (m_PdfColorSpaceType == PdfColorSpaceType.Gray || (input.Length == width*height || bitsPerComponent == 1))
            {
                colorType = 0;
                bytesPerRow = 1;
            }
            else if (input.Length == width*height*4)
            {
                colorType = 6;
                bytesPerRow = 4;
            }
            else
            {
                // Anything else is taken as RGB, three bytes per pixel.
                colorType = 2;
                bytesPerRow = 3;
            }

            // The 13 IHDR bytes: width and height big-endian, then bit depth, colour type, and
            // zeros for compression, filter and interlace.
            return new byte[]
            {
                (byte) ((width >> 24) & 0xff),
                (byte) ((width >> 16) & 0xff),
                (byte) ((width >> 8) & 0xff),
                (byte) ((width >> 0) & 0xff),
                (byte) ((height >> 24) & 0xff),
                (byte) ((height >> 16) & 0xff),
                (byte) ((height >> 8) & 0xff),
                (byte) ((height >> 0) & 0xff),
                (byte) bitsPerComponent,
                colorType, // color type.
                0, // compression.
                0, // filter.
                0 // interlace type.
            };
        }
    }
}
