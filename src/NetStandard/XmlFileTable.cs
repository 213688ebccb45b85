/*
 * PdfEncoding subclass whose overrides give the same neutral results as the base: Assign ignores
 * its input, GetCharCode returns -1, and the rest return null or 0. MenuToken, NetworkSet and
 * ToolbarList derive from it and override what they use.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
	internal class XmlFileTable : PdfEncoding
	{
		#region Constructors and Destructors

		public XmlFileTable()
		{
		}

		#endregion Constructors and Destructors

		#region Methods

		internal override void Assign(int charCode, string unicodeValue)
		{
		}

		internal override int GetCharCode(char c)
		{
			return -1;
		}

		internal override char[] GetCharsForCode(int index)
		{
			return null;
		}

		internal override byte[] EncodeText(string text)
		{
			return null;
		}

		internal override int EncodeText(string text, byte[] dataOut)
		{
			return 0;
		}

		internal override string DecodeBytes(byte[] data, int dataIndex, int length)
		{
			return null;
		}

		#endregion Methods
	}
}
