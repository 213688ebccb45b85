/*
 * Stores a fixed number of bits packed 32 per int, with bit i in word i >> 5 at position i & 31.
 * It offers single-bit access, whole-word writes, range tests, reversal and a text dump. Callers
 * can reach the backing words through the bits field or GetBitArray, so this packing layout is
 * part of how other code uses it.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>Represents a fix-sized array of bits.</summary>
    internal sealed class BitArray
    {
        /// <summary>
        /// GetBitArray returns this same array, so writes through it change the instance.
        /// </summary>
        internal int[] bits;
        internal int size;

        /// <summary>
        /// Initializes a new instance of the <seealso cref="BitArray"/> class with the specified size.
        /// </summary>
        /// <param name="size">the size</param>
        internal BitArray(int size)
        {
            if (size < 1)
                throw new ArgumentException("Array size must be greater than 1.");

            this.size = size;
            // The word count rounds up: a size of 33 gives 2 ints, a size of 32 gives 1.
            this.bits = MakeArray(size);
        }

        internal int GetSize()
        {
            return size;
        }


        internal bool Get(int i)
        {
            return (this.bits[i >> 5] & (1 << (i & 0x1F))) != 0;
        }


        internal void Set(int i)
        {
            this.bits[i >> 5] |= 1 << (i & 0x1F);
        }

        internal void Flip(int i)
        {
            this.bits[i >> 5] ^= 1 << (i & 0x1F);
        }

        /// <summary>
        /// Overwrites all 32 bits of the word that holds bit i, not just bit i, so i = 40 replaces
        /// the word covering bits 32..63.
        /// </summary>
        internal void SetBulk(int i, int newBits)
        {
            this.bits[i >> 5] = newBits;
        }

        internal void Clear()
        {
            int bitsCount = bits.Length;
            for (int i = 0; i < bitsCount; i++)
                bits[i] = 0;
        }

        /// <summary>
        /// Returns true when every bit in the half-open range [start, end) equals value; an empty
        /// range is true and end &lt; start throws. Each word is tested with a mask of the bits it
        /// covers: for start 3 and end 10, end becomes 9 and the mask for word 0 covers bits 3..9,
        /// which is 0x3F8.
        /// </summary>
        internal bool IsRange(int start, int end, bool value)
        {
            if (end < start)
                throw new System.ArgumentException();
            if (end == start)
                return true;

            end--;
            int firstInt = start >> 5;
            int lastInt = end >> 5;

            for (int i = firstInt; i <= lastInt; i++)
            {
                int firstBit = i > firstInt ? 0 : start & 0x1F;
                int lastBit = i < lastInt ? 31 : end & 0x1F;
                int mask;
                if (firstBit == 0 && lastBit == 31)
                {
                    mask = -1;
                }
                else
                {
                    mask = 0;
                    for (int j = firstBit; j <= lastBit; j++)
                        mask |= 1 << j;
                }

                if ((this.bits[i] & mask) != (value ? mask : 0))
                    return false;
            }
            return true;
        }


        internal int[] GetBitArray()
        {            
            return bits;            
        }

        internal void Reverse()
        {
            int[] newBits = new int[bits.Length];
            int size = this.size;

            // Bit i of the result takes old bit size - 1 - i, so for size 5 bit 0 swaps with bit
            // 4; bits at or above size end up clear.
            for (int i = 0; i < size; i++)
            {
                if (Get(size - i - 1))
                    newBits[i >> 5] |= 1 << (i & 0x1F);
            }
            bits = newBits;
        }

        private static int[] MakeArray(int size)
        {
            int ints = size >> 5;
            if ((size & 0x1F) != 0)
                ints++;
            return new int[ints];
        }

        public string ToBitString()
        {
            StringBuilder result = new StringBuilder(size);
            for (int i = 0; i < size; i++)
            {
                // A space goes before every group of eight bits, the first included, so 10 set
                // bits give " XXXXXXXX XX".
                if ((i & 0x7) == 0)
                    result.Append(' ');
                result.Append(Get(i) ? 'X' : '.');
            }
            return result.ToString();
        }
    }    
}
