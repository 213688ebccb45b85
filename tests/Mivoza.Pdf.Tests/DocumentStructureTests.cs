/*
 * Exercises tagged structure, PDF/A output, portfolios, viewport measures and the streaming writer
 * from start to finish. Each test builds or loads a document, saves it to bytes, and then checks
 * the result in one of two ways: it reloads the bytes through the library, or it runs the external
 * qpdf tool. In QDF mode, Qpdf turns the saved file into uncompressed text, so assertions can
 * search for the exact PDF tokens that were written. In check mode, qpdf only has to exit with
 * zero. ObjectsFile builds small files by hand from raw object strings, so the loader sees shapes
 * such as nested page trees and self-referencing resources.
 */
using System.Diagnostics;
using System.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Portfolios;
using Mivoza.Pdf.Spatial;
using Mivoza.Pdf.Standards;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    // Tagged PDF, PDF/A, portfolios, measurement and the streaming writer.
    public class DocumentStructureTests
    {
        /// <summary>
        /// Shared solid black brush, used for every piece of text the tests draw.
        /// </summary>
        private static readonly PdfBrush Black = new PdfBrush(new PdfRgbColor(0, 0, 0));

        // Runs qpdf on the bytes: --check, or with QDF output the uncompressed file text.
        private static string Qpdf(byte[] pdf, bool check)
        {
            // A new GUID in each name keeps concurrent calls from writing to the same temporary
            // file.
            string path = Path.Combine(Path.GetTempPath(), "structure-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(path, pdf);
            // Check mode only validates. Otherwise --qdf with object streams disabled writes the
            // whole file to standard output ("-"), so every object appears as plain text for
            // Contains and Matches. Only standard output is redirected.
            ProcessStartInfo info = new ProcessStartInfo("qpdf", check ? "--check " + path : "--qdf --object-streams=disable " + path + " -") { RedirectStandardOutput = true };
            using Process process = Process.Start(info);
            // Standard output is read to the end before WaitForExit, because waiting first could
            // block once qpdf fills the pipe buffer.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // The temporary file is deleted before the exit code is asserted, so a failing run
            // does not leave it behind.
            File.Delete(path);
            // A nonzero exit fails the calling test, so a check-mode call is itself an assertion
            // and its return value is ignored.
            Assert.Equal(0, process.ExitCode);
            return output;
        }

        /// <summary>
        /// MemoryStream.ToArray copies the full contents whatever the stream position is, so no
        /// rewind is needed.
        /// </summary>
        private static byte[] Save(PdfFixedDocument document)
        {
            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            return stream.ToArray();
        }

        [Fact]
        public void TaggedDocumentTiesParagraphAndFigureToTheirMarkedContent()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.StructureTree = new PdfStructureTree();
            PdfStructureElement root = new PdfStructureElement("Document");
            document.StructureTree.StructureElements = root;
            PdfPage page = document.Pages.Add();
            PdfStructureElement paragraph = new PdfStructureElement("P");
            root.AppendChild(paragraph);
            page.Graphics.DrawString("Tagged paragraph", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), Black, 72, 72, paragraph);
            PdfStructureElement figure = new PdfStructureElement("Figure");
            figure.AlternateDescription = "A square";
            root.AppendChild(figure);
            // Begin and End bracket the rectangle, so it is marked as the figure's content and
            // gets MCID 1, following the paragraph's 0.
            page.Graphics.BeginStructureElement(figure);
            page.Graphics.DrawRectangle(new PdfPen(new PdfRgbColor(0, 0, 0), 1), 72, 100, 50, 50);
            page.Graphics.EndStructureElement();

            byte[] saved = Save(document);
            string qdf = Qpdf(saved, false);
            Assert.Contains("/StructTreeRoot", qdf);
            Assert.Contains("/P <</MCID 0 >> BDC", qdf);
            Assert.Contains("/Figure <</MCID 1 >> BDC", qdf);
            Assert.Contains("/Alt (A square)", qdf);
            // The parent tree must be written so marked content on the page can be mapped back to
            // its structure elements.
            Assert.Contains("/ParentTree", qdf);

            // Reloading from the same bytes checks that the library itself reads the tree back,
            // not only that qpdf sees the tokens.
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(saved));
            PdfStructureElement loadedRoot = Assert.IsType<PdfStructureElement>(loaded.StructureTree.StructureElements);
            Assert.Equal("Document", loadedRoot.Type);
        }

        // A file written from the given objects, numbered from 1, with the first as the catalog.
        private static MemoryStream ObjectsFile(string[] objects)
        {
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            // The xref subsection starts at object 0 and has one more entry than there are
            // objects. Entry 0 is the free-list head with generation 65535. Every entry, like this
            // one, is exactly 20 bytes.
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                // The offset is recorded before the object is appended, so it points at the
                // object's first byte. For example, the first object sits at offset 9, the length
                // of "%PDF-1.4\n".
                xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
                // Object numbers are index plus one, so objects[0] becomes object 1, which the
                // trailer names as /Root.
                pdf.Append(i + 1 + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            // The argument string is built before Append runs, so pdf.Length here is still the
            // offset where the xref table begins. That is the value startxref needs.
            pdf.Append(xref + "trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + pdf.Length + "\n%%EOF\n");
            // Offsets were counted in characters, and ASCII encodes each character as one byte, so
            // they stay valid as byte offsets.
            return new MemoryStream(Encoding.ASCII.GetBytes(pdf.ToString()));
        }

        private static PdfFixedDocument LoadObjects(string[] objects) => new PdfFixedDocument(ObjectsFile(objects));

        /// <summary>
        /// Builds a document with the pieces PDF/A expects: an embedded TrueType font, XMP metadata
        /// and an ICC output intent. Tests either save it as is or spoil it.
        /// </summary>
        private static PdfFixedDocument PdfADocument()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // The font and the ICC profile come from fixed system paths, so these tests need those
            // files on the machine.
            using (FileStream font = File.OpenRead("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"))
            {
                // The drawing happens inside the using block, while the font stream is still open.
                page.Graphics.DrawString("Archived text", new PdfUnicodeTrueTypeFont(font, 12, true), Black, 72, 72);
            }
            document.XmpMetadata = new PdfXmpMetadata();
            PdfIccColorSpace profile = new PdfIccColorSpace();
            profile.IccProfile = File.ReadAllBytes("/usr/share/color/icc/sRGB.icc");
            profile.AlternateColorSpace = new PdfRgbColorSpace();
            PdfOutputIntent intent = new PdfOutputIntent();
            intent.Type = PdfOutputIntentType.PdfA1;
            intent.DestinationOutputProfile = profile;
            document.OutputIntents = new PdfOutputIntentCollection();
            document.OutputIntents.Add(intent);
            return document;
        }

        [Theory]
        [InlineData(PdfAFormat.PdfA1b, "1")]
        [InlineData(PdfAFormat.PdfA2b, "2")]
        public void PdfAWritesXmpIdentificationAndOutputIntent(PdfAFormat format, string part)
        {
            MemoryStream output = new MemoryStream();
            // The formatter writes into the stream given to it.
            PdfAFormatter.Save(PdfADocument(), output, format);

            // The first call only has to pass qpdf's check; the second returns the text to search.
            Qpdf(output.ToArray(), true);
            string qdf = Qpdf(output.ToArray(), false);
            Assert.Contains("<pdfaid:part>" + part + "</pdfaid:part>", qdf);
            Assert.Contains("<pdfaid:conformance>B</pdfaid:conformance>", qdf);
            Assert.Contains("/S /GTS_PDFA1", qdf);
            // FontFile2 shows the TrueType font program was embedded in the file.
            Assert.Contains("/FontFile2", qdf);
        }

        [Fact]
        public void PdfAReportsWhatItForbidsInsteadOfSaving()
        {
            PdfFixedDocument document = PdfADocument();
            // A standard Helvetica font is not embedded, and the test expects it to break PDF/A.
            document.Pages[0].Graphics.DrawString("Not embedded", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), Black, 72, 100);
            MemoryStream output = new MemoryStream();

            // Violations are gathered into one aggregate exception, and each inner exception
            // carries an error code.
            PdfAAggregateException error = Assert.Throws<PdfAAggregateException>(() => PdfAFormatter.Save(document, output, PdfAFormat.PdfA1b));
            Assert.Contains(error.InnerExceptions, e => e.ErrorCode == PdfAError.StandardPdfFontIsNotAllowed);
            // Nothing is written to the output when validation fails.
            Assert.Equal(0, output.Length);
        }

        [Fact]
        public void PortfolioWithAFolderAndTwoFilesLoadsBack()
        {
            PdfPortfolio portfolio = new PdfPortfolio();
            PdfPortfolioFolder folder = new PdfPortfolioFolder("Reports");
            portfolio.Folders.Add(folder);
            PdfPortfolioItem first = new PdfPortfolioItem { FileName = "first.txt", Payload = Encoding.ASCII.GetBytes("first file") };
            first.Folder = folder;
            // A number sign, allowed in MIME type names, is stored escaped and reads back as set.
            first.MimeType = "text/x-c#";
            // The getter is checked before saving, so this confirms the stored escaped form is
            // turned back into the value that was set.
            Assert.Equal("text/x-c#", first.MimeType);
            portfolio.Items.Add(first);
            portfolio.Items.Add(new PdfPortfolioItem { FileName = "second.txt", Payload = Encoding.ASCII.GetBytes("second file") });
            MemoryStream saved = new MemoryStream();
            portfolio.Save(saved);
            // qpdf's check confirms the portfolio is a valid file before the library reads it
            // back.
            Qpdf(saved.ToArray(), true);

            // Save leaves the stream at its end, so it is rewound before loading.
            saved.Position = 0;
            PdfPortfolio loaded = new PdfPortfolio(saved);
            Assert.Equal(2, loaded.Items.Count);
            Assert.Equal("Reports", Assert.Single(loaded.Folders).Name);
            // Items are found by name because the test asserts nothing about their order.
            PdfPortfolioItem item = loaded.Items.Single(i => i.FileName == "first.txt");
            Assert.Equal("first file", Encoding.ASCII.GetString(item.Payload));
            // The item's folder link survives the round trip, and the folder is named Reports.
            Assert.Equal("Reports", item.Folder.Name);
        }

        [Fact]
        public void ViewportWithARectilinearMeasureIsWritten()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfViewport viewport = new PdfViewport();
            viewport.Name = "Plan";
            viewport.Bounds = new PdfStandardRectangle(0, 0, 300, 300);
            viewport.Measure = new PdfRectilinearMeasure { ScaleRatio = "1 in = 10 ft" };
            page.Viewports = new PdfViewportCollection();
            page.Viewports.Add(viewport);

            string qdf = Qpdf(Save(document), false);
            // The page gets a /VP array, and its measure is written with subtype RL and the scale
            // ratio in /R.
            Assert.Contains("/VP [", qdf);
            Assert.Contains("/Subtype /RL", qdf);
            Assert.Contains("/R (1 in = 10 ft)", qdf);
        }

        [Fact]
        public void RectilinearMeasureOfAViewportIsReadBack()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Viewports = new PdfViewportCollection();
            page.Viewports.Add(new PdfViewport { Name = "Plan", Bounds = new PdfStandardRectangle(0, 0, 300, 300), Measure = new PdfRectilinearMeasure { ScaleRatio = "1 in = 10 ft" } });

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(Save(document)));
            PdfViewport viewport = Assert.Single(loaded.Pages[0].Viewports);
            // The loaded measure comes back as the rectilinear type with its ratio string intact.
            Assert.Equal("1 in = 10 ft", Assert.IsType<PdfRectilinearMeasure>(viewport.Measure).ScaleRatio);
        }

        [Fact]
        public void ViewportAndNumberFormatListsMatchTheFileAndALoadedMeasureKeepsItsFormats()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Viewports = new PdfViewportCollection();
            PdfViewport first = new PdfViewport { Name = "A", Bounds = new PdfStandardRectangle(0, 0, 100, 100) };
            page.Viewports.Add(first);
            page.Viewports.Add(first);
            page.Viewports.Add(new PdfViewport { Name = "B", Bounds = new PdfStandardRectangle(0, 0, 200, 200) });
            PdfViewport replacement = new PdfViewport { Name = "C", Bounds = new PdfStandardRectangle(0, 0, 300, 300) };
            // Index 1 now holds B, so setting it replaces B with C, giving A, C.
            page.Viewports[1] = replacement;
            PdfNumberFormat feet = new PdfNumberFormat { MeasureUnit = "ft", ConversionFactor = 10, DisplayMeasureUnitAsPrefix = true };
            PdfNumberFormatCollection formats = new PdfNumberFormatCollection { feet, feet, new PdfNumberFormat { MeasureUnit = "in", ConversionFactor = 12 } };
            formats[1] = new PdfNumberFormat { MeasureUnit = "yd", ConversionFactor = 3 };
            // One collection object is shared by X, Distance and Area. Each of them reads back
            // with two formats.
            replacement.Measure = new PdfRectilinearMeasure { ScaleRatio = "1 in = 10 ft", X = formats, Distance = formats, Area = formats };
            // Placing the format in a collection leaves its prefix flag as set.
            Assert.True(feet.DisplayMeasureUnitAsPrefix);

            PdfViewportCollection loaded = new PdfFixedDocument(new MemoryStream(Save(document))).Pages[0].Viewports;
            Assert.Equal(new[] { "A", "C" }, loaded.Select(v => v.Name));
            PdfRectilinearMeasure measure = Assert.IsType<PdfRectilinearMeasure>(loaded[1].Measure);
            Assert.Equal(new[] { "ft", "yd" }, measure.X.Select(f => f.MeasureUnit));
            Assert.Equal(2, measure.Distance.Count);
            // The prefix flag is also written and read back for the first format.
            Assert.True(measure.X[0].DisplayMeasureUnitAsPrefix);
        }

        [Fact]
        public void StreamedDocumentLoadsBackWhole()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            MemoryStream output = new MemoryStream();
            // The writer is started on the output before any page exists.
            document.BeginSave(output);
            for (int i = 1; i <= 3; i++)
            {
                PdfPage page = document.Pages.Add();
                page.Graphics.DrawString("Streamed page " + i, new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), Black, 72, 72);
                // Each page's graphics are saved before the next page is added.
                page.SaveGraphics();
            }
            document.EndSave();

            Qpdf(output.ToArray(), true);
            // Rewind, so the loader reads from the start of what EndSave produced.
            output.Position = 0;
            PdfFixedDocument loaded = new PdfFixedDocument(output);
            Assert.Equal(3, loaded.Pages.Count);
            // Extracting text from the third page checks its content, not just the page count.
            Assert.Contains("Streamed page 3", new Content.PdfContentExtractor(loaded.Pages[2]).ExtractText());
        }

        [Fact]
        public void ContentUnderALoadedElementIsMarkedAndAnIdSetTwiceKeepsOnePair()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.StructureTree = new PdfStructureTree();
            PdfStructureElement root = new PdfStructureElement("Document");
            document.StructureTree.StructureElements = root;
            document.Pages.Add().Graphics.DrawString("Tagged", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), Black, 72, 72, root);
            document.StructureTree.IdentifierMap = new PdfIdMap();
            document.StructureTree.IdentifierMap["id1"] = new PdfStructureElement("P");
            document.StructureTree.IdentifierMap["id1"] = root;

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(Save(document)));
            PdfFormattedParagraph paragraph = new PdfFormattedParagraph("Formatted", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12));
            // The element loaded from the file is reused to tag new content.
            paragraph.StructureElement = (PdfStructureElement)loaded.StructureTree.StructureElements;
            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(paragraph);
            // Drawn on the page that already has MCID 0, the formatted paragraph gets MCID 1.
            loaded.Pages[0].Graphics.DrawFormattedContent(content, 72, 200, 300, 100);

            string qdf = Qpdf(Save(loaded), false);
            // Splitting on the marker and subtracting one counts its occurrences: two sequences
            // tagged Document.
            Assert.Equal(2, qdf.Split("/Document <</MCID").Length - 1);
            Assert.Contains("/Document <</MCID 1 >> BDC", qdf);
            // The parent tree entry for key 0 lists the same element reference twice (the
            // backreference \1), once for MCID 0 and once for MCID 1.
            Assert.Matches(@"/Nums \[\s*0\s*\[\s*(\d+) 0 R\s*\1 0 R\s*\]\s*\]", qdf);
            Assert.Matches(@"/Names \[\s*\(id1\)\s*\d+ 0 R\s*\]", qdf);
        }

        [Fact]
        public void EmptyKeywordsRemoveTheXmpSubjectOfALoadedFile()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.XmpMetadata = new PdfXmpMetadata();
            // With XMP metadata present, the keywords are written as an XMP subject as well as
            // document information.
            document.DocumentInformation.Keywords = "alpha, beta";
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(Save(document)));
            // Setting the keywords to empty on the loaded copy must clear both places. The
            // assertion finds "alpha" nowhere in the saved file.
            loaded.DocumentInformation.Keywords = "";

            Assert.DoesNotContain("alpha", Qpdf(Save(loaded), false));
        }

        [Fact]
        public void PdfAChecksThePagesUnderANestedPageTreeNode()
        {
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Pages /Parent 2 0 R /Kids [4 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 3 0 R /MediaBox [0 0 612 792] /Contents 5 0 R /Resources << /Font << /F1 6 0 R >> >> >>",
                "<< /Length 42 >>\nstream\nBT /F1 12 Tf 72 700 Td (Nested page) Tj ET\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            // The only page is a grandchild of the root Pages node, reached through the
            // intermediate node, object 3.
            PdfFixedDocument document = LoadObjects(objects);

            // The error can only come from the Helvetica font on that nested page, so it proves
            // the check walks the whole page tree.
            PdfAAggregateException error = Assert.Throws<PdfAAggregateException>(() => PdfAFormatter.Save(document, new MemoryStream(), PdfAFormat.PdfA1b));
            Assert.Contains(error.InnerExceptions, e => e.ErrorCode == PdfAError.StandardPdfFontIsNotAllowed);
        }

        [Fact]
        public void UserPropertiesOfALoadedElementAreReadAndAddedAfterThem()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.StructureTree = new PdfStructureTree();
            PdfStructureElement root = new PdfStructureElement("Document");
            document.StructureTree.StructureElements = root;
            document.Pages.Add().Graphics.DrawString("Tagged", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), Black, 72, 72, root);
            PdfUserProperties properties = new PdfUserProperties();
            properties.Properties.Add(new PdfUserProperty { Name = "Width", Value = new Core.Cos.PdfCosString("10") });
            properties.Properties.Add(new PdfUserProperty { Name = "Height", Value = new Core.Cos.PdfCosString("20") });
            // A user-properties attribute holds Width and Height, in that order.
            root.Attributes = new PdfStructureElementAttributeCollection { properties };

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(Save(document)));
            PdfStructureElement loadedRoot = (PdfStructureElement)loaded.StructureTree.StructureElements;
            PdfUserProperties loadedProperties = Assert.IsType<PdfUserProperties>(Assert.Single(loadedRoot.Attributes));
            // The loaded properties keep their order.
            Assert.Equal(new[] { "Width", "Height" }, loadedProperties.Properties.Select(p => p.Name));
            loadedProperties.Properties.Add(new PdfUserProperty { Name = "Depth", Value = new Core.Cos.PdfCosString("30") });
            loadedRoot.Attributes.Add(new PdfStructureElementAttribute());

            PdfStructureElement again = (PdfStructureElement)new PdfFixedDocument(new MemoryStream(Save(loaded))).StructureTree.StructureElements;
            Assert.Equal(2, again.Attributes.Count);
            // The loaded attribute stays first, and the property added after loading follows the
            // two that were read.
            Assert.Equal(new[] { "Width", "Height", "Depth" }, Assert.IsType<PdfUserProperties>(again.Attributes[0]).Properties.Select(p => p.Name));
        }

        [Fact]
        public void WholeNumberPrecisionOfAMeasureIsWrittenAndAPrecisionThatIsNotAPowerOfTenIsRefused()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfNumberFormat feet = new PdfNumberFormat { MeasureUnit = "ft", ConversionFactor = 10, Precision = 1 };
            // A precision of 20 is refused with ArgumentOutOfRangeException, while 1 was accepted
            // just above.
            Assert.Throws<ArgumentOutOfRangeException>(() => feet.Precision = 20);
            page.Viewports = new PdfViewportCollection();
            page.Viewports.Add(new PdfViewport { Name = "Plan", Bounds = new PdfStandardRectangle(0, 0, 300, 300), Measure = new PdfRectilinearMeasure { ScaleRatio = "1 in = 10 ft", X = new PdfNumberFormatCollection { feet } } });

            PdfViewport viewport = Assert.Single(new PdfFixedDocument(new MemoryStream(Save(document))).Pages[0].Viewports);
            // The whole-number precision 1 is written and read back unchanged.
            Assert.Equal(1, Assert.Single(Assert.IsType<PdfRectilinearMeasure>(viewport.Measure).X).Precision);
        }

        [Fact]
        public void LoadedPortfolioSubfolderKnowsItsParent()
        {
            PdfPortfolio portfolio = new PdfPortfolio();
            PdfPortfolioFolder reports = new PdfPortfolioFolder("Reports");
            portfolio.Folders.Add(reports);
            // A subfolder is added to Reports after Reports joins the portfolio.
            reports.Folders.Add(new PdfPortfolioFolder("2024"));
            portfolio.Items.Add(new PdfPortfolioItem { FileName = "a.txt", Payload = Encoding.ASCII.GetBytes("a") });
            MemoryStream saved = new MemoryStream();
            portfolio.Save(saved);

            saved.Position = 0;
            PdfPortfolioFolder loadedReports = Assert.Single(new PdfPortfolio(saved).Folders);
            PdfPortfolioFolder loadedYear = Assert.Single(loadedReports.Folders);
            // The loaded subfolder's Parent is the very instance found in the top-level list, not
            // a copy.
            Assert.Same(loadedReports, loadedYear.Parent);
            // A top-level folder's Parent is not null either, so loaded top-level folders also
            // hang under a parent object.
            Assert.NotNull(loadedReports.Parent);
        }

        [Fact]
        public void LoadedPortfolioWithoutFoldersIsSavedWithoutThemUntilOneIsAdded()
        {
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R /Collection << /Type /Collection /View /T >> >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] >>",
            };
            PdfPortfolio portfolio = new PdfPortfolio(ObjectsFile(objects));
            Assert.Empty(portfolio.Folders);
            MemoryStream saved = new MemoryStream();
            portfolio.Save(saved);
            // Saving unchanged does not add an empty /Folders entry.
            Assert.DoesNotContain("/Folders", Qpdf(saved.ToArray(), false));

            // Adding a folder to the loaded portfolio makes the next save write one, and it loads
            // back by name.
            portfolio.Folders.Add(new PdfPortfolioFolder("Reports"));
            saved = new MemoryStream();
            portfolio.Save(saved);
            saved.Position = 0;
            Assert.Equal("Reports", Assert.Single(new PdfPortfolio(saved).Folders).Name);
        }

        [Fact]
        public void PdfAChecksAFormAndAPatternWhoseResourcesHoldThemselves()
        {
            // Before the walk stopped at resources already on it, this overflowed the stack.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /XObject << /Fm1 5 0 R >> /Pattern << /P1 7 0 R >> >> >>",
                "<< /Length 7 >>\nstream\n/Fm1 Do\nendstream",
                "<< /Type /XObject /Subtype /Form /BBox [0 0 612 792] /Resources << /Font << /F1 6 0 R >> /XObject << /Fm1 5 0 R >> >> /Length 35 >>\nstream\nBT /F1 12 Tf 72 700 Td (Form) Tj ET\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Type /Pattern /PatternType 1 /PaintType 1 /TilingType 1 /XStep 10 /YStep 10 /BBox [0 0 10 10] /Resources << /Pattern << /P1 7 0 R >> >> /Length 0 >>\nstream\n\nendstream",
            };
            // Form 5 lists itself under its own XObject resources, and pattern 7 lists itself
            // under its own Pattern resources. The walk must still reach Helvetica, object 6,
            // through the form.
            PdfFixedDocument document = LoadObjects(objects);

            PdfAAggregateException error = Assert.Throws<PdfAAggregateException>(() => PdfAFormatter.Save(document, new MemoryStream(), PdfAFormat.PdfA1b));
            // The expected error shows the font inside the self-referencing form was found and
            // checked.
            Assert.Contains(error.InnerExceptions, e => e.ErrorCode == PdfAError.StandardPdfFontIsNotAllowed);
        }
    }
}
