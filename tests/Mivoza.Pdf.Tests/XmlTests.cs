/*
 * Checks SVG import and XMP metadata handling end to end. The SVG tests turn markup into a form
 * drawn on a PDF page, save the document, rasterise page 1 with the external pdftoppm tool, and
 * compare single RGB pixels with colours and positions worked out from the markup. The XMP tests
 * save and reload documents, then query the metadata packet with XPath through the shared helpers
 * near the end. The pdftoppm tool, and for one test the convert command, must be on the path, and
 * the temporary directories the tests create are removed after use.
 */
using System.Diagnostics;
using System.Text;
using Mivoza.Pdf.Graphics.Svg;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class XmlTests
    {
        /// <summary>
        /// Each shape sits in its own area of the 200 x 200 canvas, so one pixel identifies each
        /// shape; the magenta square is clipped to the 20 x 20 square at (160, 160), which leaves
        /// its band from 150 to 160 uncovered.
        /// </summary>
        const string Shapes =
            "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='200'>" +
            "<defs><clipPath id='c'><rect x='160' y='160' width='20' height='20'/></clipPath></defs>" +
            "<rect x='10' y='10' width='60' height='40' fill='#ff0000'/>" +
            "<circle cx='150' cy='40' r='25' fill='#0000ff'/>" +
            "<path d='M 10 120 L 70 120 L 40 180 Z' fill='#00ff00'/>" +
            "<g transform='translate(100,100)'><rect x='10' y='10' width='40' height='40' style='fill:#ffff00'/></g>" +
            "<rect x='150' y='150' width='50' height='50' fill='#ff00ff' clip-path='url(#c)'/>" +
            "</svg>";

        static PdfSvgDrawing Svg(string text)
        {
            // The stream is parsed on construction, which is why a bad root element makes this
            // call throw in the last test.
            return new PdfSvgDrawing(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        // Draws the SVG at its own size on a new page and renders it.
        static Func<int, int, (int R, int G, int B)> RenderSvg(string text)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfSvgDrawing svg = Svg(text);
            svg.RenderSvgDrawing();
            // The form is placed at (0, 0) at its reported size, so raster pixel (x, y) is SVG
            // unit (x, y) when no viewBox rescales it, as the assertions assume.
            document.Pages.Add().Graphics.DrawFormXObject(svg, 0, 0, svg.Width, svg.Height);
            MemoryStream output = new MemoryStream();
            document.Save(output);
            return Render(output.ToArray());
        }

        // Renders page 1 at 72 dpi (1 point = 1 pixel) and returns a pixel reader.
        static Func<int, int, (int R, int G, int B)> Render(byte[] pdf)
        {
            // A fresh directory for each call keeps the fixed names a.pdf and out.ppm of different
            // calls apart.
            string dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllBytes(Path.Combine(dir, "a.pdf"), pdf);
            // The -f 1 -l 1 options limit output to page 1, and -singlefile drops the page-number
            // suffix, so the image lands in out.ppm; with no format option the tool writes PPM.
            Process p = Process.Start(new ProcessStartInfo("pdftoppm", "-r 72 -f 1 -l 1 -singlefile a.pdf out") { WorkingDirectory = dir });
            // The output file is only complete once the process has exited.
            p.WaitForExit();
            byte[] ppm = File.ReadAllBytes(Path.Combine(dir, "out.ppm"));
            // The whole image is already in the ppm array, which the returned closure captures, so
            // the files can go.
            Directory.Delete(dir, true);
            // P6 header: magic, width, height, maxval, each followed by one white-space byte.
            int pos = 0;
            string[] fields = new string[4];
            for (int i = 0; i < 4; i++)
            {
                int start = pos;
                while (!char.IsWhiteSpace((char)ppm[pos])) pos++;
                fields[i] = Encoding.ASCII.GetString(ppm, start, pos - start);
                // Exactly one separator byte is skipped, so after the maxval pos lands on the
                // first pixel byte even when that byte looks like white space.
                pos++;
            }
            // Height and maxval are parsed but only width is needed for indexing.
            int width = int.Parse(fields[1]);
            int offset = pos;
            return (x, y) =>
            {
                // Rows run top to bottom with one byte per channel; with width 200, pixel (40, 30)
                // starts at offset + 3 * (30 * 200 + 40) = offset + 18120.
                int k = offset + 3 * (y * width + x);
                return (ppm[k], ppm[k + 1], ppm[k + 2]);
            };
        }

        [Fact]
        public void SvgShapesAreDrawnInPlace()
        {
            var pixel = RenderSvg(Shapes);
            Assert.Equal((255, 0, 0), pixel(40, 30));       // rect
            Assert.Equal((0, 0, 255), pixel(150, 40));      // circle
            Assert.Equal((0, 255, 0), pixel(40, 130));      // path
            // The translate moves the group's square from 10..50 to 110..150, so (130, 130) turns
            // yellow only if the transform is applied.
            Assert.Equal((255, 255, 0), pixel(130, 130));   // group transform + style attribute
            Assert.Equal((255, 0, 255), pixel(170, 170));   // inside the clip path
            // (155, 155) lies inside the magenta square but outside the clip square 160..180.
            Assert.Equal((255, 255, 255), pixel(155, 155)); // clipped away
            Assert.Equal((255, 255, 255), pixel(100, 70));  // background
        }

        [Fact]
        public void SvgPaintComesFromParentsAndStyleSheetAndViewBoxScales()
        {
            // The viewBox is drawn at twice its size; the first rectangle takes the group's fill,
            // the second its class rule, the third the element rule of the style sheet.
            string text =
                "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100' viewBox='0 0 100 50'>" +
                "<style>/* rules */ .blue { fill: #0000ff } circle { fill: #00ff00 }</style>" +
                "<g fill='#ff0000'><rect x='0' y='0' width='20' height='20'/><rect class='blue' x='30' y='0' width='20' height='20'/></g>" +
                "<circle cx='80' cy='10' r='10'/>" +
                "</svg>";
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfSvgDrawing svg = Svg(text);
            // The 200 x 100 target doubles the 100 x 50 viewBox, so pixel (x, y) is unit (x / 2, y
            // / 2).
            page.Graphics.DrawFormXObject(svg, 0, 0, 200, 100);
            MemoryStream output = new MemoryStream();
            document.Save(output);

            var pixel = Render(output.ToArray());
            // (30, 30) is unit (15, 15) in the first rectangle, (90, 30) is (45, 15) in the second
            // (30..50), (160, 20) is the circle centre (80, 10), and (50, 60) is (25, 30), below
            // both rectangles.
            Assert.Equal((255, 0, 0), pixel(30, 30));
            Assert.Equal((0, 0, 255), pixel(90, 30));
            Assert.Equal((0, 255, 0), pixel(160, 20));
            Assert.Equal((255, 255, 255), pixel(50, 60));
        }

        [Fact]
        public void SvgViewBoxWithAnOffsetShowsItsOwnArea()
        {
            // The viewBox "50 50 100 50" is 100 x 50 units from (50, 50), drawn at twice its size.
            var pixel = RenderSvg(
                "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100' viewBox='50 50 100 50'>" +
                "<rect x='50' y='50' width='20' height='20' fill='#ff0000'/><rect x='130' y='80' width='20' height='20' fill='#0000ff'/></svg>");
            // Pixel (x, y) maps to unit (50 + x / 2, 50 + y / 2): (20, 20) is (60, 60) in the red
            // square, (180, 80) is (140, 90) in the blue one, and (100, 50) is (100, 75), which is
            // empty.
            Assert.Equal((255, 0, 0), pixel(20, 20));
            Assert.Equal((0, 0, 255), pixel(180, 80));
            Assert.Equal((255, 255, 255), pixel(100, 50));
        }

        [Fact]
        public void SvgGradientsRunAsTheSvgDescribes()
        {
            // Vertical linear (y2 as a percentage), linear with the default y2 (horizontal), radial
            // in objectBoundingBox units with the default centre and focus.
            string stops = "<stop offset='0' stop-color='#ff0000'/><stop offset='1' stop-color='#0000ff'/>";
            string text =
                "<svg xmlns='http://www.w3.org/2000/svg' width='400' height='200'><defs>" +
                "<linearGradient id='v' x2='0' y2='100%'>" + stops + "</linearGradient><linearGradient id='h'>" + stops + "</linearGradient>" +
                "<radialGradient id='r'>" + stops + "</radialGradient></defs>" +
                "<rect width='100' height='200' fill='url(#v)'/><rect x='120' width='100' height='200' fill='url(#h)'/>" +
                "<rect x='240' y='50' width='100' height='100' fill='url(#r)'/></svg>";
            var pixel = RenderSvg(text);
            // Rows 2 and 197 sit near the ends of the 200-unit-high rectangle, so they should be
            // close to the first and last stop colours.
            var top = pixel(50, 2); var bottom = pixel(50, 197);
            Assert.True(top.R > 230 && bottom.B > 230, "vertical " + top + " " + bottom);
            var left = pixel(122, 100); var right = pixel(217, 100);
            // Equal colours at y 5 and y 195 of one column show that the default gradient has no
            // vertical component.
            Assert.True(left.R > 230 && right.B > 230 && pixel(170, 5) == pixel(170, 195), "horizontal " + left + " " + right);
            // The default centre is the box centre (290, 100) with radius 50 units; (290, 52) is
            // 48 units out, nearly at the last stop, and the corner (242, 52) is about 68 units
            // out, beyond the radius, so it takes the last stop colour.
            var centre = pixel(290, 100); var edge = pixel(290, 52);
            Assert.True(centre.R > 240 && edge.B > 220 && pixel(242, 52).B > 240, "radial " + centre + " " + edge);
        }

        [Fact]
        public void SvgGradientNamedInAStyleOrByAParentIsPainted()
        {
            string text =
                "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'><defs><linearGradient id='h'>" +
                "<stop offset='0' stop-color='#ff0000'/><stop offset='1' stop-color='#0000ff'/></linearGradient></defs>" +
                "<rect width='100' height='100' style='fill:url(#h)'/><g fill='url(#h)'><rect x='100' width='100' height='100'/></g></svg>";
            var pixel = RenderSvg(text);
            // Column 0 is the rectangle filled through its style attribute and column 100 the one
            // filled through its parent group; each is checked 5 units in from both ends.
            foreach (int x in new[] { 0, 100 })
            {
                var left = pixel(x + 5, 50); var right = pixel(x + 95, 50);
                Assert.True(left.R > 230 && left.B < 30 && right.B > 230 && right.R < 30, x + ": " + left + " " + right);
            }
        }

        [Fact]
        public void SvgAttributesInTheirOtherValidFormsAreRead()
        {
            // Dash array with spaces, an unparseable fill-opacity and stroke-width (default 1),
            // polyline points with spaces only, a zero-radius relative arc, an image file with an
            // upper-case extension.
            string dir = Directory.CreateTempSubdirectory().FullName;
            string png = Path.Combine(dir, "R.PNG");
            // A 20 x 20 red PNG is made with the convert command; the directory is only removed
            // after RenderSvg has returned.
            Process.Start("convert", "-size 20x20 xc:#ff0000 " + png).WaitForExit();
            string text =
                "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='300' height='100'>" +
                "<line x1='0' y1='40' x2='200' y2='40' stroke='#000000' stroke-width='4' stroke-dasharray='10 10'/>" +
                "<path d='M 0 60 h 100 v 40 h -100 z' fill='#0000ff' fill-opacity='bad'/>" +
                "<polyline points='120 60 200 60 200 100 120 100' fill='#00ff00'/>" +
                "<path d='M 220 60 a 0 0 0 0 1 80 0 l 0 40 l -80 0 z' fill='#ff00ff'/>" +
                "<line x1='220' y1='30' x2='300' y2='30' stroke='#000000' stroke-width='bad'/>" +
                "<image width='20' height='20' xlink:href='" + png + "'/></svg>";
            var pixel = RenderSvg(text);
            Directory.Delete(dir, true);
            // A 10-on, 10-off dash over 200 units paints about 100 of them; the range leaves room
            // for edge pixels.
            int black = Enumerable.Range(0, 200).Count(x => pixel(x, 40) == (0, 0, 0));
            Assert.InRange(black, 80, 120);
            // Full blue shows that the unparseable fill-opacity leaves the fill opaque.
            Assert.Equal((0, 0, 255), pixel(50, 80));
            Assert.Equal((0, 255, 0), pixel(160, 80));
            // The zero-radius arc must act as a straight segment to (300, 60) for the closed shape
            // to cover (260, 80).
            Assert.Equal((255, 0, 255), pixel(260, 80));
            // A 1-unit line centred on y 30 spans 29.5 to 30.5 and may be spread over two pixel
            // rows, so the darker of the two is checked.
            Assert.True(Math.Min(pixel(260, 29).R, pixel(260, 30).R) < 128);
            // With no x or y, the image sits at the origin and covers 0..20.
            Assert.Equal((255, 0, 0), pixel(10, 10));
        }

        [Fact]
        public void XmpTitleAndAuthorAreReadBackAfterLoading()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            // The angle brackets check that the title is escaped when written into the XML packet
            // and read back intact.
            document.DocumentInformation.Title = "Quarterly <report>";
            document.DocumentInformation.Author = "Ann Example";
            // An empty packet object; the assertions expect Save to fill it with the title as an
            // rdf:Alt item and the author as an rdf:Seq item.
            document.XmpMetadata = new PdfXmpMetadata();
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal("Quarterly <report>", XmpValue(loaded, "//dc:title/rdf:Alt/rdf:li"));
            Assert.Equal("Ann Example", XmpValue(loaded, "//dc:creator/rdf:Seq/rdf:li"));
        }

        [Fact]
        public void XmpPacketIsReusedAndUpdatedOnTheNextSave()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.Title = "First";
            // An earlier packet, Flate-compressed as other producers store it.
            byte[] packet = Encoding.UTF8.GetBytes(
                "<x:xmpmeta xmlns:x='adobe:ns:meta/'><rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#'>" +
                "<rdf:Description rdf:about='' xmlns:dc='http://purl.org/dc/elements/1.1/'><dc:rights>Kept</dc:rights></rdf:Description>" +
                "<rdf:Description rdf:about='' xmlns:pdf='http://ns.adobe.com/pdf/1.3/' pdf:Producer='Other tool'/>" +
                "</rdf:RDF></x:xmpmeta>");
            MemoryStream compressed = new MemoryStream();
            // ZLibStream gives the zlib-wrapped deflate data that FlateDecode expects; leaveOpen
            // keeps compressed usable, and disposing the zlib stream flushes the last block before
            // ToArray.
            using (var zlib = new System.IO.Compression.ZLibStream(compressed, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                zlib.Write(packet, 0, packet.Length);
            }
            document.XmpMetadata = new PdfXmpMetadata();
            // The Filter entry marks the stream bytes as compressed, so the library has to inflate
            // them before reading the packet.
            document.XmpMetadata.CosDictionary[Mivoza.Pdf.Core.PdfNames.Filter] = Mivoza.Pdf.Core.PdfNames.FlateDecode;
            document.XmpMetadata.CosDictionary.Stream = compressed.ToArray();
            MemoryStream first = new MemoryStream();
            document.Save(first);

            // The packet the library wrote is read again when the loaded document is saved.
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(first.ToArray()));
            // Changing the title on the loaded copy makes the next Save update the packet it read
            // back.
            loaded.DocumentInformation.Title = "Second";
            MemoryStream second = new MemoryStream();
            loaded.Save(second);

            PdfFixedDocument reloaded = new PdfFixedDocument(new MemoryStream(second.ToArray()));
            Assert.Equal("Second", XmpValue(reloaded, "//dc:title/rdf:Alt/rdf:li"));
            Assert.Equal("Kept", XmpValue(reloaded, "//dc:rights"));
            // A single dc:title shows that the old title was replaced rather than joined by a
            // second one.
            Assert.Equal(1, XmpCount(reloaded, "//dc:title"));
            // A property given in the short attribute form is written once, as an element.
            Assert.Equal(0, XmpCount(reloaded, "//@pdf:Producer"));
            Assert.Equal(1, XmpCount(reloaded, "//pdf:Producer"));
        }

        static System.Xml.XmlNodeList XmpNodes(PdfFixedDocument document, string path)
        {
            string text = document.XmpMetadata.Metadata;
            System.Xml.XmlDocument xmp = new System.Xml.XmlDocument();
            xmp.LoadXml(text);
            var ns = new System.Xml.XmlNamespaceManager(xmp.NameTable);
            // Every prefix used in a query path must be registered here; XPath matches by
            // namespace URI, so these prefixes need not match the ones written in the packet.
            ns.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
            ns.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            ns.AddNamespace("pdf", "http://ns.adobe.com/pdf/1.3/");
            return xmp.SelectNodes(path, ns);
        }

        static string XmpValue(PdfFixedDocument document, string path)
        {
            // Only the first match is used; with no match the list indexer yields null and reading
            // InnerText throws.
            return XmpNodes(document, path)[0].InnerText;
        }

        static int XmpCount(PdfFixedDocument document, string path)
        {
            return XmpNodes(document, path).Count;
        }

        [Fact]
        public void SvgWithoutUsableSizeOrSvgRootIsHandledAsTheCodeSays()
        {
            // Width and height that give no positive size, and no viewBox: nothing is drawn and
            // the form keeps its 1x1 size.
            PdfSvgDrawing svg = Svg("<svg width='-5' height='abc'><rect width='10' height='10'/></svg>");
            // This root carries no xmlns, yet it is accepted, unlike the html root below.
            svg.RenderSvgDrawing();
            Assert.Equal(1, svg.Width);
            Assert.Equal(1, svg.Height);

            // A root element other than svg is rejected.
            Assert.Throws<ArgumentException>(() => Svg("<html/>"));
        }
    }
}
