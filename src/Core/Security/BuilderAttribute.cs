using System.Security.Cryptography;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// AES in CBC mode without padding, one 16 byte block a call; the chaining goes on from call to call.
    /// </summary>
    internal class BuilderAttribute
    {
        private ICryptoTransform transform;

        internal void InitializeCbc(bool forEncryption, byte[] iv, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                transform = forEncryption ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
            }
        }

        internal int ProcessCbcBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            return transform.TransformBlock(input, inputOffset, 16, output, outputOffset);
        }
    }

    /// <summary>
    /// AES in ECB mode without padding, one 16 byte block a call.
    /// </summary>
    internal class ProcessAttribute
    {
        private ICryptoTransform transform;

        internal void InitializeEcb(bool forEncryption, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                transform = forEncryption ? aes.CreateEncryptor(key, null) : aes.CreateDecryptor(key, null);
            }
        }

        internal int ProcessEcbBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            return transform.TransformBlock(input, inputOffset, 16, output, outputOffset);
        }
    }
}
