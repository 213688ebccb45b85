/*
 * Wraps System.Security.Cryptography hashes in small classes. Subclasses of Deployment choose the
 * algorithm in Create and share ComputeDigest, while PackageCollection keeps one MD5 object for
 * all its calls.
 */
using System.Security.Cryptography;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Base of the hash functions used by the standard security handler.
    /// </summary>
    internal abstract class Deployment
    {
        protected abstract HashAlgorithm Create();

        internal byte[] ComputeDigest(byte[] data)
        {
            return ComputeDigest(data, 0, data.Length);
        }

        internal byte[] ComputeDigest(byte[] data, int offset, int count)
        {
            // A new hash object is made and disposed on every call, so calls share no state.
            using (HashAlgorithm hash = Create())
            {
                return hash.ComputeHash(data, offset, count);
            }
        }
    }

    /// <summary>
    /// SHA-256.
    /// </summary>
    internal class AddinConverter : Deployment
    {
        protected override HashAlgorithm Create()
        {
            return SHA256.Create();
        }
    }

    /// <summary>
    /// SHA-384 or SHA-512, by the size in bits.
    /// </summary>
    internal class EmulatorInfo : Deployment
    {
        private int size;

        internal EmulatorInfo(int size)
        {
            this.size = size;
        }

        protected override HashAlgorithm Create()
        {
            // Any size other than 384, not only 512, gives SHA-512.
            return size == 384 ? (HashAlgorithm)SHA384.Create() : SHA512.Create();
        }
    }

    /// <summary>
    /// MD5.
    /// </summary>
    internal class PackageCollection
    {
        /// <summary>
        /// This one MD5 object lives as long as the instance and serves every call; ResetMd5
        /// re-initializes it.
        /// </summary>
        private MD5 md5 = MD5.Create();

        internal byte[] ComputeMd5(byte[] data)
        {
            return md5.ComputeHash(data);
        }

        internal byte[] ComputeMd5(byte[] data, int offset, int count)
        {
            return md5.ComputeHash(data, offset, count);
        }

        internal void ResetMd5()
        {
            md5.Initialize();
        }
    }
}
