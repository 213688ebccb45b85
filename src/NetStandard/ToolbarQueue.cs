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

            // for the odd number of digits add additional 0 at the begining
            // since the number of digits has to be even
            if (internalData.Length % 2 == 1)
            {
                internalData = new byte[data.Length + 1];
                internalData[0] = 0x30;
                Array.Copy(data, 0, internalData, 1, data.Length);
            }

            // every 2 digits is encoded as:
            // 130 + 10*first + second
            byte[] encodedData = new byte[internalData.Length / 2];
            for (int i = 0; i < encodedData.Length; i++)
            {
                if (internalData[2 * i] < 0x30 || internalData[2 * i] > 0x39)
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i).ToString());

                if (internalData[2 * i + 1] < 0x30 || internalData[2 * i + 1] > 0x39)
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i + 1).ToString());

                encodedData[i] = Convert.ToByte((internalData[2 * i] - 0x30) * 10 + (internalData[2 * i + 1] - 0x30) + 130);
            }

            return encodedData;
        }
    }
}
