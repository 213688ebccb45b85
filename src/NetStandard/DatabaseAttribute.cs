using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads binary numbers from a stream in little-endian or big-endian byte order (TIFF, GIF and
    /// printer font metrics files).
    /// </summary>
    internal class DatabaseAttribute
    {
        private Stream stream;
        private bool bigEndian;

        internal DatabaseAttribute(Stream stream, bool bigEndian)
        {
            this.stream = stream;
            this.bigEndian = bigEndian;
        }

        /// <summary>
        /// Gets the stream that is read.
        /// </summary>
        internal Stream SourceStream
        {
            get { return stream; }
        }

        /// <summary>
        /// Gets whether numbers are read most significant byte first.
        /// </summary>
        internal bool BigEndian
        {
            get { return bigEndian; }
        }

        /// <summary>
        /// Reads one byte; -1 at the end of the stream.
        /// </summary>
        internal int ReadNextByte()
        {
            return stream.ReadByte();
        }

        /// <summary>
        /// Reads count bytes; fewer at the end of the stream.
        /// </summary>
        internal byte[] ReadByteArray(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            int n;
            while (read < count && (n = stream.Read(buffer, read, count - read)) > 0)
            {
                read += n;
            }
            if (read < count)
            {
                System.Array.Resize(ref buffer, read);
            }
            return buffer;
        }

        /// <summary>
        /// Reads an unsigned 16-bit number.
        /// </summary>
        internal ushort ReadUInt16()
        {
            int b0 = stream.ReadByte() & 0xFF;
            int b1 = stream.ReadByte() & 0xFF;
            return (ushort)(bigEndian ? (b0 << 8) | b1 : (b1 << 8) | b0);
        }

        /// <summary>
        /// Reads a signed 16-bit number.
        /// </summary>
        internal short ReadInt16()
        {
            return (short)ReadUInt16();
        }

        /// <summary>
        /// Reads an unsigned 32-bit number.
        /// </summary>
        internal uint ReadUInt32()
        {
            uint w0 = ReadUInt16();
            uint w1 = ReadUInt16();
            return bigEndian ? (w0 << 16) | w1 : (w1 << 16) | w0;
        }
    }

    /// <summary>
    /// Reads binary numbers in little-endian byte order.
    /// </summary>
    internal class BitmapManager : DatabaseAttribute
    {
        internal BitmapManager(Stream stream)
            : base(stream, false)
        {
        }
    }
}

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads binary numbers in big-endian byte order (PNG chunks).
    /// </summary>
    internal class PartitionDictionary : DatabaseAttribute
    {
        internal PartitionDictionary(System.IO.Stream stream)
            : base(stream, true)
        {
        }

        /// <summary>
        /// Reads a signed 32-bit number.
        /// </summary>
        internal int ReadInt32()
        {
            return (int)ReadUInt32();
        }
    }
}
