/*
 * Creates ASN.1 sequences tagged with the context-specific class bit and reads back their tag
 * number.
 */
namespace Mivoza.Pdf.DigitalSignatures.Asn1 {
    public class Asn1ContextSpecificSequence : Asn1Sequence {

        internal Asn1ContextSpecificSequence(int tagValue, bool addContextClass = true) {
            // Adding 128 sets the context-specific class bit, so tag 1 becomes 129.
            tag = addContextClass ? (Asn1Tag)(tagValue + 128) : (Asn1Tag)tagValue;
        }

        internal Asn1ContextSpecificSequence()
            : this(160, false) {
        }

        /// <summary>
        /// Keeps the low five bits, so 160 yields 0.
        /// </summary>
        internal int TagNumber => (int)Tag & 31;
    }
}
