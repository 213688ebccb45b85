using System.Diagnostics;
using System.Text;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Utilities;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class QaTests
    {
        private static MemoryStream DocumentWithNames(string tag)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            document.NamedDestinations.Add(new PdfNamedDestination { Name = tag + "-dest", Destination = new PdfPageDirectDestination { Page = page } });
            document.JavaScriptBlocks.Add(new PdfJavaScriptBlock("app.alert('" + tag + "');") { Name = tag + "-js" });
            document.FileAttachments.Add(new PdfDocumentFileAttachment(tag + ".txt", Encoding.ASCII.GetBytes(tag)));
            MemoryStream output = new MemoryStream();
            document.Save(output);
            output.Position = 0;
            return output;
        }

        [Fact]
        public void MergedFileKeepsNamedDestinationsScriptsAndAttachmentsOfBoth()
        {
            MemoryStream output = new MemoryStream();
            PdfMerger.MergeFiles(output, DocumentWithNames("a"), DocumentWithNames("b"));

            PdfFixedDocument merged = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(2, merged.Pages.Count);
            Assert.Equal(new[] { "a-dest", "b-dest" }, merged.NamedDestinations.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(new[] { "a-js", "b-js" }, merged.JavaScriptBlocks.Select(j => j.Name).OrderBy(n => n));
            Assert.Equal(new[] { "a.txt", "b.txt" }, merged.FileAttachments.Select(f => f.FileName).OrderBy(n => n));
        }

        [Fact]
        public void InsertedOutlineToANamedDestinationGoesToTheInsertedPage()
        {
            PdfFixedDocument source = new PdfFixedDocument();
            source.Pages.Add();
            PdfPage target = source.Pages.Add();
            source.NamedDestinations.Add(new PdfNamedDestination { Name = "second", Destination = new PdfPageDirectDestination { Page = target } });
            source.Outline.Add(new PdfOutlineItem { Title = "Second", Destination = new PdfNamedDestination { Name = "second" } });
            MemoryStream input = new MemoryStream();
            source.Save(input);
            input.Position = 0;

            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.InsertFile(1, 0, input);

            PdfPageDirectDestination destination = Assert.IsType<PdfPageDirectDestination>(document.Outline[0].Destination);
            Assert.Same(document.Pages[2], destination.Page);
        }

        [Theory]
        [InlineData(PdfStringVerticalAlign.Top, 45)]
        [InlineData(PdfStringVerticalAlign.Middle, 40)]
        public void AlignedStringKeepsOnlyTheLinesThatFitWithTheirSpacing(PdfStringVerticalAlign align, double height)
        {
            // 10 pt lines (about 11.5 high) with 10 points more from the second line on: at the
            // top the third would end at about 54, past the 45 point box; in the middle of a 40
            // point box the first starts above it and the third would end below it.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions(new PdfStandardFont(PdfStandardFontFace.Helvetica, 10), null, new PdfBrush(new PdfRgbColor()));
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions { X = 50, Y = 50, Width = 200, Height = height, VerticalAlign = align, LineSpacingAdjustment = 10 };
            document.Pages.Add().Graphics.DrawString("Line one\nLine two\nLine three", appearance, layout);
            string pdf = Path.Combine(Path.GetTempPath(), "mivoza-qa-" + Guid.NewGuid().ToString("N") + ".pdf");
            document.Save(pdf);

            ProcessStartInfo info = new ProcessStartInfo("pdftotext", pdf + " -") { RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Contains("Line two", text);
                Assert.DoesNotContain("Line three", text);
            }
        }

        [Theory]
        // The C check symbol of CODEAK0 is the ($) shift symbol (value 43).
        [InlineData("code93", "CODEAK0", "CODE-93:CODEAK0")]
        [InlineData("codabar", "31117013206375", "Codabar:A31117013206375B")]
        public void LinearBarcodeWithShiftOrStopSymbolDecodes(string kind, string value, string expected)
        {
            Pdf1DBarcode barcode = kind == "code93" ? new PdfCode93Barcode() : new PdfCodabarBarcode();
            barcode.Data = value;
            barcode.XDimension = 2;
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawBarcode(barcode, 40, 40);
            string pdf = Path.Combine(Path.GetTempPath(), "mivoza-qa-" + Guid.NewGuid().ToString("N"));
            document.Save(pdf + ".pdf");

            Process.Start("pdftoppm", "-r 200 -png -singlefile " + pdf + ".pdf " + pdf).WaitForExit();
            ProcessStartInfo zbar = new ProcessStartInfo("zbarimg", "-q -Scodabar.enable " + pdf + ".png") { RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(zbar))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(expected, output.Trim());
            }
        }
    }
}
