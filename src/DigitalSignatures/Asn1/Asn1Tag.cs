namespace Mivoza.Pdf.DigitalSignatures.Asn1 {
    /// <summary>
    /// ASN.1 universal tags, as the first byte of their DER encoding.
    /// </summary>
    public enum Asn1Tag {
        /// <summary>BOOLEAN.</summary>
        Boolean = 1,
        /// <summary>INTEGER.</summary>
        Integer = 2,
        /// <summary>OCTET STRING.</summary>
        OctetString = 4,
        /// <summary>NULL.</summary>
        Null = 5,
        /// <summary>OBJECT IDENTIFIER.</summary>
        ObjectIdentifier = 6,
        /// <summary>IA5String.</summary>
        IA5String = 22,
        /// <summary>SEQUENCE (constructed).</summary>
        Sequence = 48
    }
}
