using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads the size and the number of components of a JPEG 2000 image from its header, either
    /// a JP2 file (image header box, less the opacity channels of the channel definition box) or a
    /// bare codestream (SIZ marker segment).
    /// </summary>
    internal class GroupService
    {
        internal GroupService()
        {
        }

        internal void ReadImageSize(Stream stream, out int width, out int height, out int components)
        {
            DatabaseAttribute reader = new DatabaseAttribute(stream, true);
            width = height = components = 0;
            if (reader.ReadUInt16() == 0xFF4F)
            {
                // SOC is followed by SIZ: Lsiz, Rsiz, Xsiz, Ysiz, XOsiz, YOsiz, four tile fields
                // and Csiz.
                if (reader.ReadUInt16() != 0xFF51)
                {
                    throw new InvalidDataException("Missing SIZ marker in JPEG 2000 codestream.");
                }
                reader.ReadByteArray(4);
                uint xsiz = reader.ReadUInt32();
                uint ysiz = reader.ReadUInt32();
                width = (int)(xsiz - reader.ReadUInt32());
                height = (int)(ysiz - reader.ReadUInt32());
                reader.ReadByteArray(16);
                components = reader.ReadUInt16();
                return;
            }

            // JP2: a sequence of boxes (length, type); the header superbox holds the image header.
            stream.Seek(-2, SeekOrigin.Current);
            long end = stream.Length;
            while (stream.Position + 8 <= end)
            {
                long start = stream.Position;
                long length = reader.ReadUInt32();
                uint type = reader.ReadUInt32();
                if (length == 1)
                {
                    length = ((long)reader.ReadUInt32() << 32) | reader.ReadUInt32();
                }
                else if (length == 0)
                {
                    length = end - start;
                }
                if (type == 0x6A703268)
                {
                    // 'jp2h': its boxes are read in turn.
                    end = start + length;
                    continue;
                }
                if (type == 0x69686472)
                {
                    // 'ihdr': height, width, number of components.
                    height = (int)reader.ReadUInt32();
                    width = (int)reader.ReadUInt32();
                    components = reader.ReadUInt16();
                }
                else if (type == 0x63646566)
                {
                    // 'cdef': channels of opacity (type 1, or 2 premultiplied) are no colour
                    // components.
                    for (int n = reader.ReadUInt16(); n > 0; n--)
                    {
                        reader.ReadByteArray(2);
                        int kind = reader.ReadUInt16();
                        reader.ReadByteArray(2);
                        if (kind == 1 || kind == 2)
                        {
                            components--;
                        }
                    }
                }
                if (length < 8)
                {
                    break;
                }
                stream.Seek(start + length, SeekOrigin.Begin);
            }
            if (components > 0)
            {
                return;
            }
            throw new InvalidDataException("Missing image header in JPEG 2000 file.");
        }
    }
}
