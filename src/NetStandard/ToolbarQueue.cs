/*
 * Encodes a string of decimal digits as ASCII-mode codewords, rejecting anything else. The first
 * loop packs each digit pair into one codeword, and an odd last digit is encoded alone. The first
 * non-digit found stops the encoding with a PdfBarcodeException that names its zero-based
 * position.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    //
    // Encodes data in BarcodeNumericDigitsOnly mode.
    //
    internal class ToolbarQueue : CommandType
    {
        internal ToolbarQueue()
        {
        }

        internal override byte[] BatchBuildGroup(byte[] data)
        {
            if (data == null)
                return null;

            byte[] internalData = data;

            // every 2 digits is encoded as:
            // 130 + 10*first + second
            // an odd last digit is encoded alone as an ASCII codeword: digit + 1
            byte[] encodedData = new byte[(internalData.Length + 1) / 2];
            // For example, "12345" gives 142 and 164 from the pairs, and then '5' (53) becomes 54
            // as the third codeword. An empty input yields an empty array.
            for (int i = 0; i < internalData.Length / 2; i++)
            {
                if (internalData[2 * i] < 0x30 || internalData[2 * i] > 0x39)
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i).ToString());

                if (internalData[2 * i + 1] < 0x30 || internalData[2 * i + 1] > 0x39)
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i + 1).ToString());

                encodedData[i] = Convert.ToByte((internalData[2 * i] - 0x30) * 10 + (internalData[2 * i + 1] - 0x30) + 130);
            }

            if (internalData.Length % 2 == 1)
            {
                int last = internalData.Length - 1;
                if (internalData[last] < 0x30 || internalData[last] > 0x39)
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + last.ToString());

                // The odd digit uses the ASCII rule, byte value + 1.
                encodedData[encodedData.Length - 1] = (byte)(internalData[last] + 1);
            }

            return encodedData;
        }
    }
}
