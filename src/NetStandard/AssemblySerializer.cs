/*
 * Low-level helpers for PDF byte and name handling: a skip-ahead search for a byte pattern, byte
 * range comparison, PDF whitespace and delimiter tests, escaping and unescaping of name objects,
 * fast array filling, random byte generation and enum lookup from a name token. EscapeName relies
 * on IsPdfDelimiter and IsPdfWhiteSpace to decide which characters need a "#xx" escape, and
 * UnescapeName turns such escapes back into characters. The methods keep no state, and the private
 * constructor leaves the class usable only through its static members.
 */
using System;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{

    internal class AssemblySerializer
    {
        private AssemblySerializer()
        { }

        /// <summary>
        /// Returns the first index at or after startIndex where pattern occurs in data, or -1; if
        /// startIndex is past data.Length - pattern.Length the loop never runs and -1 comes back.
        /// </summary>
        internal static int IndexOfBytes(byte[] data, int startIndex, byte[] pattern)
        {
            int index = 0;

            // Calculate offsets
            byte[] shiftTable = new byte[256];
            // For each byte value the table holds its distance from the end of the pattern at its
            // last occurrence, and bytes absent from the pattern stay 0; for "abc" that gives a=2,
            // b=1, c=0.
            for (index = 0; index < pattern.Length; index++)
            {
                shiftTable[pattern[index]] = (byte)(pattern.Length - index - 1);
            }

            // Search string
            for (index = startIndex; index <= data.Length - pattern.Length; )
            {
                // Start at the highest index and move down until the characters don't match
                int pos = pattern.Length - 1;
                // Compares from the last pattern byte backwards, leaving pos at the first mismatch
                // or at -1 after a full match. On a mismatch the window moves so the mismatched
                // data byte lines up with its last place in the pattern, by at least one: with
                // "abc" and a mismatch at pos 2 on 'a', the shift is 2 - 3 + 1 + 2 = 2.
                for (; pos >= 0 && pattern[pos] == data[index + pos]; pos--) ;
                // If we went past the beginning
                if (pos < 0)
                {
                    return index;
                }
                else
                {
                    // Shift the max amount either our calculated offset or 1. 
                    index += System.Math.Max(shiftTable[data[index + pos]] - pattern.Length + 1 + pos, 1);
                }
            }

            // No match was found
            return -1;
        }

        /// <summary>
        /// Returns true when count bytes match from each offset, and true for a count of zero;
        /// offsets that run past either array make the indexer throw.
        /// </summary>
        internal static bool BytesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            bool flag = true;
            for (int i = 0; i < count; i++)
            {
                if (first[firstOffset + i] != second[secondOffset + i])
                {
                    flag = false;
                    break;
                }
            }

            return flag;
        }

        /// <summary>
        /// True for NUL, tab, line feed, form feed, carriage return and space, the six characters
        /// PDF treats as whitespace.
        /// </summary>
        internal static bool IsPdfWhiteSpace(int ch)
        {
            if (ch == 0)
                return true;
            else
            {
                if ((ch == 9) || (ch == 10) || (ch == 12) || (ch == 13))
                    return true;
                else
                {
                    return (ch == 32);
                }
            }
        }

        /// <summary>
        /// True for ( ) &lt; &gt; [ ] { } and /. Since % is not among them, EscapeName tests it
        /// separately.
        /// </summary>
        internal static bool IsPdfDelimiter(int ch)
        {
            if ((ch == 40) || 
                (ch == 41) ||
                (ch == 60) ||
                (ch == 62) ||
                (ch == 91) ||
                (ch == 93) ||
                (ch == 123) ||
                (ch == 125) ||
                (ch == 47))
                return true;

            return false;
        }

        /// <summary>
        /// Performs name object serialization.
        /// </summary>
        internal static string EscapeName(string name)
        {
            return EscapeName(name, false);
        }

        /// <summary>
        /// Performs name object serialization.
        /// </summary>
        internal static string EscapeName(string name, bool withSlash)
        {
            // With withSlash the output gets a leading '/' and scanning starts at index 1, so the
            // name's first character is taken to be its slash and is not escaped: "/A B" becomes
            // "/A#20B" rather than "#2FA#20B".
            StringBuilder builder = new StringBuilder(withSlash ? "/" : "");

            int i = withSlash ? 1 : 0;
            while (i < name.Length)
            {
                // Delimiters, whitespace, non-ASCII, '#' and '%' become '#' plus two hex digits,
                // so a space becomes "#20"; a '#' that already starts such an escape is kept, so
                // escaped names are not escaped again. A character past 0xFF is escaped byte by
                // byte in UTF-8.
                bool escaped = name[i] == '#' && i + 2 < name.Length && Uri.IsHexDigit(name[i + 1]) && Uri.IsHexDigit(name[i + 2]);
                if (name[i] > 0xFF)
                {
                    foreach (byte b in Encoding.UTF8.GetBytes(name[i].ToString()))
                        builder.AppendFormat(CultureInfo.InvariantCulture, "#{0:X2}", b);
                }
                else if (IsPdfDelimiter(name[i]) ||
                    IsPdfWhiteSpace(name[i]) ||
                    name[i] > 127 ||
                    (name[i] == '#' && !escaped) ||
                    name[i] == '%')
                {
                    // The cast to byte loses nothing because characters above 0xFF took the branch
                    // before; '%' gives "#25".
                    builder.AppendFormat(CultureInfo.InvariantCulture, "#{0:X2}", (byte)(name[i]));
                }
                else
                {
                    builder.Append(name[i]);
                }
                i++;
            }

            return builder.ToString();
        }

        // Replaces escape sequence in a name object
        internal static string UnescapeName(string name)
        {
            // A null name yields an empty string instead of an exception.
            if (name == null)
                return "";

            StringBuilder Results = new StringBuilder();
            
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '#')
                {
                    // Each '#' consumes the next two characters as one hex value, so "A#20B"
                    // becomes "A B"; a '#' with fewer than two characters after it makes Substring
                    // throw, and non-hex digits make int.Parse throw.
                    int num = int.Parse(name.Substring(i + 1, 2), NumberStyles.HexNumber);
                    Results.Append((char)num);
                    // Skips the two hex digits; the loop's own increment then moves past them.
                    i += 2;
                }
                else
                {
                    Results.Append(name[i]);
                }
            }
            return Results.ToString();
        }
		
		/// <summary>
		/// Sets every element to value by writing the first 32 bytes directly, then block-copying
		/// the filled prefix onto the rest and doubling the copy size each round. For 100 bytes: 32
		/// written, 32 copied to reach 64, then the remaining 36 copied to reach 100. An empty
		/// array is left as is.
		/// </summary>
		internal static void FillBytes(byte[] array, byte value)
		{
			int fillCount = 32;
			int numFilled = 0;
            int numToFill = System.Math.Min(fillCount, array.Length);
            while (numFilled < numToFill)
                array[numFilled++] = value;
            numToFill = array.Length;
            while (numFilled < numToFill)
            {
                System.Buffer.BlockCopy(array, 0, array, numFilled, System.Math.Min(fillCount, numToFill - numFilled));
                // On the last round numFilled can pass array.Length, which just ends the loop; the
                // Min above keeps each copy inside the array.
                numFilled += fillCount;
                fillCount *= 2;
            }
		}

        /// <summary>
        /// Returns length bytes from the platform's cryptographic random number generator; a length
        /// of zero gives an empty array.
        /// </summary>
        internal static byte[] CreateRandomBytes(int length)
        {
            byte[] array = new byte[length];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(array);
            }
            return array;
        }

        /// <summary>
        /// Drops the first character of value, such as a name's leading '/', and returns the
        /// matching enum member, or defaultValue when value has one character or fewer or nothing
        /// matches. IsDefined is case-sensitive, so only an exact-case name reaches the
        /// case-insensitive Parse: "/Foo" matches a member Foo but "/foo" does not.
        /// </summary>
        internal static T ParseEnumName<T>(string value, T defaultValue)
        {
            T result = defaultValue;
            if (value.Length > 1)
            {
                value = value.Substring(1);
                if (System.Enum.IsDefined(typeof(T), value))
                {
                    result = (T)System.Enum.Parse(typeof(T), value, true);
                }
            }

            return result;
        }
    }
}
