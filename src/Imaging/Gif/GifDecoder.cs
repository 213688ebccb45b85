/*
 * Parses a GIF stream's header and block sequence, collecting one RegistrySettings per image
 * descriptor without decoding any pixels itself. Decode first checks the signature. It then reads
 * the logical screen descriptor and the global colour table, and loops over block identifiers. The
 * loop ends at the trailer, at end of stream, or at a descriptor that fails to read. A graphic
 * control extension's transparent index is carried forward to the next image descriptor and then
 * reset, while every other extension's data sub-blocks are skipped. The collected descriptors are
 * exposed through FrameDescriptors once Decode returns.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Imaging.Gif
{
    /// <summary>
    /// The exception that is thrown when there is an error during decoding of GIF image.
    /// </summary>
    public class GifDecodeException : PdfException
    {
        public GifDecodeException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The descriptor list is created once in the constructor and Decode never clears it, so a
    /// second Decode call appends to the frames of the first.
    /// </summary>
    public class GifDecoder
    {
        /// <summary>
        /// Scratch buffer, used first for the six signature bytes and then as a dump for skipped
        /// extension sub-blocks, each at most 255 bytes because its size comes from one byte.
        /// </summary>
        private byte[] m_SignatureBuffer;
        /// <summary>
        /// Wraps the same stream that Decode reads; only the logical screen descriptor is read
        /// through it, and everything else comes directly from the stream.
        /// </summary>
        private BitmapManager m_Input;
        private int m_LogicalScreenWidth;
        private int m_LogicalScreenHeight;
        /// <summary>
        /// Null unless the logical screen descriptor's flag says a global table follows; otherwise
        /// it holds three bytes per entry, filled in Decode.
        /// </summary>
        private byte[] m_GlobalColorTable;
        /// <summary>
        /// Bits 4 to 6 of the logical screen packed byte plus one, so 1 to 8; it is passed to every
        /// frame descriptor.
        /// </summary>
        private byte m_GlobalColorTableSizeBase;
        private List<RegistrySettings> m_FrameDescriptors;

        public GifDecoder()
        {
            m_SignatureBuffer = new byte[1024];
            m_FrameDescriptors = new List<RegistrySettings>();
        }

        /// <summary>
        /// Filled by Decode; it holds only descriptors that read successfully, in stream order.
        /// </summary>
        internal List<RegistrySettings> FrameDescriptors
        {
            get { return m_FrameDescriptors; }
        }

        public void Decode(Stream input)
        {
            m_Input = new BitmapManager(input);

            // Order matters here: signature, screen descriptor and global table sit in that order
            // at the start of the stream, and the table's size is known only after the descriptor
            // has been read.
            ReadSignature(input);

            ReadLogicalScreenDescriptor(m_Input);

            if (m_GlobalColorTable != null)
            {
                // A short read of the table is rejected; for example, a 256-entry table needs all
                // 768 bytes.
                if (input.Read(m_GlobalColorTable, 0, m_GlobalColorTable.Length) != m_GlobalColorTable.Length)
                {
                    throw new GifDecodeException("Invalid Global Color Table.");
                }
            }

            // -1 means no transparent colour; a graphic control extension sets it for the next
            // image descriptor only.
            int transparentColorIndex = -1;

            bool readScreenDescriptors = true;
            while (readScreenDescriptors)
            {
                // ReadByte gives -1 at end of stream, which is handled like the trailer below; an
                // identifier not listed is ignored and the next byte is read.
                int identifier = input.ReadByte();

                switch (identifier)
                {
                    case 0x2c:
                        // Each frame gets the current transparent index and the shared global
                        // table, then reads its own descriptor from the stream.
                        var frameDescriptor = new RegistrySettings(m_GlobalColorTableSizeBase, transparentColorIndex,
                            m_GlobalColorTable);
                        if (frameDescriptor.ReadImageDescriptor(input))
                        {
                            m_FrameDescriptors.Add(frameDescriptor);
                        }
                        else
                        {
                            // A descriptor that fails to read ends the loop without being added,
                            // keeping the frames read so far.
                            readScreenDescriptors = false;
                        }

                        // Reset so that one control extension's transparency is not applied to
                        // later frames.
                        transparentColorIndex = -1;

                        break;

                    case 0x21:
                        identifier = input.ReadByte();

                        switch (identifier)
                        {
                            case 0x01:
                                // Plain text extension: any pending transparent index is dropped.
                                transparentColorIndex = -1;
                                break;

                            case 0xF9:
                                // Fields come in stream order: block size, packed flags, two delay
                                // bytes of which only the first is kept, the transparent index,
                                // and then the zero block terminator.
                                int graphicControlExtensionSize = input.ReadByte();
                                int packed = input.ReadByte();
                                int delayTime = input.ReadByte();
                                input.ReadByte();
                                transparentColorIndex = input.ReadByte();
                                // Bit 0 of the packed byte is the transparency flag; when it is
                                // clear, the index read above is discarded.
                                if ((packed & 0x01) != 0x01)
                                {
                                    transparentColorIndex = -1;
                                }

                                int terminator = input.ReadByte(); //0x00

                                break;

                            case 0xFE:
                                break;
                            case 0xFF:
                                break;
                        }

                        // The data sub-blocks of the other extensions are skipped.
                        if (identifier != 0xF9)
                        {
                            // Each sub-block starts with a length byte; a zero length, or -1 at
                            // end of stream, stops the loop.
                            for (int size = input.ReadByte(); size > 0; size = input.ReadByte())
                            {
                                input.Read(m_SignatureBuffer, 0, size);
                            }
                        }

                        break;

                    case -1:
                    case 0x3b:
                        readScreenDescriptors = false;
                        break;
                }
            }
        }

        private void ReadSignature(Stream input)
        {
            input.Read(m_SignatureBuffer, 0, 6);

            // Checks for the ASCII bytes GIF8 followed by 7, or by 9 and a.
            bool isValidSignature = ((m_SignatureBuffer[0] == 0x47) // G
                                     && (m_SignatureBuffer[1] == 0x49) // I
                                     && (m_SignatureBuffer[2] == 0x46) // F
                                     && (m_SignatureBuffer[3] == 0x38) // 8
                                     && (m_SignatureBuffer[4] == 0x37 // 7
                                         || (m_SignatureBuffer[4] == 0x39 // 9
                                             && m_SignatureBuffer[5] == 0x61))); // a

            if (!isValidSignature)
            {
                throw new GifDecodeException("Invalid GIF signature.");
            }
        }

        private void ReadLogicalScreenDescriptor(BitmapManager input)
        {
            // Width and height come first, two bytes each.
            m_LogicalScreenWidth = input.ReadUInt16();
            m_LogicalScreenHeight = input.ReadUInt16();

            byte packed = (byte) input.ReadNextByte();

            bool hasGlobalColorTable = ((packed & 0x80) == 0x80);

            // The low three bits give the table size as 2^(n+1) entries: n = 7 gives 256 entries
            // and n = 0 gives 2.
            int globalColorTableSize = 1 << ((packed & 7) + 1);
            if (hasGlobalColorTable)
            {
                // Allocated only when bit 7 is set; Decode then reads its bytes right after this
                // descriptor.
                m_GlobalColorTable = new byte[3*globalColorTableSize];
            }

            m_GlobalColorTableSizeBase = (byte) (((packed >> 4) & 0x07) + 1);

            // Background index and aspect ratio are read only to move past them.
            int backgroundColorIndex = input.ReadNextByte();
            int pixelAspectRatio = input.ReadNextByte();
        }
    }
}
