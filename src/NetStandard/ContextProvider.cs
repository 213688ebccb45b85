/*
 * Provides a handler that leaves data unchanged: the byte and stream methods return their input,
 * and EncryptStream copies one stream to the other.
 */
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
    class ContextProvider : PdfSecurityHandler
    {


        public ContextProvider()
        {

        }

        internal override byte[] EncryptData(byte[] dataBytes, int objectNumber, int objectGeneration)
        {
            return dataBytes;
        }

        internal override byte[] DecryptData(byte[] dataBytes, int objectNumber, int objectGeneration)
        {
            return dataBytes; 
        }

        internal override void EncryptStream(Stream encryptedStream, Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            // Copies in chunks of up to 65536 bytes from the first argument to the second,
            // stopping when Read returns 0.
            byte[] buffer = new byte[65536];
            int count = encryptedStream.Read(buffer, 0, buffer.Length);
            
            while(count > 0)
            {
                decryptedStream.Write(buffer, 0, count);
                count = encryptedStream.Read(buffer, 0, buffer.Length);
            }

        }

        internal override Stream EncryptData(Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            // Returns the same stream object rather than a copy, so its position is shared with
            // the caller.
            return decryptedStream;
        }

        internal override Stream DecryptData(Stream encryptedStream, int objectNumber, int objectGeneration)
        {
            return encryptedStream;
        }
    }
}
