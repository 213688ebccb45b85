using System;
using System.Text;
using Mivoza.Pdf.DigitalSignatures.Asn1;

#pragma warning disable SA1649 // File name should match first type name
namespace Mivoza.Pdf.NetStandard
#pragma warning restore SA1649 // File name should match first type name
{
	/// <summary>
	/// ASN.1 IA5String; the value is always re-encoded as tag, length bytes, then ASCII content.
	/// </summary>
	internal class SelectionConverter : Asn1Object
	{
		string m_value;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		internal SelectionConverter(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value cannot be null.");
			//set encoding as ASCII
			tag = Asn1Tag.IA5String;
			m_value = value;
			DerEncode();
		}

		/// <summary>
		/// Initializes a new instance of the class from ASCII bytes.
		/// </summary>
		internal SelectionConverter(byte[] value)
		{
			tag = Asn1Tag.IA5String;
			if (value == null || value.Length == 0)
				m_value = "";
			else
				m_value = Encoding.ASCII.GetString(value);
			DerEncode();
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public string Value => m_value;

		/// <summary>
		/// Encodes the ASN.1 object as DER.
		/// </summary>
		protected override void DerEncode()
		{
			// Characters outside ASCII become '?' in the encoded output.
			byte[] encodedData = Encoding.ASCII.GetBytes(m_value);
			// One tag byte plus the content; the length bytes are added next. Example: "abc" with
			// a one-byte length gives 5 bytes.
			int byteCount = 1 + encodedData.Length;
			byte[] lengthBytes = GetLengthBytes(encodedData.Length);

			byteCount += lengthBytes.Length;

			derEncoded = new byte[byteCount];
			derEncoded[0] = (byte)tag;
			Array.Copy(lengthBytes, 0, derEncoded, 1, lengthBytes.Length);
			Array.Copy(encodedData, 0, derEncoded, 1 + lengthBytes.Length, encodedData.Length);
			isObjectEncoded = true;
		}

		/// <summary>
		/// Get the byte count of whole ASN.1 object encoded as DER.
		/// </summary>
		internal override int GetByteCount()
		{
			return derEncoded.Length;
		}

		public virtual string GetValueAsString()
		{
			return m_value;
		}

	}
}
