/*
 * Round-trip tests for forms, annotations, actions and digital signatures. Most tests build a
 * document in memory or parse a hand-written PDF or FDF string, then save it through SaveAndLoad
 * or a bare Save, and check what a freshly parsed copy holds. FilledForm supplies one page with a
 * field of every kind in a known state; the field, data-exchange and flattening tests share it.
 * The signature tests cut the signed region out of the saved bytes with SignedPartsOf and verify
 * it with the .NET CMS and RFC 3161 classes, not with the library's own reader. The button test
 * runs pdftoppm and reads one rendered pixel, so that tool must be on the path.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class FormsTests
    {
        /// <summary>
        /// Writes the document to memory and parses the bytes as a separate document, so assertions
        /// on the result see only what reached the file and not objects still held from building
        /// it. ToArray copies the buffer, so the new document reads a fresh stream from position 0
        /// rather than the written stream, which is left at its end.
        /// </summary>
        private static PdfFixedDocument SaveAndLoad(PdfFixedDocument document)
        {
            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            return new PdfFixedDocument(new MemoryStream(stream.ToArray()));
        }

        /// <summary>
        /// Builds one page holding a field of each kind, each in its own rectangle, with a value
        /// set wherever the kind has one: text, a checked box, radio option 1 of 3, combo item 1
        /// and list item 0. The text field is also entered in the calculated-field list, and
        /// FilledFieldsOfEachKindAreReadBackAfterSaving checks that this entry survives a save.
        /// </summary>
        private static PdfFixedDocument FilledForm()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();

            PdfTextBoxField name = new PdfTextBoxField("name");
            page.Fields.Add(name);
            name.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 50, 200, 20);
            name.Text = "Ada Lovelace";
            document.Form.CalculatedFields.Add(name);

            PdfCheckBoxField agree = new PdfCheckBoxField("agree");
            page.Fields.Add(agree);
            agree.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 80, 15, 15);
            agree.Widgets[0].BorderColor = new PdfRgbColor(0, 0, 0);
            ((PdfCheckBoxWidget)agree.Widgets[0]).CheckStyle = PdfCheckStyle.Check;
            agree.Checked = true;

            PdfRadioButtonField size = new PdfRadioButtonField("size");
            page.Fields.Add(size);
            string[] sizes = { "S", "M", "L" };
            // Each radio option is its own widget, added both to the field's widgets and to the
            // page's annotations, and its export value is what a selection stores. The options sit
            // 20 points apart on one row, at x = 50, 70 and 90.
            for (int i = 0; i < sizes.Length; i++)
            {
                PdfRadioButtonWidget widget = new PdfRadioButtonWidget();
                size.Widgets.Add(widget);
                page.Annotations.Add(widget);
                widget.ExportValue = sizes[i];
                widget.VisualRectangle = new PdfVisualRectangle(50 + 20 * i, 110, 15, 15);
                widget.BorderColor = new PdfRgbColor(0, 0, 0);
                widget.CheckStyle = PdfCheckStyle.Circle;
            }

            // Index 1 is the second widget added, the one exporting "M".
            size.SelectedIndex = 1;

            PdfComboBoxField colour = new PdfComboBoxField("colour");
            page.Fields.Add(colour);
            colour.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 140, 100, 20);
            colour.Items.Add(new PdfListItem("Red", "red"));
            colour.Items.Add(new PdfListItem("Blue", "blue"));
            // Index 1 selects the second item added, the blue one.
            colour.SelectedIndex = 1;

            PdfListBoxField fruit = new PdfListBoxField("fruit");
            page.Fields.Add(fruit);
            fruit.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 170, 100, 50);
            fruit.Items.Add(new PdfListItem("Apple", "apple"));
            fruit.Items.Add(new PdfListItem("Pear", "pear"));
            fruit.SelectedIndex = 0;

            PdfPushButtonField button = new PdfPushButtonField("go");
            page.Fields.Add(button);
            button.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 230, 60, 20);
            button.Widgets[0].BorderColor = new PdfRgbColor(0, 0, 0);

            // The signature field gets a rectangle but no Signature object; only its presence and
            // its type are checked after loading.
            PdfSignatureField signature = new PdfSignatureField("signature");
            page.Fields.Add(signature);
            signature.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 260, 150, 40);
            return document;
        }

        [Fact]
        public void EachAnnotationKindIsSavedAndReadBackWithItsTypeAndAppearance()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // Seventeen annotation kinds in a fixed order. The assertions below address them by
            // index: 0 is the text annotation, 4 the square and 11 the file attachment. Inserting
            // into this list shifts those indices.
            PdfAnnotation[] annotations =
            {
                new PdfTextAnnotation(), new PdfLinkAnnotation(), new PdfFreeTextAnnotation(), new PdfLineAnnotation(),
                new PdfSquareAnnotation(), new PdfCircleAnnotation(), new PdfPolygonAnnotation(), new PdfPolylineAnnotation(),
                new PdfInkAnnotation(), new PdfTextMarkupAnnotation(), new PdfRubberStampAnnotation(),
                new PdfFileAttachmentAnnotation("a.txt", Encoding.ASCII.GetBytes("attached")), new PdfSoundAnnotation(),
                new PdfRedactionAnnotation(), new PdfScreenAnnotation(), new PdfRichMediaAnnotation(), new Pdf3DAnnotation(),
            };
            // Each kind is placed through the property it uses: point annotations take a Location,
            // polylines, lines and ink take points, and everything else takes a rectangle. Each
            // one is offset 40 points further down by its index; for example, i = 3 runs the line
            // from (20, 140) to (120, 160).
            for (int i = 0; i < annotations.Length; i++)
            {
                page.Annotations.Add(annotations[i]);
                if (annotations[i] is PdfTextAnnotation text)
                {
                    text.Location = new PdfPoint(20, 20 + 40 * i);
                }
                else if (annotations[i] is PdfFileAttachmentAnnotation file)
                {
                    file.Location = new PdfPoint(20, 20 + 40 * i);
                }
                else if (annotations[i] is PdfPolylineAnnotation poly)
                {
                    poly.Points = new[] { new PdfPoint(20, 20 + 40 * i), new PdfPoint(120, 40 + 40 * i), new PdfPoint(60, 50 + 40 * i) };
                }
                else if (annotations[i] is PdfLineAnnotation line)
                {
                    line.StartPoint = new PdfPoint(20, 20 + 40 * i);
                    line.EndPoint = new PdfPoint(120, 40 + 40 * i);
                }
                else if (annotations[i] is PdfInkAnnotation ink)
                {
                    ink.Points = new[] { new[] { new PdfPoint(20, 20 + 40 * i), new PdfPoint(120, 40 + 40 * i) } };
                }
                else
                {
                    annotations[i].VisualRectangle = new PdfVisualRectangle(20, 20 + 40 * i, 100, 30);
                }
            }

            // The index-by-index comparison below needs the reloaded annotations to come back in
            // the order they were added.
            PdfPage loaded = SaveAndLoad(document).Pages[0];

            Assert.Equal(annotations.Length, loaded.Annotations.Count);
            for (int i = 0; i < annotations.Length; i++)
            {
                Assert.Equal(annotations[i].GetType(), loaded.Annotations[i].GetType());
                Assert.Equal(annotations[i].Type, loaded.Annotations[i].Type);
            }

            // Only the text annotation (0) and the square (4) must have a normal appearance after
            // loading. The file attachment (11) must still hold its embedded bytes.
            Assert.NotNull(loaded.Annotations[0].NormalAppearance);
            Assert.NotNull(loaded.Annotations[4].NormalAppearance);
            Assert.Equal("attached", Encoding.ASCII.GetString(((PdfFileAttachmentAnnotation)loaded.Annotations[11]).FileData));
        }

        [Fact]
        public void LinkWithGoToAndUriActionsIsReadBack()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // A second page is added, so the document has more than the page that holds the links.
            document.Pages.Add();
            PdfLinkAnnotation goTo = new PdfLinkAnnotation();
            page.Annotations.Add(goTo);
            goTo.VisualRectangle = new PdfVisualRectangle(20, 20, 100, 20);
            goTo.Action = new PdfGoToAction { Destination = new PdfPageNumberDestination { PageNumber = 1 } };
            PdfLinkAnnotation uri = new PdfLinkAnnotation();
            page.Annotations.Add(uri);
            uri.VisualRectangle = new PdfVisualRectangle(20, 60, 100, 20);
            uri.Action = new PdfUriAction("https://example.org/");

            PdfPage loaded = SaveAndLoad(document).Pages[0];

            // Assert.IsType both checks the type and casts to it. The reloaded action must be
            // exactly PdfGoToAction, not a subclass, and its destination must be exactly a
            // page-number destination.
            PdfGoToAction loadedGoTo = Assert.IsType<PdfGoToAction>(((PdfLinkAnnotation)loaded.Annotations[0]).Action);
            Assert.Equal(1, Assert.IsType<PdfPageNumberDestination>(loadedGoTo.Destination).PageNumber);
            Assert.Equal("https://example.org/", Assert.IsType<PdfUriAction>(((PdfLinkAnnotation)loaded.Annotations[1]).Action).URI);
        }

        [Fact]
        public void FilledFieldsOfEachKindAreReadBackAfterSaving()
        {
            // Every field below is looked up by name in the reparsed form, not taken from the
            // objects FilledForm created.
            PdfForm form = SaveAndLoad(FilledForm()).Form;

            Assert.Equal("Ada Lovelace", ((PdfTextBoxField)form.Fields["name"]).Text);
            Assert.True(((PdfCheckBoxField)form.Fields["agree"]).Checked);
            Assert.Equal(1, ((PdfRadioButtonField)form.Fields["size"]).SelectedIndex);
            Assert.Equal(1, ((PdfComboBoxField)form.Fields["colour"]).SelectedIndex);
            Assert.Equal(0, ((PdfListBoxField)form.Fields["fruit"]).SelectedIndex);
            Assert.IsType<PdfPushButtonField>(form.Fields["go"]);
            Assert.IsType<PdfSignatureField>(form.Fields["signature"]);
            // Assert.Single requires exactly one calculated field. Assert.Same requires it to be
            // the very object the field dictionary returns under "name", not a second instance.
            Assert.Same(form.Fields["name"], Assert.Single(form.CalculatedFields));
        }

        [Fact]
        public void ListSelectionFollowsClearingUnlistedTextAndTheLoadedValue()
        {
            PdfListBoxField fruit = new PdfListBoxField("fruit");
            fruit.Items.Add(new PdfListItem("Apple", "apple"));
            fruit.SelectedIndex = 0;
            // Setting SelectedIndexes to null must clear the selection, so SelectedIndex then
            // reads -1, the no-selection value.
            fruit.SelectedIndexes = null;
            Assert.Equal(-1, fruit.SelectedIndex);

            PdfComboBoxField colour = new PdfComboBoxField("colour");
            colour.Items.Add(new PdfListItem("Red", "red"));
            colour.Editable = true;
            colour.SelectedIndex = 0;
            // On an editable combo box, a value that matches no item is kept as free text instead
            // of clearing the selection; the last test in this class shows the non-editable case.
            colour.Value = "green";
            Assert.Equal("green", colour.Value);

            // Two options share the export value of /V, and there is no /I.
            string text = "%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [4 0 R] >> >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] /Annots [4 0 R] >> endobj\n" +
                "4 0 obj << /FT /Ch /Ff 131072 /T (c) /Opt [[(x) (One)] [(x) (Two)]] /V (x) /Type /Annot /Subtype /Widget /Rect [0 0 100 20] /P 3 0 R >> endobj\n" +
                "trailer << /Root 1 0 R /Size 5 >>\n%%EOF\n";
            // Here the selection must be derived from /V alone. Both options export "x", and the
            // loaded field must select only index 0, the first match, not both options.
            PdfComboBoxField loaded = (PdfComboBoxField)new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(text))).Form.Fields["c"];
            Assert.Equal(0, loaded.SelectedIndex);
            Assert.Equal(new[] { 0 }, loaded.SelectedIndexes);
        }

        /// <summary>
        /// Runs once per exchange format. Data exported from the filled form is imported into a
        /// separate document that has only the text field and the check box. The import must match
        /// fields by name, and fields missing from the target, such as the radio group, must not
        /// stop it.
        /// </summary>
        [Theory]
        [InlineData(PdfFormDataFormat.FDF)]
        [InlineData(PdfFormDataFormat.XFDF)]
        public void ExportedDataImportsIntoAFreshCopy(PdfFormDataFormat format)
        {
            PdfFixedDocument filled = FilledForm();
            MemoryStream data = new MemoryStream();
            filled.Form.ExportData(data, format, "form.pdf");

            PdfFixedDocument blank = new PdfFixedDocument();
            PdfPage page = blank.Pages.Add();
            PdfTextBoxField name = new PdfTextBoxField("name");
            page.Fields.Add(name);
            PdfCheckBoxField agree = new PdfCheckBoxField("agree");
            page.Fields.Add(agree);
            // A copy of the exported bytes is imported, so reading starts at position 0 even
            // though the export stream was left at its end.
            blank.Form.ImportData(new MemoryStream(data.ToArray()), format);

            // The assertions read the field objects created above, so the import must update the
            // existing fields in place.
            Assert.Equal("Ada Lovelace", name.Text);
            Assert.True(agree.Checked);
        }

        [Fact]
        public void FieldNamesThatAreNotXmlNamesGoThroughXmlData()
        {
            // Neither name is a valid XML element name: one starts with a digit and the other
            // contains a space. XML export must therefore encode them in a way that the import
            // reverses.
            string[] names = { "1st", "first name" };
            PdfPage filled = new PdfFixedDocument().Pages.Add();
            PdfPage blank = new PdfFixedDocument().Pages.Add();
            foreach (string fieldName in names)
            {
                PdfTextBoxField field = new PdfTextBoxField(fieldName);
                filled.Fields.Add(field);
                field.Text = "value of " + fieldName;
                blank.Fields.Add(new PdfTextBoxField(fieldName));
            }

            MemoryStream data = new MemoryStream();
            filled.Document.Form.ExportData(data, PdfFormDataFormat.XML, "form.pdf");
            blank.Document.Form.ImportData(new MemoryStream(data.ToArray()), PdfFormDataFormat.XML);

            // Compares the imported texts in the order of the names array: "value of 1st", then
            // "value of first name".
            Assert.Equal(names.Select(n => "value of " + n), names.Select(n => ((PdfTextBoxField)blank.Document.Form.Fields[n]).Text));
        }

        [Fact]
        public void FlatteningMovesTheAppearancesIntoThePageContent()
        {
            PdfFixedDocument document = FilledForm();
            // FlattenFields runs before the save, so the reloaded file must have no fields and no
            // widget annotations left.
            document.Form.FlattenFields();

            PdfFixedDocument loaded = SaveAndLoad(document);

            Assert.Equal(0, loaded.Form.Fields.Count);
            Assert.Equal(0, loaded.Pages[0].Annotations.Count);
            MemoryStream saved = new MemoryStream();
            // The loaded document is saved again to get its bytes. The test takes a " Do" anywhere
            // in the output as the sign that the former appearances are now drawn as XObjects from
            // the page content.
            loaded.Save(saved);
            Assert.Contains(" Do", Encoding.ASCII.GetString(saved.ToArray()));
        }

        [Fact]
        public void ButtonIconIsDrawnWithoutACaptionAndAfterLoading()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPushButtonField button = new PdfPushButtonField("go");
            document.Pages.Add().Fields.Add(button);
            PdfPushButtonWidget widget = (PdfPushButtonWidget)button.Widgets[0];
            widget.VisualRectangle = new PdfVisualRectangle(50, 50, 100, 100);
            // A solid red 40 by 40 form XObject serves as the icon, inside a 100 by 100 widget.
            PdfFormXObject icon = new PdfFormXObject(40, 40);
            icon.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(255, 0, 0)), 0, 0, 40, 40);
            widget.IconLayout = PdfPushButtonIconLayout.IconTop;
            widget.Icon = icon;

            PdfFixedDocument loaded = SaveAndLoad(document);
            ((PdfPushButtonWidget)loaded.Form.Fields["go"].Widgets[0]).Caption = "Go";

            // The original document is rendered with the icon alone; the reloaded one, which got a
            // caption after loading, is rendered with both icon and caption. Red must show at the
            // probed point in both.
            foreach (PdfFixedDocument pdf in new[] { document, loaded })
            {
                string path = Path.Combine(Path.GetTempPath(), "button-" + Guid.NewGuid().ToString("N"));
                using (FileStream stream = File.Create(path + ".pdf"))
                    pdf.Save(stream);
                // Renders at 72 dpi, so one pixel is one point, and crops to the single pixel at
                // (99, 99), which lies inside the widget's 50 to 150 span. -singlefile writes
                // path.ppm without a page-number suffix.
                System.Diagnostics.Process.Start("pdftoppm", "-r 72 -x 99 -y 99 -W 1 -H 1 -singlefile " + path + ".pdf " + path).WaitForExit();
                byte[] pixel = File.ReadAllBytes(path + ".ppm");
                // The last three bytes of the PPM are that one pixel's RGB. Reading from the end
                // means the header length does not matter.
                Assert.Equal(new byte[] { 255, 0, 0 }, pixel.Skip(pixel.Length - 3).ToArray());
            }
        }

        /// <summary>
        /// The bytes the /ByteRange covers, and the /Contents value without its zero padding.
        /// </summary>
        private static (byte[] Signed, byte[] Contents) SignedPartsOf(byte[] pdf)
        {
            // The pattern requires the first range to start at 0. A /ByteRange [0 a b c] means
            // bytes 0 to a-1 and b to b+c-1 are signed, and the gap from a to b-1 holds /Contents.
            // The next assertion requires the file to end exactly at b + c.
            Match byteRange = Regex.Match(Encoding.ASCII.GetString(pdf), @"/ByteRange\s*\[\s*0\s+(\d+)\s+(\d+)\s+(\d+)\s*\]");
            Assert.True(byteRange.Success);
            int gapStart = int.Parse(byteRange.Groups[1].Value);
            int gapEnd = int.Parse(byteRange.Groups[2].Value);
            Assert.Equal(pdf.Length, gapEnd + int.Parse(byteRange.Groups[3].Value));
            // Joins the two signed parts. For example, [0 1000 9192 808] on a 10000-byte file
            // gives 1000 + 808 = 1808 signed bytes.
            byte[] signed = pdf.Take(gapStart).Concat(pdf.Skip(gapEnd)).ToArray();
            // The gap is a hex string that includes its angle brackets, so one character is
            // dropped at each end before decoding: gapEnd - gapStart - 2 characters starting at
            // gapStart + 1.
            byte[] contents = Convert.FromHexString(Encoding.ASCII.GetString(pdf, gapStart + 1, gapEnd - gapStart - 2));
            // The decoded value is a DER SEQUENCE followed by zero padding. Its second byte is the
            // length if it is below 0x80; otherwise its low 7 bits give how many following bytes
            // hold the length.
            int lengthBytes = contents[1] < 0x80 ? 0 : contents[1] & 0x7F;
            // Builds a big-endian length. For example, 30 82 05 A3 gives lengthBytes 2 and length
            // 0x05A3 = 1443, so 2 + 2 + 1443 = 1447 bytes are kept and the padding is dropped.
            int length = lengthBytes == 0 ? contents[1] : contents.Skip(2).Take(lengthBytes).Aggregate(0, (a, b) => (a << 8) | b);
            return (signed, contents.Take(2 + lengthBytes + length).ToArray());
        }

        [Fact]
        public void SignatureOverTheByteRangeVerifies()
        {
            using RSA key = RSA.Create(2048);
            // A fresh 2048-bit RSA key and a self-signed certificate valid from a day ago to a day
            // ahead, so the certificate is valid at signing time regardless of small clock
            // differences.
            CertificateRequest request = new CertificateRequest("CN=Forms Test Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfSignatureField field = new PdfSignatureField("signature");
            page.Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 50, 200, 50);
            // Only a Signature object is assigned; there is no separate signing call, so the plain
            // Save below must produce the signed file.
            field.Signature = new PdfDigitalSignature { Certificate = certificate, Reason = "Testing" };

            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            (byte[] signed, byte[] contents) = SignedPartsOf(stream.ToArray());
            // The second argument marks the content as detached: the signed bytes are supplied
            // here, not taken from inside the CMS blob.
            SignedCms cms = new SignedCms(new ContentInfo(signed), true);
            cms.Decode(contents);
            // Passing true verifies only the signature and skips certificate chain building, which
            // a self-signed test certificate would not satisfy.
            cms.CheckSignature(true);
            Assert.Equal(certificate.Thumbprint, cms.SignerInfos[0].Certificate.Thumbprint);
        }

        [Fact]
        public void DocumentTimeStampFromTheLoopbackAuthorityVerifies()
        {
            using Stubs.TimeStampAuthority authority = new Stubs.TimeStampAuthority();
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfSignatureField field = new PdfSignatureField("timestamp");
            page.Fields.Add(field);
            // The time-stamp signature is given the URL of a local stub authority, which the save
            // reaches over loopback.
            field.Signature = new PdfDocumentTimeStamp(authority.Url);

            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            (byte[] signed, byte[] contents) = SignedPartsOf(stream.ToArray());
            // A document timestamp's /Contents is itself an RFC 3161 token, so it is decoded as a
            // token and its signature is checked against the byte-range data.
            Assert.True(Rfc3161TimestampToken.TryDecode(contents, out Rfc3161TimestampToken token, out _));
            Assert.True(token.VerifySignatureForData(signed, out _));
        }

        [Fact]
        public void CertifiedDocumentKeepsItsPermissionsAndLoadsItsSigner()
        {
            using RSA key = RSA.Create(2048);
            CertificateRequest request = new CertificateRequest("CN=Forms Test Certifier", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfSignatureField field = new PdfSignatureField("certification");
            page.Fields.Add(field);
            field.Signature = new PdfDigitalSignature { Certificate = certificate };
            // Certifies the document through this field's signature, allowing form filling as the
            // only change. The saved file must then carry a DocMDP transform method.
            document.CertifyDocument(field, PdfDigitalSignatureAllowedChanges.FillingForms);

            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            Assert.Matches(@"/TransformMethod\s*/DocMDP", Encoding.ASCII.GetString(stream.ToArray()));
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(stream.ToArray()));
            // After loading, the field's signature is a PdfComputedDigitalSignature, and the
            // certificate it read from the file must match the signing certificate's thumbprint.
            PdfComputedDigitalSignature signature = Assert.IsType<PdfComputedDigitalSignature>(((PdfSignatureField)loaded.Form.Fields["certification"]).Signature);
            Assert.Equal(certificate.Thumbprint, signature.Certificate.Thumbprint);
        }

        [Fact]
        public void CollectionsKeepTheirListAndArrayInStep()
        {
            // A nested page tree: page 1 at the root, pages 2 and 3 in an intermediate node; the
            // open action's /Next starts with a non-dictionary entry.
            string text = "%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R /OpenAction << /S /Named /N /NextPage /Next [0 << /S /Named /N /PrevPage >>] >> >> endobj\n" +
                "2 0 obj << /Type /Pages /Kids [3 0 R 4 0 R] /Count 3 >> endobj\n3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 100 100] >> endobj\n" +
                "4 0 obj << /Type /Pages /Parent 2 0 R /Kids [5 0 R 6 0 R] /Count 2 >> endobj\n" +
                "5 0 obj << /Type /Page /Parent 4 0 R /MediaBox [0 0 200 200] >> endobj\n6 0 obj << /Type /Page /Parent 4 0 R /MediaBox [0 0 300 300] >> endobj\n" +
                "trailer << /Root 1 0 R /Size 7 >>\n%%EOF\n";
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(text)));
            // The leading 0 in /Next is not an action dictionary, so the loader must skip it and
            // keep exactly the one PrevPage action.
            Assert.Single(document.OpenAction.Actions);
            PdfPage old = document.Pages[1];
            // Replaces the 200-point page, which sits inside the intermediate node, with a
            // 500-point page. The removed page is then added to an unrelated new document.
            document.Pages[1] = new PdfPage { Width = 500, Height = 500 };
            new PdfFixedDocument().Pages.Add(old);

            PdfTextBoxField field = new PdfTextBoxField("t");
            document.Pages[0].Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(10, 10, 50, 20);
            PdfTextBoxWidget widget = new PdfTextBoxWidget { VisualRectangle = new PdfVisualRectangle(30, 10, 50, 20) };
            // Swaps the field's first widget for a new one at x = 30. The old widget is removed
            // from the page annotations, the field's widget slot is replaced by index, and the new
            // widget is added to the page, so field and page list the same widget.
            document.Pages[0].Annotations.Remove(field.Widgets[0]);
            field.Widgets[0] = widget;
            document.Pages[0].Annotations.Add(widget);

            PdfUriAction uri = new PdfUriAction("https://example.org/");
            uri.Actions = new PdfActionCollection();
            PdfResetFormAction reset = new PdfResetFormAction();
            uri.Actions.Add(reset);
            // Adding the same action object a second time leaves a single entry.
            uri.Actions.Add(reset);
            Assert.Single(uri.Actions);
            // Replacing an entry by index must also change what is written; the reloaded LastPage
            // action confirms this.
            uri.Actions[0] = new PdfNamedAction { NamedAction = PdfActionName.LastPage };
            document.Pages[0].Annotations.Add(new PdfLinkAnnotation { VisualRectangle = new PdfVisualRectangle(10, 50, 50, 20), Action = uri });

            PdfFixedDocument loaded = SaveAndLoad(document);
            // The replaced page keeps index 1 and the other two keep their places across the
            // nested tree: widths 100, 500, 300.
            Assert.Equal(new double[] { 100, 500, 300 }, loaded.Pages.Select(p => p.Width));
            // After reloading, field "t" has exactly one widget, the new one at x = 30.
            Assert.Equal(30, Assert.Single(loaded.Form.Fields["t"].Widgets).VisualRectangle.Left);
            PdfAction next = Assert.Single(((PdfLinkAnnotation)loaded.Pages[0].Annotations[1]).Action.Actions);
            Assert.Equal(PdfActionName.LastPage, Assert.IsType<PdfNamedAction>(next).NamedAction);
        }

        [Fact]
        public void FormActionFieldListsAreWrittenAndCleared()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfSubmitFormAction submit = new PdfSubmitFormAction { Url = "https://example.org/", Fields = new List<string> { "a", "b" } };
            PdfResetFormAction reset = new PdfResetFormAction { Fields = new List<string> { "c" } };
            // The reset action is chained after the submit action, so its field list is written as
            // part of the submit action.
            submit.Actions = new PdfActionCollection { reset };
            document.Pages.Add().Annotations.Add(new PdfLinkAnnotation { VisualRectangle = new PdfVisualRectangle(10, 10, 50, 20), Action = submit });

            PdfSubmitFormAction loaded = (PdfSubmitFormAction)((PdfLinkAnnotation)SaveAndLoad(document).Pages[0].Annotations[0]).Action;
            Assert.Equal(new[] { "a", "b" }, loaded.Fields);
            Assert.Equal(new[] { "c" }, ((PdfResetFormAction)loaded.Actions[0]).Fields);

            // Clearing the lists with null must read back as empty lists, not null.
            submit.Fields = null;
            reset.Fields = null;
            Assert.Empty(submit.Fields);
            Assert.Empty(reset.Fields);
        }

        [Fact]
        public void FieldDefaultAndWidgetFlagsAreKept()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfTextBoxField same = new PdfTextBoxField("same");
            page.Fields.Add(same);
            same.Value = "a";
            // The value equals the default, and the default must still be written and read back.
            same.DefaultValue = "a";
            PdfTextBoxField hidden = new PdfTextBoxField("hidden");
            page.Fields.Add(hidden);
            hidden.Widgets[0].Locked = true;
            hidden.Widgets[0].Visibility = PdfFieldWidgetVisibility.Hidden;
            PdfTextBoxField printed = new PdfTextBoxField("printed");
            page.Fields.Add(printed);
            printed.Widgets[0].Print = true;
            // Unspecified visibility on a printed widget reads back as Visible after a save.
            printed.Widgets[0].Visibility = PdfFieldWidgetVisibility.Unspecified;

            PdfForm form = SaveAndLoad(document).Form;
            Assert.Equal("a", form.Fields["same"].DefaultValue);
            Assert.True(form.Fields["hidden"].Widgets[0].Locked);
            Assert.Equal(PdfFieldWidgetVisibility.Hidden, form.Fields["hidden"].Widgets[0].Visibility);
            Assert.Equal(PdfFieldWidgetVisibility.Visible, form.Fields["printed"].Widgets[0].Visibility);
        }

        [Fact]
        public void ClearedWidgetsLeaveTheFieldAndCanJoinAnother()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfTextBoxField first = new PdfTextBoxField("first");
            page.Fields.Add(first);
            PdfFieldWidget widget = first.Widgets[0];
            // Clearing the first field's widgets keeps the widget object. The widget then joins
            // the second field and is added to the page again as an annotation.
            first.Widgets.Clear();

            PdfTextBoxField second = new PdfTextBoxField("second");
            page.Fields.Add(second);
            second.Widgets.Add(widget);
            page.Annotations.Add(widget);

            PdfForm form = SaveAndLoad(document).Form;
            Assert.Empty(form.Fields["first"].Widgets);
            // The second field ends with two widgets: the one it was created with and the moved
            // one.
            Assert.Equal(2, form.Fields["second"].Widgets.Count);
        }

        [Fact]
        public void SetAndClearMasksChangeOnlyTheFlagsWhoseBitsTheyHold()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // Both flags are set on one list. The FDF clears only Sort, so CommitOnSelectionChange
            // must survive the import.
            PdfListBoxField sorted = new PdfListBoxField("sorted") { Sort = true, CommitOnSelectionChange = true };
            page.Fields.Add(sorted);
            PdfListBoxField plain = new PdfListBoxField("plain");
            page.Fields.Add(plain);
            PdfTextBoxField note = new PdfTextBoxField("note");
            page.Fields.Add(note);

            // An FDF that clears Sort (bit 20) on one list and sets it on the other, and sets
            // Multiline (bit 13) and clears Password (bit 14) on the text box, with no /Ff.
            string fdf = "%FDF-1.2\n1 0 obj << /FDF << /Fields [<< /T (sorted) /ClrFf 524288 >> << /T (plain) /SetFf 524288 >> << /T (note) /SetFf 4096 /ClrFf 8192 >>] >> >> endobj\n" +
                "trailer << /Root 1 0 R >>\n%%EOF\n";
            // With no /Ff in the data, each field's flags become its current flags with the /SetFf
            // bits set and the /ClrFf bits cleared.
            document.Form.ImportData(new MemoryStream(Encoding.ASCII.GetBytes(fdf)), PdfFormDataFormat.FDF);

            Assert.False(sorted.Sort);
            Assert.True(sorted.CommitOnSelectionChange);
            Assert.True(plain.Sort);
            Assert.False(plain.CommitOnSelectionChange);
            Assert.True(note.Multiline);
            // Comb, ReadOnly and Scroll lie outside both masks, so they must keep whatever the new
            // text box had.
            Assert.False(note.Comb);
            Assert.False(note.ReadOnly);
            Assert.True(note.Scroll);
        }

        [Fact]
        public void ValueOutsideTheOptionsClearsTheSelectionUnlessTheFieldIsEditable()
        {
            PdfComboBoxField colour = new PdfComboBoxField("colour");
            colour.Items.Add(new PdfListItem("Red", "red"));
            colour.SelectedIndex = 0;

            // On a combo box that is not editable, a value that no item exports clears the
            // selection to -1.
            colour.Value = "green";
            Assert.Equal(-1, colour.SelectedIndex);

            colour.Editable = true;
            colour.Value = "green";
            Assert.Equal("green", colour.Value);
            // Even on an editable field, SelectedItem takes only an item already in Items; a new
            // item with matching text and value throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => colour.SelectedItem = new PdfListItem("Green", "green"));
        }
    }
}
