using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class TreeNodeTree : OpenTypeFontParser
    {
        private int fontIndex;

        internal TreeNodeTree(Stream currentUrl)
        {
            previousManager = currentUrl;
        }

        internal int ChangeToolbox { get => fontIndex; set => fontIndex = value; }

        override protected void OpenPath()
        {
            bool flag = true;
            if (previousManager != null)
            {
                activeNode = new BinaryReader(previousManager);
                uint tag = 1953658213u;
                uint tag2 = 1330926671u;
                uint num = 1953784678u;
                uint num2 = DeleteFile(activeNode);
                if (num2 == num)
                {
                    uint num3 = DeleteFile(activeNode);
                    uint tag3 = DeleteFile(activeNode);
                    if (fontIndex < 0 || fontIndex >= tag3)
                    {
                        throw new System.ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
                    }
                    uint[] array = new uint[tag3];
                    for (int i = 0; i < tag3; i++)
                    {
                        array[i] = DeleteFile(activeNode);
                    }
                    long num4 = activeNode.BaseStream.Seek(array[fontIndex], SeekOrigin.Begin);
                    num2 = DeleteFile(activeNode);
                }

                containerMap = new Graphics.Fonts.TrueType.OffsetTable();
                containerMap.SfntVersion = (float)num2 / 65536f;
                if (containerMap.SfntVersion == 1.0 || num2 == tag || num2 == tag2)
                {

                    containerMap.NumTables = BuildProcess(activeNode);
                    containerMap.SearchRange = BuildProcess(activeNode);
                    containerMap.EntryRange = BuildProcess(activeNode);
                    containerMap.RangeShift = BuildProcess(activeNode);
                    nodeCount = new System.Collections.Generic.Dictionary<string, Graphics.Fonts.TrueType.DirectoryEntry>();
                    for (int j = 0; j < containerMap.NumTables; j++)
                    {
                        Graphics.Fonts.TrueType.DirectoryEntry directoryEntry = new Graphics.Fonts.TrueType.DirectoryEntry();
                        directoryEntry.Tag = DeleteFile(activeNode);
                        directoryEntry.CheckSum = DeleteFile(activeNode);
                        directoryEntry.Offset = DeleteFile(activeNode);
                        directoryEntry.Length = DeleteFile(activeNode);
                        ClearBitmap[directoryEntry.TagName] = directoryEntry;
                    }
                }
                else
                {
                    flag = false;
                }
            }

            if (flag)
            {
                SplitWindow();
                activeNode = null;
            }

        }

        override protected Graphics.Fonts.TrueType.DirectoryEntry UnregisterProcess(string currentUrl)
        {
            Graphics.Fonts.TrueType.DirectoryEntry directoryEntry = null;
            if (ClearBitmap.ContainsKey(currentUrl))
            {
                directoryEntry = ClearBitmap[currentUrl];
            }

            return directoryEntry;
        }


    }
}
