/*
 * Reads the table directory of a TrueType-style font file, optionally picking one font out of a
 * collection, then hands off to ReadTables from OpenTypeFontParser. ChangeToolbox selects the font
 * in a collection and must be set before ReadTableDirectory runs.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class TreeNodeTree : OpenTypeFontParser
    {
        /// <summary>
        /// Zero by default, meaning the first font; it is checked only when the stream begins with
        /// a collection header.
        /// </summary>
        private int fontIndex;

        internal TreeNodeTree(Stream currentUrl)
        {
            fontFileStream = currentUrl;
        }

        internal int ChangeToolbox { get => fontIndex; set => fontIndex = value; }

        override protected void ReadTableDirectory()
        {
            bool flag = true;
            if (fontFileStream != null)
            {
                binaryReader = new BinaryReader(fontFileStream);
                uint tag = 1953658213u;
                uint tag2 = 1330926671u;
                uint num = 1953784678u;
                uint num2 = ReadU32(binaryReader);
                // A first value equal to num marks a collection. After a version and a font count
                // comes one offset per font; the reader seeks to the chosen font's offset and
                // reads that font's version there instead.
                if (num2 == num)
                {
                    uint num3 = ReadU32(binaryReader);
                    uint tag3 = ReadU32(binaryReader);
                    if (fontIndex < 0 || fontIndex >= tag3)
                    {
                        throw new System.ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
                    }
                    uint[] array = new uint[tag3];
                    for (int i = 0; i < tag3; i++)
                    {
                        array[i] = ReadU32(binaryReader);
                    }
                    long num4 = binaryReader.BaseStream.Seek(array[fontIndex], SeekOrigin.Begin);
                    num2 = ReadU32(binaryReader);
                }

                offsetTable = new Graphics.Fonts.TrueType.OffsetTable();
                // The version is read as a 16.16 fixed value, so 0x00010000 becomes 1.0. That
                // value or either tag value is accepted; anything else leaves the directory unread
                // and skips ReadTables.
                offsetTable.SfntVersion = (float)num2 / 65536f;
                if (offsetTable.SfntVersion == 1.0 || num2 == tag || num2 == tag2)
                {

                    offsetTable.NumTables = ReadU16(binaryReader);
                    offsetTable.SearchRange = ReadU16(binaryReader);
                    offsetTable.EntryRange = ReadU16(binaryReader);
                    offsetTable.RangeShift = ReadU16(binaryReader);
                    tableDirectory = new System.Collections.Generic.Dictionary<string, Graphics.Fonts.TrueType.DirectoryEntry>();
                    for (int j = 0; j < offsetTable.NumTables; j++)
                    {
                        Graphics.Fonts.TrueType.DirectoryEntry directoryEntry = new Graphics.Fonts.TrueType.DirectoryEntry();
                        directoryEntry.Tag = ReadU32(binaryReader);
                        directoryEntry.CheckSum = ReadU32(binaryReader);
                        directoryEntry.Offset = ReadU32(binaryReader);
                        directoryEntry.Length = ReadU32(binaryReader);
                        // Entries are keyed by tag name, so a repeated tag keeps the last entry
                        // read.
                        TableDirectory[directoryEntry.TagName] = directoryEntry;
                    }
                }
                else
                {
                    flag = false;
                }
            }

            if (flag)
            {
                ReadTables();
                // The reader is cleared after ReadTables, so all table reading has to happen
                // inside that call.
                binaryReader = null;
            }

        }

        /// <summary>
        /// Returns null for an absent tag instead of throwing.
        /// </summary>
        override protected Graphics.Fonts.TrueType.DirectoryEntry GetTableEntry(string currentUrl)
        {
            Graphics.Fonts.TrueType.DirectoryEntry directoryEntry = null;
            if (TableDirectory.ContainsKey(currentUrl))
            {
                directoryEntry = TableDirectory[currentUrl];
            }

            return directoryEntry;
        }


    }
}
