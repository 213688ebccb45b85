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
        private static PdfFixedDocument SaveAndLoad(PdfFixedDocument document)
        {
            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            return new PdfFixedDocument(new MemoryStream(stream.ToArray()));
        }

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

            size.SelectedIndex = 1;

            PdfComboBoxField colour = new PdfComboBoxField("colour");
            page.Fields.Add(colour);
            colour.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 140, 100, 20);
            colour.Items.Add(new PdfListItem("Red", "red"));
            colour.Items.Add(new PdfListItem("Blue", "blue"));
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
            PdfAnnotation[] annotations =
            {
                new PdfTextAnnotation(), new PdfLinkAnnotation(), new PdfFreeTextAnnotation(), new PdfLineAnnotation(),
                new PdfSquareAnnotation(), new PdfCircleAnnotation(), new PdfPolygonAnnotation(), new PdfPolylineAnnotation(),
                new PdfInkAnnotation(), new PdfTextMarkupAnnotation(), new PdfRubberStampAnnotation(),
                new PdfFileAttachmentAnnotation("a.txt", Encoding.ASCII.GetBytes("attached")), new PdfSoundAnnotation(),
                new PdfRedactionAnnotation(), new PdfScreenAnnotation(), new PdfRichMediaAnnotation(), new Pdf3DAnnotation(),
            };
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

            PdfPage loaded = SaveAndLoad(document).Pages[0];

            Assert.Equal(annotations.Length, loaded.Annotations.Count);
            for (int i = 0; i < annotations.Length; i++)
            {
                Assert.Equal(annotations[i].GetType(), loaded.Annotations[i].GetType());
                Assert.Equal(annotations[i].Type, loaded.Annotations[i].Type);
            }

            Assert.NotNull(loaded.Annotations[0].NormalAppearance);
            Assert.NotNull(loaded.Annotations[4].NormalAppearance);
            Assert.Equal("attached", Encoding.ASCII.GetString(((PdfFileAttachmentAnnotation)loaded.Annotations[11]).FileData));
        }

        [Fact]
        public void LinkWithGoToAndUriActionsIsReadBack()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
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

            PdfGoToAction loadedGoTo = Assert.IsType<PdfGoToAction>(((PdfLinkAnnotation)loaded.Annotations[0]).Action);
            Assert.Equal(1, Assert.IsType<PdfPageNumberDestination>(loadedGoTo.Destination).PageNumber);
            Assert.Equal("https://example.org/", Assert.IsType<PdfUriAction>(((PdfLinkAnnotation)loaded.Annotations[1]).Action).URI);
        }

        [Fact]
        public void FilledFieldsOfEachKindAreReadBackAfterSaving()
        {
            PdfForm form = SaveAndLoad(FilledForm()).Form;

            Assert.Equal("Ada Lovelace", ((PdfTextBoxField)form.Fields["name"]).Text);
            Assert.True(((PdfCheckBoxField)form.Fields["agree"]).Checked);
            Assert.Equal(1, ((PdfRadioButtonField)form.Fields["size"]).SelectedIndex);
            Assert.Equal(1, ((PdfComboBoxField)form.Fields["colour"]).SelectedIndex);
            Assert.Equal(0, ((PdfListBoxField)form.Fields["fruit"]).SelectedIndex);
            Assert.IsType<PdfPushButtonField>(form.Fields["go"]);
            Assert.IsType<PdfSignatureField>(form.Fields["signature"]);
            Assert.Same(form.Fields["name"], Assert.Single(form.CalculatedFields));
        }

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
            blank.Form.ImportData(new MemoryStream(data.ToArray()), format);

            Assert.Equal("Ada Lovelace", name.Text);
            Assert.True(agree.Checked);
        }

        [Fact]
        public void FlatteningMovesTheAppearancesIntoThePageContent()
        {
            PdfFixedDocument document = FilledForm();
            document.Form.FlattenFields();

            PdfFixedDocument loaded = SaveAndLoad(document);

            Assert.Equal(0, loaded.Form.Fields.Count);
            Assert.Equal(0, loaded.Pages[0].Annotations.Count);
            MemoryStream saved = new MemoryStream();
            loaded.Save(saved);
            Assert.Contains(" Do", Encoding.ASCII.GetString(saved.ToArray()));
        }

        /// <summary>
        /// The bytes the /ByteRange covers, and the /Contents value without its zero padding.
        /// </summary>
        private static (byte[] Signed, byte[] Contents) SignedPartsOf(byte[] pdf)
        {
            Match byteRange = Regex.Match(Encoding.ASCII.GetString(pdf), @"/ByteRange\s*\[\s*0\s+(\d+)\s+(\d+)\s+(\d+)\s*\]");
            Assert.True(byteRange.Success);
            int gapStart = int.Parse(byteRange.Groups[1].Value);
            int gapEnd = int.Parse(byteRange.Groups[2].Value);
            Assert.Equal(pdf.Length, gapEnd + int.Parse(byteRange.Groups[3].Value));
            byte[] signed = pdf.Take(gapStart).Concat(pdf.Skip(gapEnd)).ToArray();
            byte[] contents = Convert.FromHexString(Encoding.ASCII.GetString(pdf, gapStart + 1, gapEnd - gapStart - 2));
            int lengthBytes = contents[1] < 0x80 ? 0 : contents[1] & 0x7F;
            int length = lengthBytes == 0 ? contents[1] : contents.Skip(2).Take(lengthBytes).Aggregate(0, (a, b) => (a << 8) | b);
            return (signed, contents.Take(2 + lengthBytes + length).ToArray());
        }

        [Fact]
        public void SignatureOverTheByteRangeVerifies()
        {
            using RSA key = RSA.Create(2048);
            CertificateRequest request = new CertificateRequest("CN=Forms Test Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfSignatureField field = new PdfSignatureField("signature");
            page.Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 50, 200, 50);
            field.Signature = new PdfDigitalSignature { Certificate = certificate, Reason = "Testing" };

            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            (byte[] signed, byte[] contents) = SignedPartsOf(stream.ToArray());
            SignedCms cms = new SignedCms(new ContentInfo(signed), true);
            cms.Decode(contents);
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
            field.Signature = new PdfDocumentTimeStamp(authority.Url);

            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            (byte[] signed, byte[] contents) = SignedPartsOf(stream.ToArray());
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
            document.CertifyDocument(field, PdfDigitalSignatureAllowedChanges.FillingForms);

            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            Assert.Matches(@"/TransformMethod\s*/DocMDP", Encoding.ASCII.GetString(stream.ToArray()));
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(stream.ToArray()));
            PdfComputedDigitalSignature signature = Assert.IsType<PdfComputedDigitalSignature>(((PdfSignatureField)loaded.Form.Fields["certification"]).Signature);
            Assert.Equal(certificate.Thumbprint, signature.Certificate.Thumbprint);
        }

        [Fact]
        public void ValueOutsideTheOptionsClearsTheSelectionUnlessTheFieldIsEditable()
        {
            PdfComboBoxField colour = new PdfComboBoxField("colour");
            colour.Items.Add(new PdfListItem("Red", "red"));
            colour.SelectedIndex = 0;

            colour.Value = "green";
            Assert.Equal(-1, colour.SelectedIndex);

            colour.Editable = true;
            colour.Value = "green";
            Assert.Equal("green", colour.Value);
            Assert.Throws<ArgumentOutOfRangeException>(() => colour.SelectedItem = new PdfListItem("Green", "green"));
        }
    }
}
