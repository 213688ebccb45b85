/*
 * Exercises the COS layer on its own: how names, strings, numbers, arrays, dictionaries and
 * streams are written through an XmlFileResolver, and how each stream filter decodes. Decode puts
 * the bytes, /Filter and any /DecodeParms on a fresh PdfCosStream and reads DecodedStream, so
 * every filter case takes the path of a stored stream. Zlib makes reference data with .NET's
 * ZLibStream, an encoder independent of the library, and the Flate round trip checks the library's
 * own encoder against ZLibStream in turn.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class CoreTests
    {
        private static byte[] Decode(byte[] data, PdfCosObject filter, PdfCosObject parameters = null)
        {
            PdfCosStream stream = new PdfCosStream();
            stream.Stream = data;
            stream[PdfNames.Filter] = filter;
            if (parameters != null)
                stream[PdfNames.DecodeParms] = parameters;
            return stream.DecodedStream.ToArray();
        }

        private static byte[] Zlib(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            // leaveOpen keeps output readable after the ZLibStream is disposed; disposing writes
            // the last block and the zlib trailer, so ToArray must come after the using statement.
            using (ZLibStream zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
                zlib.Write(data, 0, data.Length);
            return output.ToArray();
        }

        [Fact]
        public void SaveContextWritesObjectsInPdfSyntax()
        {
            PdfCosArray kids = new PdfCosArray();
            kids.Add(new PdfCosNumber(1));
            kids.Add(new PdfCosNumber(2.5));
            PdfCosStream content = new PdfCosStream();
            content.Stream = Encoding.ASCII.GetBytes("abc");
            PdfCosDictionary dictionary = new PdfCosDictionary();
            dictionary["/Kids"] = kids;
            dictionary["/Title"] = new PdfCosString("a(b \u00e9");
            dictionary["/N"] = new PdfCosName("/A B");
            dictionary["/Real"] = new PdfCosNumber(-0.125);
            dictionary["/Int"] = new PdfCosNumber(42);
            dictionary["/S"] = content;

            MemoryStream output = new MemoryStream();
            XmlFileResolver context = new XmlFileResolver(1, output, new ContextProvider(), false);
            // The stream takes number 5 and the call returns the next free number, 6; the
            // dictionary then writes /S as the reference 5 0 R, and saving it with 0 writes it
            // bare, with no obj header.
            Assert.Equal(6, content.AssignObjectNumber(context, 5));
            dictionary.Save(context, 0);
            // Taken before the stream is written, so ObjectOffsets[5] must be the position where 5
            // 0 obj begins.
            long streamOffset = output.Position;
            content.Save(context, 5);

            // The ( in the string becomes \(, é stays one Latin-1 byte, the space in /A B becomes
            // #20, numbers end in a space, array items in two, and /Length 3 counts the three
            // stream bytes.
            Assert.Equal(
                "<</Kids [1  2.5  ]/Title (a\\(b \u00e9)/N /A#20B/Real -0.125 /Int 42 /S 5 0 R>>" +
                "5 0 obj\n<</Length 3 >>\nstream\nabc\nendstream\nendobj\r\n",
                Encoding.Latin1.GetString(output.ToArray()));
            Assert.Equal(streamOffset, context.ObjectOffsets[5]);
        }

        [Fact]
        public void EscapedNameIsWrittenAsItStands()
        {
            MemoryStream output = new MemoryStream();
            // The valid #20 stays as it is; the lone # at the end has no two hex digits after it
            // and is written as #23.
            new PdfCosName("/Arial#20Bold#").Save(new XmlFileResolver(1, output, new ContextProvider(), false), 0);
            Assert.Equal("/Arial#20Bold#23", Encoding.ASCII.GetString(output.ToArray()));
        }

        [Fact]
        public void TextOutsidePdfDocEncodingIsWrittenAsUtf16()
        {
            MemoryStream output = new MemoryStream();
            // U+0416 has no PDFDocEncoding byte, so the string is written as UTF-16BE: byte order
            // mark FE FF, then 04 16.
            new PdfCosString("\u0416").Save(new XmlFileResolver(1, output, new ContextProvider(), false), 0);
            Assert.Equal(new byte[] { (byte)'(', 0xFE, 0xFF, 0x04, 0x16, (byte)')' }, output.ToArray());
        }

        [Fact]
        public void FlateEncodeAndDecodeRoundTrip()
        {
            byte[] data = new byte[100000];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)((i * 7) ^ (i >> 5));
            PdfBlockStream source = new PdfBlockStream();
            source.Write(data, 0, data.Length);

            byte[] encoded = source.FlateCompress().ToArray();

            MemoryStream inflated = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(new MemoryStream(encoded), CompressionMode.Decompress))
                zlib.CopyTo(inflated);
            Assert.Equal(data, inflated.ToArray());
            Assert.Equal(data, Decode(encoded, PdfNames.FlateDecode));
        }

        [Fact]
        public void FlateDecodeAppliesPngUpPredictor()
        {
            PdfCosDictionary parameters = new PdfCosDictionary();
            parameters["/Predictor"] = new PdfCosNumber(12);
            parameters["/Columns"] = new PdfCosNumber(3);
            // Predictor 12 selects PNG prediction: each row of Columns 3 bytes is led by a type
            // byte, here 2, Up. Row 1: 1 2 3 added to a zero row stays 1 2 3; row 2: 1 1 1 added
            // to it gives 2 3 4.
            byte[] rows = { 2, 1, 2, 3, 2, 1, 1, 1 };

            Assert.Equal(new byte[] { 1, 2, 3, 2, 3, 4 }, Decode(Zlib(rows), PdfNames.FlateDecode, parameters));
        }

        [Fact]
        public void FlateDecodeAppliesTiffPredictorTo16BitSamples()
        {
            PdfCosDictionary parameters = new PdfCosDictionary();
            parameters["/Predictor"] = new PdfCosNumber(2);
            parameters["/Columns"] = new PdfCosNumber(2);
            parameters["/BitsPerComponent"] = new PdfCosNumber(16);
            // TIFF prediction with 16 bits: each row holds two big-endian samples, the second
            // stored as its difference from the first. Row 1: 0x0100, then 0x0100 + 0x0005 =
            // 0x0105; row 2: 0x0002, then 0x0002 + 0xFFFF wraps to 0x0001.
            byte[] rows = { 0x01, 0x00, 0x00, 0x05, 0x00, 0x02, 0xFF, 0xFF };

            Assert.Equal(new byte[] { 0x01, 0x00, 0x01, 0x05, 0x00, 0x02, 0x00, 0x01 },
                Decode(Zlib(rows), PdfNames.FlateDecode, parameters));
        }

        [Fact]
        public void InlineFlateDataStopsAtItsEnd()
        {
            byte[] encoded = Zlib(Encoding.ASCII.GetBytes("inline image data"));
            PdfBlockStream content = new PdfBlockStream();
            content.Write(encoded, 0, encoded.Length);
            content.WriteText(" EI Q");
            content.Position = 0;
            PdfCosStream image = new PdfCosStream();
            image.InternalStream = content;
            image[PdfNames.Filter] = PdfNames.FlateDecode;
            image.DecodeFromCurrentPosition = true;

            Assert.Equal("inline image data", Encoding.ASCII.GetString(image.DecodedStream.ToArray()));
            // Decoding must stop right after the compressed data, leaving the content stream at
            // encoded.Length, where the EI that follows can still be read.
            Assert.Equal(encoded.Length, content.Position);
        }

        [Fact]
        public void AsciiAndRunLengthAndLzwFiltersDecode()
        {
            // LZW sample of the PDF specification.
            Assert.Equal(Encoding.ASCII.GetBytes("-----A---B"),
                Decode(new byte[] { 0x80, 0x0B, 0x60, 0x50, 0x22, 0x0C, 0x0C, 0x85, 0x01 }, new PdfCosName("/LZWDecode")));
            // An odd last digit counts as followed by 0.
            Assert.Equal("Hellop", Encoding.ASCII.GetString(Decode(Encoding.ASCII.GetBytes("48 65 6C6c 6F7>"), new PdfCosName("/ASCIIHexDecode"))));
            Assert.Equal("Man is distinguished", Encoding.ASCII.GetString(Decode(Encoding.ASCII.GetBytes("9jqo^BlbD-BleB1DJ+*+F(f,q~>"), new PdfCosName("/ASCII85Decode"))));
            // 2 copies the next 3 bytes, 254 repeats the next byte 257 - 254 = 3 times, and 128
            // ends the data.
            Assert.Equal(new byte[] { 1, 2, 3, 9, 9, 9 }, Decode(new byte[] { 2, 1, 2, 3, 254, 9, 128 }, new PdfCosName("/RunLengthDecode")));
        }

        [Fact]
        public void FilterChainDecodesInOrder()
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in Zlib(Encoding.ASCII.GetBytes("chained")))
                hex.Append(b.ToString("X2"));
            // The array is applied in order: /AHx, the short name of ASCIIHexDecode, turns the hex
            // text ended by > back into zlib data, then /Fl, that of FlateDecode, inflates it.
            PdfCosArray filters = new PdfCosArray();
            filters.Add(new PdfCosName("/AHx"));
            filters.Add(new PdfCosName("/Fl"));

            Assert.Equal("chained", Encoding.ASCII.GetString(Decode(Encoding.ASCII.GetBytes(hex + ">"), filters)));
        }

        [Fact]
        public void CcittGroup4RoundTrip()
        {
            // Width 45 takes 6 bytes per row, so the 3 padding bits of each row must come back as
            // 0. Row 0 is black at x 0 to 3, 12 to 15, 24 to 27 and 36 to 39, each following row
            // shifts the runs, and the last column is always black.
            int width = 45, height = 9, rowBytes = (width + 7) / 8;
            byte[] image = new byte[rowBytes * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if ((x / 4 + y) % 3 == 0 || x == width - 1)
                        image[(y * rowBytes) + (x / 8)] |= (byte)(0x80 >> (x % 8));
            PdfCosDictionary parameters = new PdfCosDictionary();
            parameters["/K"] = new PdfCosNumber(-1);
            parameters["/Columns"] = new PdfCosNumber(width);
            parameters["/BlackIs1"] = PdfCosBoolean.True;

            byte[] encoded = new CcittEncoder(width, height, new MemoryStream(image)).Encode().ToArray();

            Assert.Equal(image, Decode(encoded, PdfNames.CCITTFaxDecode, parameters));
        }

        [Fact]
        public void Jbig2GenericRegionDecodes()
        {
            // A 37 x 23 page holding one arithmetic coded generic region (template 0, typical
            // prediction on); the same data decodes to the same pixels with jbig2dec.
            byte[] data = Convert.FromBase64String(
                "AAAAADAAAQAAABMAAAAlAAAAFwAAAAAAAAAAAAAAAAAAASYAAQAAAG4AAAAlAAAAFwAAAAAAAAAAAAgD//3/Av7+/lDs1wiuhip/EXHTCZapTdZzVhVx02uDJVJnFVVPq3UHn3LJiv9kxJIgNNiIXIrdeR0ylgX8dfmqp05EJ6mcKVMgbQH2ZlFOIUQbYyhfjIezEQf/rAAAAAIxAAEAAAAA");
            byte[] black = Convert.FromBase64String(
                "gQOMSDgkSpUiQEbVDlQ4QChCAhBYMGLDoOOOOOOI444444jjjjjjiOOOOOOIapUKFDigAAAUQJo1YMHAQhCEIQhCEIQhCEIQhCEIQhCEIQjChwsUKKAAIQBAGDBhzYAAFICAADCAABJQgcoEyBAkSJMjwA==");

            byte[] decoded = Decode(data, new PdfCosName("/JBIG2Decode"));

            // JBIG2 marks black with 1, the decoded PDF data with 0.
            for (int i = 0; i < black.Length; i++)
                black[i] ^= 0xFF;
            Assert.Equal(black, decoded);
        }

        [Fact]
        public void BlockStreamZeroesBytesWhenGrownAgain()
        {
            PdfBlockStream stream = new PdfBlockStream();
            byte[] data = new byte[40000];
            for (int i = 0; i < data.Length; i++)
                data[i] = 0xAA;
            stream.Write(data, 0, data.Length);
            // Growing from 10 back to 20000 must not bring back the 0xAA written there before:
            // byte 9 keeps its value and bytes 10 onward read as 0.
            stream.SetLength(10, false);
            stream.SetLength(20000);

            byte[] result = stream.ToArray();
            Assert.Equal(20000, result.Length);
            Assert.Equal(0xAA, result[9]);
            Assert.All(result[10..], b => Assert.Equal(0, b));
        }
    }
}
