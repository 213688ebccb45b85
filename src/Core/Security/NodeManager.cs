/*
 * Runs AES-CBC with PKCS#7 padding through a CryptoStream that writes into a memory buffer.
 * Callers either pass all the data to TransformAll, or feed pieces to TransformChunk and call
 * FinishTransform last; each call returns the output gathered in the buffer.
 */
using System.IO;
using System.Security.Cryptography;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// AES in CBC mode with PKCS#7 padding over data given in pieces. When encrypting, the
    /// initialization vector is written ahead of the encrypted data, as PDF stores it.
    /// </summary>
    internal class NodeManager
    {
        private MemoryStream output = new MemoryStream();
        private CryptoStream cryptoStream;

        internal NodeManager(bool forEncryption, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                ICryptoTransform transform = forEncryption ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
                cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
            }

            if (forEncryption)
            {
                // The vector is written before any data, so the first bytes returned are the
                // vector followed by the ciphertext.
                output.Write(iv, 0, iv.Length);
            }
        }

        internal byte[] TransformAll(byte[] data)
        {
            cryptoStream.Write(data, 0, data.Length);
            cryptoStream.FlushFinalBlock();
            return output.ToArray();
        }

        internal byte[] TransformChunk(byte[] data, int offset, int count)
        {
            cryptoStream.Write(data, offset, count);
            // The cipher works on whole blocks, so a chunk may return fewer bytes than it was
            // given, and the rest comes out in a later call or in FinishTransform.
            return TakeOutput();
        }

        internal byte[] FinishTransform()
        {
            cryptoStream.FlushFinalBlock();
            return TakeOutput();
        }

        private byte[] TakeOutput()
        {
            byte[] bytes = output.ToArray();
            // The buffer is emptied after each take, so each call returns only the new bytes.
            output.SetLength(0);
            return bytes;
        }
    }
}
