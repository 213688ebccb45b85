/*
 * Implements a composite font whose families come from the ImageDesigner tables, four styles per
 * family. It either builds a /Type0 dictionary with one /CIDFontType2 descendant from those tables
 * or takes an existing dictionary. In both cases it reads metrics back from the first descendant's
 * font descriptor, and this happens only in the constructors, after the dictionary is in place.
 * Character widths are fixed: 500 below code 256 and 1000 otherwise. Text is written as big-endian
 * hexadecimal UTF-16 code units, and its own line fitting can break a line at any character
 * instead of between words.
 */
using System;
using System.Text;
using System.Globalization;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;


namespace Mivoza.Pdf.NetStandard
{
    internal class DialogService : Mivoza.Pdf.Graphics.PdfFont
    {
        /// <summary>
        /// Face index into ImageDesigner.currentUrl; divided by 4 it gives the row for every other
        /// table. The dictionary constructor leaves it at its default value.
        /// </summary>
        private PathOptions fontFace;

        internal DialogService(PdfStandardFontFace fontFace, double size)
        {
            // Maps a standard face value onto a face index by subtracting 100, so 105 becomes 5,
            // the second style of group 1.
            this.fontFace = (PathOptions)((int)fontFace - 100);
            this.Size = size;
            // The dictionary must be set before LoadCidFontMetrics, which reads the descriptor
            // from it.
            this.FontCosDictionary = this.CreateCidFontDictionary();
            this.LoadCidFontMetrics();
        }

        internal DialogService(PathOptions fontFace, double size)
        {
            this.fontFace = fontFace;
            this.Size = size;
            this.FontCosDictionary = this.CreateCidFontDictionary();
            this.LoadCidFontMetrics();
        }

        /// <summary>
        /// Takes an existing Type0 dictionary, which must hold /DescendantFonts whose first element
        /// is a dictionary with a /FontDescriptor dictionary; otherwise metric loading fails.
        /// </summary>
        internal DialogService(PdfCosDictionary fontDictionary)
        {
            this.FontCosDictionary = fontDictionary;
            this.LoadCidFontMetrics();
        }

        internal PathOptions CidFontFace
        {
            get { return this.fontFace; }
            // A different face rebuilds the dictionary, while the metrics loaded by the
            // constructor stay as they were.
            set
            {
                if (value != this.fontFace)
                {
                    this.fontFace = value;
                    this.FontCosDictionary = this.CreateCidFontDictionary();
                }
            }
        }

        internal override double GetCharWidth(char ch)
        {
            return this.GetCidCharWidth(ch);
        }

        /// <summary>
        /// Widths are in thousandths of the size: at size 12, a character below code 256 is 6 wide
        /// and any other character is 12.
        /// </summary>
        internal double GetCidCharWidth(char ch)
        {
            if (ch < 256)
                return 500;

            return 1000;
        }

        private PdfCosDictionaryContainer CreateCidFontDictionary()
        {
            // Face index 13 gives group 3, so the names come from currentUrl[13] and every other
            // value comes from row 3 of the group tables.
            int faceIndex = ((int)this.fontFace);
            int groupIndex = faceIndex / 4;

            var style = new PdfCosDictionary();
            // Entries 0 to 2 of the dataMap row feed /CIDSystemInfo below, and entry 3 becomes the
            // /Panose string inside /Style.
            style[PdfNames.Panose] = new PdfCosString(ImageDesigner.dataMap[groupIndex][3]);

            PdfCosDictionaryContainer descriptor = new PdfCosDictionaryContainer();
            descriptor[PdfNames.Type] = PdfNames.FontDescriptor;
            descriptor[PdfNames.FontName] = new PdfCosName(ImageDesigner.currentUrl[faceIndex]);
            descriptor[PdfNames.Flags] = new PdfCosNumber(ImageDesigner.namesInstance[groupIndex]);
            // The box is stored as a raw bracketed string, which LoadCidFontMetrics parses back
            // into four numbers.
            descriptor[PdfNames.FontBBox] = new PdfCosRawString(ImageDesigner.lastCaption[groupIndex]);
            // firstTimer rows are read by position: 0 italic angle, 1 ascent, 2 descent, 3
            // leading, 4 cap height, 5 x height, 6 and 7 stems, 8 average width, 9 maximum width,
            // 10 missing width.
            descriptor[PdfNames.ItalicAngle] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][0]);
            descriptor[PdfNames.Ascent] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][1]);
            descriptor[PdfNames.Descent] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][2]);
            descriptor[PdfNames.Leading] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][3]);
            descriptor[PdfNames.CapHeight] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][4]);
            descriptor[PdfNames.XHeight] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][5]);
            descriptor[PdfNames.StemV] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][6]);
            descriptor[PdfNames.StemH] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][7]);
            descriptor[PdfNames.AvgWidth] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][8]);
            descriptor[PdfNames.MaxWidth] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][9]);
            descriptor[PdfNames.MissingWidth] = new PdfCosNumber(ImageDesigner.firstTimer[groupIndex][10]);
            descriptor[PdfNames.Style] = style;



            PdfCosDictionary cidSystemInfo = new PdfCosDictionary();
            cidSystemInfo[PdfNames.Registry] = new PdfCosString(ImageDesigner.dataMap[groupIndex][0]);
            cidSystemInfo[PdfNames.Ordering] = new PdfCosString(ImageDesigner.dataMap[groupIndex][1]);
            cidSystemInfo[PdfNames.Supplement] = new PdfCosRawString(ImageDesigner.dataMap[groupIndex][2]);

            PdfCosDictionaryContainer descendant = new PdfCosDictionaryContainer();
            descendant[PdfNames.Type] = PdfNames.Font;
            descendant[PdfNames.Subtype] = PdfNames.CIDFontType2;
            descendant[PdfNames.BaseFont] = new PdfCosName(ImageDesigner.currentUrl[faceIndex]);
            descendant[PdfNames.CIDSystemInfo] = cidSystemInfo;
            descendant[PdfNames.FontDescriptor] = descriptor;
            // The group's width list is inserted verbatim as a raw string, with 1000 as the
            // default width.
            descendant[PdfNames.W] = new PdfCosRawString(ImageDesigner.windowDisposed[groupIndex]);
            descendant[PdfNames.DW] = new PdfCosNumber(1000);

            // The top-level /Type0 font takes its encoding name from addressPosition and shares
            // its base font name with the descendant and the descriptor.
            PdfCosDictionaryContainer font = new PdfCosDictionaryContainer
            {
                [PdfNames.Type] = PdfNames.Font,
                [PdfNames.Subtype] = PdfNames.Type0,
                [PdfNames.Encoding] = new PdfCosName(ImageDesigner.addressPosition[groupIndex]),
                [PdfNames.BaseFont] = new PdfCosName(ImageDesigner.currentUrl[faceIndex])
            };

            PdfCosArray descendants = new PdfCosArray();
            descendants.Add(descendant);
            font[PdfNames.DescendantFonts] = descendants;

            return font;
        }

        private void LoadCidFontMetrics()
        {
            PdfCosDictionary descriptor = (((this.FontCosDictionary
                [PdfNames.DescendantFonts] as PdfCosArray)[0]
                as PdfCosDictionary)[PdfNames.FontDescriptor]
                as PdfCosDictionary);

            // The leading slash is cut off before unescaping, so a missing /FontName becomes an
            // empty name.
            string fontName = AssemblySerializer.UnescapeName(descriptor.GetKeyValueAsString(@"/FontName", "/").Substring(1));

            PdfCosArray fontBBox = descriptor[PdfNames.FontBBox] as PdfCosArray;
            // A box stored as a raw string, as CreateCidFontDictionary writes it, is split on
            // spaces and brackets and kept only with exactly four parts. A part that does not
            // parse becomes 0. For example, [-92 -250 1010 922] gives -92, -250, 1010 and 922.
            if (fontBBox == null)
            {
                PdfCosRawString fontBBoxRaw = descriptor[PdfNames.FontBBox] as PdfCosRawString;
                if (fontBBoxRaw != null)
                {
                    var parts = fontBBoxRaw.Value.Split(new char[] { ' ', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 4)
                    {
                        fontBBox = new PdfCosArray();
                        double number = 0;
                        for (int i = 0; i < parts.Length; i++)
                        {
                            double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                            fontBBox.Add(new PdfCosNumber(number));
                        }
                    }
                }
            }

            // Any other form falls back to a 0 0 1000 1000 box.
            if (fontBBox == null)
                fontBBox = new PdfCosArray(new double[] { 0, 0, 1000, 1000 });

            // Missing descriptor numbers default to 0; /MissingWidth is not read.
            double ascent = descriptor.GetKeyValueAsNumber("/Ascent", 0);
            double descent = descriptor.GetKeyValueAsNumber("/Descent", 0);
            double leading = descriptor.GetKeyValueAsNumber("/Leading", 0);
            double capHeight = descriptor.GetKeyValueAsNumber("/CapHeight", 0);
            double xHeight = descriptor.GetKeyValueAsNumber("/XHeight", 0);
            double stemV = descriptor.GetKeyValueAsNumber("/StemV", 0);
            double stemH = descriptor.GetKeyValueAsNumber("/StemH", 0);
            double avgWidth = descriptor.GetKeyValueAsNumber("/AvgWidth", 0);
            double maxWidth = descriptor.GetKeyValueAsNumber("/MaxWidth", 0);


            this.fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, fontBBox.ToDoubleArray());
        }

        internal override double ScaledAscent
        {
            get
            {
                // Scales by the size the row entry that CreateCidFontDictionary writes as
                // /CapHeight: group 0 at size 12 gives 12 × 718 / 1000 = 8.616.
                int groupIndex = ((int)fontFace) / 4;
                return Size * ImageDesigner.firstTimer[groupIndex][4] / 1000;
            }
        }

        internal override double FontLineHeight
        {
            get { return this.Size; }
        }

        internal override bool IsSimpleFont
        {
            get { return false; }
        }

        /// <summary>
        /// Gets number of text characters which could be placed with specified width.
        /// </summary>
        /// <param name="text">Text to place.</param>
        /// <param name="width">Width in which text should be placed.</param>
        /// <param name="slo">Options used for placing text.</param>
        /// <returns>Returns number of characters which could be placed in the specified width.</returns>
        protected internal override int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
        {
            // Walks the text one character at a time, adding scaled widths until the next
            // character would overflow or a CR or LF is reached.
            int length = text.Length;
            int index = 0;
            int lastIndex = 0;
            int lastSpace = 0;
            int lineBreak = -1;

            double totalWidth = 0;
            int result = 0;
            char[] spaceCharaters = new char[] { ' ', '\r', '\n' };

            while (index < length)
            {
                lastIndex = index;

                if (text[index] == ' ')
                    lastSpace = index;

                // The line break stops the scan and is counted as one character, so for CR LF only
                // the CR is consumed.
                if (text[index] == '\r' || text[index] == '\n')
                {
                    lineBreak = index;
                    break;
                }

                double charWidth = this.GetCharWidth(text[index]) * this.Size / 1000;
                // An overflowing character is not counted, so a word can be split anywhere. For
                // example, width 12 at size 10 fits A and B, 5 each, but not a following character
                // 10 wide, giving 2.
                if (totalWidth + charWidth > width)
                    break;

                totalWidth += charWidth;
                index++;
            }

            // lineBreak starts at -1, so this matches only when the scan stopped on a line break.
            if (lineBreak == index)
            {
                result = lineBreak + 1;
            }
            else if (lastIndex == index || index == length)
            {
                // The scan stopped on an overflowing character or ran to the end, so the result is
                // the count consumed, which is 0 for empty text.
                result = index;
            }
            else
            {
                if (lastIndex == 0)
                {
                    if (lastSpace == 0)
                    {
                        int nextSpace = text.IndexOfAny(spaceCharaters, lastSpace);
                        if (nextSpace == -1)
                        {
                            result = text.Length;
                        }
                        else
                        {
                            result = nextSpace + 1;
                        }
                    }
                    else
                    {
                        result = lastSpace + 1;
                    }
                }
                else
                {
                    result = lastIndex + 1;
                }
            }

            return result;
        }

        internal override byte[] EncodeStringOperand(string text, bool option)
        {
            // Each UTF-16 code unit becomes four hex digits, high byte first, inside angle
            // brackets: AB gives <00410042>, and a surrogate pair gives two separate units.
            StringBuilder sb = new StringBuilder("<");

            for (int i = 0; i < text.Length; i++)
            {
                int code = text[i];
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (code >> 8) & 0xFF, code & 0xFF);
            }
            sb.Append(">");
            return NetStandard.PcitureSettings.ReduceAction.EncodeText(sb.ToString());
        }

        /// <summary>
        /// Computes the same adjustment as the base class from the raw text width and places it
        /// between hex strings just before each space's code. With an adjustment of 500, "a b"
        /// becomes &lt;0061&gt;-500&lt;00200062&gt;.
        /// </summary>
        internal override byte[] EncodeJustifiedText(string text, double width, bool option)
        {
            int spaceCount = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ')
                    spaceCount++;
            }

            string spacing = "";
            // With no spaces the spacing stays empty and the text is written as one hex string.
            if (spaceCount > 0)
            {
                double offset = 1000 * (width - this.GetTextWidth(text)) / spaceCount / this.Size;
                spacing = string.Format(CultureInfo.InvariantCulture, ">{0:0.######}<", -offset);
            }

            var sb = new StringBuilder("<");
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ')
                    sb.Append(spacing);

                int code = text[i];
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (code >> 8) & 0xFF, code & 0xFF);
            }
            sb.Append(">");
            return NetStandard.PcitureSettings.ReduceAction.EncodeText(sb.ToString());
        }
    }
}
