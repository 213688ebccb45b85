/*
 * Decoding table filled by Assign, which overwrites earlier entries;
 * PdfEncoding.CreateEncoding(Stream) builds one from four-byte records. Only GetCharsForCode
 * yields data, while the encode and decode members return -1, null or 0.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Cos;
using System.Diagnostics;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	internal class NetworkSet : XmlFileTable
	{
		#region Fields

		private Dictionary<int, string> codeToChar;

		#endregion Fields

		#region Constructors and Destructors

		internal NetworkSet()
		{
			codeToChar = new Dictionary<int, string>();
		}

		#endregion Constructors and Destructors

		#region Methods

		internal override void Assign(int charCode, string unicodeValue)
		{
			codeToChar[charCode] = unicodeValue;
		}

		internal override int GetCharCode(char c)
		{
			return -1;
		}

		internal override char[] GetCharsForCode(int index)
		{
			string uniValue = "";
			// On a miss TryGetValue sets uniValue to null, so the empty array is returned directly
			// instead of calling ToCharArray on null.
			if (!codeToChar.TryGetValue(index, out uniValue))
			{
				return "".ToCharArray();
			}
			return uniValue.ToCharArray();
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
