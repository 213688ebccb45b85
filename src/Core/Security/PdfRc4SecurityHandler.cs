/*
 * Encrypts and decrypts PDF objects with RC4 under a per-object key from GetObjectEncryptionKey,
 * and writes the matching encryption dictionary. Every path first calls SetupRC4 to initialise the
 * inherited stateRC4 table and then XORs the data with the keystream, so the same steps serve both
 * directions. Whole-buffer and whole-stream calls start the indices at zero, while piecewise
 * encryption keeps them in _x and _y between EncryptStreamPart calls. Because the table and
 * indices are instance state, one object has to be fully processed before the next begins.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Represents a PDF security handler that implements RC4 encryption. 
    /// </summary> 
    public class PdfRc4SecurityHandler : PdfStandardSecurityHandler
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRc4SecurityHandler"/> class.
		/// </summary>
		public PdfRc4SecurityHandler()
            : base() 
        {
            base.KeySize = 128;
        }

        /// <summary>
        /// Gets or sets the key size, in bits, used for encryption.
        /// </summary>
        public override int KeySize
        {
            get
            {
                return base.KeySize;
            }
            set
            {
                // Accepts multiples of 8 from 40 to 128. For example, 44 fails because 44 % 8 is
                // 4, and 48 passes.
                if (value < 40 || value > 128 || value % 8 != 0)
                {
                    throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 40, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120 and 128.");
                }
                else if (this.EncryptMetadata == false && value == 40)
                {
                    // A value of 40 is refused while EncryptMetadata is false. The check runs only
                    // at assignment, so changing EncryptMetadata afterwards is not rechecked here.
                    throw new ArgumentOutOfRangeException("KeySize", "When EncryptMetadata is false the only valid value for KeySize property is 128.");
                }
                else
                {
                    base.KeySize = value;
                }
                
            }
        }
                
        /// <summary>
        /// These are the keystream indices carried between EncryptStreamPart calls;
        /// BeginStreamEncryption resets them to zero.
        /// </summary>
        private int _x;
        private int _y;

        /// <summary>
        /// Runs the keystream one byte at a time until ReadByte returns -1. Its indices start at
        /// zero, so SetupRC4 must have just run, and it keeps swapping entries in stateRC4 as it
        /// goes.
        /// </summary>
        private void TransformRC4(Stream inputStream, Stream outputStream)
        {
            int x = 0;
            int y = 0;

            int currRead;
            
           
            while ((currRead = inputStream.ReadByte()) != -1 )
            {

                x = (x + 1) & 0xff;
                y = (stateRC4[x] + y) & 0xff;

                byte swapTmp = stateRC4[x];
                stateRC4[x] = stateRC4[y];
                stateRC4[y] = swapTmp;

                currRead ^= stateRC4[(stateRC4[x] + stateRC4[y]) & 0xff];
               
                
                outputStream.WriteByte( (byte)currRead); 
               

            }
                      
        }

        /// <summary>
        /// Collects the whole transformed input into a new PdfBlockStream.
        /// </summary>
        private PdfStream TransformRC4(Stream decryptedStream)
        {
            PdfBlockStream encryptedStream = new PdfBlockStream();

            TransformRC4(decryptedStream, encryptedStream);

            return encryptedStream;
        }


        /// <summary>
        /// The output has the same length as the input, and an empty input gives an empty array.
        /// DecryptData below performs the identical steps, since XOR with the same keystream
        /// restores the data.
        /// </summary>
        internal override byte[] EncryptData(byte[] dataBytes, int objectNumber, int objectGeneration)
        {

            byte[] objectEncryptionKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(objectEncryptionKey, 0, objectEncryptionKey.Length);
          
            byte[] encryptedBytes = new byte[dataBytes.Length]; 
            EncryptRC4(dataBytes, 0, dataBytes.Length, encryptedBytes);

            return encryptedBytes;
        }

        internal override byte[] DecryptData(byte[] dataBytes, int objectNumber, int objectGeneration)
        {
                            
            byte[] objectEncryptionKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(objectEncryptionKey, 0, objectEncryptionKey.Length);

            byte[] decryptedBytes = new byte[dataBytes.Length];            
            EncryptRC4(dataBytes, 0, dataBytes.Length, decryptedBytes);

            return decryptedBytes;        
        }
        
        internal override void BeginStreamEncryption(int objectNumber, int objectGeneration)
        {

            byte[] objectEncryptionKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(objectEncryptionKey, 0, objectEncryptionKey.Length);

           // Both indices must return to zero after SetupRC4, or the piecewise keystream would not
           // match the one the whole-buffer paths produce.
           _x = 0; 
           _y = 0; 
             
        }

        internal override void EncryptStreamPart(byte[] dataBytes, int offset, int count, Stream encryptedStream)
        {

            byte[] encryptedBytes = new byte[count];

            for (int i = 0; i < count; i++)
            {

                _x = (_x + 1) & 0xff;
                _y = (stateRC4[_x] + _y) & 0xff;

                byte swapTmp = stateRC4[_x];
                stateRC4[_x] = stateRC4[_y];
                stateRC4[_y] = swapTmp;

                byte KeyStreamByte = (stateRC4[(stateRC4[_x] + stateRC4[_y]) & 0xff]);

                // Reads from dataBytes starting at offset, but writes into a fresh array starting
                // at 0, which is then written out as count bytes.
                encryptedBytes[i] = (byte)(dataBytes[i + offset] ^ KeyStreamByte);
            }

            encryptedStream.Write(encryptedBytes, 0, count);
        }

        /// <summary>
        /// Nothing is held back between parts, so there is nothing to flush.
        /// </summary>
        internal override void EndStreamEncryption(Stream encryptedStream)
        {
        }

        internal override void EncryptStream(Stream encryptedStream, Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            
            byte[] objectEncryptionKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(objectEncryptionKey, 0, objectEncryptionKey.Length);
            
            // The first stream argument is read as the source, and the second receives the output.
            TransformRC4(encryptedStream, decryptedStream);
            
        }

        internal override Stream EncryptData(Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            byte[] objectEncryptionKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(objectEncryptionKey, 0, objectEncryptionKey.Length);
                        
            return TransformRC4(decryptedStream);
        }

        internal override Stream DecryptData(Stream encryptedStream, int objectNumber, int objectGeneration)
        {
            byte[] objectEncryptionKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);
            
            SetupRC4(objectEncryptionKey, 0, objectEncryptionKey.Length);

            return TransformRC4(encryptedStream);
        }

        /// <summary>
        /// Chooses V and R values: EncryptMetadata false gives V 4 and R 4 with a /V2 crypt filter,
        /// 40 bits gives V 1 and R 2, and anything else gives V 2 and R 3. For example, 128 bits
        /// with metadata encrypted writes V 2 and R 3. The /O, /U and /P values are written in
        /// every case.
        /// </summary>
        internal override PdfCosDictionaryContainer CreateEncryptDictionary()
        {

            int V = 0;
            int R = 0;

            if (this.EncryptMetadata == false)
            {
                V = 4;
                R = 4;
                
            }
            else if (this.KeySize == 40)
            {
                V = 1;
                R = 2;
                
            }
            else
            {
                V = 2;
                R = 3;
            }
        

            PdfCosDictionaryContainer encryptCosDictionary = base.CreateEncryptDictionary();
    
            encryptCosDictionary["/O"] = new PdfCosString(ownerKey);
            encryptCosDictionary["/U"] = new PdfCosString(userKey);
            encryptCosDictionary["/P"] = new PdfCosNumber((int)PermissionFlags);
            
            encryptCosDictionary["/V"] = new PdfCosNumber(V);
            encryptCosDictionary["/R"] = new PdfCosNumber(R);
            

            // Only the V 4 case writes crypt filters, and the nested /EncryptMetadata check is
            // therefore always true here.
            if (V == 4 && R == 4)
            {
                encryptCosDictionary["/StmF"] = new PdfCosName("/StdCF");
                encryptCosDictionary["/StrF"] = new PdfCosName("/StdCF");

                PdfCosDictionary cryptFilterCosDictionary = new PdfCosDictionary();
                cryptFilterCosDictionary["/CFM"] = new PdfCosName("/V2");
                cryptFilterCosDictionary["/AuthEvent"] = new PdfCosName("/DocOpen");
                cryptFilterCosDictionary["/Length"] = new PdfCosNumber(this.KeySize);

                PdfCosDictionary cryptFiltersCosDictionary = new PdfCosDictionary();
                cryptFiltersCosDictionary["/StdCF"] = cryptFilterCosDictionary;
                encryptCosDictionary["/CF"] = cryptFiltersCosDictionary;

                if (this.EncryptMetadata == false)
                {
                    encryptCosDictionary["/EncryptMetadata"] = new PdfCosBoolean(false);
                }
            }
                               
            return encryptCosDictionary;
        }


       
    }
}
