using System;
using System.Globalization;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Helpers for PDF names and for searching and comparing byte buffers.
	/// </summary>
	internal static class AssemblySerializer
	{
		/// <summary>
		/// Escapes the text of a name: each byte of its UTF-8 form that is not a regular character
		/// (outside ! to ~, a delimiter or #) is written as #XX; a # already followed by two hex
		/// digits is kept, so escaped text stays as it is. With hasSlash set the text starts with the
		/// name's slash, which is kept. For example "A B" and "A#20B" both give "A#20B".
		/// </summary>
		internal static string DeployIcon(string name, bool hasSlash = false)
		{
			StringBuilder builder = new StringBuilder(name.Length + 8);
			int start = 0;
			if (hasSlash && name.StartsWith("/"))
			{
				builder.Append('/');
				start = 1;
			}

			byte[] bytes = Encoding.UTF8.GetBytes(name.Substring(start));
			for (int i = 0; i < bytes.Length; i++)
			{
				byte b = bytes[i];
				bool escaped = b == '#' && i + 2 < bytes.Length && IsHexDigit(bytes[i + 1]) && IsHexDigit(bytes[i + 2]);
				if (b < 0x21 || b > 0x7E || (b == '#' && !escaped) || "()<>[]{}/%".IndexOf((char)b) >= 0)
					builder.Append('#').Append(b.ToString("X2", CultureInfo.InvariantCulture));
				else
					builder.Append((char)b);
			}
			return builder.ToString();
		}

		private static bool IsHexDigit(byte b)
		{
			return (b >= '0' && b <= '9') || (b >= 'A' && b <= 'F') || (b >= 'a' && b <= 'f');
		}

		/// <summary>
		/// Reverses DeployIcon: replaces each #XX by its byte and reads the bytes as UTF-8, or as
		/// Latin-1 when they are not valid UTF-8.
		/// </summary>
		internal static string SaveIcon(string name)
		{
			if (name == null || name.IndexOf('#') < 0)
				return name;

			byte[] bytes = new byte[name.Length];
			int count = 0;
			for (int i = 0; i < name.Length; i++)
			{
				int value;
				if (name[i] == '#' && i + 2 < name.Length && int.TryParse(name.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
				{
					bytes[count++] = (byte)value;
					i += 2;
				}
				else
				{
					bytes[count++] = (byte)name[i];
				}
			}

			try
			{
				return new UTF8Encoding(false, true).GetString(bytes, 0, count);
			}
			catch (ArgumentException)
			{
				StringBuilder builder = new StringBuilder(count);
				for (int i = 0; i < count; i++)
					builder.Append((char)bytes[i]);
				return builder.ToString();
			}
		}

		/// <summary>
		/// True for a PDF white-space byte: NUL, tab, line feed, form feed, carriage return or space.
		/// </summary>
		internal static bool ReduceStream(int value)
		{
			return value == 0 || value == 9 || value == 10 || value == 12 || value == 13 || value == 32;
		}

		/// <summary>
		/// Reads an enumeration member from a name such as /Row; an empty or unknown name gives
		/// defaultValue.
		/// </summary>
		internal static T ReplaceDeployment<T>(string name, T defaultValue) where T : struct
		{
			T result;
			if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.TrimStart('/'), false, out result) && Enum.IsDefined(typeof(T), result))
				return result;
			return defaultValue;
		}

		/// <summary>
		/// Index of the first occurrence of pattern in buffer at or after start, or -1.
		/// </summary>
		internal static int BatchBuildGroup(byte[] buffer, int start, byte[] pattern)
		{
			for (int i = start; i <= buffer.Length - pattern.Length; i++)
			{
				if (BatchBuildStream(buffer, i, pattern, 0, pattern.Length))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// True when count bytes of first from firstStart equal those of second from secondStart.
		/// </summary>
		internal static bool BatchBuildStream(byte[] first, int firstStart, byte[] second, int secondStart, int count)
		{
			if (firstStart + count > first.Length || secondStart + count > second.Length)
				return false;
			for (int i = 0; i < count; i++)
			{
				if (first[firstStart + i] != second[secondStart + i])
					return false;
			}
			return true;
		}
	}
}
