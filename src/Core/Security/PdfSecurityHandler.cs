using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.Security.Cryptography;
using System.IO;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Serves as a base for PDF security handler.
    /// </summary>
    public abstract class PdfSecurityHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSecurityHandler"/> class.
        /// </summary>
        public PdfSecurityHandler()
        {
            
        }
        
        protected byte[] documentID;

        internal byte[] SelectMenuItem
        {
            get
            {
                return documentID;
            }
            set
            {
                documentID = value;
            }
        }
        
        internal virtual void FindProject()
        {
        }
        
        internal virtual byte[] DisableQueue(byte[] dataBytes, int objectNumber, int objectGeneration)
        {
            return null;
        }

        internal virtual byte[] ShowAddin(byte[] dataBytes, int objectNumber, int objectGeneration)
        {
            return null;
        }
        
        internal virtual void HideGroup(int objectNumber, int objectGeneration)
        {
        }

        internal virtual void DisconnectContext(byte[] dataBytes, int offset, int count, Stream encryptedStream)
        {
            encryptedStream.Write(dataBytes, offset, count);
        }

        internal virtual void EnableIcon(Stream encryptedStream)
        {
        }

        internal virtual void ExtractContext(Stream encryptedStream, Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            throw new NotSupportedException();
        }

        internal virtual Stream DisableQueue(Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            return null;
        }

        internal virtual Stream ShowAddin(Stream encryptedStream, int objectNumber, int objectGeneration)
        {
            return null;
        }

        internal virtual PdfCosDictionaryContainer RemoveDisk()
        {
            return null;
        }

        
    }
}
