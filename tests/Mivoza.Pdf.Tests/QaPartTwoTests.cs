using System.IO.Compression;
using System.Text;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;
using Mivoza.Pdf.Spatial;
using Mivoza.Pdf.Transforms;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    // Faults seen by running the jobs of issues 9 to 13 on files like those other producers write.
    public class QaPartTwoTests
    {
        // One page whose content, as Ghostscript writes it, holds a Flate-compressed inline image
        // (4 x 4 red, shorter than its raw 48 bytes) inside the optional content group "Layer1",
        // followed by text in the group and text outside it.
        private static PdfFixedDocument InlineImagePage()
        {
            MemoryStream packed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                for (int i = 0; i < 16; i++)
                {
                    zlib.Write(new byte[] { 255, 0, 0 });
                }
            }

            MemoryStream content = new MemoryStream();
            content.Write(Encoding.ASCII.GetBytes("/OC /L1 BDC\nq 100 0 0 100 100 500 cm\nBI /W 4 /H 4 /BPC 8 /CS /RGB /F /Fl ID "));
            content.Write(packed.ToArray());
            content.Write(Encoding.ASCII.GetBytes("\nEI Q\nBT /F1 12 Tf 72 700 Td (Layer text) Tj ET\nEMC\nBT /F1 12 Tf 72 650 Td (Secret text) Tj ET\n"));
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
                offsets.Add(pdf.Position);
                pdf.Write(Encoding.ASCII.GetBytes((i + 1) + " 0 obj\n"));
                if (objects[i] == null)
                {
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
            StringBuilder tail = new StringBuilder("xref\n0 7\n0000000000 65535 f \n");
            offsets.ForEach(o => tail.Append(o.ToString("D10") + " 00000 n \n"));
            tail.Append("trailer\n<< /Size 7 /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            pdf.Write(Encoding.ASCII.GetBytes(tail.ToString()));
            pdf.Position = 0;
            return new PdfFixedDocument(pdf);
        }

        private static PdfFixedDocument SaveAndLoad(PdfFixedDocument document)
        {
            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            stream.Position = 0;
            return new PdfFixedDocument(stream);
        }

        [Fact]
        public void RedactionKeepsACompressedInlineImageAndTheContentAfterIt()
        {
            PdfFixedDocument document = InlineImagePage();
            PdfContentRedactor redactor = new PdfContentRedactor(document.Pages[0]);
            redactor.BeginRedaction();
            redactor.RedactArea(new PdfVisualRectangle(60, 130, 300, 16));
            redactor.ApplyRedaction();

            PdfContentExtractor extractor = new PdfContentExtractor(SaveAndLoad(document).Pages[0]);
            string text = extractor.ExtractText();
            Assert.Contains("Layer text", text);
            Assert.DoesNotContain("Secret", text);
            Assert.Equal(4, Assert.Single(extractor.ExtractImages(false)).Width);
        }

        [Fact]
        public void GrayTransformConvertsACompressedInlineImage()
        {
            PdfFixedDocument document = InlineImagePage();
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToGrayTransform());

            PdfContentExtractor extractor = new PdfContentExtractor(SaveAndLoad(document).Pages[0]);
            PdfVisualImage image = Assert.Single(extractor.ExtractImages(true));
            Assert.Equal(PdfColorSpaceType.Gray, image.ColorSpace.Type);
            MemoryStream raw = new MemoryStream();
            image.Save(raw, PdfVisualImageSaveFormat.Raw);
            Assert.Equal(Enumerable.Repeat((byte)54, 16), raw.ToArray());
            Assert.Contains("Secret text", extractor.ExtractText());
        }

        [Fact]
        public void OptionalContentGroupWithACompressedInlineImageKeepsTheContentAfterIt()
        {
            PdfPageOptionalContent layer = new PdfContentExtractor(InlineImagePage().Pages[0]).ExtractOptionalContentGroup("Layer1");
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawFormXObject(layer, 0, 0, page.Width, page.Height);

            string text = new PdfContentExtractor(SaveAndLoad(document).Pages[0]).ExtractText();
            Assert.Contains("Layer text", text);
            Assert.DoesNotContain("Secret", text);
        }

        [Fact]
        public void RectilinearMeasureOfAViewportIsReadBack()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Viewports = new PdfViewportCollection();
            page.Viewports.Add(new PdfViewport { Name = "Plan", Bounds = new PdfStandardRectangle(0, 0, 300, 300), Measure = new PdfRectilinearMeasure { ScaleRatio = "1 in = 10 ft" } });

            PdfViewport viewport = Assert.Single(SaveAndLoad(document).Pages[0].Viewports);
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
            page.Viewports[1] = replacement;
            PdfNumberFormat feet = new PdfNumberFormat { MeasureUnit = "ft", ConversionFactor = 10, DisplayMeasureUnitAsPrefix = true };
            PdfNumberFormatCollection formats = new PdfNumberFormatCollection { feet, feet, new PdfNumberFormat { MeasureUnit = "in", ConversionFactor = 12 } };
            formats[1] = new PdfNumberFormat { MeasureUnit = "yd", ConversionFactor = 3 };
            replacement.Measure = new PdfRectilinearMeasure { ScaleRatio = "1 in = 10 ft", X = formats, Distance = formats, Area = formats };
            Assert.True(feet.DisplayMeasureUnitAsPrefix);

            PdfViewportCollection loaded = SaveAndLoad(document).Pages[0].Viewports;
            Assert.Equal(new[] { "A", "C" }, loaded.Select(v => v.Name));
            PdfRectilinearMeasure measure = Assert.IsType<PdfRectilinearMeasure>(loaded[1].Measure);
            Assert.Equal(new[] { "ft", "yd" }, measure.X.Select(f => f.MeasureUnit));
            Assert.Equal(2, measure.Distance.Count);
            Assert.True(measure.X[0].DisplayMeasureUnitAsPrefix);
        }
    }
}
