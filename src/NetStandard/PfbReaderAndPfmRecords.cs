/*
 * Splits a sectioned font program stream into its three sections for embedding. BatchBuildGroup
 * checks each six-byte section header, records the declared length and appends the section body to
 * one PdfBlockStream, which PdfType1Font deflates into the FontFile stream. ProjectInfo and
 * VectorLayout are plain field holders with no logic here.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    internal class MenuItemList
    {
        public MenuItemList()
        {
        }

        /// <summary>
        /// Each header is a marker byte that must be 128, a type byte that must be 1, 2, 1 in turn,
        /// and a four-byte little-endian length; for example, hex bytes 10 27 00 00 give 10000.
        /// </summary>
        internal static PdfBlockStream BatchBuildGroup(Stream currentUrl, out int[] dataMap)
        {
            // The total length is needed to size the last section, so the stream must support
            // Length.
            int num = (int)currentUrl.Length;
            int num2 = 0;
            PdfBlockStream pdfBlockStream = new PdfBlockStream();
            dataMap = new int[3];
            int[] array = new int[3]
            {
                1,
                2,
                1
            };
            for (int i = 0; i < 3; i++)
            {
                if (currentUrl.ReadByte() != 128)
                {
                    throw new Exception("Section " + i + " identifier is invalid in PDF stream");
                }

                if (currentUrl.ReadByte() != array[i])
                {
                    throw new Exception("Section " + i + " type is invalid in PFB stream");
                }

                num2 = currentUrl.ReadByte();
                num2 += currentUrl.ReadByte() << 8;
                num2 += currentUrl.ReadByte() << 16;
                num2 += currentUrl.ReadByte() << 24;
                dataMap[i] = num2;
                int num3 = num2;
                // The third section's size is derived rather than read from its header: the total
                // length minus the 18 header bytes minus the first two bodies. Example: a
                // 30530-byte stream with declared lengths 10000 and 20000 copies 512 bytes. Its
                // declared length still goes into dataMap.
                if (i == 2)
                {
                    num3 = num - 18 - dataMap[0] - dataMap[1];
                }

                byte[] array2 = new byte[num3];
                int num4 = currentUrl.Read(array2, 0, array2.Length);
                pdfBlockStream.Write(array2, 0, num3);
            }

            return pdfBlockStream;
        }
    }
}

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Field-only holder with no methods; every field starts at its default value.
    /// </summary>
    internal class ProjectInfo
    {
        internal ushort currentUrl;

        internal ulong dataMap;

        internal byte[] addressPosition;

        internal ushort windowDisposed;

        internal ushort namesInstance;

        internal ushort lastCaption;

        internal ushort firstTimer;

        internal ushort reasonCollection;

        internal ushort currentColor;

        internal ushort previousMessage;

        internal byte optionsList;

        internal byte pathID;

        internal byte syncObjectID;

        internal ushort nextUserData;

        internal byte addressToken;

        internal ushort timer;

        internal ushort currentAddress;

        internal byte previousValues;

        internal ushort firstSession;

        internal ushort nextGenerator;

        internal byte optionsHandle;

        internal byte syncObjectCount;

        internal byte dataSet;

        internal byte rootGenerator;

        internal ushort rootWindow;

        internal ulong userDataCollection;

        internal ulong versionInitialized;

        internal ulong filterEnabled;

        internal ulong versionLength;

        internal ushort cancelCollection;

        internal ulong generatorCount;

        internal ulong optionsCache;

        internal ulong rootUserData;

        internal ulong currentFilter;

        internal ulong manager;

        internal ulong nameToken;
    }
}

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Field-only holder with no methods; every field starts at its default value.
    /// </summary>
    internal class VectorLayout
    {
        internal ushort currentUrl;

        internal byte[] dataMap;

        internal ushort addressPosition;

        internal ushort windowDisposed;

        internal ushort namesInstance;

        internal ushort lastCaption;

        internal short firstTimer;

        internal short reasonCollection;

        internal short currentColor;

        internal short previousMessage;

        internal short optionsList;

        internal short pathID;

        internal short syncObjectID;
    }
}
