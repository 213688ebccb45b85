/*
 * Turns raw bytes into Data Matrix codewords under one of three schemes, chosen by subclass. The
 * base Encode returns null, and each override returns null for null input. ASCII packs digit pairs
 * and escapes high bytes, Base256 adds a latch and a length and scrambles every byte after the
 * first, and Numeric accepts only digits.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class DataMatrixAsciiEncoder : DataMatrixEncoder
    {
        internal DataMatrixAsciiEncoder()
        {
        }

        internal override byte[] Encode(byte[] data)
        {
            if (data == null)
                return null;

            MemoryStream output = new MemoryStream();

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < 128)
                {
                    bool packed = false;
                    // Two adjacent ASCII digits become one codeword, 130 plus their value, so "42"
                    // gives 172; any other byte below 128 becomes value + 1, so 'A' (65) gives 66.
                    if (data[i] >= 48 && data[i] <= 57 && i + 1 < data.Length &&
                        data[i + 1] >= 48 && data[i + 1] <= 57)
                    {
                        byte wide = (byte)((130 + (data[i] - 48) * 10) + (data[i + 1] - 48));
                        output.WriteByte(wide);
                        i++;
                        packed = true;
                    }

                    if (!packed)
                        output.WriteByte((byte)(data[i] + 1));
                }
                else
                {
                    // Bytes of 128 and above take two codewords, 235 and then value - 127, so 200
                    // gives 235, 73.
                    output.WriteByte(235);
                    output.WriteByte((byte)(data[i] - 128 + 1));
                }
            }
            return output.ToArray();
        }
    }

    internal class DataMatrixBase256Encoder : DataMatrixEncoder
    {
        internal DataMatrixBase256Encoder()
        {
        }

        byte Randomize255(int value, int position)
        {
            // Adds a position-dependent value in 1..255 and wraps past 255: for position 1, 149 *
            // 2 % 255 + 1 = 44, so value 5 becomes 49 and value 250 becomes 294 - 256 = 38.
            int random_num = (149 * (position + 1) % 255) + 1;
            int tmp = value + random_num;
            return (byte)(tmp <= 255 ? tmp : tmp - 256);
        }

        internal override byte[] Encode(byte[] data)
        {
            if (data == null)
                return null;

            int countLengthBytes = 1;

            // Lengths up to 249 fit in one byte; longer ones use two, (length / 250) + 249 and
            // length % 250, so a length of 300 gives 250, 50.
            if (data.Length > 249) 
                countLengthBytes++;

            byte[] result = new byte[1 + countLengthBytes + data.Length];

            result[0] = 231;

            if (data.Length <= 249)
            {
                result[1] = (byte)data.Length;
            }
            else
            {
                result[1] = (byte)((data.Length / 250) + 249);
                result[2] = (byte)(data.Length % 250);
            }

            Array.Copy(data, 0, result, 1 + countLengthBytes, data.Length);

            // Index 0, the 231 latch, is left as it is; the length bytes and the data are
            // randomized with their array index as the position.
            for (int i = 1; i < result.Length; i++)
                result[i] = Randomize255(result[i], i);

            return result;
        }
    }

    internal class DataMatrixEncoder
    {
        public DataMatrixEncoder()
        {
        }

        internal virtual byte[] Encode(byte[] data)
        {
            return null;
        }
    }

    internal class DataMatrixNumericEncoder : DataMatrixEncoder
    {
        internal DataMatrixNumericEncoder()
        {
        }

        internal override byte[] Encode(byte[] data)
        {
            if (data == null)
                return null;

            byte[] input = data;

            // Odd-length input gets a leading '0' so the digits pair up, and "123" becomes "0123";
            // positions in the exception messages index this padded copy.
            if (input.Length % 2 == 1)
            {
                input = new byte[data.Length + 1];
                input[0] = 48; //'0' - pad character
                Array.Copy(data, 0, input, 1, data.Length);
            }

            byte[] result = new byte[input.Length / 2];

            for (int i = 0; i < result.Length; i++)
            {
                if (input[2 * i] < 48 || input[2 * i] > 57)
                {
                    throw new Graphics.PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i).ToString());
                }
                if (input[2 * i + 1] < 48 || input[2 * i + 1] > 57)
                {
                    throw new Graphics.PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i + 1).ToString());
                }
                // Each pair maps to 130 plus its two-digit value, so "07" gives 137.
                result[i] = (byte)(((input[2 * i] - 48) * 10) + ((input[2 * i + 1] - 48)) + 130);
            }
            return result; 
        }
    }
}
