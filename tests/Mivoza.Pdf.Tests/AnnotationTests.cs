/*
 * Round-trip tests for annotations: each builds a document, saves it, in some cases edits the
 * saved PDF as text to imitate outside files, loads it again and checks what came back. SaveText
 * and Load both go through Latin1, which maps every byte to one character and back, so binary
 * streams survive the string replaces. Three tests run the external tools qpdf or pdftoppm, which
 * must be on the path, and each deletes the temporary files it writes.
 */
using System.Diagnostics;
using System.Text;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class AnnotationTests
    {
        /// <summary>
        /// Latin1 maps each byte 0..255 to the character with the same code, so Load(SaveText(d))
        /// is fed exactly the saved bytes.
        /// </summary>
        private static string SaveText(PdfFixedDocument document)
        {
            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            return Encoding.Latin1.GetString(stream.ToArray());
        }

        private static PdfFixedDocument Load(string text)
        {
            return new PdfFixedDocument(new MemoryStream(Encoding.Latin1.GetBytes(text)));
        }

        [Fact]
        public void RichMediaCollectionsAndFlashPayloadKeepListAndArrayInStep()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfRichMediaAnnotation media = new PdfRichMediaAnnotation();
            document.Pages.Add().Annotations.Add(media);
            media.VisualRectangle = new PdfVisualRectangle(10, 10, 100, 100);
            // Setting the payload twice must replace the content rather than add to it, which the
            // two Assert.Single calls check.
            media.FlashPayload = new byte[] { 1, 2, 3 };
            media.FlashPayload = new byte[] { 4, 5, 6 };
            PdfRichMediaContent content = media.RichMediaContent;
            Assert.Single(content.Configurations);
            Assert.Single(content.Configurations[0].Instances);

            // Inserting ahead of the Flash entries checks that both lists are saved in list order,
            // ThreeD first and then Flash.
            content.Configurations.Insert(0, new PdfRichMediaConfiguration { MediaType = PdfRichMediaType.ThreeD });
            content.Configurations[1].Instances.Insert(0, new PdfRichMediaInstance { MediaType = PdfRichMediaType.ThreeD });

            PdfRichMediaContent loaded = ((PdfRichMediaAnnotation)Load(SaveText(document)).Pages[0].Annotations[0]).RichMediaContent;
            Assert.Equal(new[] { PdfRichMediaType.ThreeD, PdfRichMediaType.Flash }, loaded.Configurations.Select(c => c.MediaType));
            Assert.Equal(new[] { PdfRichMediaType.ThreeD, PdfRichMediaType.Flash }, loaded.Configurations[1].Instances.Select(i => i.MediaType));
        }

        [Fact]
        public void LoadedAnnotationsReadBackTheirValues()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            Pdf3DAnnotation model = new Pdf3DAnnotation { Activation = new Pdf3DActivation(), Stream = new Pdf3DStream() };
            page.Annotations.Add(model);
            Pdf3DView view = new Pdf3DView { Background = new Pdf3DBackground() };
            model.Stream.Views.Add(view);
            page.Annotations.Add(new PdfRedactionAnnotation());
            PdfScreenAnnotation screen = new PdfScreenAnnotation();
            page.Annotations.Add(screen);
            screen.MoviePayload = new byte[] { 1, 2, 3 };
            screen.MimeType = "video/mp4";
            screen.MovieFile = "clip.mp4";

            // A file from elsewhere: the activation has no /NP and the redaction overlay colour is CMYK red.
            string text = SaveText(document).Replace("/NP false", "/XX false").Replace("/IC [0  0  0  ]", "/IC [0 1 1 0  ]");
            // These confirm that the replacements matched the saved text before loading, so a
            // change in how the writer spaces /IC or /NP fails here rather than in the loaded
            // values.
            Assert.Contains("/XX false", text);
            Assert.Contains("/IC [0 1 1 0  ]", text);
            Assert.DoesNotContain("/DeviceRGB 1", text);
            Assert.Equal(255, view.Background.Color.G);

            PdfPage loaded = Load(text).Pages[0];
            // With the /NP key renamed, the activation reads ShowUserInterface as false.
            Assert.False(((Pdf3DAnnotation)loaded.Annotations[0]).Activation.ShowUserInterface);
            Assert.Equal(255, ((Pdf3DAnnotation)loaded.Annotations[0]).Stream.Views[0].Background.Color.G);
            PdfRgbColor overlay = ((PdfRedactionAnnotation)loaded.Annotations[1]).OverlayInteriorColor;
            // The CMYK overlay colour comes back as RGB, and the loose bounds allow for how the
            // conversion rounds 0 1 1 0 to a red.
            Assert.True(overlay.R > 200 && overlay.G < 60 && overlay.B < 60);
            PdfScreenAnnotation loadedScreen = (PdfScreenAnnotation)loaded.Annotations[2];
            Assert.Equal("video/mp4", loadedScreen.MimeType);
            Assert.Equal(new byte[] { 1, 2, 3 }, loadedScreen.MoviePayload);
            Assert.Equal("clip.mp4", loadedScreen.MovieFile);
        }

        [Fact]
        public void CrossSectionsAndNodesOfA3DViewAreReadBack()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            Pdf3DAnnotation model = new Pdf3DAnnotation { Activation = new Pdf3DActivation(), Stream = new Pdf3DStream() };
            document.Pages.Add().Annotations.Add(model);
            Pdf3DView view = new Pdf3DView();
            model.Stream.Views.Add(view);
            view.CrossSections.Add(new Pdf3DCrossSection { Opacity = 0.25 });
            view.Nodes.Add(new Pdf3DNode { Name = "Wheel" });

            Pdf3DView loaded = ((Pdf3DAnnotation)Load(SaveText(document)).Pages[0].Annotations[0]).Stream.Views[0];
            Assert.Equal(0.25, Assert.Single(loaded.CrossSections).Opacity);
            Assert.Equal("Wheel", Assert.Single(loaded.Nodes).Name);
        }

        [Fact]
        public void RedactionOverlayAppearanceIsRebuilt()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfRedactionAnnotation redaction = new PdfRedactionAnnotation();
            document.Pages.Add().Annotations.Add(redaction);
            redaction.VisualRectangle = new PdfVisualRectangle(50, 50, 100, 40);
            PdfFormXObject overlay = new PdfFormXObject(50, 20);
            overlay.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(255, 0, 0)), 0, 0, 50, 20);
            redaction.OverlayAppearance = overlay;

            string path = Path.Combine(Path.GetTempPath(), "redaction-" + Guid.NewGuid().ToString("N") + ".pdf");
            document.Save(path);
            // qpdf with --qdf and object streams disabled writes the file uncompressed to standard
            // output, so content operators can be searched as text.
            ProcessStartInfo info = new ProcessStartInfo("qpdf", "--qdf --object-streams=disable " + path + " -") { RedirectStandardOutput = true };
            using Process process = Process.Start(info);
            string qdf = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(path);
            // The rebuilt appearance must paint the overlay form XObject under its resource name.
            Assert.Contains("/OverlayAppearance Do", qdf);
        }

        [Fact]
        public void AnnotationsAndFieldsOnAPageWithOneContentStreamAreFlattened()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawString("Kept", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 72, 72);
            PdfSquareAnnotation square = new PdfSquareAnnotation { InteriorColor = new PdfRgbColor(255, 0, 0) };
            page.Annotations.Add(square);
            square.VisualRectangle = new PdfVisualRectangle(100, 100, 100, 50);
            PdfTextBoxField field = new PdfTextBoxField("name");
            document.Pages.Add().Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(100, 200, 200, 30);
            field.Text = "Filled in";

            // qpdf joins the content streams into one, and a page loaded without page graphics keeps it so.
            string path = Path.Combine(Path.GetTempPath(), "flatten-" + Guid.NewGuid().ToString("N"));
            document.Save(path + ".pdf");
            // WaitForExit ensures the joined file exists before it is read.
            Process.Start("qpdf", "--coalesce-contents " + path + ".pdf " + path + "-one.pdf").WaitForExit();
            // The features switch on page annotations and document form fields, the two things
            // flattened below.
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(path + "-one.pdf")), null, new PdfDocumentFeatures { EnablePageAnnotations = true, EnableDocumentFormFields = true });
            File.Delete(path + ".pdf");
            File.Delete(path + "-one.pdf");
            loaded.Pages[0].Annotations[0].Flatten();
            loaded.Form.FlattenFields();

            Assert.Empty(loaded.Pages[0].Annotations);
            Assert.Empty(loaded.Pages[1].Annotations);
            // Page 0 keeps its text and gains the square as a path; Distinct keeps first-seen
            // order, so the text must come before the flattened square.
            Assert.Equal(new[] { PdfVisualObjectType.Text, PdfVisualObjectType.Path }, new PdfContentExtractor(loaded.Pages[0]).ExtractVisualObjects(false).Select(o => o.Type).Distinct());
            // After flattening, the field's value is part of page 1's content, and the page holds
            // no annotations.
            Assert.Contains("Filled in", new PdfContentExtractor(loaded.Pages[1]).ExtractText());
        }

        [Fact]
        public void NextActionsOfAnUnknownTypeAreRemovedAndReplacedInTheirSlots()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfUriAction action = new PdfUriAction("http://a.example/") { Actions = new PdfActionCollection { new PdfUriAction("http://b.example/"), new PdfUriAction("http://c.example/"), new PdfUriAction("http://d.example/") } };
            document.Pages.Add().Annotations.Add(new PdfLinkAnnotation { Action = action });

            // A file from elsewhere: the first two next actions are renditions, which load as null.
            PdfFixedDocument loaded = Load(SaveText(document).Replace("/S /URI/URI (http://b.example/)", "/S /Rendition").Replace("/S /URI/URI (http://c.example/)", "/S /Rendition"));
            PdfActionCollection next = ((PdfLinkAnnotation)loaded.Pages[0].Annotations[0]).Action.Actions;
            // The first rendition slot loads as null rather than being dropped, so the remaining
            // actions keep their indexes.
            Assert.Null(next[0]);
            // Removing slot 0 moves the second rendition into slot 0, which the next line
            // replaces, leaving e then d.
            next.RemoveAt(0);
            next[0] = new PdfUriAction("http://e.example/");

            Assert.Contains("/Next [<</S /URI/URI (http://e.example/)>> <</S /URI/URI (http://d.example/)>> ]", SaveText(loaded));
        }

        [Fact]
        public void LineAnnotationOnATurnedPageIsDrawnWhereItsPointsAre()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Rotation = 90;
            PdfLineAnnotation line = new PdfLineAnnotation();
            page.Annotations.Add(line);
            line.StartPoint = new PdfPoint(100, 300);
            line.EndPoint = new PdfPoint(300, 400);
            line.LineColor = new PdfRgbColor(0, 0, 0);
            line.LineWidth = 6;

            // Rendered at 72 dpi in gray: the turned page is 792 x 612, one byte a pixel, top-left first.
            string path = Path.Combine(Path.GetTempPath(), "turned-" + Guid.NewGuid().ToString("N"));
            document.Save(path + ".pdf");
            Process.Start("pdftoppm", "-r 72 -gray -singlefile " + path + ".pdf " + path).WaitForExit();
            byte[] pgm = File.ReadAllBytes(path + ".pgm");
            File.Delete(path + ".pdf");
            File.Delete(path + ".pgm");
            // The pixel data is the last 792 × 612 bytes, so counting back from the end skips the
            // PGM header whatever its length.
            int start = pgm.Length - 792 * 612;
            // In the page's visible space, with the origin at top left, the line runs from column
            // 100, row 300 to column 300, row 400. At column 150 it is at row 300 + 50 × 0.5 =
            // 325, so that pixel must be dark.
            Assert.True(pgm[start + 325 * 792 + 150] < 100);
            // Row 380 in the same column lies well off the 6-point line, so that pixel must stay
            // light.
            Assert.True(pgm[start + 380 * 792 + 150] > 200);
        }
    }
}
