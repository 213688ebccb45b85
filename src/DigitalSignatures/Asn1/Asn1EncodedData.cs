/*
 * Holds a copy of already DER-encoded element bytes, reports their full length as its size, and
 * strips the tag and length header to return the content.
 */
namespace Mivoza.Pdf.DigitalSignatures.Asn1 {
    public class Asn1EncodedData : Asn1Object {

        internal Asn1EncodedData(byte[] encodedData) {
            // Keeps the low five bits of the first byte, dropping the class and constructed bits.
            tag = (Asn1Tag)(encodedData[0] & 31);
            derEncoded = new byte[encodedData.Length];
            System.Array.Copy(encodedData, 0, derEncoded, 0, encodedData.Length);
            isObjectEncoded = true;
        }

        internal override int GetByteCount() {
            return derEncoded.Length;
        }

        public byte[] Value => derEncoded;

        internal byte[] GetContent() {
            int headerLength = 2;
            int lengthBytes;
            // Long form: 0x82 means two length bytes follow, so the header is four bytes.
            if (derEncoded[1] > 127) {
                lengthBytes = derEncoded[1] & 127;
                headerLength += lengthBytes;
            }

            byte[] data = new byte[derEncoded.Length - headerLength];
            System.Buffer.BlockCopy(derEncoded, headerLength, data, 0, data.Length);
            return data;
        }
    }
}
