/*
 * Single-byte encoding kept as two parallel tables: _uniUsed holds byte codes and _uniMappings
 * holds the char at the same position. Encoding finds a char's position in _uniMappings and emits
 * the byte stored at that position in _uniUsed; decoding goes the other way. The constructor only
 * allocates 256 zero bytes and leaves _uniMappings null, so both must be filled with matching
 * lengths before the other members are used.
 */
using Mivoza.Pdf.Core.Encodings;
using System;

namespace Mivoza.Pdf.NetStandard
{
	internal class StreamContext : PdfEncoding
	{
		#region Fields

		protected string _uniMappings;
		protected byte[] _uniUsed;

		#endregion Fields

		#region Constructors and Destructors

		internal StreamContext()
		{
			_uniUsed = new byte[256];
		}

		#endregion Constructors and Destructors

		#region Methods

		internal override void Assign(int charCode, string unicodeValue)
		{
			// Codes not present in _uniUsed are ignored, as are values that are not a single char.
			int num = Array.IndexOf(_uniUsed, (byte)charCode);
			if (num != -1 && unicodeValue != null && unicodeValue.Length == 1)
			{
				// Example: if byte 0x41 is at position 3, Assign(0x41, "x") replaces the fourth
				// char of _uniMappings. Codes above 255 are truncated by the byte cast.
				string str = _uniMappings.Substring(0, num);
				string str2 = _uniMappings.Substring(num + 1);
				_uniMappings = str + unicodeValue + str2;
			}
		}

		internal override int GetCharCode(char c)
		{
			// Returns the position in _uniMappings, not the byte code, or -1 if the char is
			// absent.
			return _uniMappings.IndexOf(c);
		}

		internal override char[] GetCharsForCode(int index)
		{
			int num = Array.IndexOf(_uniUsed, (byte)index);
			return new char[]
				{
					_uniMappings[num]
				};
		}

		internal override byte[] EncodeText(string text)
		{
			if (text == null)
			{
				return null;
			}
			byte[] array = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				int num = _uniMappings.IndexOf(text[i]);
				// Unmapped chars up to 255 pass through as their own byte and others become 32. So
				// an unmapped 'A' gives 0x41, and an unmapped '€' gives 32.
				array[i] = ((num >= 0) ? _uniUsed[num] : ((text[i] <= 255) ? ((byte)text[i]) : ((byte)32)));
			}
			return array;
		}

		internal override int EncodeText(string text, byte[] dataOut)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}
			// Writes at most dataOut.Length bytes and returns how many were written.
			int num = Math.Min(text.Length, dataOut.Length);
			for (int i = 0; i < num; i++)
			{
				int num2 = _uniMappings.IndexOf(text[i]);
				dataOut[i] = ((num2 >= 0) ? _uniUsed[num2] : ((text[i] <= 255) ? ((byte)text[i]) : ((byte)32)));
			}
			return num;
		}

		internal override string DecodeBytes(byte[] data, int dataIndex, int length)
		{
			if (data == null)
			{
				return null;
			}
			char[] array = new char[length];
			for (int i = dataIndex; i < dataIndex + length; i++)
			{
				int num = Array.IndexOf(_uniUsed, data[i]);
				array[i - dataIndex] = _uniMappings[num];
			}
			return new string(array);
		}

		internal override bool ContainsAllChars(string text)
		{
			if (text != null)
			{
				for (int i = 0; i < text.Length; i++)
				{
					if (_uniMappings.IndexOf(text[i]) == -1)
					{
						return false;
					}
				}
			}
			return true;
		}

		#endregion Methods
	}
}
