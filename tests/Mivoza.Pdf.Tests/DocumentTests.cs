/*
 * Builds fixed-layout documents, saves them to bytes, and checks them twice: by reading the raw
 * file text with regular expressions, and by handing the bytes to qpdf and pdftotext, which must
 * be on the path. Run writes the bytes to a temporary file, puts its path in place of {pdf},
 * deletes it afterwards and fails on any nonzero exit code. The cases cover the classic
 * cross-reference table, catalog-level settings, object and cross-reference streams, and saving
 * pages one by one between BeginSave and EndSave.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Each page holds the text Page n, which pdftotext must find, and a red rectangle outline.
        /// </summary>
        private static PdfFixedDocument TwoPageDocument()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            PdfBrush brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
            for (int i = 1; i <= 2; i++)
            {
                PdfPage page = document.Pages.Add();
                page.Graphics.DrawString("Page " + i, font, brush, 72, 72);
                page.Graphics.DrawRectangle(new PdfPen(new PdfRgbColor(255, 0, 0), 1), 72, 100, 200, 50);
            }
            return document;
        }

        private static byte[] Save(PdfFixedDocument document, bool compress)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The third argument is the flag that makes the save use object and
                // cross-reference streams, as
                // ObjectCompressionWritesObjectAndCrossReferenceStreams checks.
                document.Save(stream, null, compress);
                return stream.ToArray();
            }
        }

        // Runs a command line tool on the PDF given and returns its standard output; the exit code
        // must be 0.
        private static string Run(string tool, string arguments, byte[] pdf)
        {
            // A fresh name per call keeps concurrent runs apart; the finally block deletes the
            // file even when the exit code assert fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(path, pdf);
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(tool, arguments.Replace("{pdf}", path));
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                using (Process process = Process.Start(info))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    Assert.True(process.ExitCode == 0, tool + " failed: " + error + output);
                    return output;
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SavedFileHasHeaderCrossReferenceTableAndTrailer()
        {
            byte[] pdf = Save(TwoPageDocument(), false);
            string text = Encoding.Latin1.GetString(pdf);

            Assert.StartsWith("%PDF-1.7\n", text);
            Assert.EndsWith("%%EOF\n", text);

            // startxref points at the table; every entry in use points at its object.
            Match startxref = Regex.Match(text, @"startxref\n(\d+)\n%%EOF\n$");
            Assert.True(startxref.Success);
            int xref = int.Parse(startxref.Groups[1].Value);
            Assert.StartsWith("xref\n0 ", text.Substring(xref));
            Match section = Regex.Match(text.Substring(xref), @"^xref\n0 (\d+)\n");
            int size = int.Parse(section.Groups[1].Value);
            // Each entry takes exactly 20 bytes (10-digit offset, space, 5-digit generation,
            // space, type letter, two-byte end of line), so entry n starts n * 20 bytes after the
            // subsection line; with size 8, object 3's entry is at entries + 60. The loop starts
            // at 1 because entry 0 is the head of the free list.
            int entries = xref + section.Length;
            for (int number = 1; number < size; number++)
            {
                string entry = text.Substring(entries + number * 20, 20);
                // Every object must be in use, with generation 0 and a CR LF end of line.
                Assert.EndsWith(" 00000 n\r\n", entry);
                int offset = int.Parse(entry.Substring(0, 10));
                Assert.StartsWith(number + " 0 obj", text.Substring(offset));
            }

            // The trailer must follow the last entry directly.
            string trailer = text.Substring(entries + size * 20);
            Assert.StartsWith("trailer\n<<", trailer);
            Assert.Contains("/Size " + size, trailer);
            Assert.Matches(@"/Root \d+ 0 R", trailer);
            // Two 16-byte identifiers, each as 32 upper case hex digits.
            Assert.Matches(@"/ID \[<[0-9A-F]{32}> ?<[0-9A-F]{32}>\s*\]", trailer);

            // qpdf must count both pages and find no structural errors, and pdftotext must extract
            // the drawn text.
            Assert.Equal("2", Run("qpdf", "--show-npages {pdf}", pdf).Trim());
            Run("qpdf", "--check {pdf}", pdf);
            string pageText = Run("pdftotext", "-layout {pdf} -", pdf);
            Assert.Contains("Page 1", pageText);
            Assert.Contains("Page 2", pageText);
        }

        [Fact]
        public void DocumentPropertiesAreWrittenToTheFile()
        {
            PdfFixedDocument document = TwoPageDocument();

            PdfDocumentInformation information = new PdfDocumentInformation();
            information.Title = "Properties test";
            information.Author = "Mivoza";
            document.DocumentInformation = information;

            PdfViewerPreferences preferences = new PdfViewerPreferences();
            preferences.HideToolbar = true;
            preferences.DuplexPrinting = PdfDuplexPrinting.DuplexFlipLongEdge;
            document.ViewerPreferences = preferences;
            document.DisplayMode = PdfDisplayMode.UseOutlines;

            PdfPageLabelingRange range = new PdfPageLabelingRange();
            range.Prefix = "A-";
            range.PageLabelNumberStyle = PdfPageLabelNumberStyle.UppercaseRoman;
            document.PageLabelingRanges.Add(range);

            PdfPageDirectDestination destination = new PdfPageDirectDestination();
            destination.Page = document.Pages[1];
            destination.ZoomMode = PdfDestinationZoomMode.XYZ;
            destination.Top = 700;
            PdfOutlineItem outline = new PdfOutlineItem();
            outline.Title = "Second page";
            outline.Destination = destination;
            document.Outline.Add(outline);

            PdfNamedDestination named = new PdfNamedDestination();
            named.Name = "second";
            PdfPageDirectDestination namedTarget = new PdfPageDirectDestination();
            namedTarget.Page = document.Pages[1];
            named.Destination = namedTarget;
            document.NamedDestinations.Add(named);
            // Added after "second", but a name tree lists its keys sorted.
            PdfNamedDestination first = new PdfNamedDestination();
            first.Name = "first";
            PdfPageDirectDestination firstTarget = new PdfPageDirectDestination();
            firstTarget.Page = document.Pages[0];
            first.Destination = firstTarget;
            document.NamedDestinations.Add(first);

            document.JavaScriptBlocks.Add(new PdfJavaScriptBlock("app.alert('hello');") { Name = "hello" });
            document.FileAttachments.Add(new PdfDocumentFileAttachment("note.txt", Encoding.ASCII.GetBytes("attached text")));

            byte[] pdf = Save(document, false);
            Run("qpdf", "--check {pdf}", pdf);
            // Rewritten by qpdf in QDF form, without object streams and with streams uncompressed,
            // every dictionary and the attached text are plain text, so Contains can find them;
            // the form also marks each page with %% Page comments.
            string qdf = Run("qpdf", "--qdf --object-streams=disable --stream-data=uncompress {pdf} -", pdf);

            Assert.Contains("/Title (Properties test)", qdf);
            Assert.Contains("/Author (Mivoza)", qdf);
            Assert.Contains("/HideToolbar true", qdf);
            Assert.Contains("/Duplex /DuplexFlipLongEdge", qdf);
            Assert.Contains("/PageMode /UseOutlines", qdf);
            Assert.Matches(@"/PageLabels \d+ 0 R", qdf);
            Assert.Contains("/P (A-)", qdf);
            // /S /R is the upper case roman numbering style.
            Assert.Contains("/S /R", qdf);
            Assert.Contains("/Title (Second page)", qdf);
            // The outline's destination is the second page object with its position.
            string secondPage = Regex.Match(qdf, @"%% Page 2\n%% Original object ID: \d+ 0\n(\d+) 0 obj").Groups[1].Value;
            // Left and zoom were never set and are written as null; 700 is the top.
            Assert.Matches(@"/Dest \[\s*" + secondPage + @" 0 R\s*/XYZ\s*null\s*700\s*null\s*\]", qdf);
            // (first) must come before (second), so the name tree keys are sorted.
            Assert.True(qdf.IndexOf("(first)") >= 0 && qdf.IndexOf("(first)") < qdf.IndexOf("(second)"));
            Assert.Contains("app.alert('hello');", qdf);
            Assert.Contains("(note.txt)", qdf);
            Assert.Contains("attached text", qdf);
        }

        [Fact]
        public void ObjectCompressionWritesObjectAndCrossReferenceStreams()
        {
            // With compression on, no classic xref section or trailer keyword appears: the object
            // table and trailer entries live in the cross-reference stream, and objects are packed
            // into object streams.
            byte[] pdf = Save(TwoPageDocument(), true);
            string text = Encoding.Latin1.GetString(pdf);

            Assert.Contains("/Type /ObjStm", text);
            Assert.Contains("/Type /XRef", text);
            Assert.DoesNotContain("\nxref\n", text);
            Assert.DoesNotContain("trailer", text);
            Run("qpdf", "--check {pdf}", pdf);
            Assert.Equal("2", Run("qpdf", "--show-npages {pdf}", pdf).Trim());
            Assert.Contains("Page 2", Run("pdftotext", "{pdf} -", pdf));
        }

        [Fact]
        public void StreamingSaveWritesEachPageAsItIsDone()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            PdfBrush brush = new PdfBrush(new PdfRgbColor(0, 0, 0));

            PdfPage early = document.Pages.Add();
            // A page cannot be saved before BeginSave.
            Assert.Throws<InvalidOperationException>(() => early.Save());

            using (MemoryStream stream = new MemoryStream())
            {
                document.BeginSave(stream);
                early.Graphics.DrawString("Streamed 1", font, brush, 72, 72);
                early.Save();
                long afterFirstPage = stream.Length;
                // The text is found in the raw bytes right after Save, so the page content is
                // already written, and not compressed, before EndSave.
                Assert.Contains("Streamed 1", Encoding.Latin1.GetString(stream.ToArray()));

                PdfPage second = document.Pages.Add();
                second.Graphics.DrawString("Streamed 2", font, brush, 72, 72);
                second.Save();
                // The second page's Save appends to what the first left in the stream.
                Assert.True(stream.Length > afterFirstPage);
                document.EndSave();

                byte[] pdf = stream.ToArray();
                // Pages written before EndSave must still name a real object as their /Parent, not
                // 0 0 R, which names no object.
                Assert.DoesNotContain("/Parent 0 0 R", Encoding.Latin1.GetString(pdf));
                Run("qpdf", "--check {pdf}", pdf);
                string text = Run("pdftotext", "{pdf} -", pdf);
                Assert.Contains("Streamed 1", text);
                Assert.Contains("Streamed 2", text);
            }
        }
    }
}
