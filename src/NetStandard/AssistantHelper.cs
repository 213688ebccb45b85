using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads the header and the image file directories of a TIFF file (or of the TIFF structure
    /// inside an EXIF block), one frame for each directory.
    /// </summary>
    internal class AssistantHelper
    {
        private List<SolutionManager> frames = new List<SolutionManager>();

        internal AssistantHelper()
        {
        }

        /// <summary>
        /// Gets the frames read, in file order.
        /// </summary>
        internal List<SolutionManager> BatchBuildStream
        {
            get { return frames; }
        }

        /// <summary>
        /// Reads every frame of a TIFF file with its image data.
        /// </summary>
        internal void ReduceStream(Stream stream)
        {
            ReduceStream(stream, 0L, true, true);
        }

        /// <summary>
        /// Reads the frames of the TIFF structure that starts at position. readData loads the
        /// strips or tiles of each frame now; otherwise the frames read them from the stream when
        /// the image is written. readColorMap reads the palettes.
        /// </summary>
        internal void ReduceStream(Stream stream, long position, bool readData, bool readColorMap)
        {
            stream.Seek(position, SeekOrigin.Begin);
            int b0 = stream.ReadByte();
            int b1 = stream.ReadByte();
            if ((b0 != 'I' || b1 != 'I') && (b0 != 'M' || b1 != 'M'))
            {
                throw new TiffDecodeException("Invalid TIFF header.");
            }
            DatabaseAttribute reader = new DatabaseAttribute(stream, b0 == 'M');
            if (reader.ReadUInt16() != 42)
            {
                throw new TiffDecodeException("Invalid TIFF header.");
            }

            long offset = reader.ReadUInt32();
            HashSet<long> visited = new HashSet<long>();
            // A directory offset of zero ends the chain; one seen before would loop.
            while (offset != 0 && position + offset < stream.Length && visited.Add(offset))
            {
                stream.Seek(position + offset, SeekOrigin.Begin);
                SolutionManager frame = new SolutionManager(reader, !readData);
                int count = reader.ReadUInt16();
                for (int i = 0; i < count; i++)
                {
                    ReferenceAttribute entry = new ReferenceAttribute();
                    entry.EntryTag = (BitmapScope)reader.ReadUInt16();
                    entry.FieldType = (ComponentAttribute)reader.ReadUInt16();
                    entry.ValueCount = (int)reader.ReadUInt32();
                    long valuePosition = stream.Position;
                    int size = GetTypeSize((int)entry.FieldType) * entry.ValueCount;
                    if (size > 4 || size == 0)
                    {
                        entry.ValueOrOffset = reader.ReadUInt32();
                        if (entry.FieldType == ComponentAttribute.windowDisposed)
                        {
                            // A rational is numerator over denominator.
                            stream.Seek(position + entry.ValueOrOffset, SeekOrigin.Begin);
                            uint numerator = reader.ReadUInt32();
                            uint denominator = reader.ReadUInt32();
                            entry.RationalValue = denominator == 0 ? 0 : (double)numerator / denominator;
                        }
                    }
                    else if (entry.ValueCount > 1)
                    {
                        // Several values held in the entry itself are read from where they are.
                        entry.ValueOrOffset = (uint)valuePosition;
                    }
                    else if (entry.FieldType == ComponentAttribute.dataMap)
                    {
                        entry.ValueOrOffset = reader.ReadUInt16();
                    }
                    else if (entry.FieldType == ComponentAttribute.addressPosition)
                    {
                        entry.ValueOrOffset = reader.ReadUInt32();
                    }
                    else
                    {
                        entry.ValueOrOffset = (uint)reader.ReadNextByte();
                    }
                    frame.DirectoryEntries[entry.EntryTag] = entry;
                    stream.Seek(valuePosition + 4, SeekOrigin.Begin);
                }
                offset = reader.ReadUInt32();
                frames.Add(frame);
            }

            // Each pass runs over all frames once the whole chain is read.
            foreach (SolutionManager frame in frames)
            {
                frame.ReadBitsPerSample();
                frame.ReadExtraSamples();
                if (readData)
                {
                    frame.ReadImageData();
                }
                if (readColorMap)
                {
                    frame.ReadColorMap();
                }
            }
        }

        /// <summary>
        /// Size in bytes of one value of a TIFF field type; 0 for unknown types.
        /// </summary>
        private static int GetTypeSize(int type)
        {
            switch (type)
            {
                case 1:
                case 2:
                case 6:
                case 7:
                    return 1;
                case 3:
                case 8:
                    return 2;
                case 4:
                case 9:
                case 11:
                    return 4;
                case 5:
                case 10:
                case 12:
                    return 8;
                default:
                    return 0;
            }
        }
    }
}
