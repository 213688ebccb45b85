/*
 * Computes a running table-driven CRC-32 over bytes fed in pieces, and can merge in the CRC of a
 * separately checksummed block. The constructor builds a 256-entry lookup table from the
 * polynomial once. AddBytes and the UpdateCrc overloads then fold each byte into the shared
 * register _crc, which starts at all ones and is complemented when read through Crc32Result.
 * CombineCrc uses GF(2) matrix squaring to move the current value past a second block's length
 * before XORing that block's CRC in, and ResetCrc restores the start value for reuse.
 */
using System;


using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    internal class AspectQueue
    {
        /// <summary>
        /// Divisor used both to build _table and as the first matrix column in CombineCrc.
        /// </summary>
        private readonly uint _polynomial;

        /// <summary>
        /// Only AddBytes adds to this count; the UpdateCrc overloads, CombineCrc and ResetCrc leave
        /// it unchanged.
        /// </summary>
        private long _length = 0;

        /// <summary>
        /// Chooses between the shift-right update with a plain table and the shift-left update with
        /// a table stored at reversed indices; it must match how _table was built, so it is fixed
        /// at construction.
        /// </summary>
        private readonly bool _reverseBits;

        private uint[] _table;

        internal AspectQueue()
            : this(false)
        {
        }

        /// <summary>
        /// Uses 0xedb88320, the reflected form of the common CRC-32 polynomial; the unchecked cast
        /// keeps its bit pattern in an int.
        /// </summary>
        internal AspectQueue(bool reverseBits)
            : this(unchecked((int)0xedb88320), reverseBits)
        {            
        }

        /// <summary>
        /// The register is kept in complemented form: it starts at all ones and Crc32Result inverts
        /// it, so an empty input gives 0.
        /// </summary>
        private uint _crc = 0xffffffff;

        internal AspectQueue(int polynomial, bool reverseBits)
        {
            _reverseBits = reverseBits;
            _polynomial = (uint)polynomial;

            // Needs _polynomial and _reverseBits already assigned, which is why those assignments
            // come first.
            GenerateLookupTable();
        }

        internal long TotalBytesRead
        {
            get
            {
                return _length; 
            }
        }

        internal int Crc32Result
        {
            get
            {
                return  (int)~_crc;
            }
        }

        internal int ComputeCrc32(int crc, byte value)
        {
            return InternalComputeCrc32((uint)crc, value);
        }

        /// <summary>
        /// Advances a caller-supplied CRC by one byte using the non-reversed step, without touching
        /// _crc or _length; the caller carries the value between calls.
        /// </summary>
        internal int InternalComputeCrc32(uint crc, byte value)
        {
            return (int)_table[(crc ^ value) & 0xff] ^ (int)(crc >> 8);
        }

        /// <summary>
        /// Reads buffer[start] through buffer[start + count - 1]; an index past the array end
        /// throws from the array access, and a zero count leaves the register unchanged.
        /// </summary>
        internal void AddBytes(byte[] buffer, int start, int count)
        {
            if (buffer == null)
            {
                throw new Exception("The data buffer must not be null.");
            }

            for (int offset = 0; offset < count; offset++)
            {
                int index = start + offset;
                byte dataByte = buffer[index];

                if (_reverseBits)
                {
                    // In reversed mode the top byte of the register meets the data byte and the
                    // register shifts left, mirroring the branch below.
                    uint temporary = (_crc >> 24) ^ dataByte;
                    _crc = (_crc << 8) ^ _table[temporary];
                }
                else
                {
                    uint temporary = (_crc & 0xFF) ^ dataByte;
                    _crc = (_crc >> 8) ^ _table[temporary];
                }
            }

            _length += count;
        }

        /// <summary>
        /// Same per-byte step as AddBytes, for a single byte.
        /// </summary>
        internal void UpdateCrc(byte value)
        {
            uint temporary;

            if (_reverseBits)
            {
                temporary = (_crc >> 24) ^ value;
                _crc = (_crc << 8) ^ _table[temporary];
            }
            else
            {
                temporary = (_crc & 0xFF) ^ value;
                _crc = (_crc >> 8) ^ _table[temporary];
            }
        }

        /// <summary>
        /// Feeds the same byte repeatCount times, as if a run of identical bytes had been passed to
        /// AddBytes; a zero or negative count changes nothing.
        /// </summary>
        internal void UpdateCrc(byte value, int repeatCount)
        {
            while (repeatCount-- > 0)
            {
                uint temporary;

                if (_reverseBits)
                {
                    temporary = (_crc >> 24) ^ value;
                    _crc = (_crc << 8) ^ _table[temporary >= 0 ? temporary : temporary + 256];
                }
                else
                {
                    temporary = (_crc & 0xFF) ^ value;
                    _crc = (_crc >> 8) ^ _table[temporary >= 0 ? temporary : temporary + 256];
                }
            }
        }

        /// <summary>
        /// Reverses the bit order of a 32-bit value: swaps adjacent bits, then bit pairs, then
        /// nibbles, and finally reverses the four bytes.
        /// </summary>
        private static uint Reverse(uint current)
        {
            uint result = current;

            result = ((result & 0x55555555) << 1) | ((result >> 1) & 0x55555555);
            result = ((result & 0x33333333) << 2) | ((result >> 2) & 0x33333333);
            result = ((result & 0x0F0F0F0F) << 4) | ((result >> 4) & 0x0F0F0F0F);

            result = (result << 24) | ((result & 0xff00) << 8) | ((result >> 8) & 0xff00) | (result >> 24);

            return result;
        }

        /// <summary>
        /// Byte-wide counterpart of the 32-bit Reverse, computed by multiply, mask and shift; it is
        /// used only to choose the table slot for an entry in reversed mode.
        /// </summary>
        private static byte Reverse(byte current)
        {
            int temporary = (current * 0x20202);
            uint mask = 0x01044010U;
            uint temporary1 = (uint)(temporary & mask);
            uint temporary2 = (uint)((temporary << 2) & (mask << 1));
            uint sum = temporary1 + temporary2;
            return (byte)((0x01001001U * sum) >> 24);
        }

        private void GenerateLookupTable()
        {
            _table = new uint[256];

            // A byte counter wraps from 255 to 0, which ends the do-while after exactly 256
            // entries.
            byte index = (byte)0;

            do
            {
                uint entry = index;

                // Eight rounds of one-bit division: shift right, and XOR in the polynomial
                // whenever the bit shifted out is 1.
                for (byte bit = 8; bit > 0; bit--)
                {
                    if ((entry & 1) == 1)
                    {
                        entry = unchecked((uint)((entry >> 1) ^ _polynomial));
                    }
                    else
                    {
                        entry >>= 1;
                    }
                }

                if (_reverseBits)
                {
                    _table[Reverse(index)] = Reverse(entry);
                }
                else
                {
                    _table[index] = entry;
                }

                index++;
            }
            while (index != 0);
        }

        /// <summary>
        /// Multiplies a 32-by-32 bit matrix, stored as columns, by a vector over GF(2) by XORing
        /// the columns whose bits are set; for example, vector 5 gives columns[0] ^ columns[2], and
        /// a zero vector gives 0.
        /// </summary>
        private uint CombineMatrixComponent(uint[] columns, uint vector)
        {
            uint sum = 0;
            int index = 0;

            while (vector != 0)
            {
                if ((vector & 1) == 1)
                {
                    sum ^= columns[index];
                }

                vector >>= 1;
                index++;
            }

            return sum;
        }

        /// <summary>
        /// Sets output to the square of input by applying input to each of its own columns; output
        /// and input must be different arrays.
        /// </summary>
        private void TransposeMatrix(uint[] output, uint[] input)
        {
            for (int n = 0; n < 32; n++)
            {
                output[n] = CombineMatrixComponent(input, input[n]);
            }
        }

        /// <summary>
        /// Turns the register into the CRC of the bytes seen so far followed by otherLength bytes
        /// whose CRC is otherCrc. It applies the operators for 1, 2, 4, ... zero bytes matching the
        /// set bits of otherLength; for 5 (binary 101) it applies the 1-byte and 4-byte operators.
        /// A length of 0 returns early, and TotalBytesRead is not updated.
        /// </summary>
        internal void CombineCrc(int otherCrc, int otherLength)
        {
            uint[] even = new uint[32];
            uint[] odd = new uint[32];

            if (otherLength == 0)
            {
                return;
            }

            uint result = ~_crc;
            uint crc2 = (uint)otherCrc;

            // odd starts as the operator for one zero bit: column 0 is the polynomial and each
            // other column shifts by one place.
            odd[0] = _polynomial;
            uint row = 1;

            for (int n = 1; n < 32; n++)
            {
                odd[n] = row;
                row <<= 1;
            }

            // Two squarings give the 2-bit and then the 4-bit operator, so the first squaring
            // inside the loop yields the one-byte operator.
            TransposeMatrix(even, odd);
            TransposeMatrix(odd, even);

            uint remaining = (uint)otherLength;

            // even and odd alternate, each squaring doubling the number of bytes covered, and the
            // loop stops as soon as no higher bits of the length remain.
            do
            {
                TransposeMatrix(even, odd);

                if ((remaining & 1) == 1)
                {
                    result = CombineMatrixComponent(even, result);
                }

                remaining >>= 1;

                if (remaining == 0)
                {
                    break;
                }

                TransposeMatrix(odd, even);

                if ((remaining & 1) == 1)
                {
                    result = CombineMatrixComponent(odd, result);
                }

                remaining >>= 1;
            }
            while (remaining != 0);

            // XORing in the finished CRC of the second block completes the combined value, which
            // is stored complemented to match the register form.
            result ^= crc2;
            _crc = ~result;
        }

        internal void ResetCrc()
        {
            _crc = 0xffffffff;
        }
    }
}
