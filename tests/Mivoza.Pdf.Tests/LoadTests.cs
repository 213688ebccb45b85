using System.Runtime.CompilerServices;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    /// <summary>
    /// Reading existing files. The test data: qpdf-objstm.pdf has two pages (300 x 200, text
    /// "First page" and "Second page"), two outline items and /Info Title "Load test", written by
    /// qpdf with a cross-reference stream, an object stream and Flate; qpdf-aes256.pdf is the same
    /// file encrypted by qpdf with AES-256 (R6, user password "user", owner password "owner").
    /// </summary>
    public class LoadTests
    {
        private static string Data(string name, [CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "Data", "load", name);
        }

        /// <summary>
        /// Opens and loads a file the way PdfFile does.
        /// </summary>
        private static EditorInfo Load(byte[] pdf, string password = null)
        {
            EditorInfo parser = new EditorInfo(new MemoryStream(pdf));
            if (!parser.HideTemplate())
            {
                parser.ConnectCondition(0);
            }
            parser.AttachConnection(password);
            parser.TestFile();
            parser.ClearVector();
            parser.FormatNode();
            parser.SplitLine();
            parser.DisconnectContext();
            parser.RegisterBuilder();
            return parser;
        }

        private static string Text(PdfCosObject value)
        {
            return Encoding.ASCII.GetString(((PdfCosString)value).BinaryValue);
        }

        private static void AssertQpdfFile(EditorInfo parser)
        {
            Assert.Equal(2, parser.TotalPageCount);
            Assert.Equal("Load test", Text(parser.RemoveReference["/Title"]));
            PdfCosStream contents = (PdfCosStream)((PdfCosDictionary)parser.BuildStore[1])["/Contents"];
            Assert.Contains("(Second page) Tj", Encoding.ASCII.GetString(contents.DecodedStream.ToArray()));

            PdfCosDictionary outline = (PdfCosDictionary)((PdfCosDictionary)parser.Root["/Outlines"])["/First"];
            Assert.Equal("Chapter One", Text(outline["/Title"]));
            Assert.Equal("Chapter Two", Text(((PdfCosDictionary)outline["/Next"])["/Title"]));
            // Indirect references are replaced by the objects: the destination is the page itself.
            Assert.Same(parser.BuildStore[0], ((PdfCosArray)outline["/Dest"])[0]);
        }

        [Fact]
        public void ReadsFileWithCrossReferenceAndObjectStreams()
        {
            AssertQpdfFile(Load(File.ReadAllBytes(Data("qpdf-objstm.pdf"))));
        }

        private const string Original =
            "%PDF-1.4\n" +
            "1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n" +
            "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 /MediaBox [0 0 400 300] >> endobj\n" +
            "3 0 obj << /Type /Page /Parent 2 0 R >> endobj\n" +
            "4 0 obj << /Title (Old) >> endobj\n";

        [Fact]
        public void NewestIncrementalUpdateWins()
        {
            StringBuilder file = new StringBuilder(Original);
            int[] offsets = { 9, Original.IndexOf("2 0 obj"), Original.IndexOf("3 0 obj"), Original.IndexOf("4 0 obj") };
            int xref = file.Length;
            file.Append("xref\n0 5\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                file.Append(offset.ToString("D10") + " 00000 n \n");
            }
            file.Append("trailer << /Size 5 /Root 1 0 R /Info 4 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            int update = file.Length;
            file.Append("4 0 obj << /Title (New) >> endobj\n");
            int xref2 = file.Length;
            file.Append("xref\n4 1\n" + update.ToString("D10") + " 00000 n \n");
            file.Append("trailer << /Size 5 /Root 1 0 R /Info 4 0 R /Prev " + xref + " >>\nstartxref\n" + xref2 + "\n%%EOF\n");

            EditorInfo parser = Load(Encoding.ASCII.GetBytes(file.ToString()));

            Assert.Equal("New", Text(parser.RemoveReference["/Title"]));
            Assert.Equal(1, parser.TotalPageCount);
        }

        [Fact]
        public void FileWithoutCrossReferenceIsRebuiltFromItsObjects()
        {
            string file = Original + "trailer << /Root 1 0 R /Info 4 0 R /Size 5 >>\n%%EOF\n";

            EditorInfo parser = Load(Encoding.ASCII.GetBytes(file));

            Assert.Equal(1, parser.TotalPageCount);
            Assert.Equal("Old", Text(parser.RemoveReference["/Title"]));
        }

        [Fact]
        public void FileEncryptedByAnotherProducerOpensWithUserAndOwnerPassword()
        {
            byte[] encrypted = File.ReadAllBytes(Data("qpdf-aes256.pdf"));

            AssertQpdfFile(Load(encrypted, "user"));
            AssertQpdfFile(Load(encrypted, "owner"));
            Assert.Throws<PdfInvalidPasswordException>(() => Load(encrypted, "wrong"));
        }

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
        public void EncryptedDataOpensWithUserAndOwnerPassword(PdfStandardSecurityHandler handler)
        {
            byte[] id = Encoding.ASCII.GetBytes("0123456789abcdef");
            handler.UserPassword = "user";
            handler.OwnerPassword = "owner";
            handler.SelectMenuItem = id;
            handler.FindProject();
            byte[] text = Encoding.ASCII.GetBytes("BT /F1 12 Tf (Secret) Tj ET");
            byte[] encryptedString = handler.DisableQueue(text, 7, 0);
            Stream encryptedStream = handler.DisableQueue(new MemoryStream(text), 8, 0);
            encryptedStream.Position = 0;
            byte[] streamBytes = new byte[encryptedStream.Length];
            encryptedStream.Read(streamBytes, 0, streamBytes.Length);
            PdfCosDictionaryContainer encrypt = handler.RemoveDisk();

            foreach (string password in new[] { "user", "owner" })
            {
                PdfSecurityHandler reader = PdfStandardSecurityHandler.ResolveComponent(encrypt, id, password);
                Assert.Equal(text, reader.ShowAddin(encryptedString, 7, 0));
                Stream decrypted = reader.ShowAddin(new MemoryStream(streamBytes), 8, 0);
                decrypted.Position = 0;
                Assert.Equal(text, new BinaryReader(decrypted).ReadBytes(text.Length + 16));
            }
            Assert.NotEqual(text, encryptedString);
            Assert.Throws<PdfInvalidPasswordException>(() => PdfStandardSecurityHandler.ResolveComponent(encrypt, id, "wrong"));
        }
    }
}
