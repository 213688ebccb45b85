/*
 * Encodes text or bytes as a byte-mode QR symbol. EncodeSymbol picks the smallest version that
 * fits, writes header, data and padding, and passes the codewords to Interleave, which appends
 * each block's Reed-Solomon remainder from GetErrorCorrection and Multiply. BuildMatrix lays out
 * one symbol per mask, the four BitmapType penalties are summed, and the lowest-scoring symbol is
 * copied inverted into a matrix with the requested margins.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Encodes data into a QR code symbol (ISO/IEC 18004) in byte mode. The returned matrix
    /// includes the quiet zones and holds 0 for dark modules and 1 for light ones.
    /// </summary>
    internal class ProcessInfo
    {
        // Error correction codewords per block, by level (L, M, Q, H) and version (index 0 unused).
        private static readonly int[][] eccPerBlock = new int[][]
        {
            new int[] { -1, 7, 10, 15, 20, 26, 18, 20, 24, 30, 18, 20, 24, 26, 30, 22, 24, 28, 30, 28, 28, 28, 28, 30, 30, 26, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
            new int[] { -1, 10, 16, 26, 18, 24, 16, 18, 22, 22, 26, 30, 22, 22, 24, 24, 28, 28, 26, 26, 26, 26, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28 },
            new int[] { -1, 13, 22, 18, 26, 18, 24, 18, 22, 20, 24, 28, 26, 24, 20, 30, 24, 28, 28, 26, 30, 28, 30, 30, 30, 30, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
            new int[] { -1, 17, 28, 22, 16, 22, 28, 26, 26, 24, 28, 24, 28, 22, 24, 24, 30, 28, 28, 26, 28, 30, 24, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
        };

        // Number of error correction blocks, by level and version.
        private static readonly int[][] blockCount = new int[][]
        {
            new int[] { -1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 4, 4, 4, 4, 4, 6, 6, 6, 6, 7, 8, 8, 9, 9, 10, 12, 12, 12, 13, 14, 15, 16, 17, 18, 19, 19, 20, 21, 22, 24, 25 },
            new int[] { -1, 1, 1, 1, 2, 2, 4, 4, 4, 5, 5, 5, 8, 9, 9, 10, 10, 11, 13, 14, 16, 17, 17, 18, 20, 21, 23, 25, 26, 28, 29, 31, 33, 35, 37, 38, 40, 43, 45, 47, 49 },
            new int[] { -1, 1, 1, 2, 2, 4, 4, 6, 6, 8, 8, 8, 10, 12, 16, 12, 17, 16, 18, 21, 20, 23, 23, 25, 27, 29, 34, 34, 35, 38, 40, 43, 45, 48, 51, 53, 56, 59, 62, 65, 68 },
            new int[] { -1, 1, 1, 2, 4, 4, 4, 5, 6, 8, 8, 11, 11, 16, 16, 18, 16, 19, 21, 25, 25, 25, 34, 30, 32, 35, 37, 40, 42, 45, 48, 51, 54, 57, 60, 63, 66, 70, 74, 77, 81 },
        };

        // Format information bits of each level, as the standard numbers them.
        private static readonly int[] levelBits = new int[] { 1, 0, 3, 2 };

        internal ProcessInfo()
        {
        }

        /// <summary>
        /// Encodes text in the given character set.
        /// </summary>
        internal MenuItemConverter EncodeSymbol(string data, PdfQrBarcodeErrorCorrectionLevel level, PdfQrBarcodeCharacterSet characterSet, int left, int right, int top, int bottom)
        {
            System.Text.Encoding encoding = characterSet == PdfQrBarcodeCharacterSet.UTF8 ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding("ISO-8859-1");
            // A null string becomes no bytes, which still yields a version 1 symbol holding only
            // header and padding.
            return EncodeSymbol(encoding.GetBytes(data ?? ""), level, left, right, top, bottom);
        }

        /// <summary>
        /// Encodes bytes in the smallest version that holds them.
        /// </summary>
        internal MenuItemConverter EncodeSymbol(byte[] data, PdfQrBarcodeErrorCorrectionLevel level, int left, int right, int top, int bottom)
        {
            // The level's value indexes eccPerBlock, blockCount and levelBits, so it must be 0 to
            // 3, in the order L, M, Q, H.
            int ecl = (int)level;
            // The count field is 8 bits below version 10 and 16 from there on. At level L, 17
            // bytes need 4 + 8 + 136 = 148 bits and fit version 1's 152; 18 bytes need 156 bits
            // and move to version 2.
            int version = 1;
            // Mode indicator, character count and the data must fit the data codewords.
            while (4 + (version < 10 ? 8 : 16) + data.Length * 8 > GetDataCodewords(version, ecl) * 8)
            {
                version++;
                if (version > 40)
                {
                    // Checked before the next loop test, so the tables, which end at version 40,
                    // are never indexed past it.
                    throw new PdfBarcodeException("The data can not be encoded as a QR code.");
                }
            }

            int capacity = GetDataCodewords(version, ecl) * 8;
            XmlFile bits = new XmlFile();
            bits.Put(4, 4);
            bits.Put(data.Length, version < 10 ? 8 : 16);
            for (int i = 0; i < data.Length; i++)
            {
                bits.Put(data[i], 8);
            }
            // Terminator of up to four zero bits, shortened when fewer bits remain.
            bits.Put(0, Math.Min(4, capacity - bits.Count()));
            // Capacity is a multiple of 8, so rounding up to a byte boundary cannot pass it.
            bits.Put(0, (8 - bits.Count() % 8) % 8);
            // XOR with 0xEC ^ 0x11 swaps between the two pad bytes. For 10 bytes at version 1 L,
            // 92 bits plus the terminator make 96, leaving 7 pad bytes.
            for (int pad = 0xEC; bits.Count() < capacity; pad ^= 0xEC ^ 0x11)
            {
                bits.Put(pad, 8);
            }

            byte[] codewords = Interleave(bits.GetBytes(), version, ecl);

            // The mask with the lowest penalty is kept.
            MenuItemConverter matrix = null;
            // Strict less-than keeps the lowest-numbered mask on ties.
            int bestPenalty = int.MaxValue;
            for (int mask = 0; mask < 8; mask++)
            {
                MenuItemConverter candidate = BuildMatrix(codewords, version, ecl, mask);
                int penalty = BitmapType.BatchBuildGroup(candidate) + BitmapType.BatchBuildStream(candidate) + BitmapType.ReduceStream(candidate) + BitmapType.ProcessQueue(candidate);
                if (penalty < bestPenalty)
                {
                    bestPenalty = penalty;
                    matrix = candidate;
                }
            }

            int size = matrix.SaveIcon();
            MenuItemConverter result = new MenuItemConverter(size + left + right, size + top + bottom);
            // Starts all light; only dark modules are written, as 0, shifted by the left and top
            // margins.
            result.clear(1);
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    if (matrix.get(x, y) == 1)
                    {
                        result.set(x + left, y + top, 0);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Modules left for codewords and remainder bits; the second term removes alignment
        /// patterns less their overlap with timing, and 36 is the two version blocks. Version 2:
        /// 384 - 25 = 359; version 7: 1744 - 140 - 36 = 1568.
        /// </summary>
        private static int GetRawModules(int version)
        {
            int result = (16 * version + 128) * version + 64;
            if (version >= 2)
            {
                int align = version / 7 + 2;
                result -= (25 * align - 10) * align - 55;
                if (version >= 7)
                {
                    result -= 36;
                }
            }
            return result;
        }

        /// <summary>
        /// Version 1 L: 208 / 8 - 7 * 1 = 19. The remainder bits dropped by the division get filler
        /// in BuildMatrix.
        /// </summary>
        private static int GetDataCodewords(int version, int ecl)
        {
            return GetRawModules(version) / 8 - eccPerBlock[ecl][version] * blockCount[ecl][version];
        }

        /// <summary>
        /// Splits the data codewords into blocks, adds the error correction codewords of each
        /// block and interleaves them.
        /// </summary>
        private static byte[] Interleave(byte[] data, int version, int ecl)
        {
            int blocks = blockCount[ecl][version];
            int ecLength = eccPerBlock[ecl][version];
            int total = GetRawModules(version) / 8;
            // The last total % blocks blocks take one extra data codeword. Version 5 Q: 134
            // codewords in 4 blocks with 18 ECC each gives two blocks of 134 / 4 - 18 = 15 and two
            // of 16.
            int shortBlocks = blocks - total % blocks;
            int shortLength = total / blocks - ecLength;

            byte[][] dataBlocks = new byte[blocks][];
            byte[][] ecBlocks = new byte[blocks][];
            int offset = 0;
            for (int i = 0; i < blocks; i++)
            {
                dataBlocks[i] = new byte[shortLength + (i < shortBlocks ? 0 : 1)];
                Array.Copy(data, offset, dataBlocks[i], 0, dataBlocks[i].Length);
                offset += dataBlocks[i].Length;
                ecBlocks[i] = GetErrorCorrection(dataBlocks[i], ecLength);
            }

            byte[] result = new byte[total];
            int k = 0;
            // The pass at i == shortLength picks up only the long blocks' last codeword, which is
            // why short blocks come first.
            for (int i = 0; i <= shortLength; i++)
            {
                for (int j = 0; j < blocks; j++)
                {
                    if (i < dataBlocks[j].Length)
                    {
                        result[k++] = dataBlocks[j][i];
                    }
                }
            }
            for (int i = 0; i < ecLength; i++)
            {
                for (int j = 0; j < blocks; j++)
                {
                    result[k++] = ecBlocks[j][i];
                }
            }
            return result;
        }

        /// <summary>
        /// Reed-Solomon remainder over GF(256) with the polynomial 0x11D; the generator's roots
        /// are 2^0 to 2^(count - 1).
        /// </summary>
        private static byte[] GetErrorCorrection(byte[] data, int count)
        {
            // Coefficients below the implicit leading 1, highest first. Starting from the constant
            // 1, each pass multiplies by (x - 2^i). Count must be at least 1.
            byte[] generator = new byte[count];
            generator[count - 1] = 1;
            int root = 1;
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                    generator[j] = (byte)(Multiply(generator[j], root) ^ (j + 1 < count ? generator[j + 1] : 0));
                }
                root = Multiply(root, 2);
            }

            byte[] result = new byte[count];
            for (int i = 0; i < data.Length; i++)
            {
                // Shift-register long division: the data byte XOR the leading remainder term is
                // the multiple of the generator to subtract. Empty data leaves all zeros.
                int factor = data[i] ^ result[0];
                Array.Copy(result, 1, result, 0, count - 1);
                result[count - 1] = 0;
                for (int j = 0; j < count; j++)
                {
                    result[j] ^= (byte)Multiply(generator[j], factor);
                }
            }
            return result;
        }

        /// <summary>
        /// Takes y's bits from the top, doubling z and reducing by 0x11D past 8 bits. Operands must
        /// be 0 to 255. Multiply(0x80, 2) gives 0x100 ^ 0x11D = 0x1D.
        /// </summary>
        private static int Multiply(int x, int y)
        {
            int z = 0;
            for (int i = 7; i >= 0; i--)
            {
                z = (z << 1) ^ ((z >> 7) * 0x11D);
                z ^= ((y >> i) & 1) * x;
            }
            return z;
        }

        /// <summary>
        /// Builds the symbol with one mask: 1 is dark, 0 light.
        /// </summary>
        private static MenuItemConverter BuildMatrix(byte[] codewords, int version, int ecl, int mask)
        {
            int size = version * 4 + 17;
            MenuItemConverter matrix = new MenuItemConverter(size, size);
            // -1 marks the modules left for data.
            matrix.clear(-1);

            // Timing starts dark at index 0; finders and alignment patterns drawn later overwrite
            // what they cover. All function modules are set before data placement, so only data
            // modules stay -1.
            for (int i = 0; i < size; i++)
            {
                matrix.set(6, i, i % 2 == 0 ? 1 : 0);
                matrix.set(i, 6, i % 2 == 0 ? 1 : 0);
            }

            DrawFinder(matrix, 3, 3);
            DrawFinder(matrix, size - 4, 3);
            DrawFinder(matrix, 3, size - 4);

            if (version > 1)
            {
                int count = version / 7 + 2;
                // Version 32 uses 26 where the formula differs. Version 7: count 3, size 45, step
                // 35 / 4 * 2 = 16, giving 6, 22, 38; filling backwards puts any uneven gap first.
                int step = version == 32 ? 26 : (version * 4 + count * 2 + 1) / (count * 2 - 2) * 2;
                int[] positions = new int[count];
                positions[0] = 6;
                for (int i = count - 1, pos = size - 7; i >= 1; i--, pos -= step)
                {
                    positions[i] = pos;
                }
                for (int i = 0; i < count; i++)
                {
                    for (int j = 0; j < count; j++)
                    {
                        // The three corners hold the finder patterns.
                        if ((i == 0 && j == 0) || (i == 0 && j == count - 1) || (i == count - 1 && j == 0))
                        {
                            continue;
                        }
                        for (int dy = -2; dy <= 2; dy++)
                        {
                            for (int dx = -2; dx <= 2; dx++)
                            {
                                // Dark centre and dark ring at distance 2, light ring at 1.
                                matrix.set(positions[i] + dx, positions[j] + dy, Math.Max(Math.Abs(dx), Math.Abs(dy)) != 1 ? 1 : 0);
                            }
                        }
                    }
                }
            }

            // Format information: level and mask, BCH(15,5) protected, in two copies.
            int format = (levelBits[ecl] << 3) | mask;
            // Ten shifts reducing by 0x537 leave the 10-bit BCH remainder; 0x5412 is then XORed
            // over all 15 bits.
            int rem = format;
            for (int i = 0; i < 10; i++)
            {
                rem = (rem << 1) ^ ((rem >> 9) * 0x537);
            }
            int formatBits = ((format << 10) | rem) ^ 0x5412;
            // First copy: bits 0 to 8 run down column 8 then left along row 8, skipping timing row
            // and column 6.
            for (int i = 0; i <= 5; i++)
            {
                matrix.set(8, i, (formatBits >> i) & 1);
            }
            matrix.set(8, 7, (formatBits >> 6) & 1);
            matrix.set(8, 8, (formatBits >> 7) & 1);
            matrix.set(7, 8, (formatBits >> 8) & 1);
            for (int i = 9; i < 15; i++)
            {
                matrix.set(14 - i, 8, (formatBits >> i) & 1);
            }
            // Second copy: bits 0 to 7 leftwards from the right edge on row 8, bits 8 to 14 down
            // the bottom of column 8.
            for (int i = 0; i < 8; i++)
            {
                matrix.set(size - 1 - i, 8, (formatBits >> i) & 1);
            }
            for (int i = 8; i < 15; i++)
            {
                matrix.set(8, size - 15 + i, (formatBits >> i) & 1);
            }
            matrix.set(8, size - 8, 1);

            // Version information from version 7 on, BCH(18,6) protected.
            if (version >= 7)
            {
                // Same division for the 6-bit version with 0x1F25, a 12-bit remainder.
                rem = version;
                for (int i = 0; i < 12; i++)
                {
                    rem = (rem << 1) ^ ((rem >> 11) * 0x1F25);
                }
                int versionBits = (version << 12) | rem;
                for (int i = 0; i < 18; i++)
                {
                    int bit = (versionBits >> i) & 1;
                    // Top right holds bit i at row i / 3, column size - 11 + i % 3; bottom left
                    // holds it transposed.
                    matrix.set(size - 11 + i % 3, i / 3, bit);
                    matrix.set(i / 3, size - 11 + i % 3, bit);
                }
            }

            // Data in two-module columns, zigzagging up and down from the right edge.
            int index = 0;
            for (int right = size - 1; right >= 1; right -= 2)
            {
                // Skips timing column 6; the next pairs are 5 and 4, 3 and 2, 1 and 0.
                if (right == 6)
                {
                    right = 5;
                }
                for (int vert = 0; vert < size; vert++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        int x = right - j;
                        // Direction alternates per pair: in version 1, pairs at 20, 16, 12, 8 and
                        // 3 run upward, 18, 14, 10, 5 and 1 downward.
                        int y = ((right + 1) & 2) == 0 ? size - 1 - vert : vert;
                        if (matrix.get(x, y) == -1)
                        {
                            int bit = 0;
                            // Bits go most significant first; remainder modules past the codewords
                            // start at 0 before masking.
                            if (index < codewords.Length * 8)
                            {
                                bit = (codewords[index >> 3] >> (7 - (index & 7))) & 1;
                                index++;
                            }
                            if (BitmapType.DeployIcon(mask, x, y))
                            {
                                bit ^= 1;
                            }
                            matrix.set(x, y, bit);
                        }
                    }
                }
            }
            return matrix;
        }

        /// <summary>
        /// Fills a 9 by 9 area: dark at distances 0, 1 and 3, light at 2 and at the separator ring
        /// 4, which the bounds check clips at the edges.
        /// </summary>
        private static void DrawFinder(MenuItemConverter matrix, int x, int y)
        {
            int size = matrix.SaveIcon();
            for (int dy = -4; dy <= 4; dy++)
            {
                for (int dx = -4; dx <= 4; dx++)
                {
                    int distance = Math.Max(Math.Abs(dx), Math.Abs(dy));
                    if (x + dx >= 0 && x + dx < size && y + dy >= 0 && y + dy < size)
                    {
                        matrix.set(x + dx, y + dy, distance != 2 && distance != 4 ? 1 : 0);
                    }
                }
            }
        }
    }
}
