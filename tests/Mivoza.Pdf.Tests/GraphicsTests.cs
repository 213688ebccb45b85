/*
 * Tests that drive the page graphics API and check both what is written and how it renders. Save
 * writes the document to a temporary folder and requires qpdf --check to pass. It then uses qpdf
 * to decompress streams into searchable text and renders the page with pdftoppm. The resulting
 * Saved holds that text and the raw RGB pixels, and Pixel reads a pixel by page coordinates. Most
 * tests match operator sequences with regexes and probe a few pixels within a tolerance. The last
 * tests render nothing: they evaluate PDF functions, indexed colours and the bit stream directly.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Internal;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Transforms;
using Xunit;

namespace Mivoza.Pdf.Tests
{
	/// <summary>
	/// Vector graphics: each job draws on a page, saves it, then reads the content stream back
	/// (qpdf, uncompressed) and renders it (pdftoppm at 72 dpi, so one pixel is one point and
	/// pixel rows grow downward like the page graphics' coordinates).
	/// </summary>
	public class GraphicsTests
	{
		/// <summary>
		/// Holds the result of Save. The text is the uncompressed file decoded as Latin-1, so each
		/// byte maps to exactly one char and binary stream data cannot break regex matching. Rgb
		/// holds the rendered page as packed rows of 8-bit RGB.
		/// </summary>
		private sealed class Saved
		{
			public string Text;
			public int Width;
			public int Height;
			public byte[] Rgb;

			public (int R, int G, int B) Pixel(int x, int y)
			{
				// Rows are Width pixels of 3 bytes each with no padding, so (x, y) starts at (y *
				// Width + x) * 3. For example, x = 2, y = 1 on a 10-pixel-wide image starts at
				// byte 36.
				int i = (y * Width + x) * 3;
				return (Rgb[i], Rgb[i + 1], Rgb[i + 2]);
			}
		}

		private static Saved Save(PdfFixedDocument document)
		{
			// A unique folder per call keeps parallel tests apart. The finally block deletes it
			// even when an assertion fails.
			string dir = Path.Combine(Path.GetTempPath(), "graphics-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				string pdf = Path.Combine(dir, "a.pdf");
				using (FileStream stream = File.Create(pdf))
					document.Save(stream);

				// A nonzero exit from qpdf --check fails the test before any content or pixel
				// check runs.
				Assert.Equal(0, Run("qpdf", "--check \"" + pdf + "\""));
				string plain = Path.Combine(dir, "plain.pdf");
				// Decompressing streams and disabling object streams makes content operators and
				// dictionaries appear as plain text in one file.
				Assert.Equal(0, Run("qpdf", "--stream-data=uncompress --object-streams=disable \"" + pdf + "\" \"" + plain + "\""));
				// Rendering uses the saved file, not the uncompressed copy.
				Assert.Equal(0, Run("pdftoppm", "-r 72 -singlefile \"" + pdf + "\" \"" + Path.Combine(dir, "p") + "\""));

				Saved saved = new Saved { Text = Encoding.Latin1.GetString(File.ReadAllBytes(plain)) };
				ReadPpm(File.ReadAllBytes(Path.Combine(dir, "p.ppm")), saved);
				return saved;
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		private static int Run(string tool, string arguments)
		{
			using (Process process = Process.Start(new ProcessStartInfo(tool, arguments) { RedirectStandardOutput = true, RedirectStandardError = true }))
			{
				// Standard output and standard error are read to their end and discarded before
				// waiting for exit; only the exit code is returned.
				process.StandardOutput.ReadToEnd();
				process.StandardError.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		// P6 header: magic, width, height, maxval, each followed by one whitespace byte.
		private static void ReadPpm(byte[] data, Saved saved)
		{
			int pos = 0;
			string[] fields = new string[4];
			// Reads four whitespace-separated tokens in order: magic, width, height and maxval.
			for (int f = 0; f < 4; f++)
			{
				while (char.IsWhiteSpace((char)data[pos])) pos++;
				int start = pos;
				while (!char.IsWhiteSpace((char)data[pos])) pos++;
				fields[f] = Encoding.ASCII.GetString(data, start, pos - start);
			}
			// Skips exactly the one whitespace byte after maxval. Skipping more could swallow a
			// first pixel byte whose value happens to be a whitespace character.
			pos++;
			saved.Width = int.Parse(fields[1]);
			saved.Height = int.Parse(fields[2]);
			// Everything after the header is pixel data; Pixel reads it as one byte per channel.
			saved.Rgb = data.AsSpan(pos).ToArray();
		}

		private static void AssertColor((int R, int G, int B) expected, (int R, int G, int B) actual, int tolerance = 24)
		{
			// Passes when every channel is within the tolerance. For example, an expected 128 with
			// the default 24 accepts values from 104 to 152.
			Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance && Math.Abs(expected.B - actual.B) <= tolerance,
				"expected " + expected + " but was " + actual);
		}

		/// <summary>
		/// The page background wherever nothing was drawn.
		/// </summary>
		private static readonly (int, int, int) White = (255, 255, 255);

		[Fact]
		public void FilledAndStrokedPathUsesDashCapAndJoin()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfPen pen = new PdfPen(new PdfRgbColor(255, 0, 0), 4) { DashPattern = new double[] { 6, 3 }, LineCap = PdfLineCap.Round, LineJoin = PdfLineJoin.Bevel };
			PdfPath path = new PdfPath();
			path.StartSubpath(20, 20);
			path.AddLineTo(220, 20);
			path.AddLineTo(120, 200);
			path.CloseSubpath();
			page.Graphics.DrawPath(pen, new PdfBrush(new PdfRgbColor(0, 0, 255)), path);

			Saved saved = Save(document);
			// Checks the dash array, the round cap (1 J) and the bevel join (2 j). The triangle is
			// then closed with h and painted with B, which fills and strokes in one operator.
			Assert.Matches(@"\[6 3 \] 0 d\s+", saved.Text);
			Assert.Matches(@"1 J\s+2 j", saved.Text);
			Assert.Matches(@"20 20 m\s+220 20 l\s+120 200 l\s+h\s+B\s", saved.Text);
			// (120, 80) lies inside the triangle and is filled blue. (120, 20) lies on the top
			// edge, under the red stroke.
			AssertColor((0, 0, 255), saved.Pixel(120, 80));
			AssertColor((255, 0, 0), saved.Pixel(120, 20));
		}

		[Fact]
		public void ColorsOfEveryColorSpaceAreWrittenAndPainted()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfIccColorSpace icc = new PdfIccColorSpace();
			icc.IccProfile = new byte[128];
			PdfIndexedColorSpace indexed = new PdfIndexedColorSpace();
			indexed.ColorCount = 2;
			// Two table entries of three bytes each; index 1 is (0, 128, 0), which the expected
			// list below matches.
			indexed.ColorTable = new byte[] { 255, 0, 0, 0, 128, 0 };
			PdfSeparationColorSpace separation = new PdfSeparationColorSpace();
			separation.Colorant = "Spot";
			PdfDeviceNColorSpace deviceN = new PdfDeviceNColorSpace();
			deviceN.ColorantNames.Add("Spot1");
			PdfColor[] colors =
			{
				new PdfGrayColor(0.5),
				new PdfRgbColor(0, 200, 0),
				new PdfCmykColor(0, 1, 1, 0),
				new PdfLabColor(new PdfLabColorSpace()) { L = 50, A = 0, B = 0 },
				new PdfIccColor(icc) { ColorComponents = new double[] { 0, 0, 1 } },
				new PdfIndexedColor(indexed) { ColorIndex = 1 },
				new PdfSeparationColor(separation) { Tint = 1 },
				new PdfDeviceNColor(deviceN) { ColorComponents = new double[] { 1 } },
				new PdfCalRgbColor(new PdfCalRgbColorSpace()) { Red = 1, Green = 1, Blue = 0 },
				new PdfCalGrayColor(new PdfCalGrayColorSpace()) { Gray = 0 },
			};
			// Each colour fills a 40 by 40 square, spaced 50 points apart starting at x = 10, so
			// square i is probed at its centre (30 + 50i, 40).
			for (int i = 0; i < colors.Length; i++)
				page.Graphics.DrawRectangle(new PdfBrush(colors[i]), 10 + i * 50, 20, 40, 40);

			Saved saved = Save(document);
			foreach (string family in new[] { "/Lab", "/ICCBased", "/Indexed", "/Separation", "/DeviceN", "/CalRGB", "/CalGray" })
				Assert.Contains(family, saved.Text);
			// CMYK is selected by the device space name with sc, not through a colour-space
			// resource.
			Assert.Matches(@"/DeviceCMYK cs\s+0 1 1 0 sc", saved.Text);
			// The special spaces are selected through a /CSn resource with scn; a single component
			// of 1 matches the separation and DeviceN colours.
			Assert.Matches(@"/CS\d+ cs\s+1 scn", saved.Text);
			(int, int, int)[] expected = { (128, 128, 128), (0, 200, 0), (237, 28, 36), (119, 119, 119), (0, 0, 255), (0, 128, 0), (0, 0, 0), (0, 0, 0), (255, 255, 0), (0, 0, 0) };
			// The tolerance is widened to 48 for this list.
			for (int i = 0; i < expected.Length; i++)
				AssertColor(expected[i], saved.Pixel(30 + i * 50, 40), 48);
		}

		[Fact]
		public void TransformAppliesUntilTheStateIsRestored()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfBrush orange = new PdfBrush(new PdfRgbColor(255, 128, 0));
			page.Graphics.SaveGraphicsState();
			// The translation and the rotation sit between q and Q, so the second 20 by 20 square
			// is drawn untransformed at the page's top-left.
			page.Graphics.TranslateTransform(300, 100);
			page.Graphics.RotateTransform(45);
			page.Graphics.DrawRectangle(orange, 0, 0, 40, 40);
			page.Graphics.RestoreGraphicsState();
			page.Graphics.DrawRectangle(orange, 0, 0, 20, 20);

			Saved saved = Save(document);
			// The rotation is written as a second cm after the translation. cos 45° and sin 45°
			// are both about 0.7071, and their signs fix the direction of the turn.
			Assert.Matches(@"q\s+1 0 0 1 300 100 cm\s+0\.7071\d* -0\.7071\d* 0\.7071\d* 0\.7071\d* 0 0 cm", saved.Text);
			AssertColor((255, 128, 0), saved.Pixel(328, 100));
			// (35, 35) relative to the origin would lie inside the square without the rotation,
			// but after the 45° turn it falls outside.
			AssertColor(White, saved.Pixel(335, 135));
			AssertColor((255, 128, 0), saved.Pixel(10, 10));
			// The only save was already restored, so another restore has nothing to pop and
			// throws.
			Assert.Throws<InvalidOperationException>(() => page.Graphics.RestoreGraphicsState());
		}

		[Fact]
		public void ClipLimitsPaintingToThePath()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfPath clip = new PdfPath();
			// A 100 by 100 ellipse box at (100, 100) is a circle centred at (150, 150) with radius
			// 50. The probe (105, 105) is about 63.6 from the centre, so it lies outside the clip.
			clip.AddEllipse(100, 100, 100, 100);
			page.Graphics.SaveGraphicsState();
			page.Graphics.SetClip(clip, PdfFillMode.EvenOdd);
			page.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(0, 128, 128)), 80, 80, 140, 140);
			page.Graphics.RestoreGraphicsState();

			Saved saved = Save(document);
			// W* clips with the even-odd rule, and n ends the path without painting it.
			Assert.Matches(@"W\*\s+n\s", saved.Text);
			AssertColor((0, 128, 128), saved.Pixel(150, 150));
			AssertColor(White, saved.Pixel(105, 105));
		}

		[Fact]
		public void TransparencyWithBlendModeGoesThroughAnExtendedGraphicState()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			page.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(0, 0, 255)), 20, 20, 100, 100);
			// The state set here stays active for the rest of the content, so only the second
			// rectangle is half transparent and multiplied.
			page.Graphics.SetExtendedGraphicState(new PdfExtendedGraphicState { FillAlpha = 0.5, BlendMode = PdfBlendMode.Multiply });
			page.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(255, 255, 0)), 70, 20, 100, 100);

			Saved saved = Save(document);
			Assert.Matches(@"/GS\d+ gs", saved.Text);
			Assert.Matches(@"/BM /Multiply", saved.Text);
			// In the overlap, yellow multiplied onto blue is black, and at half alpha over blue
			// that gives (0, 0, 128). Past the blue square, yellow multiplied onto white stays
			// yellow, and at half alpha over white that gives (255, 255, 128).
			AssertColor((0, 0, 128), saved.Pixel(100, 70));
			AssertColor((255, 255, 128), saved.Pixel(150, 70));
		}

		[Fact]
		public void HatchBrushAndTilingPatternFillWithTheirCells()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfHatchBrush hatch = new PdfHatchBrush(PdfHatchBrushStyle.CheckerBoard) { HatchColor = new PdfPen(new PdfRgbColor(0, 0, 255), 1) };
			page.Graphics.DrawRectangle(hatch, 0, 0, 200, 200);
			PdfColoredTilingPattern tile = new PdfColoredTilingPattern(10, 10);
			tile.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(0, 160, 0)), 0, 0, 5, 10);
			page.Graphics.DrawRectangle(new PdfPatternBrush(new PdfPatternColor(new PdfPatternColorSpace(tile))), 300, 0, 100, 100);

			Saved saved = Save(document);
			Assert.Matches(@"/Pattern cs\s+/PAT\d+ scn", saved.Text);
			Assert.Matches(@"/PatternType 1", saved.Text);
			int blue = 0, green = 0, white = 0;
			// Counts exact colours along row 100 of the hatch and row 50 of the tile. x / 2 makes
			// the 200 steps cover the 100-wide tiled rectangle twice. About half of each row
			// should be the pattern colour, hence the range of 60 to 140.
			for (int x = 0; x < 200; x++)
			{
				var p = saved.Pixel(x, 100);
				if (p == (0, 0, 255)) blue++;
				if (p == (255, 255, 255)) white++;
				var q = saved.Pixel(300 + x / 2, 50);
				if (q == (0, 160, 0)) green++;
			}
			Assert.InRange(blue, 60, 140);
			Assert.InRange(white, 60, 140);
			Assert.InRange(green, 60, 140);
		}

		[Fact]
		public void AxialAndRadialShadingsPaintTheirGradients()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfAxialShading axial = new PdfAxialShading { StartColor = new PdfRgbColor(255, 0, 0), EndColor = new PdfRgbColor(0, 0, 255), StartPoint = new PdfPoint(0, 0), EndPoint = new PdfPoint(200, 0) };
			PdfPath left = new PdfPath();
			left.AddRectangle(0, 0, 200, 100);
			page.Graphics.SaveGraphicsState();
			page.Graphics.SetClip(left);
			// sh paints the shading everywhere, so the clip set just before bounds it to the
			// rectangle; the gradient runs red at x 0 to blue at x 200.
			page.Graphics.DrawShading(axial);
			page.Graphics.RestoreGraphicsState();
			PdfRadialShading radial = new PdfRadialShading { StartColor = new PdfRgbColor(255, 255, 0), EndColor = new PdfRgbColor(0, 128, 0), StartCircleCenter = new PdfPoint(350, 50), StartCircleRadius = 0, EndCircleCenter = new PdfPoint(350, 50), EndCircleRadius = 50 };
			PdfPath right = new PdfPath();
			right.AddRectangle(300, 0, 100, 100);
			page.Graphics.SaveGraphicsState();
			page.Graphics.SetClip(right);
			page.Graphics.DrawShading(radial);
			page.Graphics.RestoreGraphicsState();

			Saved saved = Save(document);
			Assert.Matches(@"/SH\d+ sh", saved.Text);
			Assert.Matches(@"/ShadingType 2", saved.Text);
			Assert.Matches(@"/ShadingType 3", saved.Text);
			AssertColor((255, 0, 0), saved.Pixel(2, 50), 16);
			// At x = 100, halfway along, each channel is interpolated halfway: (128, 0, 128).
			AssertColor((128, 0, 128), saved.Pixel(100, 50), 16);
			AssertColor((0, 0, 255), saved.Pixel(198, 50), 16);
			// The radial shading runs from radius 0, yellow, at (350, 50) to radius 50, green.
			// (350, 99) is 49 from the centre, so it is close to the end colour.
			AssertColor((255, 255, 0), saved.Pixel(350, 50), 16);
			AssertColor((0, 128, 0), saved.Pixel(350, 99), 24);
		}

		[Fact]
		public void ShadingAndTilingPatternsLieInThePageCoordinates()
		{
			// A vertical gradient brush runs top to bottom over its rectangle, moved down 100 by a
			// transform; a tiling cell starts at the page's top-left corner, upright.
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfAxialShading axial = new PdfAxialShading { StartColor = new PdfRgbColor(255, 0, 0), EndColor = new PdfRgbColor(0, 0, 255), StartPoint = new PdfPoint(0, 0), EndPoint = new PdfPoint(0, 200) };
			page.Graphics.SaveGraphicsState();
			page.Graphics.TranslateTransform(0, 100);
			// Under the translation the rectangle covers y 100 to 300 on the page, and the
			// gradient runs over 0 to 200 in the same transformed space. So y 101 is red, y 200 is
			// the midpoint and y 298 is blue.
			page.Graphics.DrawRectangle(new PdfPatternBrush(new PdfPatternColor(new PdfPatternColorSpace(new PdfShadingPattern(axial)))), 0, 0, 100, 200);
			page.Graphics.RestoreGraphicsState();
			PdfColoredTilingPattern tile = new PdfColoredTilingPattern(20, 20);
			tile.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(0, 160, 0)), 0, 0, 20, 5);
			// Tile cells start at the page's top-left, not the rectangle's. The rectangle starts
			// at y 100, a multiple of 20, so it begins with a 5-point green band: y 102 is green
			// and y 110 is white.
			page.Graphics.DrawRectangle(new PdfPatternBrush(new PdfPatternColor(new PdfPatternColorSpace(tile))), 200, 100, 100, 200);

			Saved saved = Save(document);
			AssertColor((255, 0, 0), saved.Pixel(50, 101));
			AssertColor((128, 0, 128), saved.Pixel(50, 200));
			AssertColor((0, 0, 255), saved.Pixel(50, 298));
			AssertColor((0, 160, 0), saved.Pixel(250, 102));
			AssertColor(White, saved.Pixel(250, 110));
		}

		[Fact]
		public void CopiesOfAPatternPenAndAParagraphKeepTheirPaint()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfUncoloredTilingPattern stencil = new PdfUncoloredTilingPattern(10, 10);
			stencil.Graphics.DrawRectangle(new PdfBrush(new PdfGrayColor(0)), 0, 0, 10, 10);
			PdfPatternPen pen = new PdfPatternPen(new PdfPatternColor(new PdfPatternColorSpace(stencil)), 10) { UncoloredPatternPaintColor = new PdfRgbColor(255, 0, 0) };
			// A copy of the pen is drawn rather than the pen itself, so the copy must carry the
			// uncoloured paint colour.
			page.Graphics.DrawLine(new PdfPatternPen(pen), 20, 20, 200, 20);
			PdfFormattedParagraph paragraph = new PdfFormattedParagraph(new PdfFormattedTextBlock("Hello", new PdfStandardFont(PdfStandardFontFace.Helvetica, 20))) { BackgroundColor = new PdfBrush(new PdfRgbColor(255, 255, 0)) };
			PdfFormattedContent content = new PdfFormattedContent();
			// Likewise, a copy of the paragraph is added, and it must keep the yellow background.
			content.Paragraphs.Add(new PdfFormattedParagraph(paragraph));
			page.Graphics.DrawFormattedContent(content, 20, 50, 300, 100);

			Saved saved = Save(document);
			AssertColor((255, 0, 0), saved.Pixel(100, 20));
			AssertColor((255, 255, 0), saved.Pixel(250, 55));
		}

		[Fact]
		public void GS1BarcodesWithoutCheckSumAreDrawn()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			page.Graphics.DrawBarcode(new PdfSscc18Barcode { Data = "12345678901234567", EnableCheckSum = false }, 20, 20);
			page.Graphics.DrawBarcode(new PdfEan128Barcode { Data = "12345678", ApplicationIdentifier = "10", EnableCheckSum = false }, 20, 120);

			Saved saved = Save(document);
			// Only checks that some black bar appears within 100 points of each barcode's left
			// edge.
			Assert.Contains(Enumerable.Range(20, 100), x => saved.Pixel(x, 40) == (0, 0, 0));
			Assert.Contains(Enumerable.Range(20, 100), x => saved.Pixel(x, 140) == (0, 0, 0));
		}

		[Fact]
		public void PlanetDigitsHaveThreeTallBarsEach()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			page.Graphics.DrawBarcode(new PdfPlanetBarcode("123456789012") { XDimension = 3, BarcodeTextPosition = PdfBarcodeTextPosition.None }, 20, 20);

			Saved saved = Save(document);
			// Rows that contain any black pixel, in top-to-bottom order. The first is the top of
			// the tall bars; the last is the bottom row, which every bar reaches.
			int[] rows = Enumerable.Range(0, 150).Where(y => Enumerable.Range(0, 500).Any(x => saved.Pixel(x, y) == (0, 0, 0))).ToArray();
			// Counts black runs in a row by their left edges: a pixel at x is black and the pixel
			// at x - 1 is not.
			int Bars(int y) => Enumerable.Range(1, 499).Count(x => saved.Pixel(x, y) == (0, 0, 0) && saved.Pixel(x - 1, y) != (0, 0, 0));
			// Twelve digits and the check digit, five bars each, between two tall frame bars.
			Assert.Equal(2 + 13 * 5, Bars(rows.Last()));
			// Only tall bars reach the top row: three per digit plus the two frame bars.
			Assert.Equal(2 + 13 * 3, Bars(rows.First()));
		}

		[Fact]
		public void ContentInALayerIsMarkedAndListedInOptionalContentProperties()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			// The properties object is set on the document before the group is used on the page.
			document.OptionalContentProperties = new PdfOptionalContentProperties();
			PdfPage page = document.Pages.Add();
			PdfOptionalContentGroup layer = new PdfOptionalContentGroup { Name = "Layer A" };
			page.Graphics.BeginOptionalContentGroup(layer);
			page.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(128, 0, 128)), 20, 20, 100, 60);
			page.Graphics.EndOptionalContentGroup();

			Saved saved = Save(document);
			Assert.Matches(@"/OCProperties", saved.Text);
			Assert.Matches(@"/Type /OCG", saved.Text);
			Assert.Matches(@"\(Layer A\)", saved.Text);
			// The layer's content is wrapped in /OC /name BDC ... EMC, with the fill operator f
			// inside and no Q between BDC and it.
			Assert.Matches(@"/OC /OCG_[0-9a-f]+ BDC[^Q]*\sf\s+EMC", saved.Text);
			AssertColor((128, 0, 128), saved.Pixel(70, 50));
		}

		[Theory]
		// A nested array with no node before it, at the top of the Order array and inside one.
		[InlineData("[[4 0 R 5 0 R 6 0 R]]", "A B C")]
		[InlineData("[4 0 R [[5 0 R 6 0 R]]]", "A(B C)")]
		public void LoadedLayerOrderKeepsEveryGroupOfANestedArrayWithNoNodeBeforeIt(string order, string expected)
		{
			string text = "%PDF-1.7\n1 0 obj << /Type /Catalog /Pages 2 0 R /OCProperties << /OCGs [4 0 R 5 0 R 6 0 R] /D << /Order " + order + " >> >> >> endobj\n" +
				"2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] >> endobj\n" +
				"4 0 obj << /Type /OCG /Name (A) >> endobj\n5 0 obj << /Type /OCG /Name (B) >> endobj\n6 0 obj << /Type /OCG /Name (C) >> endobj\n" +
				"trailer << /Root 1 0 R /Size 7 >>\n%%EOF\n";
			PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(text)));

			Func<PdfOptionalContentDisplayTreeNodeCollection, string> names = null;
			// names is declared first so the lambda can call itself. A node with children prints
			// as Name(children), for example A(B C).
			names = nodes => string.Join(" ", nodes.Select(n => n.Group.Name + (n.Nodes.Count > 0 ? "(" + names(n.Nodes) + ")" : "")));
			Assert.Equal(expected, names(document.OptionalContentProperties.DisplayTree.Nodes));
		}

		[Fact]
		public void BrushesAcceptOnlyTheirKindOfColor()
		{
			PdfPatternColor pattern = new PdfPatternColor(new PdfPatternColorSpace(new PdfColoredTilingPattern(5, 5)));
			// A plain brush rejects a pattern colour, and a pattern brush rejects a colour that is
			// not a pattern.
			Assert.Throws<ArgumentException>(() => new PdfBrush(pattern));
			Assert.Throws<ArgumentException>(() => new PdfPatternBrush(pattern) { Color = new PdfRgbColor() });
		}

		[Fact]
		public void UncoloredTilingPatternIsPaintedWithThePaintColor()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfUncoloredTilingPattern stencil = new PdfUncoloredTilingPattern(10, 10);
			stencil.Graphics.DrawRectangle(new PdfBrush(new PdfGrayColor(0)), 0, 0, 5, 10);
			PdfPatternBrush brush = new PdfPatternBrush(new PdfPatternColor(new PdfPatternColorSpace(stencil)));
			// An uncoloured pattern has no colour of its own, so drawing with it before a paint
			// colour is set throws.
			Assert.Throws<ArgumentException>(() => page.Graphics.DrawRectangle(brush, 0, 0, 100, 100));

			brush.UncoloredPatternPaintColor = new PdfRgbColor(255, 0, 0);
			page.Graphics.DrawRectangle(brush, 0, 0, 100, 100);

			Saved saved = Save(document);
			// The paint colour's components come before the pattern name in scn; 1 0 0 is red.
			Assert.Matches(@"/CS\d+ cs\s+1 0 0 /PAT\d+ scn", saved.Text);
			Assert.Matches(@"/PaintType 2", saved.Text);
			int red = 0;
			for (int x = 0; x < 100; x++)
				if (saved.Pixel(x, 50) == (255, 0, 0))
					red++;
			// Five of every ten points are painted, so about half of the 100 samples should be
			// red.
			Assert.InRange(red, 30, 70);
		}

		[Fact]
		public void FunctionsEvaluateStitchedSampledAndPostScriptParts()
		{
			PdfStitchingFunction stitching = new PdfStitchingFunction();
			stitching.Domain = new double[] { 0, 1 };
			stitching.Functions.Add(new PdfExponentialFunction(new double[] { 1, 0, 0 }, new double[] { 0, 1, 0 }, 1) { Domain = new double[] { 0, 1 } });
			stitching.Functions.Add(new PdfExponentialFunction(new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 }, 1) { Domain = new double[] { 0, 1 } });
			stitching.Bounds = new double[] { 0.5 };
			stitching.Encode = new double[] { 0, 1, 0, 1 };
			// Bounds 0.5 splits the domain, and Encode maps each half back onto 0 to 1. An input
			// of 0.25 becomes 0.5 in the first function, halfway from red to green: (0.5, 0.5, 0).
			// An input of 0.75 becomes 0.5 in the second: (0, 0.5, 0.5).
			Assert.Equal(new double[] { 0.5, 0.5, 0 }, stitching.Calculate(new double[] { 0.25 }));
			Assert.Equal(new double[] { 0, 0.5, 0.5 }, stitching.Calculate(new double[] { 0.75 }));

			PdfSampleFunction sampled = new PdfSampleFunction(new[] { 2 }, 8, PdfFunctionInterpolationMode.Linear, null, null, new byte[] { 0, 0, 0, 255, 0, 255 });
			sampled.Domain = new double[] { 0, 1 };
			sampled.Range = new double[] { 0, 1, 0, 1, 0, 1 };
			// Two samples of three 8-bit components, (0, 0, 0) and (255, 0, 255). Linear
			// interpolation at 0.5 gives (0.5, 0, 0.5) once scaled to Range.
			Assert.Equal(new double[] { 0.5, 0, 0.5 }, sampled.Calculate(new double[] { 0.5 }));

			PdfPostScriptFunction program = new PdfPostScriptFunction(Encoding.ASCII.GetBytes("{2 mul 1 exch sub}")) { Domain = new double[] { 0, 1 }, Range = new double[] { 0, 1 } };
			// 2 mul, then 1 exch sub, computes 1 - 2x, so 0.25 gives 0.5.
			Assert.Equal(new double[] { 0.5 }, program.Calculate(new double[] { 0.25 }));
			PdfRgbColor spot = new PdfSeparationColor(new PdfSeparationColorSpace()) { Tint = 0.5 }.ToRgbColor();
			// A separation space with nothing set converts tint 0.5 to the same RGB as CMYK (0.5,
			// 0.5, 0.5, 0.5).
			Assert.Equal(new PdfCmykColor(0.5, 0.5, 0.5, 0.5).ToRgbColor(), spot);
		}

		[Fact]
		public void PostScriptConditionalsAndTheDefaultC1Evaluate()
		{
			// An ifelse followed by an if in the same procedure; each runs only its chosen branch.
			PdfPostScriptFunction program = new PdfPostScriptFunction(Encoding.ASCII.GetBytes("{0.5 lt {0.2} {0.75} ifelse dup 0.5 gt {pop 1} if}")) { Domain = new double[] { 0, 1 }, Range = new double[] { 0, 1 } };
			// For 0.25, lt is true, so 0.2 is pushed; 0.2 is not greater than 0.5, so it stays.
			// For 0.75, 0.75 is pushed; it is greater than 0.5, so it is popped and replaced by 1.
			Assert.Equal(new double[] { 0.2 }, program.Calculate(new double[] { 0.25 }));
			Assert.Equal(new double[] { 1 }, program.Calculate(new double[] { 0.75 }));

			// Without C1 the function runs from C0 towards 1.
			PdfExponentialFunction exponential = new PdfExponentialFunction(new double[] { 0 }, null, 1) { Domain = new double[] { 0, 1 } };
			// C0 is 0, the default C1 is 1 and N is 1, so x = 0.5 gives 0 + 0.5 * (1 - 0) = 0.5.
			Assert.Equal(new double[] { 0.5 }, exponential.Calculate(new double[] { 0.5 }));
		}

		[Fact]
		public void OperatorObjectsAddedToTheContentStreamStayApart()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfContentStream content = new PdfContentStream(page.Graphics);
			content.AddOperator(new PdfSetLineWidthOperator(3));
			content.AddOperator(new PdfSetRgbStrokeOperator(1, 0, 0));
			content.AddOperator(new PdfMoveToOperator(10, 100));
			content.AddOperator(new PdfLineToOperator(200, 100));
			content.AddOperator(new PdfContentStreamOperator(PdfContentStreamOperatorType.Stroke));

			Saved saved = Save(document);
			// Each operator is written with its operands and a single trailing space, in the order
			// it was added, with nothing else between them.
			Assert.Contains("3 w 1 0 0 RG 10 100 m 200 100 l S ", saved.Text);
			AssertColor((255, 0, 0), saved.Pixel(100, 100));
		}

		[Fact]
		public void RoundRectanglesStayUprightWithRoundedCorners()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			PdfBrush blue = new PdfBrush(new PdfRgbColor(0, 0, 255));
			page.Graphics.DrawRoundRectangle(blue, 20, 20, 120, 60, 40, 40);
			PdfPath path = new PdfPath();
			path.AddRoundRectangle(200, 20, 120, 60, 40, 40);
			page.Graphics.DrawPath(blue, path);

			Saved saved = Save(document);
			// The direct call and the path route must give the same shape. Mid-height points near
			// the left and right edges are filled. Points 2 or 3 points inside the top-left and
			// bottom-right corners fall outside the rounded corners and stay white.
			foreach (int left in new[] { 20, 200 })
			{
				AssertColor((0, 0, 255), saved.Pixel(left + 60, 50));
				AssertColor((0, 0, 255), saved.Pixel(left + 2, 50));
				AssertColor((0, 0, 255), saved.Pixel(left + 118, 50));
				AssertColor(White, saved.Pixel(left + 2, 22));
				AssertColor(White, saved.Pixel(left + 117, 77));
			}
		}

		[Fact]
		public void CmykTransformKeepsTheColorsOfIndexedSpacesOverASeparationOrDeviceN()
		{
			// The spot's RGB alternate takes tint 0 to green and tint 1 to blue; index 0 holds tint 0, index 1 tint 1.
			Func<PdfIndexedColorSpace> indexed = () => new PdfIndexedColorSpace
			{
				BaseColorSpace = new PdfSeparationColorSpace { Colorant = "Spot", AlternateColorSpace = new PdfRgbColorSpace(), TintTransform = new PdfExponentialFunction(new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 }, 1) { Domain = new double[] { 0, 1 } } },
				ColorCount = 2,
				ColorTable = new byte[] { 0, 255 },
			};
			PdfFixedDocument document = new PdfFixedDocument();
			PdfPage page = document.Pages.Add();
			// A 2 by 1 image with samples 0 and 1, scaled to 100 by 50, so x 25 shows index 0 and
			// x 75 shows index 1.
			page.Graphics.DrawImage(new PdfRawImage(new MemoryStream(new byte[] { 0, 1 })) { Width = 2, Height = 1, BitsPerComponent = 8, ColorSpace = indexed() }, 0, 0, 100, 50);
			PdfIndexedColorSpace fill = indexed();
			// The same two indices as plain fills one row down, so image and fill are checked
			// against the same expected colours.
			page.Graphics.DrawRectangle(new PdfBrush(new PdfIndexedColor(fill) { ColorIndex = 0 }), 0, 100, 50, 50);
			page.Graphics.DrawRectangle(new PdfBrush(new PdfIndexedColor(fill) { ColorIndex = 1 }), 50, 100, 50, 50);
			// Two colorants whose gray alternate is the second one; index 1 holds (1, 0.2).
			PdfDeviceNColorSpace deviceN = new PdfDeviceNColorSpace { AlternateColorSpace = new PdfGrayColorSpace() };
			deviceN.ColorantNames.Add("A");
			deviceN.ColorantNames.Add("B");
			deviceN.TintTransform = new PdfPostScriptFunction(Encoding.ASCII.GetBytes("{exch pop}")) { Domain = new double[] { 0, 1, 0, 1 }, Range = new double[] { 0, 1 } };
			// Two entries of two bytes each; index 1 holds (255, 51). The tint transform drops the
			// first component and passes the second on as the gray value.
			PdfIndexedColorSpace overDeviceN = new PdfIndexedColorSpace { BaseColorSpace = deviceN, ColorCount = 2, ColorTable = new byte[] { 0, 255, 255, 51 } };
			page.Graphics.DrawRectangle(new PdfBrush(new PdfIndexedColor(overDeviceN) { ColorIndex = 1 }), 0, 200, 50, 50);
			// The CMYK conversion runs after all drawing. The probes then require the converted
			// page to render these spaces in their expected colours.
			new PdfPageTransformer(page).ApplyTransform(new PdfConvertToCmykTransform());

			Saved saved = Save(document);
			foreach (int y in new[] { 25, 125 })
			{
				AssertColor((0, 166, 80), saved.Pixel(25, y));
				AssertColor((46, 49, 146), saved.Pixel(75, y));
			}
			AssertColor((79, 76, 77), saved.Pixel(25, 225));
		}

		[Fact]
		public void IndexedColorFollowsANewColorTableOrBaseSpaceOnceInitRunsAgain()
		{
			PdfIndexedColorSpace indexed = new PdfIndexedColorSpace { ColorCount = 2, ColorTable = new byte[] { 255, 0, 0, 0, 0, 255 } };
			PdfIndexedColor color = new PdfIndexedColor(indexed) { ColorIndex = 1 };
			// The colour follows the table only once Init has run, so Init is called after every
			// change below.
			indexed.Init();
			Assert.Equal(new PdfRgbColor(0, 0, 255), color.ToRgbColor());
			indexed.ColorTable = new byte[] { 255, 0, 0, 0, 255, 0 };
			indexed.Init();
			Assert.Equal(new PdfRgbColor(0, 255, 0), color.ToRgbColor());
			indexed.BaseColorSpace = new PdfGrayColorSpace();
			indexed.ColorTable = new byte[] { 0, 128 };
			// With a gray base each entry is one byte, so index 1 is 128, which renders as (128,
			// 128, 128).
			indexed.Init();
			Assert.Equal(new PdfRgbColor(128, 128, 128), color.ToRgbColor());
		}

		[Fact]
		public void BitStreamOverExistingBytesGrowsPastItsEndAndReadsFromAnyBit()
		{
			// Runs once for each constructor: from a byte array and from a MemoryStream.
			foreach (MemoryStreamWithBits bits in new[] { new MemoryStreamWithBits(new byte[] { 0xA0 }), new MemoryStreamWithBits(new MemoryStream(new byte[] { 0xA0 })) })
			{
				bits.Position = 8;
				// Position 8 is just past the one existing byte. Writing the value 5 in 3 bits
				// appends 101 after 10100000, and Write returns the 3 bits written.
				Assert.Equal(3, bits.Write(5, 3));
				Assert.Equal("10100000101", bits.ToString());
				// Reads 3 bits starting at bit 1 of 10100000101: 010, which is 2.
				Assert.Equal(2, (int)bits.ToBigInteger(1, 3));
			}
		}
	}
}
