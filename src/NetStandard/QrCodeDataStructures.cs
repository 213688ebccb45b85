/*
 * Bit and byte containers used by the encoders in this namespace. The one-dimensional bit array
 * and the two-dimensional bit matrix pack bit i of a word at position i & 31 of int i >> 5, and
 * the matrix pads each row to whole ints so that GetRow can copy a row word by word into a
 * PaneSettings. The growable bit buffer instead fills bytes from the most significant bit down and
 * doubles its capacity when full. The byte list, the sbyte grid, the pair holder and the
 * two-instance marker class are plain holders with no shared state.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Fixed-length bit array. size is set once in the constructor and only Reverse replaces the
    /// backing words.
    /// </summary>
    sealed class PaneSettings
    {
        internal int[] bits;
        internal int size;
		
        internal PaneSettings(int size)
        {
            if (size < 1)
            {
                throw new System.ArgumentException("Array size must be greater than 1.");
            }

            this.size = size;
            this.bits = makeArray(size);
        }

        internal int Count()
        {
            return size;
        }

        internal bool Get(int i)
        {
            // Bit i lives in word i >> 5 at position i & 31. For example, i = 37 reads bit 5 of
            // word 1.
            return (bits[i >> 5] & (1 << (i & 0x1F))) != 0;
        }

        internal void Set(int i)
        {
            bits[i >> 5] |= 1 << (i & 0x1F);
        }

        internal void Flip(int i)
        {
            bits[i >> 5] ^= 1 << (i & 0x1F);
        }

        /// <summary>
        /// Overwrites the whole word that contains bit i. GetRow always passes a multiple of 32, so
        /// that word starts exactly at i.
        /// </summary>
        internal void SetBulk(int i, int newBits)
        {
            bits[i >> 5] = newBits;
        }

        internal void Clear()
        {
            int size = bits.Length;
		    
            for (int i = 0; i < size; i++)
            {
                bits[i] = 0;
            }
        }

        /// <summary>
        /// Checks the half-open range from..to-1 against value, and an empty range counts as a
        /// match. For example, from 30 and to 35 test bits 30 and 31 of word 0 and bits 0 to 2 of
        /// word 1.
        /// </summary>
        internal bool IsRange(int from, int to, bool value)
        {
            if (to < from)
            {
                throw new System.ArgumentException();
            }

            if (to == from)
            {
                return true;
            }

            to--;

            int firstInt = from >> 5;
            int lastInt = to >> 5;

            for (int i = firstInt; i <= lastInt; i++)
            {
                int firstBit = i > firstInt ? 0 : from & 0x1F;
                int lastBit = i < lastInt ? 31 : to & 0x1F;

                int mask;

                // A word covered fully uses the all-ones mask -1. A partial word builds its mask
                // one bit at a time.
                if (firstBit == 0 && lastBit == 31)
                {
                    mask = -1;
                }
                else
                {
                    mask = 0;

                    for (int j = firstBit; j <= lastBit; j++)
                    {
                        mask |= 1 << j;
                    }
                }

                if ((bits[i] & mask) != (value ? mask : 0))
                {
                    return false;
                }
            }

            return true;
        }

        internal int[] GetBits()
        {
            return bits;
        }

        /// <summary>
        /// Moves bit j to size - 1 - j, so with size 5, bit 0 becomes bit 4. Bits at or above size
        /// are dropped.
        /// </summary>
        internal void Reverse()
        {
            int[] newBits = new int[bits.Length];

            int size = this.size;

            for (int i = size, j = 0; i > 0; i--, j++)
            {
                if (Get(j))
                {
                    newBits[(i - 1) >> 5] |= 1 << ((i - 1) & 0x1F);
                }
            }

            bits = newBits;
        }

        /// <summary>
        /// Rounds up to whole ints: a size of 32 needs 1 int and a size of 33 needs 2.
        /// </summary>
        private static int[] makeArray(int size)
        {
            int arraySize = size >> 5;

            if ((size & 0x1F) != 0)
            {
                arraySize++;
            }

            return new int[arraySize];
        }

        public string ToString()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder(size);

            for (int i = 0; i < size; i++)
            {
                // Puts a space before each group of eight bits, including the first.
                if ((i & 0x07) == 0)
                {
                    result.Append(' ');
                }

                result.Append(Get(i) ? 'X' : '.');
            }

            return result.ToString();
        }
    }
	
    /// <summary>
    /// Two-dimensional bit matrix stored row by row, with rowSize ints for each row. A width of 33
    /// needs 2 ints per row, and the bit for (x, y) is in int y * rowSize + (x &gt;&gt; 5).
    /// </summary>
    sealed class Stub
    {
        internal int width;
        internal int height;
        internal int rowSize;
        internal int[] bits;

        internal Stub(int dimension)
            : this(dimension, dimension)
        {
        }

        internal Stub(int width, int height)
        {
            if (width < 1 || height < 1)
            {
                throw new System.ArgumentException("Width and Height cannot be less than zero.");
            }

            this.width = width;
            this.height = height;

            int rowSize = width >> 5;

            if ((width & 0x1F) != 0)
            {
                rowSize++;
            }

            this.rowSize = rowSize;
            bits = new int[rowSize * height];
        }


        internal bool Get(int x, int y)
        {
            int offset = y * rowSize + (x >> 5);

            // The unsigned shift moves column bit x & 31 down to position 0 before it is masked.
            return ((((int)((uint)bits[offset] >> (x & 0x1F))) & 1) != 0);
        }

        internal void Set(int x, int y)
        {
            int offset = y * rowSize + (x >> 5);

            bits[offset] |= 1 << (x & 0x1F);
        }

        internal void Flip(int x, int y)
        {
            int offset = y * rowSize + (x >> 5);

            bits[offset] ^= 1 << (x & 0x1F);
        }

        internal void Clear()
        {
            int size = bits.Length;

            for (int i = 0; i < size; i++)
            {
                bits[i] = 0;
            }
        }

        /// <summary>
        /// Sets the half-open rectangle, so left 2 with width 3 sets columns 2 to 4. The region
        /// must lie inside the matrix, or an ArgumentException is thrown before any bit changes.
        /// </summary>
        internal void SetRegion(int left, int top, int width, int height)
        {
            if (top < 0 || left < 0)
            {
                throw new System.ArgumentException("Left and top must be greater than 0.");
            }

            if (height < 1 || width < 1)
            {
                throw new System.ArgumentException("Height and Width must greater than 1");
            }

            int right = left + width;
            int bottom = top + height;

            if (bottom > this.height || right > this.width)
            {
                throw new System.ArgumentException("Region does not fit the matrix");
            }

            for (int y = top; y < bottom; y++)
            {
                int offset = y * rowSize;

                for (int x = left; x < right; x++)
                {
                    bits[offset + (x >> 5)] |= 1 << (x & 0x1F);
                }
            }
        }

        /// <summary>
        /// Reuses the given row when it holds at least width bits, and otherwise allocates a new
        /// one. The copy is done by whole ints, so padding bits past width come along too.
        /// </summary>
        internal PaneSettings GetRow(int y, PaneSettings row)
        {
            if (row == null || row.Count() < width)
            {
                row = new PaneSettings(width);
            }

            int offset = y * rowSize;

            for (int x = 0; x < rowSize; x++)
            {
                row.SetBulk(x << 5, bits[offset + x]);
            }

            return row;
        }

        internal int Width()
        {
            return width;
        }

        internal int Height()
        {
            return height;
        }

        /// <summary>
        /// Returns width, which matches the size of a square matrix built with the single-argument
        /// constructor.
        /// </summary>
        internal int Dimension()
        {
            return width;
        }

        public string ToString()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder(height * (width + 1));

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    result.Append(Get(x, y) ? "X " : "  ");
                }

                result.Append('\n');
            }

            return result.ToString();
        }

    }

    /// <summary>
    /// Growable bit buffer. Bit i is stored in byte i &gt;&gt; 3, starting from the most
    /// significant bit, and capacity starts at 32 bytes and doubles each time it is full.
    /// </summary>
    sealed class XmlFile
    {
        private int size;
        private byte[] bits;
        private const int initialField = 32;

        internal XmlFile()
        {
            size = 0;
            bits = new byte[initialField];
        }

        internal int At(int i)
        {
            if (i < 0 || i >= size)
            {
                throw new System.IndexOutOfRangeException("index");
            }

            // For example, i = 10 reads byte 1 shifted right by 5, which is its third bit from the
            // top.
            return ((bits[i >> 3]) & 0xFF) >> (7 - (i & 0x7)) & 0x1;
        }

        internal int Count()
        {
            return size;
        }

        internal int SizeInBytes()
        {
            // Rounds the bit count up to whole bytes, so 9 bits need 2.
            return (size + 7) >> 3;
        }

        internal void Put(int bit)
        {
            if (bit != 0 && bit != 1)
            {
                throw new System.ArgumentOutOfRangeException("bit");
            }

            int bitOffset = size & 0x7;

            // On a byte boundary, makeRoomFor grows the array if needed, zeroes the next byte and
            // adds 8. Taking the 8 back leaves size unchanged, so the OR below starts from a
            // cleared byte.
            if (bitOffset == 0)
            {
                makeRoomFor(0);
                size = size - 8;
            }

            bits[size >> 3] |= (byte)(bit << (7 - bitOffset));

            size++;
        }

        /// <summary>
        /// Writes the low numberOfBits of value from the most significant end, a whole byte at a
        /// time when aligned. For example, 0x1A3 with 12 bits at size 0 writes the byte 0x1A and
        /// then the bits 0, 0, 1, 1.
        /// </summary>
        internal void Put(int value, int numberOfBits)
        {
            if (numberOfBits < 0 || numberOfBits > initialField)
            {
                throw new System.ArgumentOutOfRangeException("numberOfBits");
            }

            int bitsToWrite = numberOfBits;

            while (bitsToWrite > 0)
            {
                if (((size & 0x7) == 0) && (bitsToWrite >= 8))
                {
                    int nextByte = (value >> (bitsToWrite - 8)) & 0xFF;

                    makeRoomFor(nextByte);

                    bitsToWrite -= 8;
                }
                else
                {
                    int nextBit = (value >> (bitsToWrite - 1)) & 0x01;

                    Put(nextBit);

                    bitsToWrite--;
                }
            }
        }

        internal void Put(XmlFile data)
        {
            for (int i = 0, m = data.Count(); i < m; i++)
            {
                Put(data.At(i));
            }
        }

        /// <summary>
        /// Covers only this buffer's byte count, so other must have at least that many bytes.
        /// </summary>
        internal void Xor(XmlFile other)
        {
            int sizeInBytes = SizeInBytes();
		    
            for (int i = 0; i < sizeInBytes; i++)
            {
                bits[i] ^= other.bits[i];
            }
        }

        public string ToString()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder(size);

            for (int i = 0; i < size; i++)
            {
                if (At(i) == 0)
                {
                    result.Append('0');
                }
                else if (At(i) == 1)
                {
                    result.Append('1');
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns the backing array itself, which can be longer than SizeInBytes.
        /// </summary>
        internal byte[] GetBytes()
        {
            return bits;
        }

        /// <summary>
        /// Stores value as the next whole byte and counts 8 bits. The array doubles first when that
        /// byte would be past its end.
        /// </summary>
        private void makeRoomFor(int value)
        {
            if ((size >> 3) == bits.Length)
            {
                byte[] newBits = new byte[bits.Length << 1];

                System.Array.Copy(bits, 0, newBits, 0, bits.Length);

                this.bits = newBits;
            }

            this.bits[size >> 3] = (byte)value;

            this.size += 8;
        }
    }

    /// <summary>
    /// Holds two byte lists given at construction and hands them back unchanged.
    /// </summary>
    sealed class DeviceLayout
    {
        private ReferenceOptions errorCorrectionWords;
        private ReferenceOptions checkCodewords;

        internal DeviceLayout(ReferenceOptions errorCorrectionWords, ReferenceOptions checkCodewords)
        {
            this.errorCorrectionWords = errorCorrectionWords;
            this.checkCodewords = checkCodewords;
        }

        internal ReferenceOptions getECCBytes()
        {
            return errorCorrectionWords;
        }

        internal ReferenceOptions GetCheckCodewords()
        {
            return checkCodewords;
        }
    }
	
    /// <summary>
    /// Byte list whose count is kept apart from the capacity of bytes.
    /// </summary>
    sealed class ReferenceOptions
    {
        private const int size = 32;

        private byte[] bytes;
        private int count;
        
		/// <summary>
		/// Starts with no array at all, so the first Append has to allocate one.
		/// </summary>
		internal ReferenceOptions()
        {
            bytes = null;
            count = 0;
        }

        internal ReferenceOptions(int size)
        {
            bytes = new byte[size];
            count = size;
        }

        internal ReferenceOptions(byte[] bytes)
        {
            this.bytes = bytes;
            this.count = bytes.Length;
        }

        /// <summary>
        /// The mask returns the byte as 0 to 255 rather than sign-extended.
        /// </summary>
        internal int byteAt(int index)
        {
            return (bytes[index] & 0xff);
        }

        internal void setByte(int index, int value)
        {
            bytes[index] = (byte)value;
        }

        internal int Count()
        {
            return count;
        }

        internal bool isEmpty()
        {
            return count == 0;
        }

        internal void Append(int byteToAppend)
        {
            // An empty list reserves 32 bytes and a full one doubles, so a full list of 40 grows
            // to 80. Reserve keeps an array that is already large enough.
            if (count == 0 || count >= bytes.Length)
            {
                int newCapacity = System.Math.Max(size, count << 1);

                Reserve(newCapacity);
            }

            bytes[count] = (byte)byteToAppend;

            count++;
        }

        internal void Reserve(int capacity)
        {
            if (bytes == null || bytes.Length < capacity)
            {
                byte[] newBytes = new byte[capacity];

                if (bytes != null)
                {
                    System.Array.Copy(bytes, 0, newBytes, 0, bytes.Length);
                }

                bytes = newBytes;
            }
        }

        /// <summary>
        /// Replaces the contents with a new array holding count bytes copied from source at offset.
        /// </summary>
        internal void Copy(byte[] source, int offset, int count)
        {
            this.bytes = new byte[count];
            this.count = count;

            for (int i = 0; i < count; i++)
            {
                this.bytes[i] = source[offset + i];
            }
        }
    }

    /// <summary>
    /// Grid of sbytes indexed [y][x], with height rows of width each. DeployIcon returns the height
    /// and SaveIcon the width.
    /// </summary>
    sealed class MenuItemConverter
    {
        private sbyte[][] bytes;
        private int width;
        private int height;

        internal MenuItemConverter(int width, int height)
        {
            bytes = new sbyte[height][];

            for (int h = 0; h < height; h++)
            {
                bytes[h] = new sbyte[width];
            }

            this.width = width;

            this.height = height;
        }

        internal int DeployIcon()
        {
            return height;
        }

        internal int SaveIcon()
        {
            return width;
        }

        internal sbyte get(int x, int y)
        {
            return bytes[y][x];
        }

        internal sbyte[][] UpdateDockingPane()
        {
            return bytes;
        }

        internal void set(int x, int y, sbyte value)
        {
            bytes[y][x] = value;
        }

        internal void set(int x, int y, int value)
        {
            bytes[y][x] = (sbyte)value;
        }

        /// <summary>
        /// Writes the same value into every cell, for example to mark the whole grid with one value
        /// before cells are set.
        /// </summary>
        internal void clear(sbyte value)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bytes[y][x] = value;
                }
            }
        }

        public string ToString()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder(2 * width * height + 2);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Cells holding 0 or 1 print as digits, and any other value prints as blank
                    // space.
                    switch (bytes[y][x])
                    {
                        case 0:
                            result.Append(" 0");
                            break;
                        case 1:
                            result.Append(" 1");
                            break;
                        default:
                            result.Append("  ");
                            break;
                    }
                }

                result.Append('\n');
            }

            return result.ToString();
        }
    }

    sealed class ToolboxSerializer
    {
        /// <summary>
        /// With the constructor private, First and Second are the only instances that can exist.
        /// </summary>
        private ToolboxSerializer()
        {
        }

        internal static readonly ToolboxSerializer First = new ToolboxSerializer();
        internal static readonly ToolboxSerializer Second = new ToolboxSerializer();
    }
}
