/*
 * Encrypts and decrypts PDF objects with AES and builds the encryption dictionary that describes
 * how. With a 128-bit key the base class derives the keys, and each object gets its own key from
 * its number and generation. With a 256-bit key, ComputeKeys makes one random 32-byte document
 * key, wraps it under digests of the user and owner passwords, and encrypts a permissions block
 * with it; every object then uses that document key directly. Streams are encrypted either in one
 * call or piecewise through BeginStreamEncryption, EncryptStreamPart and EndStreamEncryption,
 * which share _streamEncryptNode. ComputeDocumentKey runs the reverse path, recovering the
 * document key from stored values and a password.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Represents a PDF security handler that implements standard encryption. 
    /// </summary> 
    public class PdfAesSecurityHandler: PdfStandardSecurityHandler
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAesSecurityHandler"/> class.
		/// </summary>
		public PdfAesSecurityHandler()
           : base() 
        {
            // Assigning through base stores the value without going through this class's KeySize
            // override. Because the default is 128, ComputeKeys takes the base-class path until a
            // caller sets 256.
            base.KeySize = 128;
          
            // This one cipher instance is shared by ComputeUserValidationData and
            // ComputeOwnerValidationData, and each of them reinitialises it with its own key
            // before use.
            _aesCipher = new BuilderAttribute();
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
               
                    // A value of 128 selects per-object keys and the /AESV2 filter, and 256
                    // selects the random document key and /AESV3. Any other value throws and
                    // leaves the previous size in place.
                    switch (value)
                    {
                        case 128:
                        case 256:
                            base.KeySize = value;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 128 and 256.");
                    }
               
            }
        }


		/// <summary>
		/// Gets or sets a value indicating whether to use more demanding enhanced password validation for AES 256 encryption.
		/// </summary>
		/// <value>
		///   <c>true</c> to use more demanding enhanced password validation for AES 256 encryption; otherwise, <c>false</c>.
		/// </value>
        public bool UseEnhancedPasswordValidation
        {
            get
            {
                return _fUseStrongEncryption;
            }
            set
            {
                _fUseStrongEncryption = value;
            }
        }

        /// <summary>
        /// Set through UseEnhancedPasswordValidation. When it is true, the key-building methods
        /// pass each first digest through ComputeStrongHash, and CreateEncryptDictionary writes R 6
        /// instead of 5. ComputeDocumentKey checks SecurityRevision instead.
        /// </summary>
        private bool _fUseStrongEncryption = false;
        private BuilderAttribute _aesCipher;
        /// <summary>
        /// Holds the 32-byte document key. It is filled with random bytes by the 256-bit
        /// ComputeKeys path, recovered by ComputeDocumentKey, or assigned by SetDocumentKey, and it
        /// is the object key whenever KeySize is 256.
        /// </summary>
        private byte[] _documentKeyBytes;
        /// <summary>
        /// This field and the two below stay null until the 256-bit ComputeKeys path runs, and
        /// CreateEncryptDictionary writes /OE, /UE and /Perms only when the matching field is set.
        /// </summary>
        private byte[] _ownerEncryptionBytes;
        private byte[] _userEncryptionBytes;
        private byte[] _permissionsBytes;
        /// <summary>
        /// Passed to GetObjectEncryptionKey together with the object number and generation whenever
        /// KeySize is 128. The RC4 handler passes null in that position.
        /// </summary>
        private readonly byte[] _AESVBytes = { 0x73, 0x41, 0x6C, 0x54 };
        /// <summary>
        /// Carries encryption state from BeginStreamEncryption through EncryptStreamPart to
        /// EndStreamEncryption. If BeginStreamEncryption was not called first, the later two
        /// dereference null.
        /// </summary>
        private NodeManager _streamEncryptNode;

        /// <summary>
        /// Stores the array as given, with no length check. It also creates md5Hasher, which
        /// EncryptData, BeginStreamEncryption and EncryptStream all call.
        /// </summary>
        internal void SetDocumentKey(byte[] value)
        {
            _documentKeyBytes = value;
            
            md5Hasher = new PackageCollection();
        }

        /// <summary>
        /// With 128 bits the documentKey argument goes to the base class. With 256 bits the
        /// argument is ignored and a fresh random key is generated, so each call yields new /UE,
        /// /OE and /Perms values. The user data must be built before the owner data, because the
        /// owner digests read userKey.
        /// </summary>
        internal override void ComputeKeys(byte[] documentKey)
        {
            if (KeySize == 128)
            {
               
                base.ComputeKeys(documentKey);
                
            }
            else
            {
                md5Hasher = new PackageCollection();  

                _documentKeyBytes = new byte[32];
                
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(_documentKeyBytes);
                }

                ComputeUserValidationData(_documentKeyBytes);
                ComputeOwnerValidationData(_documentKeyBytes);
                ComputePermissionsData(_documentKeyBytes);
            }
        }

        /// <summary>
        /// Builds the 48-byte userKey and the 32-byte wrapped key later written as /UE. The layout
        /// assumes the digest is 32 bytes: 32 digest bytes plus 16 salt bytes fill userKey exactly,
        /// and the later ComputeDocumentKey reads the key salt from bytes 40 to 47.
        /// </summary>
        private void ComputeUserValidationData(byte[] documentKey)
        {
            //user validation salt and user key salt
            string password = this.UserPassword;
            if (password == null)
                password = "";

            // A null password was mapped to an empty string above, so an empty password still
            // produces valid salted digests.
            string formattedPassword = ReferenceInfo.PreparePassword(password);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(formattedPassword);
            
            // Caps the encoded password at 127 bytes. For example, a 200-byte encoding keeps bytes
            // 0 to 126, and the same cap is applied again in ComputeDocumentKey so that the
            // digests match.
            int passwordLen = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

            if (passwordLen < passwordBytes.Length)
            {
                byte[] arr = new byte[passwordLen];
                Buffer.BlockCopy(passwordBytes, 0, arr, 0, passwordLen);
                passwordBytes = arr;
            }
  
            // Bytes 0 to 7 of this salt are the validation salt and bytes 8 to 15 are the key
            // salt; all 16 bytes are stored in userKey after the digest.
            byte[] userSalt = new byte[16];

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(userSalt);
            }
            
            // The digest input is the password followed by the validation salt. For example, a
            // 5-byte password gives 13 bytes.
            byte[] passwordData = new byte[passwordLen + 8];
            Array.Copy(passwordBytes, 0, passwordData, 0, passwordLen);
            Array.Copy(userSalt, 0, passwordData, passwordLen, 8);

            AddinConverter hasher = new AddinConverter();
            byte[] hashBytes = hasher.ComputeDigest(passwordData);
                      
            if (_fUseStrongEncryption)
            {
                // For the user password the third argument is null. The owner path passes userKey
                // there instead.
                hashBytes = ComputeStrongHash(passwordBytes, hashBytes, null);
            }
            
            userKey = new byte[48];
            Array.Copy(hashBytes, 0, userKey, 0, hashBytes.Length);
            Array.Copy(userSalt, 0, userKey, hashBytes.Length, userSalt.Length);            
          
            //user key salt
            passwordData = new byte[passwordLen + 8];
            // This second input uses the key salt (salt bytes 8 to 15) in place of the validation
            // salt, so this digest differs from the one stored in userKey.
            Array.Copy(passwordBytes, 0, passwordData, 0, passwordLen);
            Array.Copy(userSalt, 8, passwordData, passwordLen, 8);

            hashBytes = hasher.ComputeDigest(passwordData);
            
            if (_fUseStrongEncryption)
            {
               hashBytes = ComputeStrongHash(passwordBytes, hashBytes, null);
            }
                      
            byte[] emptyInitVector = new byte[16];

            // The key-salt digest becomes the wrapping key. The 32-byte document key is processed
            // as two 16-byte blocks at offsets 0 and 16, so documentKey must hold at least 32
            // bytes.
            _aesCipher.InitializeCbc(true, emptyInitVector, hashBytes);
            _userEncryptionBytes = new byte[32];
            _aesCipher.ProcessCbcBlock(documentKey, 0, _userEncryptionBytes, 0);
            _aesCipher.ProcessCbcBlock(documentKey, 16, _userEncryptionBytes, 16);
            
        }

        /// <summary>
        /// Mirrors ComputeUserValidationData, but every digest input also appends whatever userKey
        /// currently holds. For example, a 5-byte password and a 48-byte userKey give 5 + 8 + 48 =
        /// 61 bytes. The result fills ownerKey and _ownerEncryptionBytes.
        /// </summary>
        private void ComputeOwnerValidationData(byte[] documentKey)
        {
            //owner validation salt and owner key salt
            string password = OwnerPassword;
            if (password == null)
                password = "";

            string formattedPassword = ReferenceInfo.PreparePassword(password);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(formattedPassword);
            
            int passwordLen = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

            if (passwordLen < passwordBytes.Length)
            {
                byte[] arr = new byte[passwordLen];
                Buffer.BlockCopy(passwordBytes, 0, arr, 0, passwordLen);
                passwordBytes = arr;
            }

            byte[] ownerSalt = new byte[16];

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(ownerSalt);
            }
            
            byte[] passwordData = new byte[passwordLen + 8 + userKey.Length];
            Array.Copy(passwordBytes, 0, passwordData, 0, passwordLen);
            Array.Copy(ownerSalt, 0, passwordData, passwordLen, 8);
            Array.Copy(userKey, 0, passwordData, passwordLen + 8, userKey.Length);

            AddinConverter hasher = new AddinConverter();
            byte[] hashBytes = hasher.ComputeDigest(passwordData);
                        
            if (_fUseStrongEncryption)
            {
                // The owner digest is strengthened with userKey as the extra input, matching the
                // non-null branch that ComputeDocumentKey takes for owner passwords.
                hashBytes = ComputeStrongHash(passwordBytes, hashBytes, userKey);
            }
            
            ownerKey = new byte[48];
            Array.Copy(hashBytes, 0, ownerKey, 0, hashBytes.Length);
            Array.Copy(ownerSalt, 0, ownerKey, hashBytes.Length, ownerSalt.Length);
                      
            //owner key salt
            passwordData = new byte[passwordLen + 8 + userKey.Length];
            Array.Copy(passwordBytes, 0, passwordData, 0, passwordLen);
            Array.Copy(ownerSalt, 8, passwordData, passwordLen, 8);
            Array.Copy(userKey, 0, passwordData, passwordLen + 8, userKey.Length);
            
            hashBytes = hasher.ComputeDigest(passwordData);
                        
            if (_fUseStrongEncryption)
            {
                hashBytes = ComputeStrongHash(passwordBytes, hashBytes, userKey);
            }
            
            byte[] emptyInitVector = new byte[16];

            // Reinitialising the shared _aesCipher replaces the user wrapping key set earlier, so
            // the two wrapped keys never share cipher state.
            _aesCipher.InitializeCbc(true, emptyInitVector, hashBytes);
            _ownerEncryptionBytes = new byte[32];
            _aesCipher.ProcessCbcBlock(documentKey, 0, _ownerEncryptionBytes, 0);
            _aesCipher.ProcessCbcBlock(documentKey, 16, _ownerEncryptionBytes, 16);
                  
        }

        /// <summary>
        /// Packs a 16-byte block: bytes 0 to 7 hold the permission flags low byte first, byte 8
        /// depends on EncryptMetadata, bytes 9 to 11 are fixed, and bytes 12 to 15 are random. The
        /// block is encrypted as one block under the document key.
        /// </summary>
        private void ComputePermissionsData(byte[] documentKey)
        {
            

            byte[] permissions = new byte[16];
            
            // The cast to int sign-extends into the long. For example, PermissionFlags of -4 gives
            // bytes FC FF FF FF FF FF FF FF.
            long permBits = (int)this.PermissionFlags;
            
             for (int i = 0; i < 8; i++)
            {
                permissions[i] = (byte)((permBits >> (8 * i)) & 0xFF);
            }
            
            permissions[8] = (byte)(this.EncryptMetadata ? 0x54 : 0x46);
            permissions[9] = 0x61;
            permissions[10] = 0x64;
            permissions[11] = 0x62;

            // The array is 16 - 12 = 4 bytes, which exactly fills positions 12 to 15.
            byte[] randomBytes = new byte[permissions.Length - 12];

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
            }

            for (int i = 12; i < permissions.Length; i++)
            {

                permissions[i] = randomBytes[i - 12]; 
            }

            _permissionsBytes = new byte[16];
            ProcessAttribute permissionsCipher = new ProcessAttribute();
            permissionsCipher.InitializeEcb(true, documentKey);
            permissionsCipher.ProcessEcbBlock(permissions, 0, _permissionsBytes, 0);


        }

        internal override byte[] EncryptData(byte[] dataBytes, int objectNumber, int objectGeneration)
        {
            long totalMemory = System.GC.GetTotalMemory(false);
            DateTime dt = System.DateTime.Now;
            long ticks = dt.Ticks + System.Environment.TickCount;                       
            byte[] headerBytes = new byte[16];
            headerBytes[0] = (byte)((totalMemory >> 7) & 0xFF);
            headerBytes[1] = (byte)((totalMemory >> 6) & 0xFF);
            headerBytes[2] = (byte)((totalMemory >> 5) & 0xFF);
            headerBytes[3] = (byte)((totalMemory >> 4) & 0xFF);
            headerBytes[4] = (byte)((totalMemory >> 3) & 0xFF);
            headerBytes[5] = (byte)((totalMemory >> 2) & 0xFF);
            headerBytes[6] = (byte)((totalMemory >> 1) & 0xFF);
            headerBytes[7] = (byte)(totalMemory & 0xFF);
            
            headerBytes[8] = (byte)((ticks >> 7) & 0xFF);
            headerBytes[9] = (byte)((ticks >> 6) & 0xFF);
            headerBytes[10] = (byte)((ticks >> 5) & 0xFF);
            headerBytes[11] = (byte)((ticks >> 4) & 0xFF);
            headerBytes[12] = (byte)((ticks >> 3) & 0xFF);
            headerBytes[13] = (byte)((ticks >> 2) & 0xFF);
            headerBytes[14] = (byte)((ticks >> 1) & 0xFF);
            headerBytes[15] = (byte)(ticks & 0xFF);
         
            headerBytes = md5Hasher.ComputeMd5(headerBytes);         

            // With 128 bits the key depends on the object number and generation; with 256 bits
            // every object shares _documentKeyBytes. The same choice is repeated in each encrypt
            // and decrypt method so that both directions agree.
            byte[] objectEncryptionKey = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, objectGeneration, _AESVBytes) : this._documentKeyBytes;
            
            // DecryptData takes the first 16 bytes of its input as the value passed here as the
            // third argument.
            NodeManager encryptNode = new NodeManager(true, objectEncryptionKey, headerBytes);

            return encryptNode.TransformAll(dataBytes);
        }

        /// <summary>
        /// Splits the input into a 16-byte header and the remaining ciphertext. For example, a
        /// 48-byte input gives 16 header bytes and 32 data bytes. The method returns null when the
        /// input is 16 bytes or shorter, or when TransformAll throws, so callers must handle null.
        /// </summary>
        internal override byte[] DecryptData(byte[] dataBytes, int objectNumber, int objectGeneration)
        {

            byte[] decryptedBytes = null;

            if (dataBytes.Length > 16)
            {
                byte[] headerBytes = new byte[16];
                Array.Copy(dataBytes, 0, headerBytes, 0, headerBytes.Length);
                byte[] encryptedBytes = new byte[dataBytes.Length - headerBytes.Length];
                Array.Copy(dataBytes, headerBytes.Length, encryptedBytes, 0, encryptedBytes.Length);

                byte[] objectEncryptionKey = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, objectGeneration, _AESVBytes) : this._documentKeyBytes;
                NodeManager decryptNode = new NodeManager(false, objectEncryptionKey, headerBytes);

                try
                {
                    decryptedBytes = decryptNode.TransformAll(encryptedBytes);
                }
                catch
                {

                }
            }
                       
            return decryptedBytes;
        }
        
        /// <summary>
        /// Prepares the same key and header that EncryptData uses, but keeps the transform in
        /// _streamEncryptNode for the chunked calls that follow. A second call replaces any
        /// unfinished transform.
        /// </summary>
        internal override void BeginStreamEncryption(int objectNumber, int objectGeneration)
        {
            
            long totalMemory = System.GC.GetTotalMemory(false);
            DateTime dt = System.DateTime.Now;
            long ticks = dt.Ticks + System.Environment.TickCount;            
            byte[] headerBytes = new byte[16];
            headerBytes[0] = (byte)((totalMemory >> 7) & 0xFF);
            headerBytes[1] = (byte)((totalMemory >> 6) & 0xFF);
            headerBytes[2] = (byte)((totalMemory >> 5) & 0xFF);
            headerBytes[3] = (byte)((totalMemory >> 4) & 0xFF);
            headerBytes[4] = (byte)((totalMemory >> 3) & 0xFF);
            headerBytes[5] = (byte)((totalMemory >> 2) & 0xFF);
            headerBytes[6] = (byte)((totalMemory >> 1) & 0xFF);
            headerBytes[7] = (byte)(totalMemory & 0xFF);
            
            headerBytes[8] = (byte)((ticks >> 7) & 0xFF);
            headerBytes[9] = (byte)((ticks >> 6) & 0xFF);
            headerBytes[10] = (byte)((ticks >> 5) & 0xFF);
            headerBytes[11] = (byte)((ticks >> 4) & 0xFF);
            headerBytes[12] = (byte)((ticks >> 3) & 0xFF);
            headerBytes[13] = (byte)((ticks >> 2) & 0xFF);
            headerBytes[14] = (byte)((ticks >> 1) & 0xFF);
            headerBytes[15] = (byte)(ticks & 0xFF);
            
            headerBytes = md5Hasher.ComputeMd5(headerBytes);
                                            

            byte[] objectEncryptionKey = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, objectGeneration, _AESVBytes) : this._documentKeyBytes;
                
        
            _streamEncryptNode = new NodeManager(true, objectEncryptionKey, headerBytes);
            
             
        }

        internal override void EncryptStreamPart(byte[] dataBytes, int offset, int count, Stream encryptedStream)
        {
           
            // TransformChunk can return null when it has no output ready for this chunk; in that
            // case nothing is written.
            byte[] encryptedBytes = _streamEncryptNode.TransformChunk(dataBytes, offset, count);

            if (encryptedBytes != null)
            {
                encryptedStream.Write(encryptedBytes, 0, encryptedBytes.Length);
            }
        }

        internal override void EndStreamEncryption(Stream encryptedStream)
        {
            // Writes whatever the transform still holds after the last chunk, so this must run
            // once after the final EncryptStreamPart.
            byte[] encryptedBytes = _streamEncryptNode.FinishTransform();

            if (encryptedBytes != null)
            {
                encryptedStream.Write(encryptedBytes, 0, encryptedBytes.Length);
            }
        }

        /// <summary>
        /// Reads from the first stream argument in chunks of up to 1024 bytes and writes the
        /// transformed bytes to the second, finishing with FinishTransform. The key and header are
        /// chosen as in EncryptData.
        /// </summary>
        internal override void EncryptStream(Stream encryptedStream, Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            
            long totalMemory = System.GC.GetTotalMemory(false);
            DateTime dt = System.DateTime.Now;
            long ticks = dt.Ticks + System.Environment.TickCount;            
            byte[] headerBytes = new byte[16];
            headerBytes[0] = (byte)((totalMemory >> 7) & 0xFF);
            headerBytes[1] = (byte)((totalMemory >> 6) & 0xFF);
            headerBytes[2] = (byte)((totalMemory >> 5) & 0xFF);
            headerBytes[3] = (byte)((totalMemory >> 4) & 0xFF);
            headerBytes[4] = (byte)((totalMemory >> 3) & 0xFF);
            headerBytes[5] = (byte)((totalMemory >> 2) & 0xFF);
            headerBytes[6] = (byte)((totalMemory >> 1) & 0xFF);
            headerBytes[7] = (byte)(totalMemory & 0xFF);
           
            headerBytes[8] = (byte)((ticks >> 7) & 0xFF);
            headerBytes[9] = (byte)((ticks >> 6) & 0xFF);
            headerBytes[10] = (byte)((ticks >> 5) & 0xFF);
            headerBytes[11] = (byte)((ticks >> 4) & 0xFF);
            headerBytes[12] = (byte)((ticks >> 3) & 0xFF);
            headerBytes[13] = (byte)((ticks >> 2) & 0xFF);
            headerBytes[14] = (byte)((ticks >> 1) & 0xFF);
            headerBytes[15] = (byte)(ticks & 0xFF);



            headerBytes = md5Hasher.ComputeMd5(headerBytes);
                                         
            
            byte[] objectEncryptionKey = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, objectGeneration, _AESVBytes) : this._documentKeyBytes;

            NodeManager decryptNode = new NodeManager(true, objectEncryptionKey, headerBytes);

            byte[] encryptedBytes = new byte[1024];
            int count;
            
            for (; ; )
            {

                count = encryptedStream.Read(encryptedBytes, 0, encryptedBytes.Length);

                if (count > 0)
                {
                    byte[] decryptedBytes = decryptNode.TransformChunk(encryptedBytes, 0, count);
                    
                    if (decryptedBytes != null)
                    {
                        decryptedStream.Write(decryptedBytes, 0, decryptedBytes.Length);
                    }
                }

                if (count < encryptedBytes.Length)
                {
                    break;
                } 
            }


            byte[] someMoreBytes = decryptNode.FinishTransform();

            if (someMoreBytes != null)
            {
                decryptedStream.Write(someMoreBytes, 0, someMoreBytes.Length);
            }

        }

        internal override Stream EncryptData(Stream decryptedStream, int objectNumber, int objectGeneration)
        {
            PdfBlockStream encryptedStream = new PdfBlockStream();

            // The caller's source stream goes in the first position, which EncryptStream reads
            // from, and the new PdfBlockStream receives the output.
            EncryptStream(decryptedStream, encryptedStream, objectNumber, objectGeneration);


            return encryptedStream;
        }

        /// <summary>
        /// Needs a stream that supports Length and Position. It rewinds to 0 and reads the first 16
        /// bytes as the header before decrypting the rest. A stream of 16 bytes or fewer returns an
        /// empty PdfBlockStream.
        /// </summary>
        internal override Stream DecryptData(Stream encryptedStream, int objectNumber, int objectGeneration)
        {
           
            PdfBlockStream decryptedStream = new PdfBlockStream();
                        
            if (encryptedStream.Length > 16)
            {
                encryptedStream.Position = 0;
                byte[] headerBytes = new byte[16];
                encryptedStream.Read(headerBytes, 0, headerBytes.Length);
                

                byte[] objectEncryptionKey = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, objectGeneration, _AESVBytes) : this._documentKeyBytes;
                    

                NodeManager decryptNode = new NodeManager(false, objectEncryptionKey, headerBytes);

                byte[] encryptedBytes = new byte[1024];
                int count;

                for (; ; )
                {

                    count = encryptedStream.Read(encryptedBytes, 0, encryptedBytes.Length);

                    if (count > 0)
                    {
                        byte[] someMoreBytes = decryptNode.TransformChunk(encryptedBytes, 0, count);

                        if (someMoreBytes != null)
                        {
                            decryptedStream.Write(someMoreBytes, 0, someMoreBytes.Length);
                        }
                    }

                    if (count < encryptedBytes.Length)
                    {
                        break;
                    } 
                }


                byte[] someMoreBytes2 = decryptNode.FinishTransform();

                if (someMoreBytes2 != null)
                {
                    decryptedStream.Write(someMoreBytes2, 0, someMoreBytes2.Length);
                }
            }
    
            return decryptedStream;

        }

        /// <summary>
        /// Reverses the key wrapping for a password supplied to the handler. It rebuilds the
        /// key-salt digest from the password, then decrypts the stored /UE or /OE bytes into
        /// _documentKeyBytes. userKeyBytes must hold at least 48 bytes, and any longer input is cut
        /// to 48.
        /// </summary>
        internal void ComputeDocumentKey(bool fIsUserPassword, byte[] userKeyBytes, byte[] userEncryptionKeyBytes, byte[] ownerKeyBytes, byte[] ownerEncryptionKeyBytes, byte[] permissionsBytes)
        {
            byte[] keySaltBytes = new byte[8];
            byte[] decryptedPermissions = new byte[16];

            byte[] passBuff = null;
            byte[] encryptedKeyBytes = null;

            string password = fIsUserPassword ? this.UserPassword : this.OwnerPassword;

            if (password == null)
            {
                password = "";
            }

            string formattedPassword = ReferenceInfo.PreparePassword(password);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(formattedPassword);
            int passwordLen = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

            if (userKeyBytes.Length > 48)
            {
                byte[] keyBuff = new byte[48];
                Buffer.BlockCopy(userKeyBytes, 0, keyBuff, 0, 48);
                userKeyBytes = keyBuff;
            }

            if (passwordLen < passwordBytes.Length)
            {
                byte[] bBuff = new byte[passwordLen];
                Buffer.BlockCopy(passwordBytes, 0, bBuff, 0, passwordLen);
                passwordBytes = bBuff;
            }
           
            if (fIsUserPassword)
            {
                encryptedKeyBytes = userEncryptionKeyBytes;
                // Bytes 40 to 47 of the stored user value are the key salt, following the 32
                // digest bytes and 8 validation-salt bytes laid out by ComputeUserValidationData.
                Array.Copy(userKeyBytes, 40, keySaltBytes, 0, 8);
                passBuff = new byte[passwordLen + 8];
                Array.Copy(passwordBytes, 0, passBuff, 0, passwordLen);
                Array.Copy(keySaltBytes, 0, passBuff, passwordLen, 8);
            }
            else
            {
                encryptedKeyBytes = ownerEncryptionKeyBytes;
                Array.Copy(ownerKeyBytes, 40, keySaltBytes, 0, 8);
                // For the owner password the digest input is the password, the owner key salt and
                // 48 bytes of the user value. For example, a 5-byte password gives 61 bytes.
                passBuff = new byte[passwordLen + 8 + 48];
                Array.Copy(passwordBytes, 0, passBuff, 0, passwordLen);
                Array.Copy(keySaltBytes, 0, passBuff, passwordLen, 8);
                Array.Copy(userKeyBytes, 0, passBuff, passwordLen + 8, 48);
            }

            AddinConverter hasher = new AddinConverter();
            byte[] hashBytes = hasher.ComputeDigest(passBuff);
            
            // The extra strengthening is applied only for revision 6, matching R 6, which
            // CreateEncryptDictionary writes when UseEnhancedPasswordValidation is true.
            if (SecurityRevision == 6)
            {
                if (fIsUserPassword)
                {
                    hashBytes = ComputeStrongHash(passwordBytes, hashBytes, null);
                }
                else
                {
                    hashBytes = ComputeStrongHash(passwordBytes, hashBytes, userKeyBytes);
                }
            }
           
            byte[] emptyInitVector = new byte[16];

            BuilderAttribute keyCipher = new BuilderAttribute();
            keyCipher.InitializeCbc(false, emptyInitVector, hashBytes);

            // Two 16-byte blocks are decrypted, so each stored encrypted-key array must hold at
            // least 32 bytes.
            _documentKeyBytes = new byte[32];
            keyCipher.ProcessCbcBlock(encryptedKeyBytes, 0, _documentKeyBytes, 0);            
            keyCipher.ProcessCbcBlock(encryptedKeyBytes, 16, _documentKeyBytes, 16);
            
            ProcessAttribute permissionsCipher = new ProcessAttribute();
            permissionsCipher.InitializeEcb(false, _documentKeyBytes);

            permissionsCipher.ProcessEcbBlock(permissionsBytes, 0, decryptedPermissions, 0);
        } 

        /// <summary>
        /// Maps the key size to dictionary values. 256 bits gives V 5 with /AESV3, and R 6 or 5
        /// depending on UseEnhancedPasswordValidation; 128 bits gives V 4, R 4 and /AESV2. The base
        /// dictionary is filled in first and then extended or overwritten.
        /// </summary>
        internal override PdfCosDictionaryContainer CreateEncryptDictionary()
        {

            int V = 0;
            int R = 0;
            string CFM = null;

            if (KeySize == 256)
            {
                V = 5;
                R = this.UseEnhancedPasswordValidation ? 6 : 5;
                CFM = "/AESV3";
            }
            else
            {
                V = 4;
                R = 4;
                CFM = "/AESV2";
            }

            PdfCosDictionaryContainer encryptCosDictionary = base.CreateEncryptDictionary();


            if (_ownerEncryptionBytes != null)
            {

                encryptCosDictionary["/OE"] = new PdfCosString(_ownerEncryptionBytes);
            }

            if (_userEncryptionBytes != null)
            {
                encryptCosDictionary["/UE"] = new PdfCosString(_userEncryptionBytes);
            }

            if (_permissionsBytes != null)
            {
                encryptCosDictionary["/Perms"] = new PdfCosString(_permissionsBytes);
            }

            encryptCosDictionary["/V"] = new PdfCosNumber(V);
            encryptCosDictionary["/R"] = new PdfCosNumber(R);
            // A single crypt filter named /StdCF serves both streams and strings.
            encryptCosDictionary["/StmF"] = new PdfCosName("/StdCF");
            encryptCosDictionary["/StrF"] = new PdfCosName("/StdCF");

            PdfCosDictionary cryptFilterCosDictionary = new PdfCosDictionary();
            cryptFilterCosDictionary["/CFM"] = new PdfCosName(CFM);
            cryptFilterCosDictionary["/AuthEvent"] = new PdfCosName("/DocOpen");
            // /Length is written in bits, for example 256, straight from KeySize.
            cryptFilterCosDictionary["/Length"] = new PdfCosNumber(KeySize);
            
            PdfCosDictionary cryptFiltersCosDictionary = new PdfCosDictionary();
            cryptFiltersCosDictionary["/StdCF"] = cryptFilterCosDictionary;
           
            

            encryptCosDictionary["/CF"] = cryptFiltersCosDictionary;

            // /EncryptMetadata appears only when it is false; otherwise the key is left out
            // entirely.
            if (this.EncryptMetadata == false)
            {
                encryptCosDictionary["/EncryptMetadata"] = new PdfCosBoolean(false);
            }

            return encryptCosDictionary;
        }

          
    }
}
