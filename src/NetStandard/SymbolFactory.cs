/*
 * Represents an ASN.1 BOOLEAN whose DER encoding is always three bytes: the Boolean tag, a length
 * of 1, and then 255 for true or 0 for false.
 */
using System;
using Mivoza.Pdf.DigitalSignatures.Asn1;

namespace Mivoza.Pdf.NetStandard
{
	internal class SymbolFactory : Asn1Object
	{
		bool m_bool;
		internal SymbolFactory(bool value)
		{
			tag = Asn1Tag.Boolean;
			m_bool = value;
			derEncoded = new byte[3] { (byte)tag, 1, (byte)(m_bool ? 255 : 0) }; // true = 255
			isObjectEncoded = true;
		}

		internal SymbolFactory(byte[] value)
		{
			tag = Asn1Tag.Boolean;
			// Only a first byte of 255 counts as true; any other byte, including other nonzero
			// values, is read and re-encoded as false. An empty array throws.
			m_bool = value[0] == 255;
			derEncoded = new byte[3] { (byte)tag, 1, (byte)(m_bool == false ? 0 : 255) }; // true = 255
			isObjectEncoded = true;
		}

		public bool Value => m_bool;

		internal override int GetByteCount()
		{
			return 3;
		}

		public virtual string GetValueAsString()
		{
			return m_bool.ToString();
		}
	}

}
