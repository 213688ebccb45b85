/*
 * Exercises the library's text output from end to end and checks the saved files with external
 * poppler tools and qpdf. Most tests call SavePage, which builds a one-page document, lets a
 * callback draw on it and saves it to a uniquely named temporary file. Text, Fonts and DarkPixels
 * then inspect that file through Run or their own process. Every created path is recorded in files
 * so that Dispose deletes it; xUnit makes a new instance per test, so each list belongs to one
 * test. The pdffonts patterns follow its columns: name, type, encoding, then the emb, sub and uni
 * flags.
 */
using System.Diagnostics;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Standards;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    /// <summary>
    /// Text and fonts: each kind of font drawn on a page, read back with poppler-utils
    /// (pdftotext, pdffonts). Fonts come from Debian's fonts-dejavu-core and fonts-urw-base35.
    /// </summary>
    public class TextTests : IDisposable
    {
        /// <summary>
        /// These are absolute system paths, so a missing package makes File.OpenRead throw and the
        /// test fails rather than being skipped.
        /// </summary>
        const string DejaVu = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        const string DejaVuSerif = "/usr/share/fonts/truetype/dejavu/DejaVuSerif.ttf";
        /// <summary>
        /// This path has no extension; the Type 1 test appends ".afm" for the metrics and ".t1" for
        /// the font program.
        /// </summary>
        const string UrwSans = "/usr/share/fonts/type1/urw-base35/NimbusSans-Regular";

        /// <summary>
        /// Runs a tool and returns only its standard output. The exit code is not looked at, so a
        /// failing tool shows up as a missing match in the caller's assertion.
        /// </summary>
        static string Run(string tool, string args)
        {
            // Standard error is redirected too, which keeps tool messages out of the test output.
            var psi = new ProcessStartInfo(tool, args) { RedirectStandardOutput = true, RedirectStandardError = true };
            using var p = Process.Start(psi);
            // Standard output is read to the end before WaitForExit, so the child cannot stall on
            // a full output pipe while the test waits for it.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>
        /// Temporary PDF paths created by this test instance, deleted in Dispose.
        /// </summary>
        readonly List<string> files = new List<string>();

        public void Dispose()
        {
            // File.Delete does not throw for a path that no longer exists, so entries whose file
            // was never created are harmless.
            foreach (string file in files)
                File.Delete(file);
        }

        /// <summary>
        /// Builds a fresh document with one page, hands the page to draw, and saves the result to a
        /// new temporary file whose path it returns.
        /// </summary>
        string SavePage(Action<PdfPage> draw)
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            draw(page);
            // The "N" format gives 32 hex digits without hyphens, so tests running in parallel
            // never share a file name.
            string path = Path.Combine(Path.GetTempPath(), "text-" + Guid.NewGuid().ToString("N") + ".pdf");
            // The path is recorded before the file is created, so Dispose still removes it when
            // Save throws partway through.
            files.Add(path);
            using (var file = File.Create(path))
                document.Save(file);
            return path;
        }

        /// <summary>
        /// The -layout option keeps words of one printed line together on one output line, and the
        /// trailing "-" sends the text to standard output. The quotes keep paths with spaces as one
        /// argument.
        /// </summary>
        static string Text(string pdf) => Run("pdftotext", "-layout \"" + pdf + "\" -");

        /// <summary>
        /// Returns pdffonts' table with one row per font object, which the tests match by regex.
        /// </summary>
        static string Fonts(string pdf) => Run("pdffonts", "\"" + pdf + "\"");

        /// <summary>
        /// Renders the page in gray with pdftoppm and counts its dark pixels; fails on the errors
        /// poppler reports (a font program it cannot load, for one).
        /// </summary>
        static int DarkPixels(string pdf)
        {
            // At 36 dpi a page is rendered at half a pixel per point, and -gray writes an 8-bit
            // PGM to standard output because no output root is given.
            var psi = new ProcessStartInfo("pdftoppm", "-r 36 -gray \"" + pdf + "\"") { RedirectStandardOutput = true, RedirectStandardError = true };
            using var p = Process.Start(psi);
            var image = new MemoryStream();
            // Standard error is read asynchronously while standard output is copied synchronously,
            // so neither pipe can fill up and block the other.
            var errors = p.StandardError.ReadToEndAsync();
            p.StandardOutput.BaseStream.CopyTo(image);
            p.WaitForExit();
            // Any message from pdftoppm fails the test, even when an image was still produced.
            Assert.Equal("", errors.Result);
            byte[] pgm = image.ToArray();
            int start = 0;
            // Skips the PGM header, which the loop takes as three newline-terminated lines (magic,
            // size, maximum value). Because start++ runs after each test, start ends one past the
            // third newline, at the first pixel byte.
            for (int lines = 0; lines < 3; start++)
                if (pgm[start] == '\n') lines++;
            // Counts pixels darker than mid gray, where 0 is black, so an empty or unrendered page
            // gives 0.
            return pgm.Skip(start).Count(b => b < 128);
        }

        [Fact]
        public void StandardFontIsMeasuredWithItsMetricsAndDrawn()
        {
            // A standard font is not embedded. Its widths come from built-in metrics, which is
            // what the measurement checks.
            var font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);

            // Helvetica widths of H e l l o: 722 556 222 222 556.
            Assert.Equal(27.336, PdfTextEngine.MeasureString("Hello", font).Width, 3);
            // Ascent and descent stay in 1000-unit glyph space and are not scaled by the font size
            // of 12.
            Assert.Equal(718, font.Metrics.Ascent);
            Assert.Equal(-207, font.Metrics.Descent);

            string pdf = SavePage(page => page.Graphics.DrawString("Hello standard font", font, new PdfBrush(PdfRgbColor.Black), 50, 50));

            Assert.Contains("Hello standard font", Text(pdf));
            // The final "no" is the emb column: the Helvetica row must not be embedded.
            Assert.Matches(@"Helvetica\s+Type 1\s+\S+\s+no", Fonts(pdf));
        }

        [Fact]
        public void UnderlinedTextDrawnWithOnlyAPenIsDrawn()
        {
            var font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 24) { Underline = true };
            // The pen is given and the brush is null, so the glyphs are only stroked. The two
            // calls cover drawing at a point and drawing with a wrap width.
            var appearance = new PdfStringAppearanceOptions(font, new PdfPen(PdfRgbColor.Black, 0.5), null);

            string pdf = SavePage(page =>
            {
                page.Graphics.DrawString("Outlined", appearance, new PdfStringLayoutOptions { X = 50, Y = 50 });
                page.Graphics.DrawString("Wrapped", appearance, new PdfStringLayoutOptions { X = 50, Y = 150, Width = 200 });
            });

            Assert.Contains("Outlined", Text(pdf));
            Assert.Contains("Wrapped", Text(pdf));
        }

        [Fact]
        public void StandardFontSwitchedFromACjkFaceTakesTheMetricsAndTextOfTheNewFace()
        {
            // The font starts as a CJK face and is switched afterwards. The measurement must then
            // give Helvetica's 27.336 rather than the first face's widths.
            var font = new PdfStandardFont(PdfStandardFontFace.HeiseiMinchoW3, 12);
            font.FontFace = PdfStandardFontFace.Helvetica;

            Assert.Equal(27.336, PdfTextEngine.MeasureString("Hello", font).Width, 3);
            // Drawing after the switch must also write text that pdftotext reads back as the Latin
            // string.
            string pdf = SavePage(page => page.Graphics.DrawString("Hello switched font", font, new PdfBrush(PdfRgbColor.Black), 50, 50));
            Assert.Contains("Hello switched font", Text(pdf));
        }

        [Fact]
        public void UnicodeTrueTypeFontIsEmbeddedAsSubsetAndTextComesBack()
        {
            const string s = "Привет, мир! Ωμέγα";
            string pdf;
            // Saving happens inside the using block, while the font's stream is still open.
            using (var stream = File.OpenRead(DejaVu))
            {
                // The third argument is true here and false in the next test, and the emb column
                // of pdffonts follows it.
                var font = new PdfUnicodeTrueTypeFont(stream, 14, true);
                pdf = SavePage(page => page.Graphics.DrawString(s, font, new PdfBrush(PdfRgbColor.Black), 50, 50));
            }

            Assert.Contains(s, Text(pdf));
            // The subset tag, CID TrueType, embedded, subset, with ToUnicode.
            Assert.Matches(@"[A-Z]{6}\+DejaVuSans\s+CID TrueType\s+Identity-H\s+yes\s+yes\s+yes", Fonts(pdf));
            // The saved file must be less than half the size of the whole TTF, which only a subset
            // can achieve.
            Assert.True(new FileInfo(pdf).Length < new FileInfo(DejaVu).Length / 2);
        }

        [Fact]
        public void UnicodeTrueTypeFontNotEmbeddedStillMapsItsTextToUnicode()
        {
            string pdf;
            using (var stream = File.OpenRead(DejaVu))
            {
                // Not embedded, so emb and sub read "no". The uni flag must still read "yes" so
                // that pdftotext can recover the Greek text.
                var font = new PdfUnicodeTrueTypeFont(stream, 14, false);
                pdf = SavePage(page => page.Graphics.DrawString("Ωμέγα", font, new PdfBrush(PdfRgbColor.Black), 50, 50));
            }

            Assert.Contains("Ωμέγα", Text(pdf));
            Assert.Matches(@"DejaVuSans\s+CID TrueType\s+Identity-H\s+no\s+no\s+yes", Fonts(pdf));
        }

        [Fact]
        public void SubsetKeepsTheComponentsOfCompositeGlyphs()
        {
            // In DejaVuSans ž and Ё are composite glyphs (z + caron, Е + dieresis) whose parts are
            // not drawn themselves: a subset without the parts would draw nothing.
            string pdf;
            using (var stream = File.OpenRead(DejaVu))
            {
                // The 40-point size makes each glyph cover many pixels, even at pdftoppm's 36 dpi.
                var font = new PdfUnicodeTrueTypeFont(stream, 40, true);
                pdf = SavePage(page => page.Graphics.DrawString("žЁ", font, new PdfBrush(PdfRgbColor.Black), 50, 50));
            }

            Assert.Contains("žЁ", Text(pdf));
            // More than 20 dark pixels shows that the composite glyphs really paint and do not
            // merely map to text.
            Assert.True(DarkPixels(pdf) > 20);
        }

        /// <summary>
        /// The URW fonts ship as plain Type 1 files (.t1); a PFB holds the same three parts (clear
        /// text, eexec-encrypted binary, trailer of zeros) in segments with a length each.
        /// </summary>
        static byte[] T1ToPfb(string path)
        {
            // Latin-1 maps each byte to one char, so string indexes equal byte offsets into t1.
            byte[] t1 = File.ReadAllBytes(path);
            string text = Encoding.Latin1.GetString(t1);
            // The + 5 steps past the word "eexec" itself.
            int clear = text.IndexOf("eexec", StringComparison.Ordinal) + 5;
            // Line endings after eexec still belong to the clear-text segment, so the binary part
            // starts at the first encrypted byte.
            while (text[clear] == '\r' || text[clear] == '\n')
                clear++;
            // The trailer begins at the first run of 64 '0' characters after the encrypted part.
            int trailer = text.IndexOf(new string('0', 64), clear, StringComparison.Ordinal);
            var pfb = new MemoryStream();
            // Writes one PFB segment: marker byte 128, the segment type (1 for ASCII, 2 for
            // binary), then the length as four bytes from BitConverter in host byte order, then
            // the data.
            void Segment(int type, byte[] data)
            {
                pfb.WriteByte(128);
                pfb.WriteByte((byte)type);
                pfb.Write(BitConverter.GetBytes(data.Length));
                pfb.Write(data);
            }
            // Clear text, encrypted body, and trailer go in that order, covering every byte of the
            // .t1 file exactly once.
            Segment(1, t1.AsSpan(0, clear).ToArray());
            Segment(2, t1.AsSpan(clear, trailer - clear).ToArray());
            Segment(1, t1.AsSpan(trailer).ToArray());
            return pfb.ToArray();
        }

        [Fact]
        public void Type1FontFromPfbIsEmbedded()
        {
            string pdf;
            using (var afm = File.OpenRead(UrwSans + ".afm"))
            using (var pfb = new MemoryStream(T1ToPfb(UrwSans + ".t1")))
            {
                // Widths come from the AFM, and the PFB bytes become the embedded program. The
                // assertion below expects the same 27.336 as standard Helvetica.
                PdfType1Font font = PdfType1Font.CreateWithAfmMetrics(afm, pfb, 12, true);
                Assert.Equal(27.336, PdfTextEngine.MeasureString("Hello", font).Width, 3);
                pdf = SavePage(page => page.Graphics.DrawString("Type one text", font, new PdfBrush(PdfRgbColor.Black), 50, 50));
            }

            Assert.Contains("Type one text", Text(pdf));
            // Any dark pixel proves that poppler loaded the embedded program; DarkPixels already
            // fails if poppler reports a load error.
            Assert.True(DarkPixels(pdf) > 0);
            // The emb column must be "yes" for the NimbusSans Type 1 font.
            Assert.Matches(@"NimbusSans-Regular\s+Type 1\s+\S+\s+yes", Fonts(pdf));
        }

        [Fact]
        public void Type3FontWithTwoGlyphsIsDrawn()
        {
            var font = new PdfType3Font("Boxes");
            font.Size = 20;
            // The 0.001 matrix maps 1000 glyph units to one text-space unit, as in the other font
            // kinds.
            font.FontMatrix = new PdfMatrix(0.001, 0, 0, 0.001, 0, 0);
            font.FontBBox = new PdfStandardRectangle(0, 0, 600, 700);
            // Widths are indexed by single-byte character code, and only 'A' and 'B' are nonzero.
            double[] widths = new double[256];
            widths['A'] = 600;
            widths['B'] = 600;
            font.Widths = widths;
            var brush = new PdfBrush(PdfRgbColor.Black);
            var a = new PdfType3Glyph((byte)'A', new PdfSize(600, 700), new PdfStandardRectangle(0, 0, 600, 700), true);
            // The glyph procedures draw with the glyph's own Graphics in glyph units. The 500-wide
            // box leaves 50 units of margin on each side of the 600 width.
            a.Graphics.DrawRectangle(brush, 50, 0, 500, 700);
            var b = new PdfType3Glyph((byte)'B', new PdfSize(600, 700), new PdfStandardRectangle(0, 0, 600, 700), true);
            b.Graphics.DrawRectangle(brush, 50, 0, 500, 350);
            font.Glyphs.Add(a);
            font.Glyphs.Add(b);

            // Each glyph is 600 units wide, so (600 + 600) × 0.001 × 20 = 24 points.
            Assert.Equal(24, PdfTextEngine.MeasureString("AB", font).Width, 3);
            string pdf = SavePage(page => page.Graphics.DrawString("ABBA", font, brush, 50, 50));

            // The encoding column reads "Custom" and emb reads "yes": the glyph procedures are
            // written into the file.
            Assert.Matches(@"Type 3\s+Custom\s+yes", Fonts(pdf));
            Assert.Contains("ABBA", Text(pdf));
            // The glyphs are filled boxes: A a 500 by 700 unit box, B half of it.
            Assert.True(DarkPixels(pdf) > 20);
        }

        [Fact]
        public void StringIsWrappedAndAlignedInRectangle()
        {
            var font = new PdfStandardFont(PdfStandardFontFace.TimesRoman, 12);
            // A brush and no pen, so this text is filled rather than outlined.
            var appearance = new PdfStringAppearanceOptions(font, null, new PdfBrush(PdfRgbColor.Black));
            var layout = new PdfStringLayoutOptions
            {
                X = 100, Y = 100, Width = 150, Height = 200,
                HorizontalAlign = PdfStringHorizontalAlign.Right,
                VerticalAlign = PdfStringVerticalAlign.Top
            };
            const string s = "one two three four five six seven eight nine ten eleven twelve";

            // The line count is checked directly on WrapString, before drawing, against the same
            // 150-point width as the rectangle.
            var lines = PdfTextEngine.WrapString(s, font, 150);
            // Twelve words of 12-point Times cannot fit in 150 points in fewer than three lines.
            Assert.True(lines.Count >= 3);
            Assert.All(lines, l => Assert.True(l.Rectangle.Width <= 150));

            string pdf = SavePage(page => page.Graphics.DrawString(s, appearance, layout));
            string bbox = Run("pdftotext", "-bbox \"" + pdf + "\" -");
            // Captures xMin, yMin, xMax and the word. yMax is matched but not captured.
            var words = System.Text.RegularExpressions.Regex.Matches(bbox, "<word xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\" yMax=\"[0-9.]+\">(\\w+)</word>");
            // Exactly the 12 words of s must appear, so none were cut off by the 200-point height.
            Assert.Equal(12, words.Count);
            // Every word lies in the rectangle; each line's last word ends at its right edge.
            foreach (System.Text.RegularExpressions.Match w in words)
            {
                // The rectangle spans x 100 to 250, and the range allows one point of slack on
                // each side.
                Assert.InRange(double.Parse(w.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 99, 251);
                Assert.InRange(double.Parse(w.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture), 99, 251);
            }
            // The last word must end at X + Width = 50 + 200... here 100 + 150 = 250. Precision 0
            // compares after rounding to whole points.
            Assert.Equal(250, double.Parse(words[words.Count - 1].Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture), 0);
        }

        [Fact]
        public void TextEngineRejectsBadArgumentsAndCutsTextToTheBox()
        {
            var font = new PdfStandardFont(PdfStandardFontFace.Courier, 10);
            // A wrap width of 0 is rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => PdfTextEngine.WrapString("text", font, 0));
            Assert.Throws<ArgumentNullException>(() => PdfTextEngine.MeasureString(null, font));

            // Courier: 6 points a character at size 10, so 60 points hold "aaaa bbbb " per line
            // and a 25 point box holds two 10 point lines.
            const string s = "aaaa bbbb cccc dddd eeee ffff";
            // The box keeps the trailing space of the second line and drops the third line
            // entirely.
            Assert.Equal("aaaa bbbb cccc dddd ", PdfTextEngine.GetStringInBox(s, font, 60, 25));
            // Three lines ("aaaa bbbb ", "cccc dddd ", "eeee ffff") at 10 points each give 30.
            Assert.Equal(30, PdfTextEngine.GetStringHeight(s, font, 60));
        }

        [Theory]
        [InlineData(PdfStringVerticalAlign.Top, 45)]
        [InlineData(PdfStringVerticalAlign.Middle, 40)]
        public void AlignedStringKeepsOnlyTheLinesThatFitWithTheirSpacing(PdfStringVerticalAlign align, double height)
        {
            // 10 pt lines (about 11.5 high) with 10 points more from the second line on: at the
            // top the third would end at about 54, past the 45 point box; in the middle of a 40
            // point box the first starts above it and the third would end below it.
            var appearance = new PdfStringAppearanceOptions(new PdfStandardFont(PdfStandardFontFace.Helvetica, 10), null, new PdfBrush(new PdfRgbColor()));
            // The theory supplies the box height and the vertical alignment.
            var layout = new PdfStringLayoutOptions { X = 50, Y = 50, Width = 200, Height = height, VerticalAlign = align, LineSpacingAdjustment = 10 };
            // The "\n" characters split the string into three lines before any wrapping.
            string pdf = SavePage(page => page.Graphics.DrawString("Line one\nLine two\nLine three", appearance, layout));

            string text = Text(pdf);
            Assert.Contains("Line two", text);
            // A line that does not fit is dropped whole, not drawn partly outside the box.
            Assert.DoesNotContain("Line three", text);
        }

        [Fact]
        public void FormattedParagraphWithTwoFontsAndColoursIsDrawn()
        {
            string pdf;
            using (var stream = File.OpenRead(DejaVuSerif))
            {
                // A second font kind, embedded, is mixed with a standard font in one paragraph.
                var serif = new PdfUnicodeTrueTypeFont(stream, 12, true);
                var first = new PdfFormattedTextBlock("Plain Helvetica words ", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12));
                first.TextColor = new PdfBrush(PdfRgbColor.Red);
                var second = new PdfFormattedTextBlock("then serif words in blue", serif);
                second.TextColor = new PdfBrush(PdfRgbColor.Blue);
                var content = new PdfFormattedContent();
                // Both blocks go into a single paragraph, so they share lines while each keeps its
                // own font and brush.
                content.Paragraphs.Add(new PdfFormattedParagraph(first, second));

                // The arguments are x, y, width and height. At 400 points wide the two blocks fit
                // on one line.
                pdf = SavePage(page => page.Graphics.DrawFormattedContent(content, 50, 50, 400, 300));
            }

            string text = Text(pdf);
            Assert.Contains("Plain Helvetica words", text);
            Assert.Contains("serif words in blue", text);
            string fonts = Fonts(pdf);
            // Each block's font must be written as its own font object.
            Assert.Contains("Helvetica", fonts);
            Assert.Contains("DejaVuSerif", fonts);
        }

        [Fact]
        public void FormattedContentDrawnWithoutWidthIsNotWrapped()
        {
            // The 3 argument overload passes width 0: unrestricted, lines break at "\n" only.
            var content = new PdfFormattedContent();
            content.Paragraphs.Add(new PdfFormattedParagraph("a rather long first line of words that is not wrapped\nsecond line", new PdfStandardFont(PdfStandardFontFace.Helvetica, 10)));
            // Without a width, the long first line stays whole, which the first-line check below
            // relies on.
            string pdf = SavePage(page => page.Graphics.DrawFormattedContent(content, 20, 20));

            // Blank lines and layout padding are dropped, so lines[0] and lines[1] are the two
            // drawn lines.
            string[] lines = Text(pdf).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            Assert.Equal("a rather long first line of words that is not wrapped", lines[0]);
            Assert.Equal("second line", lines[1]);
        }

        [Fact]
        public void BulletStaysApartFromTextOfTheSameStyle()
        {
            var font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 11);
            var brush = new PdfBrush(PdfRgbColor.Black);
            var bullet = new PdfFormattedTextBlock("- ", font) { TextColor = brush };
            var paragraph = new PdfFormattedParagraph(new PdfFormattedTextBlock("Text in the bullet's font and brush that wraps onto more lines than one.", font) { TextColor = brush });
            paragraph.Bullet = bullet;
            var content = new PdfFormattedContent();
            content.Paragraphs.Add(paragraph);
            string pdf = SavePage(page => page.Graphics.DrawFormattedContent(content, 50, 50, 200, 200));

            // Joined to the text, the bullet would make every later line as wide as the first.
            Assert.Equal("- ", bullet.Text);
            string[] lines = Text(pdf).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // The second line is the full remainder, so the wrap width was not shortened by a
            // joined bullet.
            Assert.Equal(new[] { "- Text in the bullet's font and brush that", "wraps onto more lines than one." }, lines);
        }

        [Fact]
        public void RightAlignedFirstLineWithAnIndentEndsAtTheRightEdge()
        {
            var paragraph = new PdfFormattedParagraph("Indented", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12));
            paragraph.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The indent applies to the first line, which here is the only line.
            paragraph.FirstLineIndent = 40;
            var content = new PdfFormattedContent();
            content.Paragraphs.Add(paragraph);
            string pdf = SavePage(page => page.Graphics.DrawFormattedContent(content, 50, 50, 200, 100));

            string bbox = Run("pdftotext", "-bbox \"" + pdf + "\" -");
            var word = System.Text.RegularExpressions.Regex.Match(bbox, "xMax=\"([0-9.]+)\"[^>]*>Indented<");
            // The right edge is 50 + 200 = 250, so the 40-point indent must not push the word's
            // end past it.
            Assert.Equal(250, double.Parse(word.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 0);
        }

        [Fact]
        public void TrueTypeFontInFieldAndFreeTextAppearancesIsEmbedded()
        {
            string pdf;
            using (var stream = File.OpenRead(DejaVu))
            using (var other = File.OpenRead(DejaVu))
            {
                pdf = SavePage(page =>
                {
                    var field = new PdfTextBoxField("name");
                    page.Fields.Add(field);
                    // The widget needs a rectangle before text is set, as its appearance is built
                    // inside it.
                    field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 50, 250, 24);
                    field.Widgets[0].Font = new PdfUnicodeTrueTypeFont(stream, 12, true);
                    field.Text = "Ωμέγα 42";
                    var note = new PdfFreeTextAnnotation();
                    page.Annotations.Add(note);
                    note.VisualRectangle = new PdfVisualRectangle(50, 120, 250, 40);
                    note.Font = new PdfUnicodeTrueTypeFont(other, 12, true);
                    note.Contents = "Привет 7";
                });
            }

            string text = Text(pdf);
            Assert.Contains("Ωμέγα 42", text);
            Assert.Contains("Привет 7", text);
            // The field's font is embedded whole (text typed later may need any glyph), the free
            // text's font as a subset.
            Assert.Matches(@"\sDejaVuSans\s+CID TrueType\s+Identity-H\s+yes\s+no\s+yes", Fonts(pdf));
            Assert.Matches(@"[A-Z]{6}\+DejaVuSans\s+CID TrueType\s+Identity-H\s+yes\s+yes\s+yes", Fonts(pdf));
            Assert.True(DarkPixels(pdf) > 20);
            // Reloading from the saved bytes checks that the field value and the annotation
            // contents round-trip, not only their drawn appearance.
            var loaded = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(pdf)));
            Assert.Equal("Ωμέγα 42", ((PdfTextBoxField)loaded.Form.Fields["name"]).Text);
            Assert.Equal("Привет 7", loaded.Pages[0].Annotations.OfType<PdfFreeTextAnnotation>().Single().Contents);
        }

        [Fact]
        public void FieldWithTheFirstCjkStandardFaceIsRefilledAsBeforeAfterLoading()
        {
            // HeiseiKakuGo-W5 comes first in the list of CJK standard faces. Loaded back it is the
            // same standard font, so text filled in again sits where the first fill put it.
            string pdf = SavePage(page =>
            {
                // The field is filled with a CJK standard face on the first save.
                var field = new PdfTextBoxField("name");
                page.Fields.Add(field);
                field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 50, 250, 24);
                field.Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.HeiseiKakuGothicW5, 12);
                field.Text = "Hello";
            });
            var loaded = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(pdf)));
            ((PdfTextBoxField)loaded.Form.Fields["name"]).Text = "Hello";
            // The reloaded, refilled document is saved to a second temporary file, tracked for
            // deletion like the others.
            string again = Path.Combine(Path.GetTempPath(), "text-" + Guid.NewGuid().ToString("N") + ".pdf");
            files.Add(again);
            using (var file = File.Create(again))
                loaded.Save(file);

            // The pattern matches the whole word element, coordinates included, so equal matches
            // mean equal positions.
            string box = "<word [^>]*>Hello<";
            string first = System.Text.RegularExpressions.Regex.Match(Run("pdftotext", "-bbox \"" + pdf + "\" -"), box).Value;
            // An empty match would mean the first fill drew no "Hello".
            Assert.NotEqual("", first);
            Assert.Equal(first, System.Text.RegularExpressions.Regex.Match(Run("pdftotext", "-bbox \"" + again + "\" -"), box).Value);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PagesSavedOneAtATimeKeepGlyphsFirstUsedOnLaterPages(bool pdfA)
        {
            // The document is written incrementally: BeginSave, one Save per page, then EndSave.
            var document = new PdfFixedDocument();
            string pdf = Path.Combine(Path.GetTempPath(), "text-" + Guid.NewGuid().ToString("N") + ".pdf");
            files.Add(pdf);
            using (var stream = File.OpenRead(DejaVu))
            using (var file = File.Create(pdf))
            {
                var font = new PdfUnicodeTrueTypeFont(stream, 24, true);
                if (pdfA)
                {
                    document.XmpMetadata = new PdfXmpMetadata();
                    // The PDF/A run adds XMP metadata and an output intent with the system sRGB
                    // profile before BeginSave starts writing.
                    var profile = new PdfIccColorSpace { IccProfile = File.ReadAllBytes("/usr/share/color/icc/sRGB.icc"), AlternateColorSpace = new PdfRgbColorSpace() };
                    document.OutputIntents = new PdfOutputIntentCollection { new PdfOutputIntent { Type = PdfOutputIntentType.PdfA1, DestinationOutputProfile = profile } };
                    document.BeginSave(file, new PdfAFormatter(PdfAFormat.PdfA2b));
                }
                else
                    document.BeginSave(file);
                // Each page adds the digit of its own number, so digits 2 to 4 are used only after
                // earlier pages have been saved.
                for (int i = 1; i <= 4; i++)
                {
                    PdfPage page = document.Pages.Add();
                    page.Graphics.DrawString("Streamed page " + i + " of 4", font, new PdfBrush(PdfRgbColor.Black), 50, 50);
                    // The page is saved before the next one is added.
                    page.Save();
                }
                document.EndSave();
            }

            // Every digit is drawn: the subset is made at EndSave from the glyphs of every page.
            string[] pages = Text(pdf).Split('\f');
            // pdftotext separates pages with form feeds, so pages[i - 1] holds page i's text.
            for (int i = 1; i <= 4; i++)
                Assert.Contains("Streamed page " + i + " of 4", pages[i - 1]);
            // The font appears once, as an embedded and tagged subset, even though it is used
            // across four separately saved pages.
            Assert.Matches(@"[A-Z]{6}\+DejaVuSans\s+CID TrueType\s+Identity-H\s+yes\s+yes\s+yes", Fonts(pdf));
        }

        [Fact]
        public void StreamedPageKeepsTheFontOfAFreeTextAnnotation()
        {
            var document = new PdfFixedDocument();
            string pdf = Path.Combine(Path.GetTempPath(), "text-" + Guid.NewGuid().ToString("N") + ".pdf");
            files.Add(pdf);
            using (var stream = File.OpenRead(DejaVu))
            using (var file = File.Create(pdf))
            {
                // BeginSave comes before the page is added, so the page and its annotation are
                // written by page.Save.
                document.BeginSave(file);
                PdfPage page = document.Pages.Add();
                var note = new PdfFreeTextAnnotation();
                page.Annotations.Add(note);
                note.VisualRectangle = new PdfVisualRectangle(50, 50, 250, 40);
                note.Font = new PdfUnicodeTrueTypeFont(stream, 12, true);
                note.Contents = "Привет 7";
                // The page is saved after the annotation's font and contents are set.
                page.Save();
                document.EndSave();
            }

            // The font, used only in the released annotation's appearance, is written and embedded.
            Assert.Contains("No syntax or stream encoding errors", Run("qpdf", "--check \"" + pdf + "\""));
            Assert.Contains("Привет 7", Text(pdf));
            Assert.Matches(@"[A-Z]{6}\+DejaVuSans\s+CID TrueType\s+Identity-H\s+yes\s+yes\s+yes", Fonts(pdf));
            // Dark pixels show that the annotation's appearance draws with the embedded subset.
            Assert.True(DarkPixels(pdf) > 20);
        }
    }
}
