using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class TreeNodeTree : PaneLoader
    {
        private int fontIndex;

        internal TreeNodeTree(Stream currentUrl)
        {
            dataMap = currentUrl;
        }

        internal int ChangeToolbox { get => fontIndex; set => fontIndex = value; }

        override protected void SplitLine()
        {
            bool flag = true;
            if (dataMap != null)
            {
                addressPosition = new BinaryReader(dataMap);
                uint tag = 1953658213u;
                uint tag2 = 1330926671u;
                uint num = 1953784678u;
                uint num2 = CleanBookmark(addressPosition);
                if (num2 == num)
                {
                    uint num3 = CleanBookmark(addressPosition);
                    uint tag3 = CleanBookmark(addressPosition);
                    if (fontIndex < 0 || fontIndex >= tag3)
                    {
                        throw new System.ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
                    }
                    uint[] array = new uint[tag3];
                    for (int i = 0; i < tag3; i++)
                    {
                        array[i] = CleanBookmark(addressPosition);
                    }
                    long num4 = addressPosition.BaseStream.Seek(array[fontIndex], SeekOrigin.Begin);
                    num2 = CleanBookmark(addressPosition);
                }

                lastCaption = new Graphics.Fonts.TrueType.OffsetTable();
                lastCaption.SfntVersion = (float)num2 / 65536f;
                if (lastCaption.SfntVersion == 1.0 || num2 == tag || num2 == tag2)
                {

                    lastCaption.NumTables = AllocateToolbar(addressPosition);
                    lastCaption.SearchRange = AllocateToolbar(addressPosition);
                    lastCaption.EntryRange = AllocateToolbar(addressPosition);
                    lastCaption.RangeShift = AllocateToolbar(addressPosition);
                    currentColor = new System.Collections.Generic.Dictionary<string, Graphics.Fonts.TrueType.DirectoryEntry>();
                    for (int j = 0; j < lastCaption.NumTables; j++)
                    {
                        Graphics.Fonts.TrueType.DirectoryEntry directoryEntry = new Graphics.Fonts.TrueType.DirectoryEntry();
                        directoryEntry.Tag = CleanBookmark(addressPosition);
                        directoryEntry.CheckSum = CleanBookmark(addressPosition);
                        directoryEntry.Offset = CleanBookmark(addressPosition);
                        directoryEntry.Length = CleanBookmark(addressPosition);
                        HideGroup[directoryEntry.TagName] = directoryEntry;
                    }
                }
                else
                {
                    flag = false;
                }
            }

            if (flag)
            {
                ReducePciture();
                addressPosition = null;
            }

        }

        override protected Graphics.Fonts.TrueType.DirectoryEntry FormatNode(string currentUrl)
        {
            Graphics.Fonts.TrueType.DirectoryEntry directoryEntry = null;
            if (HideGroup.ContainsKey(currentUrl))
            {
                directoryEntry = HideGroup[currentUrl];
            }

            return directoryEntry;
        }


    }
}
