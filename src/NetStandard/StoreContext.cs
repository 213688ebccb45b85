/*
 * Wraps bytes in a Base 256 codeword run: a 231 latch, a one- or two-byte length, then the raw
 * data. Every byte after the latch is then scrambled with a pseudo-random offset based on its
 * position.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    //
    // Encodes data in Data Matrix Base 256 mode.
    //
    internal class StoreContext : CommandType
    {
        internal StoreContext()
        {
        }

        private byte Randomize255(int value, int position)
        {
            // The offset depends on the 1-based codeword position. For example, index 1 gives (149
            // * 2) % 255 + 1 = 44, so a value of 5 becomes 49. Sums above 255 wrap by subtracting
            // 256.
            int pseudoRnd = ((149 * (position + 1)) % 255) + 1;
            int tmpVal = value + pseudoRnd;
            if (tmpVal <= 255)
                return Convert.ToByte(tmpVal);
            else
                return Convert.ToByte(tmpVal - 256);
        }

        internal override byte[] BatchBuildGroup(byte[] data)
        {
            if (data == null)
                return null;
            int dataSizeLength = 1;
            if (data.Length > 249)
                dataSizeLength += 1;
            byte[] dataMatrix = new byte[1 + dataSizeLength + data.Length];
            dataMatrix[0] = 231;
            if (data.Length <= 249)
                dataMatrix[1] = Convert.ToByte(data.Length);
            else
            {
                // Lengths over 249 take two bytes. For example, 600 gives 600 / 250 + 249 = 251,
                // then 600 % 250 = 100.
                dataMatrix[1] = (byte)((data.Length / 250) + 249);
                dataMatrix[2] = Convert.ToByte(data.Length % 250);
            }
            Array.Copy(data, 0, dataMatrix, 1 + dataSizeLength, data.Length);
            for (int i = 1; i < dataMatrix.Length; i++)
            {
                dataMatrix[i] = Randomize255(dataMatrix[i], i);
            }


            return dataMatrix;
        }
    }
}
