/*
 * Tests for a PDF library: reading text, images and content operators back from pages, redacting
 * areas, converting colours, saving images, splitting out an optional content layer, and stamping
 * Bates numbers. Documents come from two sources: the library's own drawing calls, then a save and
 * reload so the code under test parses real bytes, or raw PDF bytes written by hand to reach cases
 * the drawing API does not produce. Results are checked with the library's extractor and with
 * external tools that SaveAndRun and Run start by name: pdftotext, pdftoppm through Colours, qpdf
 * and convert. Each test builds its own documents, and the only files written are uniquely named
 * temporary ones.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Text;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;
using Mivoza.Pdf.Transforms;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    /// <summary>
    /// Run starts each tool by its bare name, so pdftotext, pdftoppm, qpdf and convert must be
    /// findable on the PATH of the test process.
    /// </summary>
    public class ContentTests
    {
        // A page with two lines of text, a red rectangle and a 2 x 1 RGB image (red, blue), saved and loaded.
        private static PdfFixedDocument MakeLoadedPage()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            PdfBrush black = new PdfBrush(new PdfRgbColor(0, 0, 0));
            page.Graphics.DrawString("First line of text", font, black, 72, 72);
            page.Graphics.DrawString("Secret number 4711", font, black, 72, 100);
            page.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(255, 0, 0)), 72, 200, 100, 50);
            // Six bytes make two pixels of three 8-bit components each: 255,0,0 is red and 0,0,255
            // is blue.
            PdfRawImage image = new PdfRawImage(new MemoryStream(new byte[] { 255, 0, 0, 0, 0, 255 }));
            image.Width = 2;
            image.Height = 1;
            image.BitsPerComponent = 8;
            image.ColorSpace = new PdfRgbColorSpace();
            page.Graphics.DrawImage(image, 300, 300, 100, 50);
            // The caller gets the reloaded copy, so its page content is parsed from saved bytes
            // and not taken from the in-memory drawing state.
            return SaveAndLoad(document);
        }

        // One page whose content, as Ghostscript writes it, holds a Flate-compressed inline image
        // (4 x 4 red, shorter than its raw 48 bytes) inside the optional content group "Layer1",
        // followed by text in the group and text outside it.
        private static PdfFixedDocument InlineImagePage()
        {
            // This buffer receives the zlib-wrapped Flate data that the /F /Fl entry of the inline
            // image declares.
            MemoryStream packed = new MemoryStream();
            // leaveOpen is true so packed can still be read after the using block. Disposing the
            // ZLibStream is what flushes the last compressed block.
            using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                // There are 16 pixels of 255,0,0, which makes the 4 x 4 red image: 48 raw bytes
                // before compression.
                for (int i = 0; i < 16; i++)
                {
                    zlib.Write(new byte[] { 255, 0, 0 });
                }
            }

            MemoryStream content = new MemoryStream();
            // /OC /L1 BDC opens the layer through the /L1 entry of the page's /Properties, which
            // points to object 5. The cm maps the image's unit square to 100 x 100 points at
            // 100,500. The inline dictionary uses the abbreviated keys, and ID is followed by one
            // space before the binary data.
            content.Write(Encoding.ASCII.GetBytes("/OC /L1 BDC\nq 100 0 0 100 100 500 cm\nBI /W 4 /H 4 /BPC 8 /CS /RGB /F /Fl ID "));
            content.Write(packed.ToArray());
            // The layer text lies between BDC and EMC. The Secret text comes after EMC, so it is
            // outside the layer.
            content.Write(Encoding.ASCII.GetBytes("\nEI Q\nBT /F1 12 Tf 72 700 Td (Layer text) Tj ET\nEMC\nBT /F1 12 Tf 72 650 Td (Secret text) Tj ET\n"));
            // Array index i becomes object i + 1. The null at index 3 is object 4, the content
            // stream, which is written as bytes below because it holds binary data that cannot be
            // put in an ASCII string.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R /OCProperties << /OCGs [5 0 R] /D << /ON [5 0 R] >> >> >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 6 0 R >> /Properties << /L1 5 0 R >> >> >>",
                null,
                "<< /Type /OCG /Name (Layer1) >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            MemoryStream pdf = new MemoryStream();
            pdf.Write(Encoding.ASCII.GetBytes("%PDF-1.5\n"));
            List<long> offsets = new List<long>();
            for (int i = 0; i < objects.Length; i++)
            {
                // Each object's byte offset is recorded before its header is written, so the xref
                // entry points at the "n 0 obj" line.
                offsets.Add(pdf.Position);
                pdf.Write(Encoding.ASCII.GetBytes((i + 1) + " 0 obj\n"));
                if (objects[i] == null)
                {
                    // /Length is the exact byte count of the content, because the compressed image
                    // data is raw bytes that a reader must skip by length.
                    pdf.Write(Encoding.ASCII.GetBytes("<< /Length " + content.Length + " >>\nstream\n"));
                    pdf.Write(content.ToArray());
                    pdf.Write(Encoding.ASCII.GetBytes("\nendstream"));
                }
                else
                {
                    pdf.Write(Encoding.ASCII.GetBytes(objects[i]));
                }

                pdf.Write(Encoding.ASCII.GetBytes("\nendobj\n"));
            }

            long xref = pdf.Position;
            // The subsection covers objects 0 to 6: the free head entry plus the six objects. Each
            // entry is exactly 20 bytes, counting the space before the line feed.
            StringBuilder tail = new StringBuilder("xref\n0 7\n0000000000 65535 f \n");
            // D10 pads each offset to the ten digits the fixed-width entry requires. For example,
            // offset 9 becomes 0000000009.
            offsets.ForEach(o => tail.Append(o.ToString("D10") + " 00000 n \n"));
            // startxref gives the byte offset of the "xref" keyword. That offset was taken before
            // the table was written.
            tail.Append("trailer\n<< /Size 7 /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            pdf.Write(Encoding.ASCII.GetBytes(tail.ToString()));
            // The stream is rewound so the constructor reads from the header.
            pdf.Position = 0;
            return new PdfFixedDocument(pdf);
        }

        private static PdfFixedDocument SaveAndLoad(PdfFixedDocument document)
        {
            // The stream is left open and is handed to the loaded document as its source.
            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            stream.Position = 0;
            return new PdfFixedDocument(stream);
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time with the path of this source file. The data
        /// file is therefore found beside the test sources whatever the working directory is. The
        /// tests expect its second page to hold the text "Second page".
        /// </summary>
        private static string QpdfFile([System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "Data", "load", "qpdf-objstm.pdf");
        }

        private static string SaveAndRun(PdfFixedDocument document, string tool, string arguments)
        {
            // The "N" format gives 32 hex digits without hyphens, so parallel runs do not share a
            // file name.
            string path = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N") + ".pdf");
            document.Save(path);
            // Every {0} in the arguments becomes the saved file's path. Only the tool's standard
            // output is returned.
            string output = Run(tool, arguments.Replace("{0}", path));
            File.Delete(path);
            return output;
        }

        private static string Run(string tool, string arguments)
        {
            // Only standard output is redirected. Standard error and the exit code are not looked
            // at.
            ProcessStartInfo info = new ProcessStartInfo(tool, arguments) { RedirectStandardOutput = true };
            using Process process = Process.Start(info);
            // Output is read to the end before WaitForExit. A child process that fills the pipe
            // buffer would block forever if the parent waited first.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        // Renders the page at 72 dpi (one pixel a point) and gives the colour at each point as "r,g,b".
        private static string[] Colours(PdfFixedDocument document, params int[] xy)
        {
            // pdftoppm with -singlefile writes just the first page to prefix.ppm, without a
            // page-number suffix, and this is the file read below.
            string prefix = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
            SaveAndRun(document, "pdftoppm", "-r 72 -singlefile {0} " + prefix);
            byte[] ppm = File.ReadAllBytes(prefix + ".ppm");
            File.Delete(prefix + ".ppm");
            // The pixel data is taken from the end of the file, which skips the PPM header
            // whatever its length. This only fits a 612 x 792 point page at 72 dpi: 612 × 792 × 3
            // = 1,454,112 bytes.
            int start = ppm.Length - 612 * 792 * 3;
            // Arguments come in x,y pairs. Rows are counted from the top and each pixel is three
            // bytes. For example, the pair 120,325 reads from start + (325 × 612 + 120) × 3 =
            // start + 597,060, and gives a string such as "0,0,255".
            return Enumerable.Range(0, xy.Length / 2).Select(i => string.Join(",", ppm.Skip(start + (xy[2 * i + 1] * 612 + xy[2 * i]) * 3).Take(3))).ToArray();
        }

        [Fact]
        public void TextComesBackInOrderWithPositionsWordsAndSearchHits()
        {
            PdfContentExtractor extractor = new PdfContentExtractor(MakeLoadedPage().Pages[0]);

            string text = extractor.ExtractText();
            // ExtractText is expected to keep drawing order, so the line drawn at y 72 comes
            // before the one at y 100.
            Assert.True(text.IndexOf("First line of text") < text.IndexOf("Secret number 4711"));

            PdfTextFragmentCollection fragments = extractor.ExtractTextFragments();
            Assert.Equal("First line of text", fragments[0].Text);
            // The xUnit precision argument rounds both values to one decimal, so the first corner
            // of the first fragment must round to 72.0.
            Assert.Equal(72, fragments[0].FragmentCorners[0].X, 1);

            Assert.Contains(extractor.ExtractWords(), w => w.Text == "4711");

            // The default search ignores case, so "secret number" finds "Secret number" once. With
            // CaseSensitiveSearch it finds nothing.
            Assert.Single(extractor.SearchText("secret number"));
            Assert.Empty(extractor.SearchText("secret number", PdfTextSearchOptions.CaseSensitiveSearch));
            // Only "4711" has four digits in a row, so the regular expression gives exactly one
            // hit.
            Assert.Single(extractor.SearchText(@"\d{4}", PdfTextSearchOptions.RegExSearch));
        }

        [Fact]
        public void TextOfAFileFromAnotherProducerComesBack()
        {
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(QpdfFile())));

            // Index 1 is the second page, which must give exactly one fragment.
            PdfTextFragment fragment = Assert.Single(new PdfContentExtractor(document.Pages[1]).ExtractTextFragments());
            Assert.Equal("Second page", fragment.Text);
        }

        // A one-page file with the given content stream and Helvetica as /F1 with the given /Encoding.
        private static PdfFixedDocument RawTextPage(string content, string encoding)
        {
            // /Length counts characters, which equals bytes because LoadObjects writes one byte
            // per character. The encoding text is placed as is, so it can be a name or a whole
            // dictionary.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding " + encoding + " >>",
            };
            return LoadObjects(objects);
        }

        // A file written from the given objects, numbered from 1, with the first as the catalog;
        // each character stands for one byte.
        private static PdfFixedDocument LoadObjects(string[] objects)
        {
            // Offsets are taken from the StringBuilder length. This is valid only because the
            // Latin1 encoding below turns every character from 0 to 255 into exactly one byte.
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            // The count is the objects plus the free entry 0, and /Size in the trailer uses the
            // same number.
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10") + " 00000 n \n"));
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return new PdfFixedDocument(new MemoryStream(Encoding.Latin1.GetBytes(pdf.ToString())));
        }

        [Fact]
        public void TextAndVisualObjectsComeBackPastAnUnbalancedRestore()
        {
            // The content opens with Q and no q before it. The extractor is expected to carry on
            // past this and still find the text after it.
            PdfContentExtractor extractor = new PdfContentExtractor(RawTextPage("Q BT /F1 12 Tf 72 700 Td (First line) Tj ET", "/WinAnsiEncoding").Pages[0]);

            Assert.Contains("First line", extractor.ExtractText());
            Assert.Contains(extractor.ExtractVisualObjects(false), o => o is PdfTextVisualObject);
            // The page draws no image, so the image list must be empty even though the stream
            // starts with a stray restore.
            Assert.Empty(extractor.ExtractImages(false));
        }

        [Fact]
        public void TextAfterHorizontallyScaledTextStartsWhereItIsDrawn()
        {
            // At 50% scaling A (667 units) takes 3.335 and the 1000 adjustment 5 points.
            PdfFixedDocument document = RawTextPage("BT /F1 10 Tf 50 Tz 72 700 Td (A) Tj [(A) -1000] TJ (B) Tj ET", "/WinAnsiEncoding");

            PdfTextFragmentCollection fragments = new PdfContentExtractor(document.Pages[0]).ExtractTextFragments();
            // Tz 50 halves each advance, and font size 10 turns 667/1000 em into 6.67, so each A
            // advances 3.335. The second A starts at 72 + 3.335 = 75.335. After it the pen is at
            // 78.67, and the -1000 in TJ moves it 1000/1000 × 10 × 0.5 = 5 more, which places B at
            // 83.67.
            Assert.Equal(new[] { 72, 75.335, 83.67 }, Enumerable.Range(0, 3).Select(i => Math.Round(fragments[i].FragmentCorners[0].X, 3)));
        }

        [Fact]
        public void TextOfAFontWithMacExpertBaseEncodingAndDifferencesComesBack()
        {
            // The Differences array maps code 70, the byte for F, to glyph G, so the string Fab is
            // expected to read as Gab.
            PdfFixedDocument document = RawTextPage("BT /F1 12 Tf 72 700 Td (Fab) Tj ET", "<< /BaseEncoding /MacExpertEncoding /Differences [70 /G] >>");

            Assert.Contains("Gab", new PdfContentExtractor(document.Pages[0]).ExtractText());
        }

        [Fact]
        public void TextOfAPageLoadedWithoutPageGraphicsComesBack()
        {
            // Without page graphics the page keeps its single content stream.
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(QpdfFile())), null, new PdfDocumentFeatures { EnablePageGraphics = false });

            // Index 1 is the second page of the file.
            Assert.Contains("Second page", new PdfContentExtractor(document.Pages[1]).ExtractText());
        }

        [Fact]
        public void VisualObjectsAndImagesComeBack()
        {
            PdfContentExtractor extractor = new PdfContentExtractor(MakeLoadedPage().Pages[0]);

            PdfVisualObjectCollection objects = extractor.ExtractVisualObjects(false);
            Assert.Contains(objects, o => o.Type == PdfVisualObjectType.Path);
            Assert.Contains(objects, o => o.Type == PdfVisualObjectType.Text);
            Assert.Contains(objects, o => o.Type == PdfVisualObjectType.Image);

            // The image was drawn once, so exactly one image is expected. Its width is in pixels,
            // not in the 100 points it was drawn across.
            PdfVisualImage image = Assert.Single(extractor.ExtractImages(true));
            Assert.Equal(2, image.Width);
            MemoryStream raw = new MemoryStream();
            image.Save(raw, PdfVisualImageSaveFormat.Raw);
            // The raw save must give back the six bytes the image was built from, unchanged.
            Assert.Equal(new byte[] { 255, 0, 0, 0, 0, 255 }, raw.ToArray());
            MemoryStream png = new MemoryStream();
            image.Save(png, PdfVisualImageSaveFormat.Png);
            // The first four bytes of the PNG signature are 0x89 followed by P, N and G.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.ToArray().Take(4).ToArray());
        }

        [Fact]
        public void InlineImageWhoseDataStartsWithALineFeedComesBackWhole()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfContentStream content = new PdfContentStream(document.Pages.Add().Graphics);
            content.WriteBytes(Encoding.ASCII.GetBytes("q 100 0 0 50 100 500 cm "));
            // The image is 2 x 1 in gray at 8 bits, so its data is exactly 2 bytes.
            content.BeginInlineImage();
            content.WriteBytes(Encoding.ASCII.GetBytes("/W 2 /H 1 /BPC 8 /CS /G "));
            content.BeginInlineImageData();
            // The first data byte is 10, a line feed, which could be taken for white space after
            // ID. The trailing space separates the data from EI and is not part of the image.
            content.WriteBytes(new byte[] { 10, 200, (byte)' ' });
            content.EndInlineImage();
            content.WriteBytes(Encoding.ASCII.GetBytes("Q "));

            PdfContentExtractor extractor = new PdfContentExtractor(SaveAndLoad(document).Pages[0]);
            // The same image is checked through the visual objects and through the image list,
            // since each path reads the inline data on its own.
            foreach (PdfVisualImage image in new[] { ((PdfImageVisualObject)Assert.Single(extractor.ExtractVisualObjects(true))).Image, Assert.Single(extractor.ExtractImages(true)) })
            {
                MemoryStream raw = new MemoryStream();
                image.Save(raw, PdfVisualImageSaveFormat.Raw);
                // Both bytes, including the leading line feed, must come back, and the separator
                // space must not.
                Assert.Equal(new byte[] { 10, 200 }, raw.ToArray());
            }
        }

        [Fact]
        public void RedactionRemovesOnlyTheTextUnderTheRectangle()
        {
            PdfFixedDocument document = MakeLoadedPage();
            PdfContentRedactor redactor = new PdfContentRedactor(document.Pages[0]);
            redactor.BeginRedaction();
            // The box spans y 88 to 104 from the top. It takes in the line drawn at y 100 but not
            // the one at y 72.
            redactor.RedactArea(new PdfVisualRectangle(60, 88, 300, 16));
            redactor.ApplyRedaction();

            // pdftotext reads the saved file, so the check covers what another reader sees, not
            // only the library's own view.
            string text = SaveAndRun(document, "pdftotext", "{0} -");
            Assert.DoesNotContain("4711", text);
            Assert.Contains("First line of text", text);
        }

        [Fact]
        public void RedactionOnAPageLoadedWithoutPageGraphicsRemovesTheTextUnderTheRectangle()
        {
            // Without page graphics the page keeps its single content stream.
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(QpdfFile())), null, new PdfDocumentFeatures { EnablePageGraphics = false });
            // RedactArea is called here without BeginRedaction and ApplyRedaction around it.
            new PdfContentRedactor(document.Pages[0]).RedactArea(new PdfVisualRectangle(30, 70, 58, 40));

            // -l 1 stops pdftotext after the first page, the only page redacted.
            string text = SaveAndRun(document, "pdftotext", "-l 1 {0} -");
            Assert.DoesNotContain("First", text);
            Assert.Contains("page", text);
        }

        [Fact]
        public void RedactionKeepsTheContentOfStreamsJoinedWithoutWhiteSpace()
        {
            // The first stream ends with the rectangle's fill operator and the second starts with a colour operand.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            PdfBrush black = new PdfBrush(new PdfRgbColor(0, 0, 0));
            page.Graphics.DrawString("Secret number 4711", font, black, 72, 100);
            new PdfContentStream(page.Graphics).WriteBytes(Encoding.ASCII.GetBytes("0 0 1 rg 72 300 100 50 re f"));
            // The tests expect Compress to end the content written so far, so the drawing that
            // follows goes into a further stream joined to it.
            page.Graphics.Compress();
            page.Graphics.DrawString("Kept", font, black, 72, 150);
            document = SaveAndLoad(document);
            new PdfContentRedactor(document.Pages[0]).RedactArea(new PdfVisualRectangle(60, 88, 300, 16));

            // The pixel at 120,325 must stay blue, so the fill operator at the join is still read
            // as an operator and not merged with the next stream's operand.
            Assert.Equal(new[] { "0,0,255" }, Colours(document, 120, 325));
        }

        [Fact]
        public void RedactionClearsOnlyThePixelsOfOneBitImagesUnderTheRectangle()
        {
            // A white 16 x 1 gray image and, below it, a 16 x 1 stencil mask, both one bit a pixel
            // and 10 points a pixel.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            foreach (bool mask in new[] { false, true })
            {
                // Two 0xFF bytes set all 16 one-bit pixels. In the gray image a set bit is white.
                PdfRawImage image = new PdfRawImage(new MemoryStream(new byte[] { 0xFF, 0xFF }));
                image.Width = 16;
                image.Height = 1;
                image.BitsPerComponent = 1;
                if (mask)
                {
                    // With /ImageMask the image is a stencil, so it gets no colour space.
                    image.CosDictionary["/ImageMask"] = Core.Cos.PdfCosBoolean.True;
                }
                else
                {
                    image.ColorSpace = new PdfGrayColorSpace();
                }
                // 160 points wide for 16 pixels makes each pixel 10 points. The gray row is at y
                // 100 and the mask row at y 120.
                page.Graphics.DrawImage(image, 0, mask ? 120 : 100, 160, 10);
            }
            document = SaveAndLoad(document);
            PdfContentRedactor redactor = new PdfContentRedactor(document.Pages[0]);
            redactor.BeginRedaction();
            // x 30 to 50 covers pixels 3 and 4, and y 95 to 135 spans both rows.
            // PdfContentRedactType.Image limits the redaction to images.
            redactor.RedactArea(new PdfVisualRectangle(30, 95, 20, 40), null, PdfContentRedactType.Image);
            redactor.ApplyRedaction();

            // Pixels 3 to 5 are cleared; pixel 2, in the same byte, keeps its white.
            Assert.Equal(new[] { "255,255,255", "0,0,0", "0,0,0", "255,255,255" }, Colours(document, 25, 105, 35, 105, 55, 105, 65, 105));
        }

        [Fact]
        public void TwoRedactionsInARowRemoveLoadedAndLaterDrawnTextUnderTheirBoxes()
        {
            PdfFixedDocument document = MakeLoadedPage();
            // This text is drawn after loading, so the page holds both parsed content and newly
            // drawn content.
            document.Pages[0].Graphics.DrawString("Drawn later 0815", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 72, 150);
            PdfContentRedactor redactor = new PdfContentRedactor(document.Pages[0]);
            // The second argument is the fill colour of the box left in place of the redacted
            // content.
            redactor.RedactArea(new PdfVisualRectangle(60, 88, 300, 16), new PdfRgbColor(0, 255, 0));
            redactor.RedactArea(new PdfVisualRectangle(60, 138, 300, 16), new PdfRgbColor(0, 0, 255));

            string text = SaveAndRun(document, "pdftotext", "{0} -");
            Assert.DoesNotContain("4711", text);
            Assert.DoesNotContain("0815", text);
            Assert.Contains("First line of text", text);
            // 200,96 lies inside the first box (y 88 to 104) and 200,146 inside the second (y 138
            // to 154). Each must show its own fill colour.
            Assert.Equal(new[] { "0,255,0", "0,0,255" }, Colours(document, 200, 96, 200, 146));
        }

        [Fact]
        public void RedactionKeepsACompressedInlineImageAndTheContentAfterIt()
        {
            PdfFixedDocument document = InlineImagePage();
            PdfContentRedactor redactor = new PdfContentRedactor(document.Pages[0]);
            redactor.BeginRedaction();
            // Measured from the top of the 792-point page, the Secret baseline at 650 is at 142,
            // inside 130 to 146. The layer text at 700 is at 92, outside the box.
            redactor.RedactArea(new PdfVisualRectangle(60, 130, 300, 16));
            redactor.ApplyRedaction();

            PdfContentExtractor extractor = new PdfContentExtractor(SaveAndLoad(document).Pages[0]);
            string text = extractor.ExtractText();
            Assert.Contains("Layer text", text);
            Assert.DoesNotContain("Secret", text);
            // The compressed inline image must survive whole, width 4, so its binary data was
            // stepped over and not taken for operators.
            Assert.Equal(4, Assert.Single(extractor.ExtractImages(false)).Width);
        }

        [Fact]
        public void RedactionInTextWithCharacterSpacingOrShownWithQuoteOperatorsLeavesTheTextAfterItInPlace()
        {
            // Character spacing follows each redacted glyph too. ' moves to the next line before
            // showing its string; " also sets word and character spacing, which stay in force for
            // the text after it.
            IEnumerable<string> Corners(PdfTextFragment fragment) => fragment.FragmentCorners.Select(p => Math.Round(p.X, 3) + "," + Math.Round(p.Y, 3));
            // Each tuple holds a content stream and the top of the box around "Secret ab". In the
            // first, the text at 700 lies at 92 from the top, inside 84 to 94. In the other two, '
            // moves down by TL 14 to 686, which is 106 from the top, inside 98 to 108.
            foreach ((string content, double bottom) in new[] { ("BT /F1 12 Tf 2 Tc 72 700 Td (Secret ab) Tj (After it) Tj ET", 84.0), ("BT /F1 12 Tf 14 TL 72 700 Td (Top) Tj (Secret ab) ' (After it) Tj ET", 98.0), ("BT /F1 12 Tf 14 TL 72 700 Td (Top) Tj 3 1 (Secret ab) \" (After it) Tj ET", 98.0) })
            {
                PdfFixedDocument document = RawTextPage(content, "/WinAnsiEncoding");
                // The last fragment is "After it". Its place before redaction is the reference for
                // the final check.
                PdfTextFragment before = new PdfContentExtractor(document.Pages[0]).ExtractTextFragments().Last();
                // The same text with the move and the spacing written out stands in the same place.
                string spelledOut = content.Replace("(Secret ab) '", "T* (Secret ab) Tj").Replace("3 1 (Secret ab) \"", "3 Tw 1 Tc T* (Secret ab) Tj");
                PdfTextFragment expected = new PdfContentExtractor(RawTextPage(spelledOut, "/WinAnsiEncoding").Pages[0]).ExtractTextFragments().Last();
                // This first confirms that ' and " are read with the same effect as their
                // written-out form.
                Assert.Equal(Corners(expected), Corners(before));
                PdfContentRedactor redactor = new PdfContentRedactor(document.Pages[0]);
                redactor.BeginRedaction();
                // The box covers only part of "Secret ab", at its left.
                redactor.RedactArea(new PdfVisualRectangle(70, bottom, 30, 10));
                redactor.ApplyRedaction();

                PdfTextFragmentCollection fragments = new PdfContentExtractor(SaveAndLoad(document).Pages[0]).ExtractTextFragments();
                Assert.DoesNotContain(fragments, f => f.Text.Contains("Secret"));
                PdfTextFragment after = fragments.Last();
                Assert.Equal(before.Text, after.Text);
                // The removed glyphs' advances, including Tc and the Tw on the space, must still
                // be applied, or "After it" would shift left.
                Assert.Equal(Corners(before), Corners(after));
            }
        }

        [Fact]
        public void RedactionInAFormWhoseContentHasAPredictorLeavesTheRestOfTheFormReadable()
        {
            // The form's content is Flate-compressed behind a PNG predictor: one row, filter byte 0.
            string form = "BT /F1 12 Tf 72 700 Td (Secret text) Tj ET BT /F1 12 Tf 72 650 Td (Kept text) Tj ET";
            MemoryStream packed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                // With a PNG predictor each row starts with a filter-type byte. "\0" selects no
                // filtering, so the row is the text itself.
                zlib.Write(Encoding.ASCII.GetBytes("\0" + form));
            }
            // Latin1 maps every byte from 0 to 255 to one character, so the compressed data passes
            // through the string unchanged and data.Length is its byte count.
            string data = Encoding.Latin1.GetString(packed.ToArray());
            // /Columns equals the text length, so all of the content is one row. The page content
            // "/Fm1 Do" is 7 bytes, which matches /Length 7.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /XObject << /Fm1 5 0 R >> >> >>",
                "<< /Length 7 >>\nstream\n/Fm1 Do\nendstream",
                "<< /Type /XObject /Subtype /Form /BBox [0 0 612 792] /Resources << /Font << /F1 6 0 R >> >> /Filter /FlateDecode /DecodeParms << /Predictor 12 /Columns " + form.Length + " >> /Length " + data.Length + " >>\nstream\n" + data + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            PdfFixedDocument document = LoadObjects(objects);
            PdfContentRedactor redactor = new PdfContentRedactor(document.Pages[0]);
            redactor.BeginRedaction();
            // From the top, Secret at 700 sits at 92, inside 80 to 96. Kept at 650 sits at 142,
            // outside.
            redactor.RedactArea(new PdfVisualRectangle(60, 80, 300, 16));
            redactor.ApplyRedaction();

            string text = new PdfContentExtractor(SaveAndLoad(document).Pages[0]).ExtractText();
            Assert.Contains("Kept text", text);
            // The rest of the form must still decode after it is written back, which means the
            // predictor row structure was handled when the form was rewritten.
            Assert.DoesNotContain("Secret", text);
        }

        [Fact]
        public void GrayTransformLeavesNoRgbColour()
        {
            PdfFixedDocument document = MakeLoadedPage();
            // The transform runs on the parsed page of the reloaded document.
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToGrayTransform());

            PdfContentExtractor extractor = new PdfContentExtractor(document.Pages[0]);
            // The helper reports whether any rg or RG operator is left on the page.
            PdfContentStreamOperatorTypes(extractor, out bool rgb);
            Assert.False(rgb);
            // Text must still be drawn after the conversion.
            Assert.Contains("First line of text", SaveAndRun(document, "pdftotext", "{0} -"));
        }

        [Fact]
        public void GrayTransformKeepsMarkedContentTagsThatNeedEscaping()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfBrush black = new PdfBrush(new PdfRgbColor(0, 0, 0));
            // The tag contains a space, which a PDF name can only hold in escaped form, as #20.
            page.Graphics.BeginMarkedContent("/My Span");
            page.Graphics.DrawString("Tagged text", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), black, 72, 72);
            page.Graphics.EndMarkedContent();
            page.Graphics.BeginMarkedContent("/My Span", new Core.Cos.PdfCosDictionary());
            page.Graphics.DrawString("More text", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), black, 72, 100);
            page.Graphics.EndMarkedContent();
            PdfContentStream content = new PdfContentStream(page.Graphics);
            // These two calls add a marked-content point, without and with a property list. All
            // four marked-content operators therefore carry the same tag.
            content.DefineMarkedContentPoint(new Core.Cos.PdfCosName("/My Span"));
            content.DefineMarkedContentPointWithPropertyList(new Core.Cos.PdfCosName("/My Span"), new Core.Cos.PdfCosDictionary());
            document = SaveAndLoad(document);
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToGrayTransform());

            // The page is saved and reloaded after the transform, so the tags are read back from
            // rewritten content.
            var operators = new PdfContentExtractor(SaveAndLoad(document).Pages[0]).ExtractContentStreamOperators();
            // Each operator kind must appear exactly once, with the space restored in its tag.
            Assert.Equal("/My Span", Assert.Single(operators.OfType<Graphics.Operators.PdfBeginMarkedContentOperator>()).Tag.Value);
            Assert.Equal("/My Span", Assert.Single(operators.OfType<Graphics.Operators.PdfBeginMarkedContentPropertyListOperator>()).Tag.Value);
            Assert.Equal("/My Span", Assert.Single(operators.OfType<Graphics.Operators.PdfDefineMarkedContentOperator>()).Tag.Value);
            Assert.Equal("/My Span", Assert.Single(operators.OfType<Graphics.Operators.PdfDefineMarkedContentPropertyListOperator>()).Tag.Value);
        }

        [Fact]
        public void GrayTransformConvertsACompressedInlineImage()
        {
            PdfFixedDocument document = InlineImagePage();
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToGrayTransform());

            PdfContentExtractor extractor = new PdfContentExtractor(SaveAndLoad(document).Pages[0]);
            PdfVisualImage image = Assert.Single(extractor.ExtractImages(true));
            // The transform is expected to turn the inline image's RGB data into gray.
            Assert.Equal(PdfColorSpaceType.Gray, image.ColorSpace.Type);
            MemoryStream raw = new MemoryStream();
            image.Save(raw, PdfVisualImageSaveFormat.Raw);
            // There are sixteen bytes, one gray byte for each pixel of the 4 x 4 image. The test
            // expects each red pixel to become 54.
            Assert.Equal(Enumerable.Repeat((byte)54, 16), raw.ToArray());
            // The text after the inline image must still be present, so the transform stepped over
            // the compressed data.
            Assert.Contains("Secret text", extractor.ExtractText());
        }

        [Fact]
        public void OptionalContentGroupWithACompressedInlineImageKeepsTheContentAfterIt()
        {
            // The optional content group is extracted by its /Name, not by the resource key /L1.
            PdfPageOptionalContent layer = new PdfContentExtractor(InlineImagePage().Pages[0]).ExtractOptionalContentGroup("Layer1");
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // The layer is drawn as a form across the whole new page.
            page.Graphics.DrawFormXObject(layer, 0, 0, page.Width, page.Height);

            string text = new PdfContentExtractor(SaveAndLoad(document).Pages[0]).ExtractText();
            Assert.Contains("Layer text", text);
            // Secret text lies outside BDC/EMC, so it must not be carried into the layer.
            Assert.DoesNotContain("Secret", text);
        }

        [Fact]
        public void OptionalContentGroupOpenedInsideMovedTextKeepsItsPlace()
        {
            // The layer starts inside a text object drawn under a cm; the file has no xref, so it is rebuilt.
            string content = "q 1 0 0 1 0 -300 cm BT /F1 12 Tf 72 700 Td /OC /L1 BDC (Layer text) Tj EMC ET Q";
            string file = "%PDF-1.5\n1 0 obj << /Type /Catalog /Pages 2 0 R /OCProperties << /OCGs [5 0 R] /D << /ON [5 0 R] >> >> >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n" +
                "3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 6 0 R >> /Properties << /L1 5 0 R >> >> >> endobj\n" +
                "4 0 obj << /Length " + content.Length + " >> stream\n" + content + "\nendstream endobj\n" +
                "5 0 obj << /Type /OCG /Name (Layer1) >> endobj\n6 0 obj << /Type /Font /Subtype /Type1 /BaseFont /Helvetica >> endobj\n" +
                "trailer << /Root 1 0 R /Size 7 >>\n%%EOF\n";
            PdfFixedDocument source = new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(file)));
            PdfPageOptionalContent layer = new PdfContentExtractor(source.Pages[0]).ExtractOptionalContentGroup("Layer1");
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawFormXObject(layer, 0, 0, page.Width, page.Height);

            PdfTextFragment fragment = Assert.Single(new PdfContentExtractor(SaveAndLoad(document).Pages[0]).ExtractTextFragments());
            PdfTextFragment original = Assert.Single(new PdfContentExtractor(source.Pages[0]).ExtractTextFragments());
            // The layer text must land at the same height, to one decimal, as on the source page.
            Assert.Equal(original.FragmentCorners[0].Y, fragment.FragmentCorners[0].Y, 1);
        }

        [Fact]
        public void TransformsKeepSoftMasksLeaveImagesNotAt8BitsAndTiffSavesAreReadable()
        {
            foreach (PdfPageTransform transform in new PdfPageTransform[] { new PdfConvertToGrayTransform(), new PdfConvertToCmykTransform() })
            {
                PdfFixedDocument document = new PdfFixedDocument();
                // At 4 bits the nibbles read F,0,0 and 0,0,F, which are a red and a blue pixel of
                // the 2 x 1 RGB row.
                PdfRawImage image = new PdfRawImage(new MemoryStream(new byte[] { 0xF0, 0x00, 0x0F, 0x00 }));
                image.Width = 2;
                image.Height = 1;
                image.BitsPerComponent = 4;
                image.ColorSpace = new PdfRgbColorSpace();
                // Drawn 200 points wide, each pixel spans 100 points: red covers x 100 to 200 and
                // blue covers 200 to 300.
                document.Pages.Add().Graphics.DrawImage(image, 100, 100, 200, 100);
                // A black 8-bit image under a soft mask that hides it.
                PdfRawImage hidden = new PdfRawImage(new MemoryStream(new byte[3])) { Width = 1, Height = 1, BitsPerComponent = 8, ColorSpace = new PdfRgbColorSpace() };
                // A single 0 in the soft mask gives zero opacity, so the black pixel is not
                // visible at all.
                hidden.Mask = new PdfSoftMask(new PdfRawImage(new MemoryStream(new byte[1])) { Width = 1, Height = 1, BitsPerComponent = 8, ColorSpace = new PdfGrayColorSpace() });
                document.Pages[0].Graphics.DrawImage(hidden, 100, 300, 100, 100);
                new PdfPageTransformer(document.Pages[0]).ApplyTransform(transform);
                // 150,150 and 250,150 must keep the 4-bit colours untouched. 150,350 must stay
                // white, which shows the transform kept the soft mask on the hidden image.
                Assert.Equal(new[] { "255,0,0", "0,0,255", "255,255,255" }, Colours(document, 150, 150, 250, 150, 150, 350));
            }

            // A 1-bit image (CCITT data) and an 8-bit one (LZW) each save as a readable TIFF.
            string MeanOfTiff(PdfRawImage image, PdfVisualImageSaveFormat format)
            {
                PdfFixedDocument source = new PdfFixedDocument();
                source.Pages.Add().Graphics.DrawImage(image, 100, 100, 80, 80);
                PdfVisualImage visual = Assert.Single(new PdfContentExtractor(source.Pages[0]).ExtractImages(true));
                string tiff = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N") + ".tif");
                using (FileStream file = File.Create(tiff))
                {
                    visual.Save(file, format);
                }
                // ImageMagick prints the mean of all samples scaled to 0 to 1, so a file it cannot
                // read yields no number.
                string mean = Run("convert", tiff + " -format %[fx:mean] info:");
                File.Delete(tiff);
                return mean;
            }
            // Bytes 0xAA and 0x55 alternate bit patterns row by row, so half of the 64 pixels are
            // set and the mean is 0.5.
            PdfRawImage checks = new PdfRawImage(new MemoryStream(new byte[] { 0xAA, 0x55, 0xAA, 0x55, 0xAA, 0x55, 0xAA, 0x55 })) { Width = 8, Height = 8, BitsPerComponent = 1, ColorSpace = new PdfGrayColorSpace() };
            Assert.Equal("0.5", MeanOfTiff(checks, PdfVisualImageSaveFormat.TiffZipCompressed));
            // One black and one white 8-bit pixel also give a mean of 0.5.
            PdfRawImage halves = new PdfRawImage(new MemoryStream(new byte[] { 0, 255 })) { Width = 2, Height = 1, BitsPerComponent = 8, ColorSpace = new PdfGrayColorSpace() };
            Assert.Equal("0.5", MeanOfTiff(halves, PdfVisualImageSaveFormat.TiffLzwCompressed));
        }

        [Fact]
        public void TransformsLeaveAPatternFillPainted()
        {
            foreach (PdfPageTransform transform in new PdfPageTransform[] { new PdfConvertToGrayTransform(), new PdfConvertToCmykTransform() })
            {
                PdfFixedDocument document = new PdfFixedDocument();
                PdfColoredTilingPattern tile = new PdfColoredTilingPattern(10, 10);
                // The 10 x 10 tile is filled entirely with 0,160,0.
                tile.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(0, 160, 0)), 0, 0, 10, 10);
                document.Pages.Add().Graphics.DrawRectangle(new PdfPatternBrush(new PdfPatternColor(new PdfPatternColorSpace(tile))), 100, 100, 100, 100);
                new PdfPageTransformer(document.Pages[0]).ApplyTransform(transform);
                // After either transform, the pattern fill must still show its original green at
                // the centre of the square.
                Assert.Equal(new[] { "0,160,0" }, Colours(document, 150, 150));
            }
        }

        private static void PdfContentStreamOperatorTypes(PdfContentExtractor extractor, out bool rgb)
        {
            // Only the two RGB colour-setting operators are counted. An RGB image or a colour
            // space set by name would not set the flag.
            rgb = extractor.ExtractContentStreamOperators().Any(o => o.Type == Graphics.Operators.PdfContentStreamOperatorType.SetRgbFill || o.Type == Graphics.Operators.PdfContentStreamOperatorType.SetRgbStroke);
        }

        [Fact]
        public void ReplacingAnImageSwapsIt()
        {
            PdfFixedDocument document = MakeLoadedPage();
            PdfRawImage gray = new PdfRawImage(new MemoryStream(new byte[] { 128 }));
            gray.Width = 1;
            gray.Height = 1;
            gray.BitsPerComponent = 8;
            gray.ColorSpace = new PdfGrayColorSpace();
            PdfReplaceImageTransform transform = new PdfReplaceImageTransform();
            // The handler replaces every image it is offered. The page has one image, and it is
            // swapped for a 1 x 1 gray one with the given resource name.
            transform.ReplaceImage += (sender, e) => { e.Replace = true; e.NewImage = gray; e.NewImageID = new Core.Cos.PdfCosName("/Replaced"); };
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(transform);

            // This is read from the page in memory, without a save and reload.
            PdfVisualImage image = Assert.Single(new PdfContentExtractor(document.Pages[0]).ExtractImages(true));
            Assert.Equal(1, image.Width);
            Assert.Equal("/Replaced", image.ImageID);
        }

        [Fact]
        public void BatesNumbersAreStampedOnEveryPageInOrder()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.Pages.Add();
            // StartNumber 7 with four digits and the prefix gives ACME-0007 on the first page and
            // ACME-0008 on the next.
            PdfBatesNumberProvider provider = new PdfBatesNumberProvider { StartNumber = 7, NumberOfDigits = 4, Prefix = "ACME-" };
            PdfBatesNumber.WriteBatesNumber(document, provider, new PdfBatesNumberAppearance());

            Assert.Equal("ACME-0007", PdfBatesNumber.ReadBatesNumber(document.Pages[0]));
            Assert.Equal("ACME-0008", PdfBatesNumber.ReadBatesNumber(document.Pages[1]));
            string text = SaveAndRun(document, "pdftotext", "{0} -");
            // pdftotext writes pages in order, so the first number must come before the second in
            // its output.
            Assert.True(text.IndexOf("ACME-0007") >= 0 && text.IndexOf("ACME-0007") < text.IndexOf("ACME-0008"));
        }

        [Fact]
        public void BatesNumberSettingsAreSavedAsXmlThatParses()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            // The & in the prefix has to be escaped when written as XML, or LoadXml below would
            // throw.
            PdfBatesNumber.WriteBatesNumber(document, new PdfBatesNumberProvider { Prefix = "Smith & Co-" }, new PdfBatesNumberAppearance());

            // The settings are read from the reloaded page's /PieceInfo, so they must be written
            // into the saved file and not only kept in memory.
            Core.Cos.PdfCosDictionary pieceInfo = (Core.Cos.PdfCosDictionary)SaveAndLoad(document).Pages[0].CosDictionary["/PieceInfo"];
            Core.Cos.PdfCosString settings = (Core.Cos.PdfCosString)((Core.Cos.PdfCosDictionary)pieceInfo["/MIVOZA.PDF:BatesNumber"])["/DocSettings"];
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.LoadXml(settings.Value);
            Assert.Equal("Smith & Co-", xml.DocumentElement.GetAttribute("prefix"));
        }

        [Fact]
        public void BatesNumberIsReadFromAndRemovedFromAPageWithOneContentStream()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfBatesNumber.WriteBatesNumber(document, new PdfBatesNumberProvider { Prefix = "ACME-" }, new PdfBatesNumberAppearance());

            // qpdf joins the content streams into one, and a page loaded without page graphics keeps it so.
            string path = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N") + ".pdf");
            // --coalesce-contents writes the joined copy to the second path, which is read back
            // below.
            SaveAndRun(document, "qpdf", "--coalesce-contents {0} " + path);
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(path)), null, new PdfDocumentFeatures());
            File.Delete(path);
            // With no StartNumber or NumberOfDigits set, the provider is expected to give
            // ACME-000001.
            Assert.Equal("ACME-000001", PdfBatesNumber.ReadBatesNumber(loaded.Pages[0]));
            PdfBatesNumber.RemoveBatesNumber(loaded.Pages[0]);
            Assert.DoesNotContain("ACME", SaveAndRun(loaded, "pdftotext", "{0} -"));
        }

        [Fact]
        public void BatesNumberWrittenOnALoadedPageIsRemovedAndLaterDrawingKeepsItsColour()
        {
            PdfFixedDocument document = MakeLoadedPage();
            PdfBatesNumber.WriteBatesNumber(document, new PdfBatesNumberProvider { Prefix = "ACME-" }, new PdfBatesNumberAppearance());
            // The number is written to a parsed page and then removed from that same page.
            PdfBatesNumber.RemoveBatesNumber(document.Pages[0]);
            // This rectangle is drawn after the removal. If the stamp's graphics state were left
            // in force, it would paint in another colour.
            document.Pages[0].Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(0, 0, 255)), 72, 400, 50, 50);

            // With no stamp left, ReadBatesNumber is expected to return an empty string rather
            // than null.
            Assert.Equal("", PdfBatesNumber.ReadBatesNumber(document.Pages[0]));
            Assert.DoesNotContain("ACME", SaveAndRun(document, "pdftotext", "{0} -"));
            // 100,425 lies inside the rectangle drawn at 72,400, 50 x 50, so it must read pure
            // blue.
            Assert.Equal("0,0,255", Colours(document, 100, 425)[0]);
        }
    }
}
