/*
 * Converts bytes into ASCII-mode codewords in a single left-to-right pass, keeping no state
 * between calls. A pair of decimal digits shares one codeword, any other byte below 128 becomes
 * value + 1, and each byte from 128 up takes two codewords.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    //
    // Encodes data in Data Matrix ASCII mode.
    //
    internal class OutlineToken : CommandType
    {
        internal OutlineToken()
        {
        }
        // Encode data using Data Matrix ASCII algorithm, digit pairs are packed in one codeword.
        internal override byte[] BatchBuildGroup(byte[] data)
        {
            // A null input gives a null result, and an empty array gives an empty one.
            if (data == null)
                return null;

            MemoryStream stream = new MemoryStream();
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < 128)
                {
                    bool increment = false;
                    if (data[i] >= 0x30 && data[i] <= 0x39)
                        if (i + 1 < data.Length)
                            if (data[i + 1] >= 0x30 && data[i + 1] <= 0x39)
                            {
                                // For example, "42" gives 130 + 42 = 172. i is advanced past the
                                // second digit so that digit is not encoded again.
                                byte b = Convert.ToByte(130 + ((data[i] - 0x30) * 10) + (data[i + 1] - 0x30));
                                stream.WriteByte(b);
                                i += 1;
                                increment = true;
                            }
                    if (!increment)
                        stream.WriteByte(Convert.ToByte(data[i] + 1));
                }
                else
                {
                    // For example, byte 200 becomes 235 followed by 200 - 128 + 1 = 73.
                    stream.WriteByte(Convert.ToByte(0xeb));
                    stream.WriteByte(Convert.ToByte(data[i] - 128 + 1));
                }
            }
            return stream.ToArray();
        }
    }
}
