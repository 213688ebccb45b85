/*
 * Static readers for big-endian integers and fixed-point numbers from a stream. The multi-byte
 * reads use a buffer the caller supplies, which ReadInt needs to hold at least 4 bytes.
 */
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.CodeDom.Compiler;

namespace Mivoza.Pdf.Services
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfNumberReader
    {

        public static int ReadByte(Stream stream)
        {
            return stream.ReadByte();
        }

        /// <summary>
        /// The top two bits are a signed integer and the low 14 bits a fraction of 16384. 0x7000
        /// gives 1 + 0.75 = 1.75. 0xC000 gives integer bits 3, sign-extended to -1, so the result
        /// is -1.0.
        /// </summary>
        public static double ReadF2Dot14(Stream stream, byte[] buffer)
        {
            var rawValue = ReadUShort(stream, buffer);

            var intPart = (ushort)(rawValue >> 14);

            if (2 == (intPart & 2))
                intPart = (ushort)(intPart | 0xFFFE);

            var floatPart = (rawValue & 0x3FFF) / (float)(1 << 14);

            return (short)intPart + floatPart;
        }

        public static uint ReadUInt(Stream stream, byte[] buffer)
        {
            return (uint)ReadInt(stream, buffer);
        }

        /// <summary>
        /// Bytes are combined most significant first, so 00 01 80 00 gives 98304, which ReadFixed
        /// turns into 1.5.
        /// </summary>
        public static int ReadInt(Stream stream, byte[] buffer)
        {
            var result = stream.Read(buffer, 0, 4);
            int retVal =
                (buffer[0] << 24) +
                (buffer[1] << 16) +
                (buffer[2] << 8) +
                buffer[3];

            return retVal;
        }

        public static uint ReadUInt24(Stream stream, byte[] buffer)
        {
            stream.Read(buffer, 0, 3);
            uint retVal =
                ((uint)buffer[0] << 16) +
                ((uint)buffer[1] << 8) +
                buffer[2];

            return retVal;
        }

        /// <summary>
        /// 16.16 fixed point, read through a signed value, so negative values keep their sign.
        /// </summary>
        public static double ReadFixed(Stream stream, byte[] buffer)
        {
            return ReadInt(stream, buffer) / 65536f;
        }

        /// <summary>
        /// Bytes 0x12 then 0x34 give 0x1234.
        /// </summary>
        public static ushort ReadUShort(Stream stream, byte[] buffer)
        {
            int result = stream.Read(buffer, 0, 2);
            return (ushort)((buffer[0] << 8) + buffer[1]);
        }

        /// <summary>
        /// Reinterprets the unsigned value, so 0xFFFF becomes -1.
        /// </summary>
        public static short ReadShort(Stream stream, byte[] buffer)
        {
            return (short)ReadUShort(stream, buffer);
        }

    }
}
