/*
 * Implements the password-based PDF security handler: it turns user and owner passwords,
 * permission bits and the document ID into the owner (/O), user (/U) and file keys, and checks a
 * supplied password against the /O and /U values read from a file. ComputeKeys runs padding, owner
 * key, file key and user key in that order, because each step reads the byte arrays the previous
 * one filled. stateRC4, the md5Hasher and the key arrays are instance state shared by these
 * methods. Reading starts in CreateSecurityHandler, which builds a subclass from the encrypt
 * dictionary and validates the password as user first, then as owner.
 */
using System;
using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security;

/// <summary>
/// Base for the RC4 and AES handlers; subclasses reuse GetObjectEncryptionKey, the RC4 routines and
/// ComputeStrongHash.
/// </summary>
public abstract class PdfStandardSecurityHandler : PdfSecurityHandler
{
    private bool encryptMetadata;

    private string userPassword;

    private string ownerPassword;

    private int keySize;

    private int revision;

    private bool internalFlag;

    /// <summary>
    /// Permission bits in the form written to /P; only the low 32 bits reach the key derivation and
    /// the dictionary.
    /// </summary>
    private long permissions;

    private byte[] encryptionKey;

    /// <summary>
    /// Bytes of the file key used per object, set by ComputeKeys.
    /// </summary>
    private int objectKeyLength;

    internal PackageCollection md5Hasher;

    /// <summary>
    /// Encoded user password fed to PadPasswords; IsOwnerPasswordValid overwrites it with the user
    /// password recovered from /O.
    /// </summary>
    private byte[] userPasswordBytes;

    /// <summary>
    /// Fixed 32-byte filler appended to short passwords and used as the plaintext of the user key.
    /// </summary>
    private byte[] passwordPadding = new byte[32]
    {
        40, 191, 78, 94, 78, 117, 138, 65, 100, 0,
        78, 86, 255, 250, 1, 8, 46, 46, 0, 182,
        208, 104, 62, 128, 47, 12, 169, 254, 100, 83,
        105, 122
    };

    /// <summary>
    /// RC4 permutation shared by SetupRC4 and EncryptRC4, so every EncryptRC4 call must follow the
    /// SetupRC4 call for its key.
    /// </summary>
    protected byte[] stateRC4 = new byte[256];

    protected byte[] ownerKey = new byte[32];

    private byte[] paddedOwnerPassword = new byte[32];

    protected byte[] userKey = new byte[32];

    private byte[] paddedUserPassword = new byte[32];

    public bool EncryptMetadata
    {
        get
        {
            return encryptMetadata;
        }
        set
        {
            encryptMetadata = value;
            // Clearing EncryptMetadata raises a key size below 128 to 128; a later KeySize
            // assignment still overrides it.
            if (!encryptMetadata && keySize < 128)
            {
                keySize = 128;
            }
        }
    }

    public string UserPassword
    {
        get
        {
            return userPassword;
        }
        set
        {
            userPassword = value;
            // Keeps the encoded bytes in step with the string so PadPasswords never has to
            // re-encode the user password.
            userPasswordBytes = ((userPassword != null) ? PcitureSettings.ReduceAction.EncodeText(userPassword) : null);
        }
    }

    public string OwnerPassword
    {
        get
        {
            return ownerPassword;
        }
        set
        {
            ownerPassword = value;
        }
    }

    public virtual int KeySize
    {
        get
        {
            return keySize;
        }
        set
        {
            keySize = value;
        }
    }

    public bool EnablePrint
    {
        get
        {
            return (permissions & 4) == 4;
        }
        set
        {
            if (value)
            {
                permissions |= 4L;
            }
            else
            {
                // Each setter clears its bit with the complement of the mask, here -5 being ~4,
                // leaving the other bits untouched.
                permissions &= -5L;
            }
        }
    }

    public bool HighQualityPrint
    {
        get
        {
            return (permissions & 0x800) == 2048;
        }
        set
        {
            if (value)
            {
                permissions |= 2048L;
            }
            else
            {
                permissions &= -2049L;
            }
        }
    }

    public bool EnableDocumentChange
    {
        get
        {
            return (permissions & 8) == 8;
        }
        set
        {
            if (value)
            {
                permissions |= 8L;
            }
            else
            {
                permissions &= -9L;
            }
        }
    }

    public bool EnableAnnotationsAndFieldsEdit
    {
        get
        {
            return (permissions & 0x20) == 32;
        }
        set
        {
            if (value)
            {
                permissions |= 32L;
            }
            else
            {
                permissions &= -33L;
            }
        }
    }

    public bool EnableFormsFill
    {
        get
        {
            return (permissions & 0x100) == 256;
        }
        set
        {
            if (value)
            {
                permissions |= 256L;
            }
            else
            {
                permissions &= -257L;
            }
        }
    }

    public bool EnableDocumentAssembly
    {
        get
        {
            return (permissions & 0x400) == 1024;
        }
        set
        {
            if (value)
            {
                permissions |= 1024L;
            }
            else
            {
                permissions &= -1025L;
            }
        }
    }

    public bool EnableContentExtraction
    {
        get
        {
            return (permissions & 0x10) == 16;
        }
        set
        {
            if (value)
            {
                permissions |= 16L;
            }
            else
            {
                permissions &= -17L;
            }
        }
    }

    public bool EnableContentExtractionForAccessibility
    {
        get
        {
            return (permissions & 0x200) == 512;
        }
        set
        {
            if (value)
            {
                permissions |= 512L;
            }
            else
            {
                permissions &= -513L;
            }
        }
    }

    internal int SecurityRevision
    {
        get
        {
            return revision;
        }
        set
        {
            revision = value;
        }
    }

    internal bool InternalFlag
    {
        get
        {
            return internalFlag;
        }
        set
        {
            internalFlag = value;
        }
    }

    internal long PermissionFlags
    {
        get
        {
            return permissions;
        }
        set
        {
            permissions = value;
        }
    }

    public PdfStandardSecurityHandler()
    {
        // 0xFFFFFFFC: every bit set except bits 0 and 1, so all permissions start enabled; written
        // to /P it becomes -4.
        permissions = 4294967292L;
        userPassword = null;
        ownerPassword = null;
        keySize = 128;
        encryptMetadata = true;
    }

    internal override void InitializeEncryption()
    {
        // A null owner value makes ComputeOwnerKey derive /O from the owner password instead of
        // copying it.
        ComputeKeys(null);
    }

    internal virtual void ComputeKeys(byte[] ownerValue)
    {
        // A fresh hasher per run, so no digest state carries over from an earlier key computation.
        md5Hasher = new PackageCollection();
        PadPasswords();
        ComputeOwnerKey(ownerValue);
        ComputeEncryptionKey();
        ComputeUserKey();
        // The per-object key is the file key plus 5 bytes, capped at 16: 40 bits gives 5 + 5 = 10
        // bytes, 96 bits gives 17 capped to 16.
        if (keySize == 128)
        {
            objectKeyLength = 16;
        }
        else
        {
            objectKeyLength = Math.Min(keySize / 8 + 5, 16);
        }
    }

    private void PadPasswords()
    {
        // Without a user password, the whole padding block stands in for it.
        if (userPasswordBytes == null)
        {
            Array.Copy(passwordPadding, 0, paddedUserPassword, 0, 32);
        }
        else
        {
            Array.Copy(userPasswordBytes, 0, paddedUserPassword, 0, Math.Min(userPasswordBytes.Length, 32));
            if (userPasswordBytes.Length < 32)
            {
                // Fills the rest of the 32 bytes with the start of the padding, so a 5-byte
                // password keeps its bytes and gains the first 27 padding bytes.
                Array.Copy(passwordPadding, 0, paddedUserPassword, userPassword.Length, 32 - userPasswordBytes.Length);
            }
        }
        byte[] ownerPasswordBytes = ((ownerPassword == null) ? null : PcitureSettings.ReduceAction.EncodeText(ownerPassword));
        // An empty or null owner password pads to the bare padding block, the same as a null user
        // password.
        if (ownerPasswordBytes != null && ownerPasswordBytes.Length != 0)
        {
            Array.Copy(ownerPasswordBytes, 0, paddedOwnerPassword, 0, Math.Min(ownerPasswordBytes.Length, 32));
            if (ownerPassword.Length < 32)
            {
                Array.Copy(passwordPadding, 0, paddedOwnerPassword, ownerPassword.Length, 32 - ownerPassword.Length);
            }
        }
        else
        {
            Array.Copy(passwordPadding, 0, paddedOwnerPassword, 0, 32);
        }
    }

    private void ComputeEncryptionKey()
    {
        // The file key length in bytes, e.g. 128 bits gives 16.
        int keyLength = keySize / 8;
        encryptionKey = new byte[keyLength];
        MemoryStream stream = new MemoryStream();
        stream.Write(paddedUserPassword, 0, paddedUserPassword.Length);
        stream.Write(ownerKey, 0, ownerKey.Length);
        // Permissions are hashed as 4 little-endian bytes: 0xFFFFFFFC becomes FC FF FF FF.
        long permissionValue = PermissionFlags;
        byte[] permissionBytes = new byte[4]
        {
            (byte)permissionValue,
            (byte)(permissionValue >> 8),
            (byte)(permissionValue >> 16),
            (byte)(permissionValue >> 24)
        };
        stream.Write(permissionBytes, 0, 4);
        if (documentID != null)
        {
            stream.Write(documentID, 0, documentID.Length);
        }
        // Documents whose metadata stays in clear text add four 0xFF bytes, so their key differs
        // from one that encrypts metadata.
        if (!encryptMetadata)
        {
            stream.WriteByte(byte.MaxValue);
            stream.WriteByte(byte.MaxValue);
            stream.WriteByte(byte.MaxValue);
            stream.WriteByte(byte.MaxValue);
        }
        byte[] hash = md5Hasher.ComputeMd5(stream.ToArray());
        // Every key size and revision except 40-bit with a revision other than 3 rehashes the
        // first keyLength bytes of the digest 50 more times.
        if (keySize != 40 || revision == 3)
        {
            for (int i = 0; i < 50; i++)
            {
                hash = md5Hasher.ComputeMd5(hash, 0, keyLength);
                md5Hasher.ResetMd5();
            }
        }
        Array.Copy(hash, 0, encryptionKey, 0, encryptionKey.Length);
    }

    private void ComputeOwnerKey(byte[] ownerValue)
    {
        if (ownerValue == null)
        {
            // The owner password's digest, after the same 50-round rehash rule, gives the RC4 key
            // that encrypts the padded user password into /O.
            byte[] hash = md5Hasher.ComputeMd5(paddedOwnerPassword);
            if (keySize != 40 || revision == 3)
            {
                for (int i = 0; i < 50; i++)
                {
                    hash = md5Hasher.ComputeMd5(hash);
                }
            }
            byte[] rc4Key = new byte[keySize / 8];
            Array.Copy(hash, 0, rc4Key, 0, rc4Key.Length);
            SetupRC4(rc4Key, 0, rc4Key.Length);
            EncryptRC4(paddedUserPassword, 0, ownerKey.Length, ownerKey);
            // 40-bit keys outside revision 3 stop after a single RC4 pass.
            if (keySize == 40 && revision != 3)
            {
                return;
            }
            // Nineteen more passes, each keyed with every byte of the digest XORed with the pass
            // number j (1 to 19).
            for (int j = 1; j < 20; j++)
            {
                for (int k = 0; k < rc4Key.Length; k++)
                {
                    rc4Key[k] = (byte)(hash[k] ^ j);
                }
                SetupRC4(rc4Key, 0, rc4Key.Length);
                EncryptRC4(ownerKey, 0, ownerKey.Length, ownerKey);
            }
        }
        else
        {
            // While reading a file, /O comes from the dictionary as is, so the file key is derived
            // from the stored value.
            Array.Copy(ownerValue, 0, ownerKey, 0, ownerKey.Length);
        }
    }

    private void ComputeUserKey()
    {
        // The short scheme: /U is just the padding encrypted with the file key, all 32 bytes
        // meaningful.
        if (keySize == 40 && revision != 3)
        {
            SetupRC4(encryptionKey, 0, encryptionKey.Length);
            EncryptRC4(passwordPadding, 0, passwordPadding.Length, userKey);
            return;
        }
        MemoryStream stream = new MemoryStream();
        stream.Write(passwordPadding, 0, passwordPadding.Length);
        if (documentID != null)
        {
            stream.Write(documentID, 0, documentID.Length);
        }
        // The long scheme hashes the padding with the document ID, keeps 16 bytes and encrypts
        // them in 20 RC4 passes, the last 19 with the file key XORed with the pass number.
        byte[] hash = md5Hasher.ComputeMd5(stream.ToArray());
        Array.Copy(hash, 0, userKey, 0, 16);
        SetupRC4(encryptionKey, 0, encryptionKey.Length);
        EncryptRC4(userKey, 0, userKey.Length, userKey);
        for (int i = 1; i < 20; i++)
        {
            for (int j = 0; j < encryptionKey.Length; j++)
            {
                hash[j] = (byte)(encryptionKey[j] ^ i);
            }
            SetupRC4(hash, 0, encryptionKey.Length);
            EncryptRC4(userKey, 0, 16, userKey);
        }
        // Only the first 16 bytes carry the check value, which is why IsUserPasswordValid compares
        // just 16 bytes for these key sizes; the tail is random filler.
        Random random = new Random();
        for (int k = 16; k < 32; k++)
        {
            userKey[k] = (byte)random.Next(256);
        }
    }

    protected byte[] GetObjectEncryptionKey(int objectID, int generationNumber, byte[] salt)
    {
        // Only the low 3 bytes of the object number and low 2 of the generation are hashed: object
        // 0x012345, generation 0 gives 45 23 01 00 00.
        byte[] objectBytes = new byte[5]
        {
            (byte)objectID,
            (byte)((uint)objectID >> 8),
            (byte)((uint)objectID >> 16),
            (byte)generationNumber,
            (byte)(generationNumber >> 8)
        };
        MemoryStream stream = new MemoryStream();
        stream.Write(encryptionKey, 0, encryptionKey.Length);
        stream.Write(objectBytes, 0, objectBytes.Length);
        // The salt is optional and appended after the object bytes when given.
        if (salt != null)
        {
            stream.Write(salt, 0, salt.Length);
        }
        byte[] hash = md5Hasher.ComputeMd5(stream.ToArray());
        byte[] objectKey = new byte[objectKeyLength];
        // Cuts the 16-byte digest down to the length set in ComputeKeys.
        Array.Copy(hash, 0, objectKey, 0, objectKeyLength);
        return objectKey;
    }

    /// <summary>
    /// RC4 key scheduling: resets the permutation to identity and swaps it under the key, which
    /// repeats cyclically through length bytes starting at offset.
    /// </summary>
    protected void SetupRC4(byte[] key, int offset, int length)
    {
        int keyIndex = 0;
        int swapIndex = 0;
        for (int i = 0; i < 256; i++)
        {
            stateRC4[i] = (byte)i;
        }
        for (int j = 0; j < 256; j++)
        {
            int keyByte = key[keyIndex + offset];
            int stateByte = stateRC4[j];
            swapIndex = (keyByte + stateByte + swapIndex) & 0xFF;
            byte temp = stateRC4[j];
            stateRC4[j] = stateRC4[swapIndex];
            stateRC4[swapIndex] = temp;
            keyIndex = (keyIndex + 1) % length;
        }
    }

    protected void EncryptRC4(byte[] dataIn, int offset, int length, byte[] dataOut)
    {
        // Both stream counters restart at zero on every call, so each call must follow its own
        // SetupRC4.
        length += offset;
        int first = 0;
        int second = 0;
        for (int i = offset; i < length; i++)
        {
            first = (first + 1) & 0xFF;
            second = (stateRC4[first] + second) & 0xFF;
            byte temp = stateRC4[first];
            stateRC4[first] = stateRC4[second];
            stateRC4[second] = temp;
            // Output always starts at dataOut[0], so in-place use with a zero offset works: each
            // byte is read before its slot is overwritten.
            dataOut[i - offset] = (byte)(dataIn[i] ^ stateRC4[(stateRC4[first] + stateRC4[second]) & 0xFF]);
        }
    }

    internal bool IsUserPasswordValid(byte[] userValue, byte[] ownerValue)
    {
        bool result = true;
        // 256-bit keys store the hash in bytes 0-31 of /U and the validation salt in bytes 32-39.
        if (keySize == 256)
        {
            byte[] validationSalt = new byte[8];
            byte[] keySalt = new byte[8];
            Array.Copy(userValue, 32, validationSalt, 0, 8);
            Array.Copy(userValue, 40, keySalt, 0, 8);
            string preparedPassword = ReferenceInfo.PreparePassword(userPassword ?? "");
            byte[] passwordBytes = Encoding.UTF8.GetBytes(preparedPassword);
            // The prepared password is UTF-8 encoded and capped at 127 bytes, e.g. a 200-byte
            // password contributes only its first 127.
            int passwordLength = ((passwordBytes.Length > 127) ? 127 : passwordBytes.Length);
            byte[] hashInput = new byte[passwordLength + 8];
            Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
            Array.Copy(validationSalt, 0, hashInput, passwordLength, 8);
            AddinConverter sha256 = new AddinConverter();
            byte[] hash = sha256.ComputeDigest(hashInput);
            // Revision 6 feeds the first digest and the capped password into ComputeStrongHash;
            // revision 5 compares the single digest.
            if (revision == 6)
            {
                if (passwordLength < passwordBytes.Length)
                {
                    byte[] truncatedPassword = new byte[passwordLength];
                    Buffer.BlockCopy(passwordBytes, 0, truncatedPassword, 0, passwordLength);
                    passwordBytes = truncatedPassword;
                }
                hash = ComputeStrongHash(passwordBytes, hash, null);
            }
            for (int i = 0; i < 32; i++)
            {
                if (userValue[i] != hash[i])
                {
                    result = false;
                    break;
                }
            }
        }
        else
        {
            // Older schemes recompute /U from the candidate password and the file's /O, then
            // compare it with the stored value.
            ComputeKeys(ownerValue);
            // 16 bytes for the long scheme, whose last 16 bytes are filler, and all 32 for 40-bit
            // keys outside revision 3.
            int compareLength = ((keySize != 40 || revision == 3) ? 16 : 32);
            for (int j = 0; j < compareLength; j++)
            {
                if (userValue[j] != userKey[j])
                {
                    result = false;
                    break;
                }
            }
        }
        return result;
    }

    internal bool IsOwnerPasswordValid(byte[] userValue, byte[] ownerValue)
    {
        if (keySize == 256)
        {
            byte[] validationSalt = new byte[8];
            byte[] keySalt = new byte[8];
            // The owner check salts with /O bytes 32-39 and also hashes the first 48 bytes of /U.
            Array.Copy(ownerValue, 32, validationSalt, 0, 8);
            Array.Copy(ownerValue, 40, keySalt, 0, 8);
            string preparedPassword = ReferenceInfo.PreparePassword(ownerPassword ?? "");
            byte[] passwordBytes = Encoding.UTF8.GetBytes(preparedPassword);
            int passwordLength = ((passwordBytes.Length > 127) ? 127 : passwordBytes.Length);
            byte[] hashInput = new byte[passwordLength + 8 + 48];
            Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
            Array.Copy(validationSalt, 0, hashInput, passwordLength, 8);
            Array.Copy(userValue, 0, hashInput, passwordLength + 8, 48);
            AddinConverter sha256 = new AddinConverter();
            byte[] hash = sha256.ComputeDigest(hashInput);
            if (revision == 6)
            {
                // The strong hash takes exactly 48 bytes of /U, so longer values are cut first.
                if (userValue.Length > 48)
                {
                    byte[] truncatedUserValue = new byte[48];
                    Buffer.BlockCopy(userValue, 0, truncatedUserValue, 0, 48);
                    userValue = truncatedUserValue;
                }
                if (passwordLength < passwordBytes.Length)
                {
                    byte[] truncatedPassword = new byte[passwordLength];
                    Buffer.BlockCopy(passwordBytes, 0, truncatedPassword, 0, passwordLength);
                    passwordBytes = truncatedPassword;
                }
                hash = ComputeStrongHash(passwordBytes, hash, userValue);
            }
            bool result = true;
            for (int i = 0; i < 32; i++)
            {
                if (ownerValue[i] != hash[i])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        // The RC4 key is rebuilt from the owner password exactly as in ComputeOwnerKey, so /O can
        // be decrypted back to the padded user password.
        md5Hasher = new PackageCollection();
        PadPasswords();
        byte[] ownerHash = md5Hasher.ComputeMd5(paddedOwnerPassword);
        if (keySize != 40 || revision == 3)
        {
            for (int j = 0; j < 50; j++)
            {
                ownerHash = md5Hasher.ComputeMd5(ownerHash);
            }
        }
        byte[] rc4Key = new byte[keySize / 8];
        Array.Copy(ownerHash, 0, rc4Key, 0, rc4Key.Length);
        byte[] decryptedUserPassword = new byte[32];
        if (keySize == 40 && revision != 3)
        {
            SetupRC4(rc4Key, 0, rc4Key.Length);
            EncryptRC4(ownerValue, 0, decryptedUserPassword.Length, decryptedUserPassword);
        }
        else
        {
            Array.Copy(ownerValue, 0, decryptedUserPassword, 0, decryptedUserPassword.Length);
            // RC4 undoes itself, so running the 20 keys from 19 down to 0 reverses the encryption
            // passes applied to /O.
            for (int round = 19; round >= 0; round--)
            {
                for (int k = 0; k < rc4Key.Length; k++)
                {
                    rc4Key[k] = (byte)(ownerHash[k] ^ round);
                }
                SetupRC4(rc4Key, 0, rc4Key.Length);
                EncryptRC4(decryptedUserPassword, 0, decryptedUserPassword.Length, decryptedUserPassword);
            }
        }
        // The recovered user password then goes through the normal user check; a wrong owner
        // password yields a wrong user password and fails there.
        userPasswordBytes = decryptedUserPassword;
        return IsUserPasswordValid(userValue, ownerValue);
    }

    /// <summary>
    /// Iterated hash: each round encrypts 64 copies of password, k and optional u with k as key
    /// material, then picks one of three digests to form the next k.
    /// </summary>
    protected byte[] ComputeStrongHash(byte[] password, byte[] k, byte[] u)
    {
        Deployment[] hashAlgorithms = new Deployment[3]
        {
            new AddinConverter(),
            new EmulatorInfo(384),
            new EmulatorInfo(512)
        };
        byte[] repeatedInput = new byte[65536];
        byte[] aesKey = new byte[16];
        byte[] aesIV = new byte[16];
        int position = 0;
        int inputLength = 1;
        byte[] encrypted = new byte[65536];
        // Runs at least 64 rounds, then continues while the last encrypted byte exceeds round -
        // 32; at round 64 a last byte of 40 means another round.
        for (int round = 0; round < 64 || round - 32 < encrypted[inputLength - 1]; round++)
        {
            position = 0;
            for (int j = 0; j < 64; j++)
            {
                Buffer.BlockCopy(password, 0, repeatedInput, position, password.Length);
                position += password.Length;
                Buffer.BlockCopy(k, 0, repeatedInput, position, k.Length);
                position += k.Length;
                if (u != null)
                {
                    Buffer.BlockCopy(u, 0, repeatedInput, position, u.Length);
                    position += u.Length;
                }
            }
            // Length is 64 times the part length, always a multiple of 16, so the block loop below
            // covers the input exactly: 127 + 32 + 48 bytes give 13248.
            inputLength = position;
            // Key from bytes 0-15 of k, IV from bytes 16-31, so k must hold at least 32 bytes.
            Buffer.BlockCopy(k, 0, aesKey, 0, 16);
            Buffer.BlockCopy(k, 16, aesIV, 0, 16);
            BuilderAttribute aes = new BuilderAttribute();
            aes.InitializeCbc(true, aesIV, aesKey);
            for (position = 0; position < inputLength; position += 16)
            {
                aes.ProcessCbcBlock(repeatedInput, position, encrypted, position);
            }
            int hashIndex = 0;
            // Equals the sum of the first 16 encrypted bytes modulo 3, which selects one of the
            // three digests.
            for (int m = 0; m < 16; m++)
            {
                hashIndex = (((hashIndex % 3) + encrypted[m] % 3) % 3);
            }
            k = hashAlgorithms[hashIndex].ComputeDigest(encrypted, 0, inputLength);
        }
        // Longer digests are cut to 32 bytes to match the stored hash.
        if (k.Length > 32)
        {
            byte[] truncatedHash = new byte[32];
            Buffer.BlockCopy(k, 0, truncatedHash, 0, 32);
            k = truncatedHash;
        }
        return k;
    }

    internal override byte[] EncryptData(byte[] data, int objectNumber, int generationNumber)
    {
        // Hands back the given array unchanged.
        return data;
    }

    internal override byte[] DecryptData(byte[] data, int objectNumber, int generationNumber)
    {
        return data;
    }

    internal override PdfCosDictionaryContainer CreateEncryptDictionary()
    {
        // Permissions go out as a 32-bit int, so 0xFFFFFFFC is written as -4.
        return new PdfCosDictionaryContainer
        {
            [PdfNames.Filter] = PdfNames.Standard,
            [PdfNames.Length] = new PdfCosNumber(keySize),
            [PdfNames.O] = new PdfCosString(ownerKey),
            [PdfNames.U] = new PdfCosString(userKey),
            [PdfNames.P] = new PdfCosNumber((int)PermissionFlags)
        };
    }

    internal static PdfSecurityHandler CreateSecurityHandler(PdfCosDictionaryContainer encryptDictionary, byte[] fileID, string password)
    {
        if (encryptDictionary == null)
        {
            return new ContextProvider();
        }
        // The handler is built with the single supplied password set as both user and owner
        // password, so either role can match.
        PdfStandardSecurityHandler pdfStandardSecurityHandler = ReadEncryptDictionary(encryptDictionary, fileID, password, out var userValue, out var ownerValue, out var userEncryptionKey, out var ownerEncryptionKey, out var permissionsValue);
        bool isUserPassword = pdfStandardSecurityHandler.IsUserPasswordValid(userValue, ownerValue);
        // The user check runs first; the owner check needs /O and is tried only when the user
        // check fails.
        if (!isUserPassword && (ownerValue == null || !pdfStandardSecurityHandler.IsOwnerPasswordValid(userValue, ownerValue)))
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfInvalidPasswordException("Can not decrypt pdf file. Invalid password.");
        }
        // 256-bit handlers need the key unwrapped from /UE or /OE, chosen by which password
        // matched.
        if (pdfStandardSecurityHandler.KeySize == 256)
        {
            (pdfStandardSecurityHandler as PdfAesSecurityHandler).ComputeDocumentKey(isUserPassword, userValue, userEncryptionKey, ownerValue, ownerEncryptionKey, permissionsValue);
        }
        return pdfStandardSecurityHandler;
    }

    internal static PdfStandardSecurityHandler ReadEncryptDictionary(PdfCosDictionaryContainer encryptDictionary, byte[] fileID, string password, out byte[] userValue, out byte[] ownerValue, out byte[] userEncryptionKey, out byte[] ownerEncryptionKey, out byte[] permissionsValue)
    {
        if (encryptDictionary.GetKeyValueAsString("/Filter", "") != "/Standard")
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("Unknown encryption filter.");
        }
        int version = encryptDictionary.GetKeyValueAsInt("/V", -1);
        int revision = encryptDictionary.GetKeyValueAsInt("/R", -1);
        // Accepted /V and /R pairs: 1-2, 1-3, 2-2, 2-3, 4-4, 5-5 and 5-6; any other pair is
        // rejected.
        if (version != 1 || revision != 2)
        {
            if (version != 1 || revision != 3)
            {
                if (version != 2 || revision != 3)
                {
                    if (version != 2 || revision != 2)
                    {
                        if (version != 5 || revision != 5)
                        {
                            if (version != 5 || revision != 6)
                            {
                                if (version != 4 || revision != 4)
                                {
                                    throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("Unknown encryption algorithm.");
                                }
                            }
                        }
                    }
                }
            }
        }
        // /P is read as a number and cast, so a stored -4 becomes the long -4.
        long permissions = (long)encryptDictionary.GetKeyValueAsNumber("/P", -1d);
        int length = encryptDictionary.GetKeyValueAsInt("/Length", -1);
        userValue = encryptDictionary.GetKeyValueAsBytes("/U", null);
        if (userValue == null)
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("/U key is mising.");
        }
        ownerValue = encryptDictionary.GetKeyValueAsBytes("/O", null);
        userEncryptionKey = encryptDictionary.GetKeyValueAsBytes("/UE", null);
        ownerEncryptionKey = encryptDictionary.GetKeyValueAsBytes("/OE", null);
        permissionsValue = encryptDictionary.GetKeyValueAsBytes("/Perms", null);
        PdfStandardSecurityHandler pdfStandardSecurityHandler = null;
        // Crypt filter versions name their stream filter in /StmF and describe it in /CF; /CFM of
        // /AESV2 or /AESV3 picks AES, any other method RC4.
        if ((version == 4 && revision == 4) || (version == 5 && revision == 6) || (version == 5 && revision == 5))
        {
            string streamFilterName = encryptDictionary.GetKeyValueAsString("/StmF", "");
            if (encryptDictionary[PdfNames.CF] is PdfCosDictionary cryptFilters && cryptFilters[streamFilterName] is PdfCosDictionary streamFilter)
            {
                switch (streamFilter.GetKeyValueAsString("/CFM", ""))
                {
                    case "/AESV3":
                    case "/AESV2":
                        pdfStandardSecurityHandler = new PdfAesSecurityHandler();
                        if (revision == 6)
                        {
                            (pdfStandardSecurityHandler as PdfAesSecurityHandler).UseEnhancedPasswordValidation = true;
                        }
                        break;
                    default:
                        pdfStandardSecurityHandler = new PdfRc4SecurityHandler();
                        break;
                }
            }
            if (pdfStandardSecurityHandler == null)
            {
                throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("Unknown encryption filter.");
            }
            // Set before KeySize, so the setter's raise to 128 is replaced by the /Length value
            // below.
            pdfStandardSecurityHandler.EncryptMetadata = encryptDictionary.GetKeyValueAsBool("/EncryptMetadata", true);
        }
        else
        {
            pdfStandardSecurityHandler = new PdfRc4SecurityHandler();
        }
        pdfStandardSecurityHandler.PermissionFlags = permissions;
        pdfStandardSecurityHandler.SecurityRevision = revision;
        pdfStandardSecurityHandler.UserPassword = password;
        pdfStandardSecurityHandler.OwnerPassword = password;
        pdfStandardSecurityHandler.DocumentId = fileID;
        // Version 1 always means 40 bits and ignores /Length; other versions need /Length of 256
        // or 40 to 128, and a missing /Length (-1) fails.
        if (version == 1)
        {
            pdfStandardSecurityHandler.KeySize = 40;
        }
        else
        {
            if (length != 256 && (length < 40 || length > 128))
            {
                throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("Invalid encryption key length.");
            }
            pdfStandardSecurityHandler.KeySize = length;
        }
        // 256-bit /U and /O carry 32 hash bytes plus two 8-byte salts, hence 48; shorter ones
        // would overrun the copies in the validators.
        int requiredValueLength = ((pdfStandardSecurityHandler.KeySize == 256) ? 48 : 32);
        if (userValue.Length < requiredValueLength || (ownerValue != null && ownerValue.Length < requiredValueLength))
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("Invalid /U or /O key length.");
        }
        return pdfStandardSecurityHandler;
    }
}
