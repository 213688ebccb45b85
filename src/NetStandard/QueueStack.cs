/*
 * Turns an image's compressed fax strips into one stream of decoded rows. The constructor stores
 * the compression kind, column count, total rows, rows per strip, strip list and fill order, and
 * derives the bytes per row. OrderToolbox feeds each strip, bit-reversed when needed, through a
 * StreamSet built from one shared parameter dictionary, and appends everything to a single output.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal partial class QueueStack
    {
        private int currentUrl;
        private int dataMap;
        private int addressPosition;
        private List<byte[]> windowDisposed;
        private int namesInstance;
        private int lastCaption;
        private byte[] firstTimer;
        private bool reasonCollection;
        private const int currentColor = 1;
        private const byte previousMessage = 0;
        private const byte optionsList = 1;
        private const byte pathID = 2;
        private const byte syncObjectID = 3;
        private const byte nextUserData = 4;
        private const byte addressToken = 5;
        private const byte timer = 6;
        private const byte currentAddress = 7;
        private const byte previousValues = 8;
        private const byte firstSession = 9;
        private const byte nextGenerator = 10;
        private const byte optionsHandle = 11;
        private const byte syncObjectCount = 12;
        private int rootGenerator;
        private int rootWindow;
        private int userDataCollection;
        private int[] versionInitialized;
        private int filterEnabled;
        private int versionLength;
        private int cancelCollection;
        private int generatorCount;
        private int optionsCache;
        private int rootUserData;
        private int currentFilter;
        private byte[] manager;
        private int nameToken;
        private EditorDesigner dataDisposed;
        private int fontSet;
        private int outputToken;
        private byte[] propStoreHeader;

        /// <summary>
        /// The parameter names are shifted from the fields: the first argument is the compression
        /// kind, the second the column count, and so on down to the fill order.
        /// </summary>
        internal QueueStack(EditorDesigner currentUrl, int dataMap, int addressPosition,
                            int windowDisposed, List<byte[]> namesInstance, int lastCaption)
        {
            dataDisposed = currentUrl;
            this.currentUrl = dataMap;
            this.dataMap = addressPosition;
            this.addressPosition = windowDisposed;
            this.windowDisposed = namesInstance;
            this.namesInstance = lastCaption;
            reasonCollection = false;
            // Rounds the column count up to whole bytes, so 1700 columns give (1700 + 7) / 8 = 213
            // bytes per row.
            this.lastCaption = (dataMap + 7) / 8;
        }

        /// <summary>
        /// Decodes the fax strips (Group 4, or Modified Huffman with byte-aligned rows) into rows
        /// of lastCaption bytes, 1 bits for black runs.
        /// </summary>
        internal PdfBlockStream OrderToolbox()
        {
            PdfCosDictionary parameters = new PdfCosDictionary();
            parameters[PdfNames.Columns] = new PdfCosNumber(currentUrl);
            // K is -1 (two-dimensional coding) only for the EditorDesigner.windowDisposed kind,
            // and 0 for every other kind.
            parameters[PdfNames.K] = new PdfCosNumber(dataDisposed == EditorDesigner.windowDisposed ? -1 : 0);
            parameters[PdfNames.BlackIs1] = new PdfCosBoolean(true);
            if (dataDisposed == EditorDesigner.dataMap)
            {
                parameters[PdfNames.EncodedByteAlign] = new PdfCosBoolean(true);
            }

            PdfBlockStream output = new PdfBlockStream();
            int rowsLeft = this.dataMap;
            // Stops at the first of two limits: the strips run out or every row is covered, so any
            // extra strips are ignored.
            for (int i = 0; i < windowDisposed.Count && rowsLeft > 0; i++)
            {
                // With 100 rows and 64 rows per strip, the first strip gets 64 and the second gets
                // 36. A zero or negative count means one strip holds all rows.
                int rows = addressPosition > 0 ? System.Math.Min(addressPosition, rowsLeft) : rowsLeft;
                parameters[PdfNames.Rows] = new PdfCosNumber(rows);
                byte[] strip = windowDisposed[i];
                // Fill order 2 stores the first pixel in the lowest bit of each byte.
                if (namesInstance == 2)
                {
                    // Reversing a copy keeps the stored strip unchanged, so a second call does not
                    // flip it back.
                    strip = (byte[])strip.Clone();
                    for (int j = 0; j < strip.Length; j++)
                    {
                        int b = strip[j];
                        // Swaps the nibbles, then the bit pairs, then the single bits, so 0x01
                        // becomes 0x10, then 0x40, then 0x80.
                        b = ((b & 0xF0) >> 4) | ((b & 0x0F) << 4);
                        b = ((b & 0xCC) >> 2) | ((b & 0x33) << 2);
                        strip[j] = (byte)(((b & 0xAA) >> 1) | ((b & 0x55) << 1));
                    }
                }
                new StreamSet(parameters).SortBuilder(new MemoryStream(strip), output);
                rowsLeft -= rows;
            }
            // Rewinds the output so the caller reads from the first decoded row.
            output.Position = 0;
            return output;
        }
    }
}
