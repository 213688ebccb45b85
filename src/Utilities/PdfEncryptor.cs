using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Security;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace Mivoza.Pdf.Utilities
{
    /// <summary>
    /// Encrypts the PDF document.
    /// </summary>
    public class PdfEncryptor
    {
        internal PdfEncryptor()
        { }

        /// <summary>
        /// Encrypts the PDF document.
        /// </summary>
        /// <param name="input">The unencrypted source document.</param>
        /// <param name="output">The encrypted destination.</param>
		/// <param name="securityHandler">The security handler used to encrypt the document.</param>
        /// <param name="enableObjectCompression">Specifies whether to enable object compression. By default the object compression is disabled.</param>
		public static void EncryptFile(Stream input, Stream output, PdfSecurityHandler securityHandler, bool enableObjectCompression = false)
        {
            // A null password opens an unencrypted input.
            EncryptFile(input, null, output, securityHandler, enableObjectCompression);
        }

        /// <summary>
        /// Encrypts the PDF document.
        /// </summary>
        /// <param name="input">The unencrypted source document.</param>
        /// <param name="inputPassword">The password required to open unencrypted document.</param>
        /// <param name="output">The encrypted destination.</param>
		/// <param name="securityHandler">The security handler used to encrypt the document.</param>
        /// <param name="enableObjectCompression">Specifies whether to enable object compression. By default the object compression is disabled.</param>
		public static void EncryptFile(Stream input, string inputPassword, Stream output, PdfSecurityHandler securityHandler, bool enableObjectCompression = false)
        {
            PdfFile file = new PdfFile(input, inputPassword, null);
            // Reading the Pages entry forces the document to load before it is written back out.
            _ = file.PdfCatalog[PdfNames.Pages];
            // A fresh random 16-byte identifier for the output file. The security handler receives
            // the same bytes, since PDF encryption keys depend on the file identifier.
            byte[] guid = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(guid);
            // A null handler writes the file without encryption, which is how DecryptFile reuses
            // this method.
            if (securityHandler != null)
            {
                securityHandler.DocumentId = guid;
                securityHandler.InitializeEncryption();
            }
            file.Save(output, guid, securityHandler, enableObjectCompression);
        }

        /// <summary>
        /// Decrypts the PDF file. 
        /// </summary>
        /// <param name="input">The encrypted source document.</param>
        /// <param name="inputPassword">The password required to open encrypted document.</param>
        /// <param name="output">The decrypted destination.</param>
        /// <param name="enableObjectCompression">Specifies whether to enable object compression. By default the object compression is disabled.</param>
		public static void DecryptFile(Stream input, string inputPassword, Stream output, bool enableObjectCompression = false)
        {
            // Decryption is encryption with no security handler: the input is opened with its
            // password and written out as plain output.
            EncryptFile(input, inputPassword, output, null, enableObjectCompression);
        }

        /// <summary>
        /// Encrypts the PDF document.
        /// </summary>
        /// <param name="inputFileName">The unencrypted source document file.</param>
        /// <param name="outputFileName">The encrypted destination file.</param>
		/// <param name="securityHandler">The security handler used to encrypt the document.</param>
        /// <param name="enableObjectCompression">Specifies whether to enable object compression. By default the object compression is disabled.</param>
		public static void EncryptFile(string inputFileName, string outputFileName, PdfSecurityHandler securityHandler, bool enableObjectCompression = false)
        {
            EncryptFile(inputFileName, null, outputFileName, securityHandler, enableObjectCompression);
        }

        /// <summary>
        /// Encrypts the PDF document.
        /// </summary>
        /// <param name="inputFileName">The unencrypted source document file.</param>
        /// <param name="inputPassword">The password required to open unencrypted document.</param>
        /// <param name="outputFileName">The encrypted destination file.</param>
		/// <param name="securityHandler">The security handler used to encrypt the document.</param>
        /// <param name="enableObjectCompression">Specifies whether to enable object compression. By default the object compression is disabled.</param>
		public static void EncryptFile(string inputFileName, string inputPassword, string outputFileName, PdfSecurityHandler securityHandler, bool enableObjectCompression = false)
        {
            using (FileStream inputStream = System.IO.File.OpenRead(inputFileName))
            {
                // The output file is created or truncated only after the input opens; a failure
                // during encryption leaves a partial output file.
                FileStream outputStream = System.IO.File.Create(outputFileName);
                try
                {
                    EncryptFile(inputStream, inputPassword, outputStream, securityHandler, enableObjectCompression);
                    // Flushed explicitly before disposal, so write errors surface inside the try
                    // block.
                    outputStream.Flush();
                }
                finally
                {
                    if (outputStream != null)
                        outputStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Decrypts the PDF file. 
        /// </summary>
        /// <param name="inputFileName">The encrypted source document file.</param>
        /// <param name="inputPassword">The password required to open encrypted source file.</param>
        /// <param name="outputFileName">The decrypted destination file.</param>
        /// <param name="enableObjectCompression">Specifies whether to enable object compression. By default the object compression is disabled.</param>
		public static void DecryptFile(string inputFileName, string inputPassword, string outputFileName, bool enableObjectCompression = false)
        {
            using (FileStream inputStream = System.IO.File.OpenRead(inputFileName))
            {
                // Same file handling as EncryptFile: an existing output file is overwritten.
                FileStream outputStream = System.IO.File.Create(outputFileName);
                try
                {
                    DecryptFile(inputStream, inputPassword, outputStream, enableObjectCompression);
                    outputStream.Flush();
                }
                finally
                {
                    if (outputStream != null)
                        outputStream.Dispose();
                }
            }
        }
    }
}
