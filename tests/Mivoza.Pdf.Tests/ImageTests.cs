/*
 * Each test builds an image or barcode, draws it on the single page of a new document, saves that
 * document to a temporary file and checks the result with command-line tools. Source images come
 * from MakeImage, which runs convert, or from Png, which writes a small PNG byte by byte. Save
 * takes a drawing callback and returns the path of the saved PDF. ListImages and Pixel read the
 * embedded images back out of that file, and Render rasterizes the page for the barcode readers.
 * Every helper goes through Run, which needs the tools to be on PATH.
 */
using System.Diagnostics;
using System.IO.Compression;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    /// <summary>
    /// Images and barcodes drawn on a page, checked in the saved file with poppler-utils
    /// (pdfimages, pdftoppm), zbar-tools (zbarimg) and dmtx-utils (dmtxread); test images are made
    /// with imagemagick (convert) or written by the test.
    /// </summary>
    public class ImageTests
    {
        /// <summary>
        /// Starts the tool and returns only its standard output, read to the end. Standard error is
        /// read and dropped. The exit code is never read, so a failing tool shows up only as
        /// unexpected output in the caller's assertion.
        /// </summary>
        private static string Run(string tool, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                // The wait comes after both streams are read, so the process has finished and the
                // output returned is complete.
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// The "N" GUID format gives 32 hex digits with no hyphens, so names never clash between
        /// calls. An empty extension makes a bare prefix for tools that add their own suffix, as in
        /// Pixel and Render.
        /// </summary>
        private static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "mivoza-images-" + Guid.NewGuid().ToString("N") + extension);
        }

        private static Stream MakeImage(string convertArguments, string extension)
        {
            string file = TempFile(extension);
            // The extension of the output file tells convert which format to write.
            Run("convert", convertArguments + " " + file);
            // The bytes are copied into a MemoryStream, so the caller gets a seekable stream.
            // Tests that read it twice set Position back to 0 between uses.
            return new MemoryStream(File.ReadAllBytes(file));
        }

        /// <summary>
        /// Each call makes a fresh one-page document, so drawing order in the callback decides
        /// image order in the file.
        /// </summary>
        private static string Save(Action<PdfPageGraphics> draw)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            draw(page.Graphics);
            string file = TempFile(".pdf");
            // The using block closes the file before its path is returned, so the tools read a
            // complete PDF.
            using (FileStream stream = File.Create(file))
            {
                document.Save(stream);
            }
            return file;
        }

        // Rows of `pdfimages -list`: page num type width height color comp bpc enc ...
        private static List<string[]> ListImages(string pdf)
        {
            // Skip(2) drops the header row and the dashed rule under it. Lines with fewer than
            // nine columns, such as the trailing empty line, are filtered out.
            return Run("pdfimages", "-list " + pdf).Split('\n').Skip(2)
                .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Where(columns => columns.Length > 8).ToList();
        }

        // "r,g,b" of one pixel of the n-th image of the file, as pdfimages extracts it.
        private static string Pixel(string pdf, int image, int x, int y)
        {
            string prefix = TempFile("");
            // pdfimages writes every image, soft masks included, as prefix-NNN.png, numbered from
            // 0 in file order. Each call extracts all of them again.
            Run("pdfimages", "-png " + pdf + " " + prefix);
            string p = "p{" + x + "," + y + "}";
            // The {1:000} format pads the index to the three digits pdfimages uses. fx gives each
            // channel as 0 to 1, and int(255*…) truncates it, so pure red prints as "255,0,0".
            return Run("convert", string.Format("{0}-{1:000}.png -format \"%[fx:int(255*{2}.r)],%[fx:int(255*{2}.g)],%[fx:int(255*{2}.b)]\" info:", prefix, image, p));
        }

        private static string Render(string pdf)
        {
            string prefix = TempFile("");
            // -singlefile makes pdftoppm write prefix.png for the first page, with no page-number
            // suffix. 200 dpi keeps narrow bars several pixels wide.
            Run("pdftoppm", "-r 200 -png -singlefile " + pdf + " " + prefix);
            return prefix + ".png";
        }

        /// <summary>
        /// Writes a PNG with no interlace. Only the low byte of width and height is stored, so both
        /// must be under 256. Rows must already start with their filter byte.
        /// </summary>
        private static byte[] Png(int width, int height, int bitDepth, int colorType, byte[] rows, byte[] palette, byte[] transparency)
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            // Writes length, type, data and CRC. The CRC covers the type and the data but not the
            // length.
            void Chunk(string type, byte[] data)
            {
                byte[] length = BitConverter.GetBytes(data.Length);
                // BitConverter follows the machine's byte order. Reversing gives the big-endian
                // length PNG expects on a little-endian host.
                Array.Reverse(length);
                png.Write(length);
                png.Write(System.Text.Encoding.ASCII.GetBytes(type));
                png.Write(data);
                uint crc = 0xFFFFFFFF;
                foreach (byte b in System.Text.Encoding.ASCII.GetBytes(type).Concat(data))
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++)
                    {
                        // Bitwise CRC-32 with the reflected polynomial. 0 - (crc & 1) is all ones
                        // when the low bit is set and 0 otherwise, so the polynomial is XORed in
                        // only on a set bit.
                        crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
                    }
                }
                // The register is complemented at the end and stored most significant byte first.
                png.Write(new[] { (byte)(~crc >> 24), (byte)(~crc >> 16), (byte)(~crc >> 8), (byte)~crc });
            }
            // IHDR is 13 bytes: width and height (four bytes each), bit depth, colour type, then
            // compression, filter and interlace methods, all 0.
            Chunk("IHDR", new byte[] { 0, 0, 0, (byte)width, 0, 0, 0, (byte)height, (byte)bitDepth, (byte)colorType, 0, 0, 0 });
            if (palette != null)
            {
                Chunk("PLTE", palette);
            }
            if (transparency != null)
            {
                Chunk("tRNS", transparency);
            }
            MemoryStream data = new MemoryStream();
            // IDAT needs the zlib wrapper, which ZLibStream gives. leaveOpen keeps data usable
            // after disposing zlib, which flushes the compressed tail.
            using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                zlib.Write(rows);
            }
            Chunk("IDAT", data.ToArray());
            Chunk("IEND", new byte[0]);
            png.Position = 0;
            return png.ToArray();
        }

        [Theory]
        [InlineData("jpeg", ".jpg", "jpeg")]
        [InlineData("gif", ".gif", "image")]
        [InlineData("jpeg2000", ".jp2", "jpx")]
        [InlineData("xljpeg", ".jpg", "jpeg")]
        public void ImageIsEmbeddedWithItsSizeAndFilter(string kind, string extension, string encoding)
        {
            // The comment extension of the GIF holds bytes that also start blocks (, ; !).
            Stream stream = MakeImage("-size 40x20 xc:red -depth 8 -set comment \"a,b;c!d\"", extension);
            // Any kind not listed falls through to the JPEG 2000 class.
            PdfImage image = kind == "jpeg" ? new PdfJpegImage(stream) : kind == "gif" ? new PdfGifImage(stream) : kind == "xljpeg" ? new PdfXLJpegImage(stream) : (PdfImage)new PdfJpeg2000Image(stream);
            Assert.Equal(40, image.Width);
            Assert.Equal(20, image.Height);

            string pdf = Save(graphics => graphics.DrawImage(image, 10, 10, 80, 40));

            string[] row = Assert.Single(ListImages(pdf));
            // In the enc column, "image" marks a stream that is not JPEG, so the GIF is
            // re-encoded. Both JPEG classes are embedded as "jpeg" and JPEG 2000 as "jpx".
            Assert.Equal(new[] { "image", "40", "20", encoding }, new[] { row[2], row[3], row[4], row[8] });
        }

        [Fact]
        public void PngAlphaBecomesSoftMask()
        {
            // Colour type 6 forces RGBA, so the alpha channel of 0.5 is kept in the file.
            PdfPngImage image = new PdfPngImage(MakeImage("-size 40x20 xc:\"rgba(255,0,0,0.5)\" -depth 8 -define png:color-type=6", ".png"));

            List<string[]> images = ListImages(Save(graphics => graphics.DrawImage(image, 10, 10, 80, 40)));

            // The alpha channel becomes a gray soft mask of the same size, listed right after its
            // image.
            Assert.Equal(new[] { "image 40x20 rgb", "smask 40x20 gray" }, images.Select(row => row[2] + " " + row[3] + "x" + row[4] + " " + row[5]).ToArray());
        }

        [Fact]
        public void PngPaletteTransparencyBecomesSoftMask()
        {
            // 2-bit indexes 0 1 2 3 0 in rows of 5; tRNS makes index 0 clear and index 1 half clear.
            byte[] rows = { 0, 0b00011011, 0, 0, 0b00011011, 0 };
            // Palette entries 0 to 3 are red, green, blue and white.
            byte[] palette = { 255, 0, 0, 0, 255, 0, 0, 0, 255, 255, 255, 255 };
            // 5 by 2 pixels, bit depth 2, colour type 3 (palette). tRNS gives alpha 0 to index 0
            // and 128 to index 1; indexes it does not cover stay opaque.
            PdfPngImage image = new PdfPngImage(new MemoryStream(Png(5, 2, 2, 3, rows, palette, new byte[] { 0, 128 })));

            string pdf = Save(graphics => graphics.DrawImage(image, 10, 10, 50, 20));

            Assert.Equal(new[] { "image", "smask" }, ListImages(pdf).Select(row => row[2]).ToArray());
            // Image 1 is the soft mask. On row 1, x = 0, 1 and 2 hold indexes 0, 1 and 2, so their
            // alphas are 0, 128 and 255.
            Assert.Equal("0,0,0", Pixel(pdf, 1, 0, 1));
            Assert.Equal("128,128,128", Pixel(pdf, 1, 1, 1));
            Assert.Equal("255,255,255", Pixel(pdf, 1, 2, 1));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(8)]
        public void InterlacedPngDecodesLikeAPlainOne(int bitDepth)
        {
            // 13 by 7 is not a multiple of the 8 by 8 Adam7 block, so several passes get short
            // rows.
            string arguments = "-size 13x7 gradient:black-white -colorspace gray -depth " + bitDepth + " -define png:bit-depth=" + bitDepth + " -define png:color-type=0";
            PdfPngImage interlaced = new PdfPngImage(MakeImage(arguments + " -interlace PNG", ".png"));
            PdfPngImage plain = new PdfPngImage(MakeImage(arguments, ".png"));

            string pdf = Save(graphics =>
            {
                graphics.DrawImage(interlaced, 10, 10, 130, 70);
                graphics.DrawImage(plain, 10, 100, 130, 70);
            });

            foreach (int[] point in new[] { new[] { 0, 0 }, new[] { 5, 3 }, new[] { 12, 6 }, new[] { 7, 1 } })
            {
                // Images 0 and 1 follow drawing order: interlaced, then plain. The points include
                // both corners of the image.
                Assert.Equal(Pixel(pdf, 1, point[0], point[1]), Pixel(pdf, 0, point[0], point[1]));
            }
        }

        [Fact]
        public void EveryPageOfTiffIsAFrame()
        {
            // Deflate TIFFs from imagemagick use the horizontal differencing predictor.
            Stream stream = MakeImage("-size 40x20 xc:red -size 30x10 xc:blue -depth 8 -compress zip", ".tif");
            PdfTiffImage first = new PdfTiffImage(stream, 0);
            // The same stream is rewound before it is read again for frame 1.
            stream.Position = 0;
            PdfTiffImage second = new PdfTiffImage(stream, 1);
            Assert.Equal(2, first.FrameCount);
            // The XL image reads its strips from the stream only when the file is saved.
            PdfXLTiffImage large = new PdfXLTiffImage(stream, 1, false);

            string pdf = Save(graphics =>
            {
                graphics.DrawImage(first, 10, 10, 80, 40);
                graphics.DrawImage(second, 10, 100, 60, 20);
                graphics.DrawImage(large, 10, 200, 60, 20);
            });

            // Width and height of the three images in drawing order, so frame 1 is listed twice.
            Assert.Equal(new[] { "40x20", "30x10", "30x10" }, ListImages(pdf).Select(row => row[3] + "x" + row[4]).ToArray());
            // The last pixel of each frame checks that rows decode to the end.
            Assert.Equal("255,0,0", Pixel(pdf, 0, 39, 19));
            Assert.Equal("0,0,255", Pixel(pdf, 1, 29, 9));
            Assert.Equal("0,0,255", Pixel(pdf, 2, 29, 9));
        }

        [Fact]
        public void TiffAlphaOfOnlyTheFirstStripBecomesSoftMask()
        {
            // Two strips of 10 rows: half clear red, then opaque red.
            PdfTiffImage image = new PdfTiffImage(MakeImage("-size 40x10 xc:\"rgba(255,0,0,0.5)\" -size 40x10 xc:red -append -depth 8 -define tiff:rows-per-strip=10 -compress zip", ".tif"));

            string pdf = Save(graphics => graphics.DrawImage(image, 10, 10, 80, 40));

            Assert.Equal(new[] { "image", "smask" }, ListImages(pdf).Select(row => row[2]).ToArray());
            // Row 0 lies in the half-clear strip, giving mask value 128. Row 19 lies in the opaque
            // strip, giving 255.
            Assert.Equal("128,128,128", Pixel(pdf, 1, 0, 0));
            Assert.Equal("255,255,255", Pixel(pdf, 1, 39, 19));
        }

        [Fact]
        public void TiledAndLargeTiffDecodeLikeAStrippedOne()
        {
            // 40 by 37 in 16 by 16 tiles gives three tiles across (16, 16, 8) and three down (16,
            // 16, 5).
            string arguments = "-size 40x37 radial-gradient:red-blue -depth 8 -compress lzw";
            PdfTiffImage tiled = new PdfTiffImage(MakeImage(arguments + " -define tiff:tile-geometry=16x16", ".tif"));
            Stream strips = MakeImage(arguments, ".tif");
            PdfTiffImage stripped = new PdfTiffImage(strips);
            strips.Position = 0;
            // The XL image decodes the LZW strips while the file is saved.
            PdfXLTiffImage large = new PdfXLTiffImage(strips);

            string pdf = Save(graphics =>
            {
                graphics.DrawImage(tiled, 10, 10, 80, 74);
                graphics.DrawImage(stripped, 10, 100, 80, 74);
                graphics.DrawImage(large, 10, 200, 80, 74);
            });

            foreach (int[] point in new[] { new[] { 0, 0 }, new[] { 20, 18 }, new[] { 30, 10 }, new[] { 10, 30 }, new[] { 25, 22 } })
            {
                // The stripped image (index 1) is the reference for the tiled image (0) and the XL
                // image (2).
                Assert.Equal(Pixel(pdf, 1, point[0], point[1]), Pixel(pdf, 0, point[0], point[1]));
                Assert.Equal(Pixel(pdf, 1, point[0], point[1]), Pixel(pdf, 2, point[0], point[1]));
            }
        }

        [Fact]
        public void LargeGrayLzwTiffWithPredictorDecodesLikeAPlainOne()
        {
            // Predictor 2 stores each sample as its difference from the one to its left.
            Stream stream = MakeImage("-size 40x20 gradient:black-white -colorspace gray -depth 8 -compress lzw -define tiff:predictor=2", ".tif");
            PdfTiffImage plain = new PdfTiffImage(stream);
            stream.Position = 0;
            PdfXLTiffImage large = new PdfXLTiffImage(stream);

            string pdf = Save(graphics =>
            {
                graphics.DrawImage(plain, 10, 10, 80, 40);
                graphics.DrawImage(large, 10, 100, 80, 40);
            });

            Assert.Equal(Pixel(pdf, 0, 20, 10), Pixel(pdf, 1, 20, 10));
        }

        [Fact]
        public void RawImageIsEmbeddedWithItsSize()
        {
            // 8 by 4 gray samples at 8 bits each are 32 bytes. Sample i is i * 8, so the last one,
            // index 31, is 248.
            byte[] samples = new byte[8 * 4];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (byte)(i * 8);
            }
            PdfRawImage image = new PdfRawImage(new MemoryStream(samples));
            // The stream carries no header, so size, depth and colour space are set by hand.
            image.Width = 8;
            image.Height = 4;
            image.BitsPerComponent = 8;
            image.ColorSpace = new PdfGrayColorSpace();

            string pdf = Save(graphics => graphics.DrawImage(image, 10, 10, 80, 40));

            string[] row = Assert.Single(ListImages(pdf));
            Assert.Equal(new[] { "8", "4", "gray", "8", "image" }, new[] { row[3], row[4], row[5], row[7], row[8] });
            // Pixel (7, 3) is sample 3 * 8 + 7 = 31, so its value is 248.
            Assert.Equal("248,248,248", Pixel(pdf, 0, 7, 3));
        }

        [Fact]
        public void SoftMaskIsWrittenAsSMask()
        {
            // 4 * 4 * 3 zero bytes make an all-black RGB image.
            PdfRawImage image = new PdfRawImage(new MemoryStream(new byte[4 * 4 * 3]));
            image.Width = 4;
            image.Height = 4;
            image.BitsPerComponent = 8;
            image.ColorSpace = new PdfRgbColorSpace();
            // 16 bytes of 128 give a uniform half alpha for the 4 by 4 image.
            PdfRawImage alpha = new PdfRawImage(new MemoryStream(Enumerable.Repeat((byte)128, 16).ToArray()));
            alpha.Width = 4;
            alpha.Height = 4;
            alpha.BitsPerComponent = 8;
            alpha.ColorSpace = new PdfGrayColorSpace();
            image.Mask = new PdfSoftMask(alpha);

            List<string[]> images = ListImages(Save(graphics => graphics.DrawImage(image, 10, 10, 40, 40)));

            Assert.Equal(new[] { "image", "smask" }, images.Select(row => row[2]).ToArray());
        }

        // A transparent source gives a JP2 file with an alpha channel besides the colour ones.
        [Theory]
        [InlineData("red", "blue", "rgb(10,200,30)")]
        [InlineData("none", "blue", "rgb(10,200,30)")]
        public void Jpeg2000ImageIsExtractedWithItsPixels(string background, string fill, string fill2)
        {
            string source = TempFile(".png");
            // Draws a 6 by 4 picture with two coloured points on a background colour.
            Run("convert", "-size 6x4 xc:" + background + " -fill " + fill + " -draw \"point 1,1\" -fill \"" + fill2 + "\" -draw \"point 4,2\" -depth 8 " + source);
            // The source PNG path is passed as the convert arguments, so convert turns it into a
            // JP2 file.
            PdfJpeg2000Image image = new PdfJpeg2000Image(MakeImage(source, ".jp2"));
            // The saved file is opened again so the image can be extracted from the PDF itself.
            PdfFixedDocument document = new PdfFixedDocument(File.OpenRead(Save(graphics => graphics.DrawImage(image, 10, 10, 60, 40))));

            PdfVisualImage extracted = new PdfContentExtractor(document.Pages[0]).ExtractImages(true)[0];
            string png = TempFile(".png");
            using (FileStream stream = File.Create(png))
            {
                extracted.Save(stream, PdfVisualImageSaveFormat.Png);
            }

            // Alpha is turned off on the source, so the colour channels of every pixel are
            // compared as text dumps.
            Assert.Equal(Run("convert", source + " -alpha off -depth 8 txt:-"), Run("convert", png + " -depth 8 txt:-"));
        }

        /// <summary>
        /// EAN-13 appends the check digit: odd positions 4+0+3+1+3+9 = 20 and even positions 3 × 23
        /// = 69 sum to 89, giving 1. SSCC-18 adds application identifier 00 and check digit 5: 3 ×
        /// 41 + 32 = 155.
        /// </summary>
        [Theory]
        [InlineData("code128", "Mivoza-128", "CODE-128:Mivoza-128")]
        [InlineData("code128", "x", "CODE-128:x")]
        [InlineData("ean13", "400638133393", "EAN-13:4006381333931")]
        [InlineData("sscc18", "12345678901234567", "CODE-128:00123456789012345675")]
        public void LinearBarcodeDecodesToItsValue(string kind, string value, string expected)
        {
            // Any kind not listed falls through to SSCC-18.
            Pdf1DBarcode barcode = kind == "code128" ? new PdfCode128Barcode() : kind == "ean13" ? new PdfEan13Barcode() : (Pdf1DBarcode)new PdfSscc18Barcode();
            barcode.Data = value;
            barcode.XDimension = 1.5;

            string png = Render(Save(graphics => graphics.DrawBarcode(barcode, 50, 50)));

            // zbarimg -q prints each symbol as TYPE:data.
            Assert.Equal(expected, Run("zbarimg", "-q " + png).Trim());
        }

        [Fact]
        public void UspsPicBarcodeOfTwentyOneDigitsWithoutThe91PrefixIsDrawn()
        {
            PdfUspsPicBarcode barcode = new PdfUspsPicBarcode { Data = "123456789012345678901", XDimension = 1.5 };

            string png = Render(Save(graphics => graphics.DrawBarcode(barcode, 50, 50)));

            // Check digit 7 comes from weights 3 and 1 alternating from the rightmost digit: 3 ×
            // 51 + 40 = 193, and 10 − 3 = 7.
            Assert.Equal("CODE-128:1234567890123456789017", Run("zbarimg", "-q " + png).Trim());
        }

        [Theory]
        // The C check symbol of CODEAK0 is the ($) shift symbol (value 43).
        [InlineData("code93", "CODEAK0", "CODE-93:CODEAK0")]
        // The digit 4 has its own bar pattern (1 2 1 1 1 3).
        [InlineData("code93", "A4", "CODE-93:A4")]
        [InlineData("codabar", "31117013206375", "Codabar:A31117013206375B")]
        public void LinearBarcodeWithShiftOrStopSymbolDecodes(string kind, string value, string expected)
        {
            // Any kind but code93 is drawn as Codabar.
            Pdf1DBarcode barcode = kind == "code93" ? new PdfCode93Barcode() : new PdfCodabarBarcode();
            barcode.Data = value;
            barcode.XDimension = 2;

            string png = Render(Save(graphics => graphics.DrawBarcode(barcode, 40, 40)));

            // The option turns on zbarimg's Codabar decoder. The decoded text includes the A and B
            // start and stop characters.
            Assert.Equal(expected, Run("zbarimg", "-q -Scodabar.enable " + png).Trim());
        }

        // Code 32 writes the eight digits and their check digit as one number in six base-32
        // characters; zbarimg reads those characters as Code 39.
        [Theory]
        [InlineData("12345678")]
        [InlineData("00000100")]
        public void Code32BarcodeDecodesToSixBase32Characters(string value)
        {
            // Digits at odd index are doubled and the digits of each product are added. For
            // 12345678 the sum is 38, so the check digit is 8.
            int check = 0;
            for (int i = 0; i < 8; i++)
            {
                int digit = (value[i] - '0') * (i % 2 + 1);
                check += digit / 10 + digit % 10;
            }
            long number = long.Parse(value + (check % 10));
            string expected = "";
            // Remainders are prepended, so the most significant character comes first and leading
            // zeros are kept. 00000100 has check digit 2; 1002 = 31 × 32 + 10, giving "0000ZB".
            for (int i = 0; i < 6; i++, number /= 32)
            {
                expected = "0123456789BCDFGHJKLMNPQRSTUVWXYZ"[(int)(number % 32)] + expected;
            }

            string png = Render(Save(graphics => graphics.DrawBarcode(new PdfCode32Barcode(value) { XDimension = 1.5 }, 50, 50)));

            Assert.Equal("CODE-39:" + expected, Run("zbarimg", "-q " + png).Trim());
        }

        [Fact]
        public void MsiPlesseyCheckValueTenIsWrittenAsTwoDigits()
        {
            // 6 * 2 = 12, 12 % 11 = 1, so the check value is 11 - 1 = 10.
            string pdf = Save(graphics => graphics.DrawBarcode(new PdfMsiPlesseyBarcode("6") { ShowCheckSum = true }, 50, 50));

            // pdftotext reads the text under the bars: the data "6", then the check value 10 as
            // two digits.
            Assert.Equal("610", Run("pdftotext", pdf + " -").Trim());
        }

        [Fact]
        public void InvalidBarcodeDataIsRejected()
        {
            // A letter in EAN-13 data fails as soon as Data is set.
            Assert.Throws<ArgumentOutOfRangeException>(() => new PdfEan13Barcode().Data = "12345X789012");

            PdfDataMatrixBarcode matrix = new PdfDataMatrixBarcode();
            matrix.BarcodeSize = DataMatrixBarcodeSize.Size10x10;
            matrix.Data = "more text than ten by ten holds";
            // Too much data for the fixed 10 by 10 size is not rejected when Data is set; the
            // error comes while the barcode is drawn and saved.
            Assert.Throws<PdfBarcodeException>(() => Save(graphics => graphics.DrawBarcode(matrix, 50, 50)));
        }

        [Fact]
        public void QrCodeDecodesToItsText()
        {
            PdfQrBarcode barcode = new PdfQrBarcode();
            barcode.Data = "Mivoza QR code, level M";
            barcode.ErrorCorrectionLevel = PdfQrBarcodeErrorCorrectionLevel.M;
            barcode.XDimension = 3;

            string png = Render(Save(graphics => graphics.DrawBarcode(barcode, 50, 50)));

            Assert.Equal("QR-Code:Mivoza QR code, level M", Run("zbarimg", "-q " + png).Trim());
        }

        [Theory]
        [InlineData("Mivoza DataMatrix 2026", DataMatrixEncoding.ASCII)]
        [InlineData("12345", DataMatrixEncoding.Numeric)]
        public void DataMatrixDecodesToItsText(string text, DataMatrixEncoding encoding)
        {
            PdfDataMatrixBarcode barcode = new PdfDataMatrixBarcode();
            barcode.Data = text;
            barcode.DataEncoding = encoding;
            barcode.XDimension = 4;

            string png = Render(Save(graphics => graphics.DrawBarcode(barcode, 50, 50)));

            // dmtxread prints only the decoded text, with no type prefix, so it is compared to the
            // input directly.
            Assert.Equal(text, Run("dmtxread", png).Trim());
        }
    }
}
