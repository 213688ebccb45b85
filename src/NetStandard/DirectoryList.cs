/*
 * Parses a TIFF header and walks its chain of image file directories, turning each one into a
 * PageContext kept in a single list. BatchBuildTextFile picks a reader for the header's byte order
 * and checks the magic number. It then repeatedly reads a directory offset, seeks there and reads
 * entries through ReadDirectoryEntry, which uses the shared currentBaseOffset to resolve value
 * offsets. Once every directory is read, it runs several finishing passes over all pages in a
 * fixed order.
 */
using System.Collections.Generic;

using System.IO;

using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
    internal class DirectoryList
    {
        /// <summary>
        /// Pages are kept in the order their directories appear in the chain; the list is never
        /// cleared, so a second parse appends to the first.
        /// </summary>
        private List<PageContext> directories;

        /// <summary>
        /// Position of the TIFF header in the stream, to which every stored offset is relative; it
        /// is kept as a field so ReadDirectoryEntry can resolve value offsets.
        /// </summary>
        private long currentBaseOffset;

        internal DirectoryList()
        {
            directories = new List<PageContext>(); 
        }

        internal List<PageContext> FreeReference
        {
            get
            {
                return directories;
            }
        }

        /// <summary>
        /// Parses from the current stream position with a base offset of 0, loading data and
        /// completing entries.
        /// </summary>
        internal void BatchBuildTextFile(Stream stream)
        {
            BatchBuildTextFile(stream, 0, true, true);
        }

        /// <summary>
        /// The byte-order markers are read at the current position while offsets are added to
        /// baseOffset, so the stream must already sit at the header that begins at baseOffset.
        /// </summary>
        internal void BatchBuildTextFile(Stream stream, long baseOffset, bool loadData, bool completeEntries)
        {                                                              
            PluginContext reader = null;

            currentBaseOffset = baseOffset;

            int marker1 = stream.ReadByte();
            int marker2 = stream.ReadByte();

            // The two marker bytes select the reader for one of the two TIFF byte orders; any
            // other pair is rejected.
            if (marker1 == 0x49 && marker2 == 0x49)
            {
                reader = new LineProvider(stream);
            }
            else if (marker1 == 0x4D && marker2 == 0x4D)
            {
                reader = new ConfigFactory(stream);
            }
            else
            {
                throw new TiffDecodeException("Invalid TIFF marker, unknown byte order");
            }

            int marker = reader.DeletePage();

            if (marker != 42)
            {
                throw new TiffDecodeException(string.Format("Invalid TIFF marker, expected value 42, actual value: {0}", marker));
            }

            // Records the directory positions already visited, so a chain whose next offset loops
            // back ends instead of repeating forever.
            HashSet<long> visitedOffsets = new HashSet<long>();

            while (true)
            {
                // The first pass reads the header's first-directory offset; later passes read the
                // value that follows the last entry read from the previous directory.
                uint offset = reader.ExitForm();

                // An offset of zero ends the chain, and so does one at or past the stream end.
                if (offset <= 0)
                {
                    break;
                }

                if (baseOffset + offset >= stream.Length)
                {
                    break;
                }

                if (!visitedOffsets.Add(baseOffset + offset))
                {
                    break;
                }

               long actualPosition = stream.Seek(baseOffset + offset, SeekOrigin.Begin);

                // A negative entry count, possible because the count is read as a signed 16-bit
                // value, ends parsing without adding a page.
                short numberOfDirEntries = reader.DeletePage();

                if (numberOfDirEntries < 0)
                { 
                    break;
                }

                // The page is added before its entries are read, so a page whose entry loop stops
                // early is still kept.
                PageContext context = new PageContext(reader, false == loadData);
                directories.Add(context);

                for (; numberOfDirEntries > 0; numberOfDirEntries--)
                {
                   // A null entry (key 0) stops reading this directory's entries.
                   MenuAttribute directoryEntry = ReadDirectoryEntry(reader);

                    if (directoryEntry == null)
                    {
                        break;
                    }

                    context.ReduceReference[directoryEntry.ExitForm] = directoryEntry;
                }
            }

            // Each finishing step runs across every page before the next step starts; the
            // data-loading and entry-completing steps are optional.
            for (int n = 0; n < directories.Count; n++)
            {
                directories[n].AttachMenu();
            }

            for (int n = 0; n < directories.Count; n++)
            {
                directories[n].SelectToolbar();
            }

            if (true == loadData)
            {
                for (int n = 0; n < directories.Count; n++)
                {
                    directories[n].TestAddin();
                }
            }

            if (true == completeEntries)
            {
                for (int n = 0; n < directories.Count; n++)
                {
                    directories[n].EditOptions();
                }
            }
        }

        /// <summary>
        /// Reads one directory entry in order: key, type, count and value field; a key of 0 returns
        /// null without reading further.
        /// </summary>
        private MenuAttribute ReadDirectoryEntry(PluginContext reader)
        {
            ushort entryKey = reader.ViewForm();

            if (entryKey <= 0)
            {
                return null;
            }

            BookmarkLayout entryType = (BookmarkLayout)reader.DeletePage();

            int entryType2 = reader.SplitControl();

            uint valueOffset = 0;

            // For this type with a count of 1, the value is read with the same call used for the
            // key, and the padding read consumes the rest of the field; otherwise the whole field
            // is read as 32 bits.
            if (entryType == BookmarkLayout.previousManager)
            {
                if (entryType2 == 1)
                {
                    valueOffset = reader.ViewForm();
                    short padding = reader.DeletePage();
                }
                else
                {
                    valueOffset = reader.ExitForm();
                }
            }
            else
            {
                valueOffset = reader.ExitForm();
            }

            MenuAttribute newEntry = new MenuAttribute();

            newEntry.ExitForm = (MenuItemOptions)entryKey;
            newEntry.EditEditor = entryType;
            newEntry.HidePane = valueOffset;
            newEntry.ConnectDirectory = entryType2;

            // For this type the value is an offset to two 32-bit numbers. The reader seeks there,
            // reads them and restores its position so the next entry is read from the right place.
            // Their ratio is stored (for example, 300 and 4 give 75.0), and a zero count leaves
            // SortOutline unset.
            if (entryType == BookmarkLayout.namesInstance)
            {
                long currentPosition = reader.HidePane.Position;
                long actualPosition = reader.HidePane.Seek(currentBaseOffset + valueOffset, SeekOrigin.Begin);

                uint length = reader.ExitForm();
                uint count = reader.ExitForm();

                reader.HidePane.Position = currentPosition;

                if (count != 0)
                {
                    newEntry.SortOutline = (double)length / count;
                }
            }

            return newEntry;
        }
    }
}
