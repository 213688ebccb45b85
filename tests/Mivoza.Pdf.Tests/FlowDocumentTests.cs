/*
 * Lays out flow documents of headings, text, images, tables, headers, footers, contents pages and
 * annotations, and checks the saved result from outside: pdftotext for page text and its order,
 * pdftoppm pixel colours for positions, qpdf --json for the outline, and a reload as
 * PdfFixedDocument for annotations and page sizes. Every document goes through Save, which also
 * requires qpdf --check to pass. Positions are in points from the top left of the page; the
 * numbers used rely on 612 by 792 pages with 36-point margins, a 540-point wide content area.
 * Temporary files are left on disk.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.RegularExpressions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class FlowDocumentTests
    {
        private static readonly PdfStandardFont Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 11);

        private static PdfFlowTextContent Text(string text)
        {
            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(new PdfFormattedParagraph(new PdfFormattedTextBlock(text, Font)));
            return new PdfFlowTextContent(content);
        }

        private static PdfFlowHeadingContent Heading(string text, int level)
        {
            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(new PdfFormattedParagraph(new PdfFormattedTextBlock(text, new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 16))));
            // AutoNumber numbers headings by level, and the assertions search for these numbers: a
            // level 1 heading reads 1. Intro, the level 2 after it 1.1. Scope, and a level 3 right
            // after a second level 1 reads 2.1.1. Bolts.
            return new PdfFlowHeadingContent(content) { Level = level, AutoNumber = true };
        }

        private static PdfFlowTextContent LongText(int paragraphs)
        {
            PdfFormattedContent content = new PdfFormattedContent();
            for (int i = 0; i < paragraphs; i++)
            {
                // Each paragraph begins with its index, Paragraph i lorem, so a page break can be
                // located; 80 of them need more than one page and 150 need three.
                content.Paragraphs.Add(new PdfFormattedParagraph(new PdfFormattedTextBlock("Paragraph " + i + " lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor.", Font)));
            }
            return new PdfFlowTextContent(content);
        }

        // A 2x2 RGB image: red, blue / green, black.
        private static PdfRawImage Image()
        {
            // Three bytes per pixel, row by row: 2 x 2 x 3 = 12 bytes.
            PdfRawImage image = new PdfRawImage(new MemoryStream(new byte[] { 255, 0, 0, 0, 0, 255, 0, 255, 0, 0, 0, 0 }));
            image.Width = 2;
            image.Height = 2;
            image.BitsPerComponent = 8;
            image.ColorSpace = new PdfRgbColorSpace();
            return image;
        }

        // Saves the document to a temporary file that qpdf --check accepts and returns its path.
        private static string Save(PdfFlowDocument document)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            document.Save(path);
            // Every saved file must pass qpdf --check before any assertion runs.
            Run("qpdf", "--check " + path);
            return path;
        }

        private static string Run(string tool, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
            using Process process = Process.Start(info);
            string output = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, tool + " failed: " + error + output);
            return output;
        }

        private static string PageText(string path, int page)
        {
            return Run("pdftotext", "-layout -f " + page + " -l " + page + " " + path + " -");
        }

        private static int PageCount(string path)
        {
            // pdftotext ends each page with a form feed, so splitting gives one piece more than
            // there are pages: a\fb\f splits into 3 pieces, that is 2 pages.
            return Run("pdftotext", path + " -").Split('\f').Length - 1;
        }

        private static JsonElement Objects(string path)
        {
            return JsonDocument.Parse(Run("qpdf", "--json " + path)).RootElement;
        }

        // Renders the page at 72 dpi and returns the RGB color of the pixel at (x, y) points from
        // the top left corner.
        private static (int R, int G, int B) Pixel(string path, int page, int x, int y)
        {
            string prefix = path + "-render";
            // -r 72 makes one pixel per point, so x and y in points index pixels directly;
            // -singlefile names the output prefix.ppm with no page number.
            Run("pdftoppm", "-r 72 -singlefile -f " + page + " -l " + page + " " + path + " " + prefix);
            byte[] ppm = File.ReadAllBytes(prefix + ".ppm");
            string[] header = System.Text.Encoding.ASCII.GetString(ppm, 0, 20).Split('\n');
            int width = int.Parse(header[1].Split(' ')[0]);
            // A binary PPM starts with three text lines, P6, width and height, and the maximum
            // value, each ended by a newline; the pixel data follows, 3 bytes per pixel, row by
            // row. For a 612 x 792 page the header is 2 + 7 + 3 + 3 = 15 bytes, so pixel (230, 70)
            // starts at 15 + (70 * 612 + 230) * 3 = 129225. The header is read from the first 20
            // bytes, which hold it for these sizes.
            int offset = header[0].Length + header[1].Length + header[2].Length + 3 + (y * width + x) * 3;
            return (ppm[offset], ppm[offset + 1], ppm[offset + 2]);
        }

        private static void AssertInOrder(string text, params string[] parts)
        {
            int position = 0;
            foreach (string part in parts)
            {
                int found = text.IndexOf(part, position, StringComparison.Ordinal);
                Assert.True(found >= 0, "'" + part + "' missing or out of order in:\n" + text);
                // Each part is searched from the end of the previous match, so parts must appear
                // in the given order without overlapping.
                position = found + part.Length;
            }
        }

        [Fact]
        public void HeadingAndLongTextFlowOntoTheNextPage()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            document.AddContent(Heading("Chapter one", 1));
            document.AddContent(LongText(80));
            document.AddContent(Text("Closing line"));
            string path = Save(document);

            Assert.Equal(2, PageCount(path));
            AssertInOrder(PageText(path, 1), "1. Chapter one", "Paragraph 0 lorem", "Paragraph 1 lorem");
            Assert.DoesNotContain("Paragraph 79", PageText(path, 1));
            AssertInOrder(PageText(path, 2), "Paragraph 79 lorem", "Closing line");
        }

        [Fact]
        public void ImageIsDrawnAlignedBelowTheTextBeforeIt()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            document.AddContent(Text("Above the image"));
            document.AddContent(new PdfFlowImageContent(Image(), 200, 100) { HorizontalAlign = PdfGraphicAlign.Center });
            document.AddContent(Text("Below the image"));
            string path = Save(document);

            AssertInOrder(PageText(path, 1), "Above the image", "Below the image");
            // Centered between the 36 point margins: x from 206 to 406; below one text line: y
            // from about 49 to 149. Top left quarter red, bottom right quarter black.
            Assert.Equal((255, 0, 0), Pixel(path, 1, 230, 70));
            // x 380 lies right of the image middle at 306 and y 70 above its middle near 99, so
            // this top right pixel must be blue; x 150 below is left of the image, on white page.
            Assert.Equal((0, 0, 255), Pixel(path, 1, 380, 70));
            Assert.Equal((0, 0, 0), Pixel(path, 1, 380, 130));
            Assert.Equal((255, 255, 255), Pixel(path, 1, 150, 100));
        }

        [Fact]
        public void TableLongerThanAPageRepeatsItsHeaderRow()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            PdfFlowTableContent table = new PdfFlowTableContent(3);
            table.Border = new PdfPen(PdfRgbColor.Black, 0.5);
            table.HeaderRows.Add(new PdfFlowTableRow("Name", "Value", "Note"));
            // 80 rows do not fit on one page, so the table breaks onto a second page.
            for (int r = 0; r < 80; r++)
            {
                table.Rows.Add(new PdfFlowTableRow("row" + r, "val" + r, "note" + r));
            }
            document.AddContent(table);
            string path = Save(document);

            Assert.Equal(2, PageCount(path));
            string first = PageText(path, 1);
            string second = PageText(path, 2);
            // Row names are searched with a trailing space so that row1 cannot match row10 to
            // row19.
            AssertInOrder(first, "Name", "Value", "Note", "row0 ", "row1 ");
            Assert.DoesNotContain("row79", first);
            // The second page starts with the header row again, then the row after the last
            // one of the first page.
            int lastOnFirst = Enumerable.Range(0, 80).Last(r => first.Contains("row" + r + " "));
            AssertInOrder(second, "Name", "Value", "Note", "row" + (lastOnFirst + 1) + " ", "row79");
        }

        [Fact]
        public void ContentSplitInACompositeCellKeepsTheTableHeaderAndCellEventsAndTheTextMargins()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            PdfFlowTableContent nested = new PdfFlowTableContent(2);
            nested.HeaderRows.Add(new PdfFlowTableRow("Name", "Value"));
            for (int r = 0; r < 80; r++)
            {
                nested.Rows.Add(new PdfFlowTableRow("row" + r, "val" + r));
            }
            int cellsDrawn = 0;
            // Counts the nested table's cell events: 160 is 80 body rows times 2 cells, so the
            // header cells, drawn on both pages, are not counted.
            nested.BeforeCellDraw += (sender, e) => cellsDrawn++;
            PdfFlowTextContent text = LongText(80);
            // The first margin is the left one, as the pixels show: the second column starts at
            // 306, so with a 60-point margin the red background begins at 366, right of the white
            // x 350 and left of the red x 380, on the last page where the text ends.
            text.OuterMargins = new PdfFlowContentMargins(60, 0, 0, 0);
            text.Background = new PdfBrush(new PdfRgbColor(255, 0, 0));
            PdfFlowTableContent table = new PdfFlowTableContent(2);
            foreach (PdfFlowContent content in new PdfFlowContent[] { nested, text })
            {
                // Each content goes in its own row, beside a string cell in the first column.
                PdfFlowTableCompositeCell composite = new PdfFlowTableCompositeCell();
                composite.Content.Add(content);
                PdfFlowTableRow row = new PdfFlowTableRow();
                row.Cells.Add(new PdfFlowTableStringCell("composite"));
                row.Cells.Add(composite);
                table.Rows.Add(row);
            }
            document.AddContent(table);
            string path = Save(document);

            // The nested table goes on over the next page under its header row again, and every
            // body cell raises its draw event.
            AssertInOrder(PageText(path, 1), "Name", "Value", "row0 ");
            AssertInOrder(PageText(path, 2), "Name", "Value", "row79");
            Assert.Equal(160, cellsDrawn);
            // The text goes on over the next pages with its left margin and its background.
            int last = PageCount(path);
            Assert.Equal((255, 0, 0), Pixel(path, last, 380, 50));
            Assert.Equal((255, 255, 255), Pixel(path, last, 350, 50));
        }

        [Fact]
        public void TableSpanAfterAnOverlappingSpanStillSpans()
        {
            // d's ColSpan overlaps b's RowSpan and is dropped; f's ColSpan still takes the row.
            PdfFlowTableContent table = new PdfFlowTableContent(3);
            // Three equal columns, as the two-column tables split at 306, span 36 to 216, 216 to
            // 396 and 396 to 576. b holds column 1 in rows 1 and 2; f spans all three columns of
            // row 3, so x 500 in the last column, at y 61 in the third row, must show its red
            // background.
            PdfFlowTableRow first = new PdfFlowTableRow("a", "b", "c");
            first.Cells[1].RowSpan = 2;
            PdfFlowTableRow second = new PdfFlowTableRow("d", "e");
            second.Cells[0].ColSpan = 2;
            PdfFlowTableRow third = new PdfFlowTableRow("f");
            third.Cells[0].ColSpan = 3;
            third.Cells[0].Background = new PdfBrush(new PdfRgbColor(255, 0, 0));
            table.Rows.Add(first);
            table.Rows.Add(second);
            table.Rows.Add(third);
            PdfFlowDocument document = new PdfFlowDocument();
            document.AddContent(table);
            string path = Save(document);

            Assert.Equal((255, 0, 0), Pixel(path, 1, 500, 61));
        }

        [Fact]
        public void CompositeCellCentersANestedTableWithItsCellsInsideItsMargins()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            PdfFlowTableContent table = new PdfFlowTableContent(2);
            PdfFlowTableContent nested = new PdfFlowTableContent(new[] { new PdfFlowTableColumn(80), new PdfFlowTableColumn(80) });
            // 10-point inner margins around two 80-point columns make the nested table 180 wide.
            nested.InnerMargins = new PdfFlowContentMargins(10);
            nested.Background = new PdfBrush(new PdfRgbColor(255, 220, 150));
            nested.Rows.Add(new PdfFlowTableRow("n1", "n2"));
            PdfVisualRectangle background = null;
            List<double> cellLefts = new List<double>();
            // The bounds passed here include the inner margins: width 180, not 160.
            nested.BeforeDraw += (sender, e) => background = e.ContentInnerBounds;
            nested.BeforeCellDraw += (sender, e) => cellLefts.Add(e.CellBounds.Left);
            PdfFlowTableCompositeCell composite = new PdfFlowTableCompositeCell() { HorizontalAlign = PdfGraphicAlign.Center };
            composite.Content.Add(Text("Composite text"));
            composite.Content.Add(nested);
            PdfFlowTableRow row = new PdfFlowTableRow();
            row.Cells.Add(new PdfFlowTableStringCell("composite"));
            row.Cells.Add(composite);
            table.Rows.Add(row);
            document.AddContent(table);
            string path = Save(document);

            AssertInOrder(PageText(path, 1), "composite", "Composite text", "n1", "n2");
            // The second column spans 306 to 576; the 180 wide nested table is centered in it and
            // its cells start inside its 10 point margins.
            Assert.Equal(351, background.Left, 3);
            Assert.Equal(180, background.Width, 3);
            Assert.Equal(new[] { 361.0, 441.0 }, cellLefts);
        }

        [Fact]
        public void HeadersAndFootersShowThePageNumber()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            PdfFlowDocumentHeader main = new PdfFlowDocumentHeader() { TopMargin = 15 };
            main.Content.Add(Text("Main header"));
            document.HeadersFooters.MainHeader = main;
            PdfFlowDocumentHeader even = new PdfFlowDocumentHeader() { TopMargin = 15 };
            even.Content.Add(Text("Even header"));
            document.HeadersFooters.EvenPagesHeader = even;
            PdfFlowDocumentHeader first = new PdfFlowDocumentHeader() { TopMargin = 15 };
            first.Content.Add(Text("First header"));
            document.HeadersFooters.FirstPageHeader = first;
            // The footer of each page is made when the page is created, with its number.
            document.PageCreated += (sender, e) =>
            {
                PdfFlowDocumentFooter footer = new PdfFlowDocumentFooter() { BottomMargin = 20 };
                footer.Content.Add(Text("Page " + (document.GetFixedDocument().Pages.IndexOf(e.Page) + 1)));
                // Although MainFooter is replaced on every page, page n still shows Page n, so
                // each page takes the footer as it stands after its own PageCreated handler; the
                // number is the page's index in the fixed document plus one.
                document.HeadersFooters.MainFooter = footer;
            };
            document.AddContent(LongText(150));
            string path = Save(document);

            // 150 paragraphs fill three pages: page 1 shows the first page header, page 2 the even
            // pages header and page 3 the main header.
            Assert.Equal(3, PageCount(path));
            string[] headers = { "First header", "Even header", "Main header" };
            for (int page = 1; page <= 3; page++)
            {
                // On each page the first non-empty line must be the header, the next the body
                // text, and the last non-empty one the footer.
                string[] lines = PageText(path, page).Split('\n', StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(headers[page - 1], lines[0].Trim());
                Assert.StartsWith("Paragraph", lines[1]);
                Assert.Equal("Page " + page, lines.Last(l => l.Trim().Length > 0).Trim());
            }
        }

        [Fact]
        public void EvenPagesHeaderSetBeforeTheMainHeaderIsKept()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            PdfFlowDocumentHeader even = new PdfFlowDocumentHeader() { TopMargin = 15 };
            even.Content.Add(Text("Even header"));
            document.HeadersFooters.EvenPagesHeader = even;
            PdfFlowDocumentHeader main = new PdfFlowDocumentHeader() { TopMargin = 15 };
            main.Content.Add(Text("Main header"));
            // Setting the main header after the even pages header must not replace it: page 1,
            // with no first page header set, shows the main header, and page 2 still the even one.
            document.HeadersFooters.MainHeader = main;
            document.AddContent(LongText(80));
            string path = Save(document);

            Assert.Equal("Main header", PageText(path, 1).Split('\n')[0].Trim());
            Assert.Equal("Even header", PageText(path, 2).Split('\n')[0].Trim());
        }

        [Fact]
        public void TableOfContentsListsTheHeadingsWithTheirPagesAndLinksAndBuildsTheOutline()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            document.AddContent(Heading("Intro", 1));
            document.AddContent(Heading("Scope", 2));
            document.AddContent(LongText(80));
            document.AddContent(Heading("Design", 1));
            document.AddContent(Heading("Bolts", 3));
            // Level 3 is above MaxHeadingLevelForContentsPage 2, so Bolts is left off the contents
            // page but still gets an outline item; the dot filler and page number follow each
            // listed entry.
            document.GenerateTableOfContents(new PdfFlowDocumentTOCSettings()
            {
                GenerateContentsPage = true,
                ContentsTitle = Text("Contents"),
                ContentsEntryFiller = '.',
                ContentsHeadingIndent = 20,
                MaxHeadingLevelForContentsPage = 2
            });
            string path = Save(document);

            // The contents page is placed first, so the headings move to pages 2 and 3.
            Assert.Equal(3, PageCount(path));
            string contents = PageText(path, 1);
            // Each listed entry ends with its page number on the same line, hence 2\n and 3\n
            // after the dot fillers.
            AssertInOrder(contents, "Contents", "1. Intro", "....", "2\n", "1.1. Scope", "....", "2\n", "2. Design", "....", "3\n");
            Assert.DoesNotContain("Bolts", contents);
            AssertInOrder(PageText(path, 2), "1. Intro", "1.1. Scope", "Paragraph 0");
            AssertInOrder(PageText(path, 3), "2. Design", "2.1.1. Bolts");

            JsonElement json = Objects(path);
            JsonElement[] outline = json.GetProperty("outlines").EnumerateArray().ToArray();
            Assert.Equal(new[] { "1. Intro", "2. Design" }, outline.Select(o => o.GetProperty("title").GetString()));
            // destpageposfrom1 counts pages from 1, so 2 is the page right after the contents
            // page.
            Assert.Equal(2, outline[0].GetProperty("destpageposfrom1").GetInt32());
            Assert.Equal("1.1. Scope", outline[0].GetProperty("kids")[0].GetProperty("title").GetString());
            // The level 3 heading hangs under the nearest shallower heading.
            Assert.Equal("2.1.1. Bolts", outline[1].GetProperty("kids")[0].GetProperty("title").GetString());
            // The destination's top is the heading's top in PDF space: 792 - 36.
            Assert.Equal(756, outline[0].GetProperty("dest")[3].GetDouble());
            // Each entry links its title and its page number to the heading.
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(path)));
            Assert.Equal(6, saved.Pages[0].Annotations.Count(a => a.Type == PdfAnnotationType.Link));
        }

        [Fact]
        public void TaggedTableOfContentsTakesAHeadingThatSkipsALevel()
        {
            // With automatic tagging on, a level 3 heading right after a level 1, with no level 2
            // between, must still be listed and numbered 1.1.1.; with no maximum level set here,
            // level 3 is listed.
            PdfFlowDocument document = new PdfFlowDocument(new PdfFlowDocumentDefaults() { EnableAutomaticTagging = true });
            document.AddContent(Heading("Design", 1));
            document.AddContent(Heading("Bolts", 3));
            document.AddContent(Heading("Tests", 1));
            document.GenerateTableOfContents(new PdfFlowDocumentTOCSettings() { GenerateContentsPage = true, ContentsTitle = Text("Contents") });
            string path = Save(document);

            AssertInOrder(PageText(path, 1), "Contents", "1. Design", "1.1.1. Bolts", "2. Tests");
        }

        [Fact]
        public void AnnotationContentIsPlacedInTheFlow()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            document.AddContent(Text("Before the note"));
            PdfSquareAnnotation square = new PdfSquareAnnotation() { Contents = "square note" };
            // A 100 by 50 annotation takes the place of content in the flow, between the two lines
            // of text.
            document.AddContent(new PdfFlowAnnotationContent(square, 100, 50));
            document.AddContent(Text("After the note"));
            string path = Save(document);

            AssertInOrder(PageText(path, 1), "Before the note", "After the note");
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(path)));
            PdfAnnotation annotation = Assert.Single(saved.Pages[0].Annotations);
            Assert.Equal(PdfAnnotationType.Square, annotation.Type);
            PdfVisualRectangle rectangle = annotation.VisualRectangle;
            // VisualRectangle uses coordinates from the page top: left 36 is the left margin, and
            // the size is the 100 by 50 given to the content.
            Assert.Equal(36, rectangle.Left, 3);
            Assert.Equal(100, rectangle.Width, 3);
            Assert.Equal(50, rectangle.Height, 3);
            // Below one line of text at the top margin.
            Assert.InRange(rectangle.Top, 45, 55);
        }

        [Fact]
        public void PageAndDrawEventsReachTheHandlers()
        {
            PdfFlowDocument document = new PdfFlowDocument();
            List<string> events = new List<string>();
            document.PageCreated += (sender, e) =>
            {
                events.Add("created");
                // The second page is made landscape through the page defaults.
                if (document.GetFixedDocument().Pages.Count == 2)
                {
                    // The page is already in the fixed document when PageCreated runs, so a count
                    // of 2 means the second page is being created, and its PageDefaults still set
                    // that page's size, 792 wide.
                    e.PageDefaults.Width = 792;
                    e.PageDefaults.Height = 612;
                }
            };
            document.PageCompleted += (sender, e) => events.Add("completed");
            List<double> tops = new List<double>();
            document.BeforeContentDraw += (sender, e) => { events.Add("before"); tops.Add(e.ContentBounds.Top); };
            document.AfterContentDraw += (sender, e) => events.Add("after");
            PdfFlowHeadingContent heading = Heading("Title", 1);
            heading.AfterDraw += (sender, e) => events.Add("heading drawn");
            document.AddContent(heading);
            document.AddContent(LongText(80));
            string path = Save(document);

            // Per page: created, then before and after for each piece of content placed, then
            // completed. Page 1 holds the heading, whose own AfterDraw runs before the document's
            // AfterContentDraw, and the start of the text; page 2 holds only the rest of the text,
            // which raises before and after again.
            Assert.Equal(new[] { "created", "before", "heading drawn", "after", "before", "after", "completed", "created", "before", "after", "completed" }, events);
            // The text starts below the heading, and goes on at the top margin of the next page.
            Assert.Equal(36, tops[0]);
            Assert.InRange(tops[1], 50, 60);
            Assert.Equal(36, tops[2]);
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(path)));
            Assert.Equal(612, saved.Pages[0].Width);
            Assert.Equal(792, saved.Pages[1].Width);
        }

        [Fact]
        public void TableRowTallerThanAPageIsSplitOrRejected()
        {
            // 700 words in one cell, far more than one page can hold.
            string longText = string.Join(" ", Enumerable.Range(0, 700).Select(i => "word" + i));

            // A splittable row with multiline text goes on over the next page, under the repeated
            // header row.
            PdfFlowDocument document = new PdfFlowDocument();
            PdfFlowTableContent table = new PdfFlowTableContent(2);
            table.HeaderRows.Add(new PdfFlowTableRow("Key", "Text"));
            PdfFlowTableRow tall = new PdfFlowTableRow();
            tall.Cells.Add(new PdfFlowTableStringCell("tall"));
            tall.Cells.Add(new PdfFlowTableStringCell(longText, true));
            table.Rows.Add(tall);
            table.Rows.Add(new PdfFlowTableRow("last", "end"));
            document.AddContent(table);
            string path = Save(document);

            Assert.Equal(2, PageCount(path));
            string first = PageText(path, 1);
            string second = PageText(path, 2);
            AssertInOrder(first, "Key", "Text", "tall", "word0 word1");
            // The highest word number on page 1; page 2 must go on with the next word, searched
            // with a trailing space so word1 cannot match word10.
            int lastOnFirst = Regex.Matches(first, @"word(\d+)").Max(m => int.Parse(m.Groups[1].Value));
            AssertInOrder(second, "Key", "Text", "word" + (lastOnFirst + 1) + " ", "word699", "last", "end");

            // A row that may not be split can never fit.
            PdfFlowTableContent unsplittable = new PdfFlowTableContent(2);
            unsplittable.Rows.Add(new PdfFlowTableRow("first", "short"));
            PdfFlowTableRow fixedRow = new PdfFlowTableRow();
            fixedRow.Cells.Add(new PdfFlowTableStringCell("tall"));
            fixedRow.Cells.Add(new PdfFlowTableStringCell(longText, true));
            fixedRow.EnableRowSplit = false;
            unsplittable.Rows.Add(fixedRow);
            // The first row fits, so the exception comes from the tall row, and it is thrown by
            // AddContent itself: layout runs as content is added, not at Save.
            Assert.Throws<PdfInvalidFlowLayoutException>(() => new PdfFlowDocument().AddContent(unsplittable));

            // Neither can an image taller than the page: its text cell splits off, and the image
            // fails on three empty pages in a row instead of adding pages for ever.
            PdfFlowTableContent withImage = new PdfFlowTableContent(2);
            PdfFlowTableRow imageRow = new PdfFlowTableRow();
            imageRow.Cells.Add(new PdfFlowTableStringCell("image"));
            // 900 points is taller than the 792-point page, so the image can never fit.
            imageRow.Cells.Add(new PdfFlowTableImageCell(Image()) { ImageWidth = 100, ImageHeight = 900 });
            withImage.Rows.Add(imageRow);
            PdfFlowDocument imageDocument = new PdfFlowDocument();
            // If pages were added for ever, the tenth page would make this assert throw inside
            // AddContent, and Assert.Throws would then fail on the wrong exception type instead of
            // looping.
            imageDocument.PageCreated += (sender, e) => Assert.True(imageDocument.GetFixedDocument().Pages.Count < 10, "pages added for ever");
            Assert.Throws<PdfInvalidFlowLayoutException>(() => imageDocument.AddContent(withImage));
        }
    }
}
