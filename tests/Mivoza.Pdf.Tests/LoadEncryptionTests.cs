using System.Diagnostics;
using System.Runtime.CompilerServices;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Utilities;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    /// <summary>
    /// Encrypting and decrypting existing files. The test data: qpdf-objstm.pdf has two pages
    /// ("First page", "Second page"), two outline items and /Info Title "Load test", written by
    /// qpdf with a cross-reference stream and an object stream; qpdf-aes256.pdf is the same file
    /// encrypted by qpdf with AES-256 (R6, user password "user", owner password "owner").
    /// </summary>
    public class LoadEncryptionTests
    {
        internal static string Data(string name, [CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "Data", "load", name);
        }

        internal static MemoryStream Open(string name)
        {
            return new MemoryStream(File.ReadAllBytes(Data(name)));
        }

        /// <summary>
        /// Runs a tool of qpdf or poppler-utils on the file and returns what it prints; fails when
        /// the tool fails.
        /// </summary>
        internal static string Run(string tool, byte[] pdf, params string[] arguments)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, pdf);
            ProcessStartInfo start = new ProcessStartInfo(tool) { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            start.ArgumentList.Add(path);
            if (tool == "pdftotext")
            {
                start.ArgumentList.Add("-");
            }
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                File.Delete(path);
                Assert.True(process.ExitCode == 0, tool + ": " + output);
                return output;
            }
        }

        private static byte[] Decrypt(byte[] pdf, string password)
        {
            MemoryStream output = new MemoryStream();
            PdfEncryptor.DecryptFile(new MemoryStream(pdf), password, output);
            return output.ToArray();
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
        public void EncryptedFileOpensWithUserAndOwnerPassword(PdfStandardSecurityHandler handler)
        {
            handler.UserPassword = "user";
            handler.OwnerPassword = "owner";
            MemoryStream output = new MemoryStream();
            PdfEncryptor.EncryptFile(Open("qpdf-objstm.pdf"), output, handler);
            byte[] encrypted = output.ToArray();

            Assert.Contains("Supplied password is user password", Run("qpdf", encrypted, "--check", "--password=user"));
            Assert.Contains("Supplied password is owner password", Run("qpdf", encrypted, "--check", "--password=owner"));
            Assert.Contains("Second page", Run("pdftotext", Decrypt(encrypted, "user")));
            Assert.Contains("Title:           Load test", Run("pdfinfo", Decrypt(encrypted, "owner")));
            Assert.Throws<PdfInvalidPasswordException>(() => Decrypt(encrypted, "wrong"));
        }

        [Fact]
        public void FileEncryptedByAnotherProducerDecrypts()
        {
            byte[] encrypted = File.ReadAllBytes(Data("qpdf-aes256.pdf"));

            byte[] decrypted = Decrypt(encrypted, "user");

            Run("qpdf", decrypted, "--check");
            Assert.Contains("First page", Run("pdftotext", decrypted));
            Assert.Contains("Title:           Load test", Run("pdfinfo", Decrypt(encrypted, "owner")));
            Assert.Throws<PdfInvalidPasswordException>(() => Decrypt(encrypted, null));
        }
    }
}
