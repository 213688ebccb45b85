using System;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    internal class ConversionSupport
    {
        /// <summary>
        /// Converts string to bytes.
        /// </summary>
        /// <param name="text">String to convert.</param>
        /// <returns>Bytes converted from string.</returns>
        internal static byte[] ToByteArray(string text)
        {
            // Uses UTF-8, so a non-ASCII character becomes two to four bytes and the array can be
            // longer than the string.
            return System.Text.Encoding.UTF8.GetBytes(text);
        }

		/// <summary>
		/// Converts signed bytes to bytes.
		/// </summary>
		/// <param name="source">Signed bytes to convert.</param>
		/// <returns>Bytes converted from signed bytes.</returns>
		internal static byte[] ToByteArray(sbyte[] source)
		{
			// A null source gives null rather than an empty array, so callers must check the
			// result.
			byte[] bytes = null;

			if(source != null)
			{
				bytes = new byte[source.Length];
				for(int i = 0; i < source.Length; i++)
				{
					// The cast keeps the bit pattern, so -1 becomes 255 and -128 becomes 128.
					bytes[i] = (byte)source[i];
				}
			}

			return bytes;
		}

        /// <summary>
        /// Converts byte to chars.
        /// </summary>
        /// <param name="bytes">Byte to convert.</param>
        /// <returns>Chars coverted from byte.</returns>
        internal static char[] ToCharArray(byte[] bytes)
        {
            // Decodes as UTF-8 to match ToByteArray(string), so text round-trips through the two
            // methods.
            return System.Text.Encoding.UTF8.GetChars(bytes);
        }

        /// <summary>
        /// Performs an unsigned right shift.
        /// </summary>
        /// <param name="number">The value to shift.</param>
        /// <param name="bits">The number of bits to shift.</param>
        /// <returns>Shifted integer.</returns>
        internal static int UnsignedShiftRight(int number, int bits)
        {
            // A non-negative value has a zero sign bit, so the arithmetic shift already gives the
            // unsigned result.
            if (number >= 0)
            {
                return (number >> bits);
            }
            else
            {
                // The arithmetic shift fills the top bits with copies of the sign bit, and adding
                // 2 << ~bits clears them. The shift count is masked to five bits, so 2 << ~bits
                // equals 2^(32 - bits) for bits 1..31. For example, -8 >> 1 = -4, and -4 +
                // int.MinValue wraps to 2147483644, which is the unsigned value 0xFFFFFFF8 shifted
                // right by one. When bits is 0 the correction is 2 << 31, which is 0.
                return (number >> bits) + (2 << ~bits);
            }
        }

        /// <summary>
        /// Performs an unsigned right shift.
        /// </summary>
        /// <param name="number">The value to shift.</param>
        /// <param name="bits">The number of bits to shift.</param>
        /// <returns>Shifted long.</returns>
        internal static long UnsignedShiftRight(long number, int bits)
        {
            if (number >= 0)
            {
                return (number >> bits);
            }
            else
            {
                // This is the 64-bit form of the same correction: the count is masked to six bits,
                // so 2L << ~bits equals 2^(64 - bits).
                return (number >> bits) + (2L << ~bits);
            }
        }

        /// <summary>
        /// Pattern tokenizer. Enumerates string tokens.
        /// </summary>
        internal class Tokenizer : System.Collections.IEnumerator
        {
            private readonly char[] chars;
            private long position;
            private readonly bool returnDelimiters;
            /// <summary>
            /// These are the default delimiters: space, tab, newline, carriage return and form
            /// feed. Any call to NextToken(string) replaces them for all later calls.
            /// </summary>
            private string delimiters = " \t\n\r\f";
            
            internal Tokenizer(string source)
            {
                this.chars = source.ToCharArray();
                // Always false here, so delimiters are skipped and never returned as tokens.
                returnDelimiters = false;
            }

            /// <summary>
            /// MoveNext only checks for another token and does not advance. The position moves when
            /// Current is read.
            /// </summary>
            bool System.Collections.IEnumerator.MoveNext()
            {
                return HasMoreElements();
            }

            void System.Collections.IEnumerator.Reset()
            {
                Reset();
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    // Each read of Current consumes a token, so reading it twice returns two
                    // different tokens.
                    return this.CurrentToken;
                }
            }

            /// <summary>
            /// Gets next token from string.
            /// </summary>
            internal object CurrentToken
            {
                get
                {
                    return this.NextToken();
                }
            }

            /// <summary>
            /// True iff there is more tokens in string.
            /// </summary>
            internal bool HasMoreElements()
            {
                return HasMoreTokens();
            }

            /// <summary>
            /// Reset to start token enumeration. 
            /// </summary>
            internal void Reset()
            {
            }

            internal string NextToken()
            {
                return this.NextToken(this.delimiters);
            }

            /// <summary>
            /// Retrieves next data token from input string ignoring specified delimeters.
            /// </summary>
            /// <param name="newDelimiters">Delimeters to skip.</param>
            /// <returns>Next token or empty string.</returns>
            internal string NextToken(string newDelimiters)
            {
                // The stored delimiter set is replaced before any check, so it changes even if
                // this call throws.
                this.delimiters = newDelimiters;
                // An empty source, or one fully consumed, throws at once. HasMoreTokens relies on
                // this exception.
                if (this.position == this.chars.Length)
                {
                    throw new System.ArgumentOutOfRangeException();
                }

                if (Array.IndexOf(newDelimiters.ToCharArray(), this.chars[this.position]) != -1 && this.returnDelimiters)
                {
                    return this.chars[this.position++].ToString();
                }

                return this.NextToken(newDelimiters.ToCharArray());
            }

            /// <summary>
            /// True iff there is more tokens in string.
            /// </summary>
            internal bool HasMoreTokens()
            {
                // HasMoreTokens probes by taking a token, then restores the saved position in
                // finally. The probe also resets delimiters to the current set through
                // NextToken().
                long currentPosition = this.position;
                try
                {
                    string nextToken = this.NextToken();
                }
                catch (System.ArgumentOutOfRangeException)
                {
                    // Only the end-of-input exception means there are no more tokens. Other
                    // exceptions propagate.
                    return false;
                }
                finally
                {
                    this.position = currentPosition;
                }

                return true;
            }

            private string NextToken(char[] delimiterChars)
            {
                string token = "";

                // The start position is saved so a trailing run of delimiters does not leave the
                // tokenizer part-way through.
                long currentPosition = this.position;

                while (Array.IndexOf(delimiterChars, this.chars[this.position]) != -1)
                {
                    // If only delimiters remain, the position is rolled back and the call throws,
                    // so "a  " yields "a" and then reports no more tokens.
                    if (++this.position == this.chars.Length)
                    {
                        this.position = currentPosition;
                        throw new System.ArgumentOutOfRangeException();
                    }
                }

                while (Array.IndexOf(delimiterChars, this.chars[this.position]) == -1)
                {
                    token += this.chars[this.position];
                    // Reaching the end finishes the last token without a trailing delimiter. The
                    // next call then throws.
                    if (++this.position == this.chars.Length)
                    {
                        break;
                    }
                }

                return token;
            }
        }
    }
}
