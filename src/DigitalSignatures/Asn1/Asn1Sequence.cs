using System.Collections.Generic;

namespace Mivoza.Pdf.DigitalSignatures.Asn1 {
    /// <summary>
    /// ASN.1 SEQUENCE: the DER encodings of its items, in order, under one header.
    /// </summary>
    public class Asn1Sequence : Asn1Object {
        private readonly List<Asn1Object> items = new List<Asn1Object>();

        internal Asn1Sequence() {
            tag = Asn1Tag.Sequence;
        }

        /// <summary>
        /// Gets the items of the sequence.
        /// </summary>
        internal List<Asn1Object> Items => items;

        internal void Add(Asn1Object item) {
            items.Add(item);
            // Clearing the flag makes the next GetEncoded rebuild the bytes. Changes made through
            // Items, or inside an item after encoding, do not clear it.
            isObjectEncoded = false;
        }

        protected override void DerEncode() {
            int contentLength = 0;
            foreach (Asn1Object item in items) {
                // Item encodings are asked for twice, first for the total length and then to copy
                // them. Each item's own cache keeps the second call cheap.
                contentLength += item.GetEncoded().Length;
            }

            byte[] lengthBytes = GetLengthBytes(contentLength);
            derEncoded = new byte[1 + lengthBytes.Length + contentLength];
            // The tag is written as a single byte.
            derEncoded[0] = (byte)tag;
            System.Array.Copy(lengthBytes, 0, derEncoded, 1, lengthBytes.Length);
            int offset = 1 + lengthBytes.Length;
            foreach (Asn1Object item in items) {
                byte[] encoded = item.GetEncoded();
                System.Array.Copy(encoded, 0, derEncoded, offset, encoded.Length);
                offset += encoded.Length;
            }

            isObjectEncoded = true;
        }
    }
}
