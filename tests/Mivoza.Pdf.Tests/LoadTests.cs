/*
 * These tests check that PDF files load, survive a save and reload, merge, take inserted pages,
 * and encrypt and decrypt correctly. Their inputs are two fixture files and documents built in
 * memory or written as raw PDF text. Open reads a fixture into memory and Save serializes a
 * document to bytes. QpdfCheck passes saved bytes through the external qpdf tool's --check, so
 * several tests need qpdf on the PATH. AssertQpdfFile holds the known contents of the fixture, so
 * plain, encrypted and decrypted copies of it are all checked against the same expectations.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Utilities;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    /// <summary>
    /// Most tests save and then reload a document, so each one exercises both the writer and the
    /// reader.
    /// </summary>
    public class LoadTests
    {
        // Two pages (300 x 200, the second rotated), two outline items, a link on page 1 to page 2,
        // and /Info Title "Load test": written by qpdf with a cross-reference stream and an object
        // stream. The second file is the same, encrypted by qpdf with AES-256 (R6, user "user",
        // owner "owner").
        private static string Data(string name, [CallerFilePath] string source = "")
        {
            // CallerFilePath is filled in at compile time with this source file's path, so
            // fixtures resolve beside the source rather than the working directory, e.g.
            // .../Mivoza.Pdf.Tests/LoadTests.cs gives .../Mivoza.Pdf.Tests/Data/load/name.
            return Path.Combine(Path.GetDirectoryName(source), "Data", "load", name);
        }

        private static MemoryStream Open(string name)
        {
            // Reading the whole file gives a seekable in-memory stream, so no file handle stays
            // open while a document uses it.
            return new MemoryStream(File.ReadAllBytes(Data(name)));
        }

        private static byte[] Save(PdfFixedDocument document)
        {
            MemoryStream output = new MemoryStream();
            document.Save(output);
            // ToArray returns every written byte whatever the stream's position is after Save.
            return output.ToArray();
        }

        private static void QpdfCheck(byte[] pdf, string password = null)
        {
            // GetTempFileName creates an empty file with a unique name, which is then overwritten
            // with the PDF bytes.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, pdf);
            // Both output streams are redirected so that qpdf's messages can become the assertion
            // message when the check fails.
            ProcessStartInfo start = new ProcessStartInfo("qpdf") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add("--check");
            if (password != null)
            {
                start.ArgumentList.Add("--password=" + password);
            }
            start.ArgumentList.Add(path);
            using (Process qpdf = Process.Start(start))
            {
                // The output of both streams is joined so the failure message shows everything
                // qpdf reported.
                string output = qpdf.StandardOutput.ReadToEnd() + qpdf.StandardError.ReadToEnd();
                qpdf.WaitForExit();
                // The temporary file is removed before the assertion, so a failing check does not
                // leave it behind.
                File.Delete(path);
                // A nonzero exit code from qpdf --check fails the test and shows qpdf's output.
                Assert.True(qpdf.ExitCode == 0, output);
            }
        }

        private static void AssertQpdfFile(PdfFixedDocument document)
        {
            // These values match the fixture described above: two pages, 300 wide, the second
            // rotated 90 degrees, with a title and two outline items.
            Assert.Equal(2, document.Pages.Count);
            Assert.Equal(300, document.Pages[0].Width);
            Assert.Equal(90, document.Pages[1].Rotation);
            Assert.Equal("Load test", document.DocumentInformation.Title);
            Assert.Equal(new[] { "Chapter One", "Chapter Two" }, document.Outline.Select(o => o.Title));
        }

        [Fact]
        public void LoadsFileOfAnotherProducer()
        {
            // The fixture uses a cross-reference stream and an object stream, so loading it tests
            // reading compressed object storage.
            AssertQpdfFile(new PdfFixedDocument(Open("qpdf-objstm.pdf")));
        }

        [Fact]
        public void LoadsFileTheLibrarySaved()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation { Title = "Saved here" };

            // The reloaded copy is parsed only from the bytes the library itself wrote.
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(Save(document)));

            Assert.Equal(document.Pages.Count, loaded.Pages.Count);
            // A page added without a size is expected to come back 612 wide.
            Assert.Equal(612, loaded.Pages[1].Width);
            Assert.Equal("Saved here", loaded.DocumentInformation.Title);
        }

        [Fact]
        public void ModifiedFileSavesAndLoadsAgain()
        {
            PdfFixedDocument document = new PdfFixedDocument(Open("qpdf-objstm.pdf"));
            document.DocumentInformation.Title = "Edited";
            document.Pages.Add();
            byte[] saved = Save(document);

            // qpdf has to accept the edited file before it is reloaded, so a structural error
            // fails here with qpdf's message.
            QpdfCheck(saved);
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(saved));
            Assert.Equal(3, loaded.Pages.Count);
            Assert.Equal("Edited", loaded.DocumentInformation.Title);
            // The two outline items of the fixture must survive editing and a full rewrite.
            Assert.Equal(2, loaded.Outline.Count);
        }

        [Fact]
        public void NewestIncrementalUpdateWins()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation { Title = "Old" };
            string original = Encoding.Latin1.GetString(Save(document));

            // An update section that gives the /Info object a new title.
            int info = int.Parse(Regex.Match(original, @"/Info (\d+) 0 R").Groups[1].Value);
            // The root reference is copied as text, e.g. "1 0 R", into the new trailer.
            string root = Regex.Match(original, @"/Root (\d+ \d+ R)").Groups[1].Value;
            // /Size stays the same because the update reuses an existing object number and adds
            // none.
            int size = int.Parse(Regex.Match(original, @"/Size (\d+)").Groups[1].Value);
            // RightToLeft finds the last startxref, whose value is the offset of the newest
            // cross-reference section, which /Prev must point to.
            string previous = Regex.Match(original, @"startxref\s+(\d+)", RegexOptions.RightToLeft).Groups[1].Value;
            // Latin1 maps every byte to exactly one char, so string lengths are byte offsets and
            // offset and xref below are correct file positions.
            StringBuilder update = new StringBuilder(original);
            int offset = update.Length;
            // The /Info object is redefined under its existing number and generation 0, so the new
            // definition replaces the old one.
            update.Append(info + " 0 obj\n<< /Title (New) >>\nendobj\n");
            int xref = update.Length;
            // A subsection of one entry starting at the info number; each entry is 20 bytes: a
            // 10-digit offset, a 5-digit generation, 'n', a space and a newline, e.g. offset 1234
            // gives "0000001234 00000 n \n".
            update.Append("xref\n" + info + " 1\n" + offset.ToString("D10") + " 00000 n \n");
            // /Prev chains back to the earlier section, so objects the update does not list are
            // still found there.
            update.Append("trailer\n<< /Size " + size + " /Root " + root + " /Info " + info + " 0 R /Prev " + previous + " >>\n");
            // startxref points at the appended section, so a reader starts there and takes the
            // newer /Info.
            update.Append("startxref\n" + xref + "\n%%EOF\n");

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(Encoding.Latin1.GetBytes(update.ToString())));
            Assert.Equal("New", loaded.DocumentInformation.Title);
        }

        [Fact]
        public void FileWithBrokenCrossReferenceIsRebuilt()
        {
            // No cross-reference section at all: the objects are found by scanning the file.
            string text = "%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n" +
                "3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 400 300] >> endobj\n" +
                "4 0 obj << /Title (Scanned) >> endobj\ntrailer << /Root 1 0 R /Info 4 0 R /Size 5 >>\n%%EOF\n";

            // With no xref, every "N 0 obj" must be located by scanning, and the trailer still
            // supplies /Root and /Info.
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(text)));

            // Assert.Single fails unless there is exactly one page and returns it, so the width
            // check reads the one scanned page.
            Assert.Equal(400, Assert.Single(loaded.Pages).Width);
            Assert.Equal("Scanned", loaded.DocumentInformation.Title);
        }

        [Fact]
        public void MergedFileHasPagesAndOutlinesOfBoth()
        {
            MemoryStream output = new MemoryStream();
            // The same fixture is merged with itself, so every object number appears twice and
            // must be kept apart.
            PdfMerger.MergeFiles(output, Open("qpdf-objstm.pdf"), Open("qpdf-objstm.pdf"));

            // qpdf checks the merged file's structure before it is read back.
            QpdfCheck(output.ToArray());
            PdfFixedDocument merged = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(4, merged.Pages.Count);
            // Outline items follow the order of the inputs: the first copy's chapters and then the
            // second's.
            Assert.Equal(new[] { "Chapter One", "Chapter Two", "Chapter One", "Chapter Two" }, merged.Outline.Select(o => o.Title));
            // Index 3 is the second copy's rotated page, so rotation survives the merge.
            Assert.Equal(90, merged.Pages[3].Rotation);
        }

        /// <summary>
        /// Builds a one-page document whose named destination, script and attachment all carry the
        /// tag, so a merged result shows which input each came from.
        /// </summary>
        private static MemoryStream DocumentWithNames(string tag)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // The destination points straight at the document's single page.
            document.NamedDestinations.Add(new Destinations.PdfNamedDestination { Name = tag + "-dest", Destination = new Destinations.PdfPageDirectDestination { Page = page } });
            document.JavaScriptBlocks.Add(new PdfJavaScriptBlock("app.alert('" + tag + "');") { Name = tag + "-js" });
            document.FileAttachments.Add(new PdfDocumentFileAttachment(tag + ".txt", Encoding.ASCII.GetBytes(tag)));
            // Returned as a saved file, because the merger takes streams rather than documents.
            return new MemoryStream(Save(document));
        }

        [Fact]
        public void MergedFileKeepsNamedDestinationsScriptsAndAttachmentsOfBoth()
        {
            MemoryStream output = new MemoryStream();
            PdfMerger.MergeFiles(output, DocumentWithNames("a"), DocumentWithNames("b"));

            PdfFixedDocument merged = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(2, merged.Pages.Count);
            // Names are sorted before comparing, so the test does not depend on the order the
            // merger writes them in.
            Assert.Equal(new[] { "a-dest", "b-dest" }, merged.NamedDestinations.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(new[] { "a-js", "b-js" }, merged.JavaScriptBlocks.Select(j => j.Name).OrderBy(n => n));
            Assert.Equal(new[] { "a.txt", "b.txt" }, merged.FileAttachments.Select(f => f.FileName).OrderBy(n => n));
        }

        [Fact]
        public void MergedFileWithMoreNamedDestinationsThanOneLeafHoldsKeepsThemAll()
        {
            // The merged name tree is split into leaves of 32 names, so 40 names need two leaves.
            MemoryStream[] inputs = new MemoryStream[2];
            // Two documents with 20 names each; "d" plus the document index keeps the sets
            // disjoint, so the merge must hold 40 names.
            for (int d = 0; d < 2; d++)
            {
                PdfFixedDocument document = new PdfFixedDocument();
                PdfPage page = document.Pages.Add();
                for (int i = 0; i < 20; i++)
                {
                    // The D2 format pads the index, e.g. "d0-05", so the names sort in numeric
                    // order.
                    document.NamedDestinations.Add(new Destinations.PdfNamedDestination { Name = "d" + d + "-" + i.ToString("D2"), Destination = new Destinations.PdfPageDirectDestination { Page = page } });
                }
                inputs[d] = new MemoryStream(Save(document));
            }
            MemoryStream output = new MemoryStream();
            PdfMerger.MergeFiles(output, inputs);

            PdfFixedDocument merged = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            // Distinct stops a name repeated across leaves from making up for one that was lost.
            Assert.Equal(40, merged.NamedDestinations.Select(n => n.Name).Distinct().Count());
        }

        [Fact]
        public void InsertedFileLandsAtIndexWithLinksAndOutlinesFixed()
        {
            // Two blank pages; the fixture's two pages are expected to arrive between them.
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.Pages.Add();

            document.InsertFile(1, 0, Open("qpdf-objstm.pdf"));

            // Two original pages plus the two from the fixture.
            Assert.Equal(4, document.Pages.Count);
            // Index 1 holds the fixture's first page, 300 wide.
            Assert.Equal(300, document.Pages[1].Width);
            // The fixture's rotated second page is at index 2.
            Assert.Equal(90, document.Pages[2].Rotation);
            // The second original page has moved to index 3, after the inserted pages.
            Assert.NotEqual(300, document.Pages[3].Width);
            // The target had no outline, so the fixture's two items are now the whole outline.
            Assert.Equal("Chapter Two", document.Outline[1].Title);
            // The link on the first inserted page and the second outline item go to the second
            // inserted page.
            Assert.Same(document.Pages[2], ((Destinations.PdfPageDirectDestination)document.Outline[1].Destination).Page);
            // The fixture's link is the first annotation on its first page.
            Annotations.PdfLinkAnnotation link = (Annotations.PdfLinkAnnotation)document.Pages[1].Annotations[0];
            // Assert.Same checks that the destination is the page object now in this document, not
            // a page of the source.
            Assert.Same(document.Pages[2], ((Destinations.PdfPageDirectDestination)link.Destination).Page);
            // An inserted page is drawn on like a loaded one.
            document.Pages[1].Graphics.DrawLine(new Graphics.PdfPen(), 0, 0, 10, 10);

            // Saving, the qpdf check and reloading confirm that the inserted and drawn-on pages
            // serialize correctly.
            byte[] saved = Save(document);
            QpdfCheck(saved);
            Assert.Equal(4, new PdfFixedDocument(new MemoryStream(saved)).Pages.Count);
        }

        [Fact]
        public void InsertedOutlineToANamedDestinationGoesToTheInsertedPage()
        {
            // The source has two pages; its outline item reaches the second page only through the
            // name "second".
            PdfFixedDocument source = new PdfFixedDocument();
            source.Pages.Add();
            PdfPage target = source.Pages.Add();
            source.NamedDestinations.Add(new Destinations.PdfNamedDestination { Name = "second", Destination = new Destinations.PdfPageDirectDestination { Page = target } });
            source.Outline.Add(new PdfOutlineItem { Title = "Second", Destination = new Destinations.PdfNamedDestination { Name = "second" } });

            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            // The source's second page ends up at index 2, after the target's own page and the
            // source's first page.
            document.InsertFile(1, 0, new MemoryStream(Save(source)));

            // The named destination is expected to be resolved into a direct page destination
            // while the file is inserted; IsType fails otherwise and returns the cast value.
            Destinations.PdfPageDirectDestination destination = Assert.IsType<Destinations.PdfPageDirectDestination>(document.Outline[0].Destination);
            Assert.Same(document.Pages[2], destination.Page);
        }

        [Fact]
        public void AppendedPageTakesTheResourcesOfItsNearestPageTreeNode()
        {
            // The page has no /Resources: its parent node refers to some (Courier), the root
            // node holds others (Times-Roman).
            string content = "BT /F1 12 Tf 50 250 Td (Nearest) Tj ET";
            // Page 4 has no /Resources: its parent 3 refers to object 6 (Courier), and the root 2
            // holds Times-Roman inline, so the nearest ancestor must win.
            string text = "%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 /Resources << /Font << /F1 << /Type /Font /Subtype /Type1 /BaseFont /Times-Roman >> >> >> >> endobj\n" +
                "3 0 obj << /Type /Pages /Parent 2 0 R /Kids [4 0 R] /Count 1 /Resources 6 0 R >> endobj\n" +
                "4 0 obj << /Type /Page /Parent 3 0 R /MediaBox [0 0 400 300] /Contents 5 0 R >> endobj\n" +
                "5 0 obj << /Length " + content.Length + " >> stream\n" + content + "\nendstream endobj\n" +
                "6 0 obj << /Font << /F1 << /Type /Font /Subtype /Type1 /BaseFont /Courier >> >> >> endobj\n" +
                "trailer << /Root 1 0 R /Size 7 >>\n%%EOF\n";

            PdfFixedDocument document = new PdfFixedDocument();
            // AppendFile must copy the inherited resources onto the appended page, since the page
            // tree nodes above it are not kept.
            document.AppendFile(new MemoryStream(Encoding.ASCII.GetBytes(text)));

            string saved = Encoding.ASCII.GetString(Save(document));
            // Courier from the nearest node reaches the output.
            Assert.Contains("/BaseFont /Courier", saved);
            // Times-Roman must not appear anywhere, so the root node's resources are neither
            // applied nor copied.
            Assert.DoesNotContain("Times-Roman", saved);
        }

        /// <summary>
        /// Five security settings: RC4 at 40 and 128 bits, AES at 128 and 256 bits, and AES-256
        /// with enhanced password validation.
        /// </summary>
        public static IEnumerable<object[]> Handlers()
        {
            yield return new object[] { new PdfRc4SecurityHandler { KeySize = 40 } };
            yield return new object[] { new PdfRc4SecurityHandler { KeySize = 128 } };
            yield return new object[] { new PdfAesSecurityHandler { KeySize = 128 } };
            yield return new object[] { new PdfAesSecurityHandler { KeySize = 256 } };
            yield return new object[] { new PdfAesSecurityHandler { KeySize = 256, UseEnhancedPasswordValidation = true } };
        }

        [Theory]
        [MemberData(nameof(Handlers))]
        public void EncryptedFileOpensWithUserAndOwnerPassword(PdfStandardSecurityHandler handler)
        {
            // The same two passwords are used for every handler so that the checks below can open
            // each result.
            handler.UserPassword = "user";
            handler.OwnerPassword = "owner";
            MemoryStream output = new MemoryStream();
            // The qpdf fixture is encrypted directly from its stream, without being loaded first.
            PdfEncryptor.EncryptFile(Open("qpdf-objstm.pdf"), output, handler);
            byte[] encrypted = output.ToArray();

            // qpdf has to open the file with the user password and with the owner password.
            QpdfCheck(encrypted, "user");
            QpdfCheck(encrypted, "owner");
            AssertQpdfFile(new PdfFixedDocument(new MemoryStream(encrypted), "user"));
            AssertQpdfFile(new PdfFixedDocument(new MemoryStream(encrypted), "owner"));
            // Any other password must raise PdfInvalidPasswordException and not open the file.
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(new MemoryStream(encrypted), "wrong"));
        }

        /// <summary>
        /// Wraps the given objects in a header and a trailer with no xref, so these documents are
        /// loaded by scanning; size is the /Size value, one more than the highest object number.
        /// </summary>
        private static PdfFixedDocument LoadText(string body, int size)
        {
            string text = "%PDF-1.7\n" + body + "trailer << /Root 1 0 R /Size " + size + " >>\n%%EOF\n";
            return new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }

        [Fact]
        public void LoadedValuesAreKeptOnSaving()
        {
            // The catalog's /AF array points at a file specification that the library has to write
            // back out.
            PdfFixedDocument withAf = LoadText("1 0 obj << /Type /Catalog /Pages 2 0 R /AF [4 0 R] >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 400 300] >> endobj\n" +
                "4 0 obj << /Type /Filespec /F (a.txt) /AFRelationship /Data >> endobj\n", 5);
            // The regex accepts any object number, because saving may renumber the objects.
            Assert.Matches(@"/AF \[\s*\d+ 0 R", Encoding.Latin1.GetString(Save(withAf)));

            Portfolios.PdfPortfolio portfolio = new Portfolios.PdfPortfolio();
            portfolio.Items.Add(new Portfolios.PdfPortfolioItem { FileName = "a.txt", Payload = new byte[] { 1, 2, 3 } });
            // The dates carry seconds, so a round trip that drops seconds would fail.
            portfolio.Items[0].CreationDate = new DateTime(2020, 1, 2, 3, 4, 5);
            portfolio.Items[0].ModifyDate = new DateTime(2021, 1, 2, 3, 4, 5);
            MemoryStream output = new MemoryStream();
            portfolio.Save(output);
            Portfolios.PdfPortfolioItem loaded = new Portfolios.PdfPortfolio(new MemoryStream(output.ToArray())).Items[0];
            // Both dates have to return exactly as they were set, down to the second.
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), loaded.CreationDate);
            Assert.Equal(new DateTime(2021, 1, 2, 3, 4, 5), loaded.ModifyDate);
        }

        [Fact]
        public void DateWithAnOffsetOfHoursOnlyIsReadAsThatTime()
        {
            // "+05" and "+05'00'" are the same offset: 12:00 there is 07:00 UTC.
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.7\n" +
                "1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n" +
                "3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 400 300] >> endobj\n" +
                "4 0 obj << /CreationDate (D:20230101120000+05'00') /ModDate (D:20230101120000+05) >> endobj\n" +
                "trailer << /Root 1 0 R /Info 4 0 R /Size 5 >>\n%%EOF\n")));

            // The reader is expected to return local time, so the UTC instant is converted before
            // the comparison.
            DateTime expected = new DateTime(2023, 1, 1, 7, 0, 0, DateTimeKind.Utc).ToLocalTime();
            Assert.Equal(expected, document.DocumentInformation.CreationDate);
            Assert.Equal(expected, document.DocumentInformation.ModifyDate);
        }

        [Fact]
        public void PageLabelsHeldInKidsCanBeRemoved()
        {
            // /PageLabels holds only /Kids; each leaf has one /Nums pair: page 0 lowercase roman,
            // page 1 decimal.
            PdfFixedDocument document = LoadText("1 0 obj << /Type /Catalog /Pages 2 0 R /PageLabels << /Kids [<< /Nums [0 << /S /r >>] >> << /Nums [1 << /S /D >>] >>] >> >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >> endobj\n3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 400 300] >> endobj\n" +
                "4 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 400 300] >> endobj\n", 5);
            // Both leaves are read as one list of ranges.
            Assert.Equal(2, document.PageLabelingRanges.Count);
            // Removing the first range must remove it from the saved tree as well, not only from
            // the list.
            document.PageLabelingRanges.RemoveAt(0);

            PdfPageLabelingRange range = Assert.Single(new PdfFixedDocument(new MemoryStream(Save(document))).PageLabelingRanges);
            // The remaining range still starts at page index 1.
            Assert.Equal(1, range.DocumentPageNumber);
        }

        [Fact]
        public void PageLabelStartPageChangedAfterTheRangeIsAddedIsSaved()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            for (int i = 0; i < 3; i++)
            {
                document.Pages.Add();
            }
            // The roman range is added with its default start page, and the start page is changed
            // only after Add.
            PdfPageLabelingRange roman = new PdfPageLabelingRange { PageLabelNumberStyle = PdfPageLabelNumberStyle.LowercaseRoman };
            document.PageLabelingRanges.Add(new PdfPageLabelingRange());
            document.PageLabelingRanges.Add(roman);
            roman.DocumentPageNumber = 1;

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(Save(document)));
            // The later change to 1 has to reach the saved file; the first range starts at page 0.
            Assert.Equal(new[] { 0, 1 }, loaded.PageLabelingRanges.Select(r => r.DocumentPageNumber));
            // The same check on a loaded range: its changed start page must be saved.
            loaded.PageLabelingRanges[1].DocumentPageNumber = 2;
            Assert.Equal(new[] { 0, 2 }, new PdfFixedDocument(new MemoryStream(Save(loaded))).PageLabelingRanges.Select(r => r.DocumentPageNumber));
        }

        [Fact]
        public void ScriptsKeepTheirKeysAndShortScriptsReadBack()
        {
            // The name tree lists "b" before "a", and script 4 chains to script 6 through /Next.
            PdfFixedDocument document = LoadText("1 0 obj << /Type /Catalog /Pages 2 0 R /Names << /JavaScript << /Names [(b) 4 0 R (a) 5 0 R] >> >> >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 400 300] >> endobj\n" +
                "4 0 obj << /S /JavaScript /JS (app.alert\\(1\\);) /Next 6 0 R >> endobj\n5 0 obj << /S /JavaScript /JS (app.alert\\(2\\);) >> endobj\n" +
                "6 0 obj << /S /JavaScript /JS (app.alert\\(3\\);) >> endobj\n", 7);
            // The block is created with a 100-character script that is then replaced by a short
            // one; the saved code has to be the short one.
            PdfJavaScriptBlock block = new PdfJavaScriptBlock(new string('x', 100)) { Name = "c" };
            block.SourceCode = "app.beep(0);";
            document.JavaScriptBlocks.Add(block);
            // Same check for an action's script: only the last value set is expected back.
            Actions.PdfJavaScriptAction action = new Actions.PdfJavaScriptAction { Script = new string('y', 100) };
            action.Script = "app.beep(1);";
            document.OpenAction = action;
            byte[] saved = Save(document);

            // The /Next chain from the loaded script must still be in the output.
            Assert.Contains("/Next", Encoding.Latin1.GetString(saved));
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(saved));
            // The block is looked up by its name, so its key has to survive the save.
            Assert.Equal("app.beep(0);", loaded.JavaScriptBlocks["c"].SourceCode);
            Assert.Equal("app.beep(1);", ((Actions.PdfJavaScriptAction)loaded.OpenAction).Script);
        }

        [Fact]
        public void AnUnnamedScriptSetInPlaceGetsAKey()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.JavaScriptBlocks.Add(new PdfJavaScriptBlock("app.beep(0);") { Name = "b" });
            // The named block is replaced in place by one that has no name.
            document.JavaScriptBlocks[0] = new PdfJavaScriptBlock("app.beep(1);");
            document.JavaScriptBlocks.Add(new PdfJavaScriptBlock("app.beep(2);") { Name = "a" });

            PdfJavaScriptBlockCollection loaded = new PdfFixedDocument(new MemoryStream(Save(document))).JavaScriptBlocks;
            Assert.Equal(2, loaded.Count);
            // Every saved script needs a key in the name tree, so the unnamed one must get a
            // non-empty name.
            Assert.All(loaded, b => Assert.NotEmpty(b.Name));
            // The replaced script app.beep(0) must be gone, leaving only the two current ones.
            Assert.Equal(new[] { "app.beep(1);", "app.beep(2);" }, loaded.Select(b => b.SourceCode).OrderBy(s => s));
        }

        /// <summary>
        /// RC4 and AES at 128 bits and AES at 256 bits, each with EncryptMetadata off.
        /// </summary>
        public static IEnumerable<object[]> MetadataHandlers()
        {
            yield return new object[] { new PdfRc4SecurityHandler { KeySize = 128, EncryptMetadata = false } };
            yield return new object[] { new PdfAesSecurityHandler { KeySize = 128, EncryptMetadata = false } };
            yield return new object[] { new PdfAesSecurityHandler { KeySize = 256, EncryptMetadata = false } };
        }

        /// <summary>
        /// The title is also expected to appear in the XMP text built from the document
        /// information.
        /// </summary>
        private static PdfFixedDocument DocumentWithXmp()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation { Title = "Plain title" };
            document.XmpMetadata = new PdfXmpMetadata();
            return document;
        }

        [Theory]
        [MemberData(nameof(MetadataHandlers))]
        public void MetadataStaysUnencryptedWhenEncryptMetadataIsFalse(PdfStandardSecurityHandler handler)
        {
            handler.UserPassword = "user";
            MemoryStream output = new MemoryStream();
            DocumentWithXmp().Save(output, handler);
            byte[] encrypted = output.ToArray();

            QpdfCheck(encrypted, "user");
            // The /Info strings are encrypted, so finding the title in the raw bytes shows that
            // the XMP stream was written in the clear.
            Assert.Contains("Plain title", Encoding.Latin1.GetString(encrypted));
            Assert.Contains("Plain title", new PdfFixedDocument(new MemoryStream(encrypted), "user").XmpMetadata.Metadata);

            // The same kind of file written by qpdf reads back.
            string plain = Path.GetTempFileName(), byQpdf = Path.GetTempFileName();
            File.WriteAllBytes(plain, Save(DocumentWithXmp()));
            // qpdf arguments: user and owner passwords, key length, and --cleartext-metadata;
            // --allow-weak-crypto lets qpdf write RC4.
            List<string> arguments = new List<string> { "--allow-weak-crypto", "--encrypt", "user", "owner", handler.KeySize.ToString(), "--cleartext-metadata" };
            // At 128 bits qpdf is told whether to use AES or RC4, matching the handler under test.
            if (handler.KeySize == 128)
            {
                arguments.Add(handler is PdfAesSecurityHandler ? "--use-aes=y" : "--use-aes=n");
            }
            // "--" closes the encryption options, followed by the input and output files.
            arguments.AddRange(new[] { "--", plain, byQpdf });
            Process.Start("qpdf", arguments).WaitForExit();
            byte[] qpdfFile = File.ReadAllBytes(byQpdf);
            File.Delete(plain);
            File.Delete(byQpdf);
            // A file qpdf encrypted with clear metadata must give the same XMP title.
            Assert.Contains("Plain title", new PdfFixedDocument(new MemoryStream(qpdfFile), "user").XmpMetadata.Metadata);
        }

        [Fact]
        public void FileEncryptedByAnotherProducerOpensAndDecrypts()
        {
            // The fixture was encrypted by qpdf with AES-256 R6, so both passwords must open it.
            AssertQpdfFile(new PdfFixedDocument(Open("qpdf-aes256.pdf"), "user"));
            AssertQpdfFile(new PdfFixedDocument(Open("qpdf-aes256.pdf"), "owner"));
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(Open("qpdf-aes256.pdf"), "wrong"));

            MemoryStream output = new MemoryStream();
            // DecryptFile writes an unencrypted copy using the owner password.
            PdfEncryptor.DecryptFile(Open("qpdf-aes256.pdf"), "owner", output);
            QpdfCheck(output.ToArray());
            // The decrypted copy must pass qpdf's check and keep all of the fixture's contents.
            AssertQpdfFile(new PdfFixedDocument(new MemoryStream(output.ToArray())));
        }
    }
}
