using System;
using System.Globalization;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Conversions between .NET values and the bytes of PDF strings, numbers and dates.
	/// </summary>
	internal static class QueueOptions
	{
		// Characters of PDFDocEncoding codes 0x18-0x1F and 0x80-0xA0 that differ from Latin-1.
		private const string DocEncoding18 = "\u02D8\u02C7\u02C6\u02D9\u02DD\u02DB\u02DA\u02DC";
		private const string DocEncoding80 = "\u2022\u2020\u2021\u2026\u2014\u2013\u0192\u2044\u2039\u203A\u2212\u2030\u201E\u201C\u201D\u2018\u2019\u201A\u2122\uFB01\uFB02\u0141\u0152\u0160\u0178\u017D\u0131\u0142\u0153\u0161\u017E\uFFFD\u20AC";

		/// <summary>
		/// Encodes a text string: in PDFDocEncoding when every character has a code there,
		/// otherwise in UTF-16BE behind the byte order mark FE FF. Null gives null.
		/// </summary>
		internal static byte[] BatchBuildGroup(string value)
		{
			if (value == null)
				return null;

			byte[] result = new byte[value.Length];
			for (int i = 0; i < value.Length; i++)
			{
				int code = DocEncodingCode(value[i]);
				if (code < 0)
				{
					byte[] unicode = Encoding.BigEndianUnicode.GetBytes(value);
					result = new byte[unicode.Length + 2];
					result[0] = 0xFE;
					result[1] = 0xFF;
					Buffer.BlockCopy(unicode, 0, result, 2, unicode.Length);
					return result;
				}
				result[i] = (byte)code;
			}
			return result;
		}

		private static int DocEncodingCode(char c)
		{
			if (c == '\t' || c == '\n' || c == '\r' || (c >= 0x20 && c <= 0x7E) || (c >= 0xA1 && c <= 0xFF && c != 0xAD))
				return c;
			int index = DocEncoding18.IndexOf(c);
			if (index >= 0)
				return 0x18 + index;
			index = DocEncoding80.IndexOf(c);
			if (index >= 0 && c != '\uFFFD')
				return 0x80 + index;
			return -1;
		}

		/// <summary>
		/// Decodes the bytes of a text string: UTF-16BE or UTF-8 behind their byte order marks,
		/// PDFDocEncoding otherwise.
		/// </summary>
		internal static string BatchBuildStream(byte[] data, int offset, int count)
		{
			if (count >= 2 && data[offset] == 0xFE && data[offset + 1] == 0xFF)
				return Encoding.BigEndianUnicode.GetString(data, offset + 2, count - 2);
			if (count >= 3 && data[offset] == 0xEF && data[offset + 1] == 0xBB && data[offset + 2] == 0xBF)
				return Encoding.UTF8.GetString(data, offset + 3, count - 3);

			StringBuilder builder = new StringBuilder(count);
			for (int i = offset; i < offset + count; i++)
			{
				int b = data[i];
				if (b >= 0x18 && b <= 0x1F)
					builder.Append(DocEncoding18[b - 0x18]);
				else if (b >= 0x80 && b <= 0xA0)
					builder.Append(DocEncoding80[b - 0x80]);
				else
					builder.Append((char)b);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Reads a number written in PDF syntax (optional sign, digits, optional fraction).
		/// </summary>
		internal static double ProcessQueue(byte[] data, int offset, int count)
		{
			int i = offset;
			int end = offset + count;
			bool negative = false;
			while (i < end && (data[i] == '+' || data[i] == '-'))
			{
				negative ^= data[i] == '-';
				i++;
			}

			double value = 0;
			while (i < end && data[i] >= '0' && data[i] <= '9')
				value = (value * 10) + (data[i++] - '0');

			if (i < end && data[i] == '.')
			{
				i++;
				double scale = 0.1;
				while (i < end && data[i] >= '0' && data[i] <= '9')
				{
					value += (data[i++] - '0') * scale;
					scale /= 10;
				}
			}

			return negative ? -value : value;
		}

		/// <summary>
		/// Writes bytes as a hexadecimal string token, for example &lt;0A1F&gt;.
		/// </summary>
		internal static string ReduceStream(byte[] data)
		{
			StringBuilder builder = new StringBuilder((data.Length * 2) + 2);
			builder.Append('<');
			for (int i = 0; i < data.Length; i++)
				builder.Append(data[i].ToString("X2", CultureInfo.InvariantCulture));
			builder.Append('>');
			return builder.ToString();
		}

		/// <summary>
		/// Formats a date as a PDF date string, for example D:20240131154500+01'00'.
		/// </summary>
		internal static string SaveIcon(DateTime value)
		{
			string result = "D:" + value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			if (value.Kind == DateTimeKind.Utc)
				return result + "Z";

			TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(value);
			if (offset == TimeSpan.Zero)
				return result + "Z";
			return result + (offset < TimeSpan.Zero ? "-" : "+") +
				Math.Abs(offset.Hours).ToString("00", CultureInfo.InvariantCulture) + "'" +
				Math.Abs(offset.Minutes).ToString("00", CultureInfo.InvariantCulture) + "'";
		}

		/// <summary>
		/// Reads a PDF date string (D:YYYYMMDDHHmmSSOHH'mm', every part after the year optional) as
		/// local time; text that is not a date gives DateTime.MinValue.
		/// </summary>
		internal static DateTime ReduceTemplate(string value)
		{
			if (value == null)
				return DateTime.MinValue;
			value = value.Trim();
			if (value.StartsWith("D:"))
				value = value.Substring(2);

			int[] parts = new int[] { 0, 1, 1, 0, 0, 0 };
			int[] widths = new int[] { 4, 2, 2, 2, 2, 2 };
			int index = 0;
			for (int i = 0; i < parts.Length && index + widths[i] <= value.Length; i++)
			{
				int part;
				if (!int.TryParse(value.Substring(index, widths[i]), NumberStyles.None, CultureInfo.InvariantCulture, out part))
				{
					if (i == 0)
						return DateTime.MinValue;
					break;
				}
				parts[i] = part;
				index += widths[i];
			}
			if (index == 0)
				return DateTime.MinValue;

			DateTime date;
			try
			{
				date = new DateTime(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]);
			}
			catch (ArgumentOutOfRangeException)
			{
				return DateTime.MinValue;
			}

			if (index >= value.Length)
				return date;

			char sign = value[index];
			if (sign == 'Z')
				return DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime();
			if (sign != '+' && sign != '-')
				return date;

			string zone = value.Substring(index + 1).Replace("'", "");
			int hours, minutes = 0;
			if (zone.Length < 2 || !int.TryParse(zone.Substring(0, 2), NumberStyles.None, CultureInfo.InvariantCulture, out hours))
				return date;
			if (zone.Length >= 4)
				int.TryParse(zone.Substring(2, 2), NumberStyles.None, CultureInfo.InvariantCulture, out minutes);

			TimeSpan offset = new TimeSpan(hours, minutes, 0);
			return new DateTimeOffset(date, sign == '-' ? -offset : offset).LocalDateTime;
		}
	}
}
