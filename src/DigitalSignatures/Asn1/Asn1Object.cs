namespace Mivoza.Pdf.DigitalSignatures.Asn1 {
    /// <summary>
    /// Base of the ASN.1 objects: a tag and the DER encoding of the whole object.
    /// </summary>
    public abstract class Asn1Object {
        internal Asn1Tag tag;
        internal byte[] derEncoded;
        internal bool isObjectEncoded;

        /// <summary>
        /// Gets the tag of this object.
        /// </summary>
        public Asn1Tag Tag => tag;

        /// <summary>
        /// Encodes the object as DER into derEncoded; objects built from DER bytes need not.
        /// </summary>
        protected virtual void DerEncode() {
        }

        /// <summary>
        /// Gets the byte count of the whole object encoded as DER.
        /// </summary>
        internal virtual int GetByteCount() {
            return GetEncoded().Length;
        }

        /// <summary>
        /// Gets the DER encoding of the whole object.
        /// </summary>
        internal byte[] GetEncoded() {
            if (!isObjectEncoded) {
                DerEncode();
            }

            return derEncoded;
        }

        /// <summary>
        /// DER length bytes: one byte below 128, else 0x80 + count followed by the length, high byte first.
        /// </summary>
        internal static byte[] GetLengthBytes(int length) {
            if (length < 128) {
                return new byte[] { (byte)length };
            }

            int count = 0;
            for (int l = length; l > 0; l >>= 8) {
                count++;
            }

            byte[] result = new byte[count + 1];
            result[0] = (byte)(0x80 + count);
            for (int i = count; i > 0; i--) {
                result[i] = (byte)length;
                length >>= 8;
            }

            return result;
        }
    }
}
