/*
 * Two-byte identity encoding: a code decodes to the char with the same value, and text encodes as
 * big-endian 16-bit units. Identity is a single shared instance. GetCharCode, Assign and
 * DecodeBytes keep the neutral results.
 */
#pragma warning disable 0618

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
	internal class ToolbarList : XmlFileTable
	{
		#region Fields

		private static ToolbarList _identity = new ToolbarList();

		#endregion Fields

		#region Constructors and Destructors

		public ToolbarList()
		{
		}

		#endregion Constructors and Destructors

		#region Properties

		internal static ToolbarList Identity
		{
			get
			{
				return _identity;
			}
		}

		#endregion Properties

		#region Methods

		internal override int GetCharCode(char c)
		{
			return -1;
		}

		internal override char[] GetCharsForCode(int index)
		{
			return new char[] { (char)index };
		}

		internal override byte[] EncodeText(string text)
		{
			byte[] dataOut = null;
			if (text != null)
			{
				// Two bytes per char; null text gives null.
				dataOut = new byte[text.Length * 2];
				int num = EncodeText(text, dataOut);
			}
			return dataOut;
		}

		internal override int EncodeText(string text, byte[] dataOut)
		{
			int num = 0;
			if (text != null)
			{
				for (int i = 0; i < text.Length; i++)
				{
					int num2 = text[i];
					// Example: 'A' (0x41) writes 00 41 and '€' (0x20AC) writes 20 AC. dataOut must
					// hold at least twice text.Length bytes.
					dataOut[i * 2] = (byte)((num2 >> 8) & 0xFF);
					dataOut[i * 2 + 1] = (byte)(num2 & 0xFF);
				}
				num = text.Length * 2;
			}
			return num;
		}

		internal override string DecodeBytes(byte[] data, int dataIndex, int length)
		{
			return null;
		}

		#endregion Methods
	}
}
