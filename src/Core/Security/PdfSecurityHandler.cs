/*
 * Defines the base encryption contract that the document code calls, with defaults that leave data
 * alone. The byte and stream EncryptData and DecryptData return null, EncryptStreamPart copies its
 * bytes unchanged, EncryptStream throws NotSupportedException, and CreateEncryptDictionary returns
 * null. The begin and end stream hooks do nothing.
 */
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
        
        /// <summary>
        /// This field is exposed to subclasses and reached internally through DocumentId. It is
        /// stored as given, with no copy.
        /// </summary>
        protected byte[] documentID;

        internal byte[] DocumentId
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
        
        internal virtual void InitializeEncryption()
        {
        }
        
        internal virtual byte[] EncryptData(byte[] dataBytes, int objectNumber, int objectGeneration)
        {
            return null;
        }

        internal virtual byte[] DecryptData(byte[] dataBytes, int objectNumber, int objectGeneration)
        {
            return null;
        }
        
        internal virtual void BeginStreamEncryption(int objectNumber, int objectGeneration)
        {
        }

        internal virtual void EncryptStreamPart(byte[] dataBytes, int offset, int count, Stream encryptedStream)
        {
            // With no encryption this writes the requested slice of the input straight through.
            encryptedStream.Write(dataBytes, offset, count);
        }

        internal virtual void EndStreamEncryption(Stream encryptedStream)
        {
        }

        internal virtual void EncryptStream(Stream encryptedStream, Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            // Subclasses that support whole-stream encryption must override this method.
            throw new NotSupportedException();
        }

        internal virtual Stream EncryptData(Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            return null;
        }

        internal virtual Stream DecryptData(Stream encryptedStream, int objectNumber, int objectGeneration)
        {
            return null;
        }

        internal virtual PdfCosDictionaryContainer CreateEncryptDictionary()
        {
            return null;
        }

        
    }
}
