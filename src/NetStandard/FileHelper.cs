using System;
using System.Globalization;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Writes strings and numbers to a stream in PDF syntax.
	/// </summary>
	internal static class FileHelper
	{
		/// <summary>
		/// Writes the string one byte per character.
		/// </summary>
		internal static void BatchBuildStream(Stream stream, string value)
		{
			byte[] bytes = new byte[value.Length];
			for (int i = 0; i < value.Length; i++)
				bytes[i] = (byte)value[i];
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Writes each number followed by a space, as an integer when it has no fraction and else
		/// with up to nine decimals and no exponent.
		/// </summary>
		internal static void WriteDoubles(Stream stream, params double[] values)
		{
			WriteDoubles(stream, values, 0, values.Length);
		}

		/// <summary>
		/// Writes count numbers of values from index start, each followed by a space.
		/// </summary>
		internal static void WriteDoubles(Stream stream, double[] values, int start, int count)
		{
			for (int i = start; i < start + count; i++)
			{
				double value = values[i];
				if (double.IsNaN(value) || double.IsInfinity(value))
					value = 0;
				string text = (value == Math.Floor(value) && Math.Abs(value) < 1e15) ?
					((long)value).ToString(CultureInfo.InvariantCulture) :
					value.ToString("0.#########", CultureInfo.InvariantCulture);
				BatchBuildStream(stream, text == "-0" ? "0 " : text + " ");
			}
		}

		/// <summary>
		/// Writes each integer followed by a space.
		/// </summary>
		internal static void WriteIntegers(Stream stream, params long[] values)
		{
			for (int i = 0; i < values.Length; i++)
				BatchBuildStream(stream, values[i].ToString(CultureInfo.InvariantCulture) + " ");
		}

		/// <summary>
		/// Writes a colour's components and its operator: g, rg or k for one, three or four
		/// components, in capitals when stroke is set.
		/// </summary>
		internal static void WriteColorOperator(Stream stream, double[] components, int start, int count, bool stroke)
		{
			string colorOperator = null;
			switch (count)
			{
				case 1:
					colorOperator = "g";
					break;
				case 3:
					colorOperator = "rg";
					break;
				case 4:
					colorOperator = "k";
					break;
			}
			if (colorOperator == null)
				return;

			WriteDoubles(stream, components, start, count);
			BatchBuildStream(stream, (stroke ? colorOperator.ToUpperInvariant() : colorOperator) + "\n");
		}
	}
}
