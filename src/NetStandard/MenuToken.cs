/*
 * Keeps two tables keyed by code. _charMap holds the Unicode string, and _charUsage holds a
 * marker: 1 means a single-byte code, and 2 is what IsPairInEncoding looks for. The base-encoding
 * constructor copies codes 0 to 255 from a StreamContext and marks each one with 1. Assign fills
 * only _charMap, so usage has to be set separately.
 */
#pragma warning disable 0618

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using System.Globalization;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Decoding-only map from codes to Unicode strings. GetCharCode, Route and Trace never produce a code
	/// or text.
	/// </summary>
	internal class MenuToken : XmlFileTable
	{
		#region Fields

		private Dictionary<int, int> _charUsage;
		private Dictionary<int, string> _charMap;

		#endregion Fields

		#region Constructors and Destructors

		internal MenuToken()
		{
			_charMap = new Dictionary<int, string>();
			_charUsage = new Dictionary<int, int>();
		}

		internal MenuToken(StreamContext baseEncoding)
			: this()
		{
			if (baseEncoding != null)
			{
				char[] uniValues = null;
				for (int i = 0; i < 256; i++)
				{
					uniValues = baseEncoding.GetCharsForCode(i);
					_charMap[i] = new string(uniValues);
					_charUsage[i] = 1;
				}
			}
		}

		#endregion Constructors and Destructors

		#region Properties

		internal bool IsEmpty
		{
			get
			{
				return _charMap.Count == 0;
			}
		}

		#endregion Properties

		#region Methods

		internal bool IsCharInEncoding(int charCode)
		{
			bool result = false;
			// A code with no usage entry is never reported, even if Assign mapped it. With usage 1
			// it counts without a mapping; with any other usage value it counts only when mapped.
			if (_charUsage.ContainsKey(charCode))
			{
				if (_charUsage[charCode] == 1)
				{
					result = true;
				}
				else
				{
					result = _charMap.ContainsKey(charCode);
				}
			}
			return result;
		}

		internal bool IsPairInEncoding(int charCode1)
		{
			bool result = false;
			if (_charUsage.ContainsKey(charCode1))
			{
				if (_charUsage[charCode1] == 2)
				{
					result = true;
				}
			}
			return result;
		}

		internal void AssignCharToCode2Byte(int charCode1, int charCode2)
		{
			// Stores charCode2 itself as the usage value, so IsPairInEncoding(charCode1) is true
			// only when charCode2 was 2.
			_charUsage[charCode1] = charCode2;
		}

		internal override void Assign(int charCode, string unicodeValue)
		{
			_charMap[charCode] = unicodeValue;
		}

		internal override int GetCharCode(char c)
		{
			return -1;
		}

		internal override char[] GetCharsForCode(int index)
		{
			string uniValue = "";
			if (_charMap.ContainsKey(index))
			{
				uniValue = _charMap[index];
			}
			// An unmapped code and code 0 mapped to "\0" both give an empty array.
			if (index == 0 && uniValue == '\0'.ToString(CultureInfo.InvariantCulture))
			{
				uniValue = "";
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
