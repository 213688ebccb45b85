/*
 * Wraps a TrueType font for PDF output, either read back from an existing font dictionary or built
 * from a font file stream through a TrueTypeFontParser. Width lookups, text measurement and string
 * encoding use the parser's glyph tables when one is attached, and otherwise fall back to width
 * ranges read from the dictionary's /Widths, /W or /DW entries. Simple fonts (/Subtype /TrueType)
 * are written as escaped literal strings, while composite fonts are written as hex strings of
 * two-byte glyph ids, with kerning and word-spacing numbers placed between hex runs. Registering
 * used glyphs passes them to the parser and adds widths for any new glyph ids to a composite
 * font's /W array. CreateParsedFont turns a dictionary-only font into a parser-backed copy.
 */
namespace Mivoza.Pdf.Graphics
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Encodings;
    using Mivoza.Pdf.NetStandard;

    public class PdfTrueTypeFont : PdfFont
    {
        /// <summary>
        /// Glyph source for composite encoding, kerning and widths. It is null when the font came
        /// from a dictionary without loading its embedded file, and methods then fall back to
        /// glyphWidths or the encoding.
        /// </summary>
        private OpenTypeFontParser fontParser;
        /// <summary>
        /// Flat triples of (first code, last code, width), built by LoadGlyphWidths and scanned by
        /// GetCharWidth only when no parser is attached.
        /// </summary>
        private ushort[] glyphWidths;

        protected bool enableTextCopy;
        protected bool enableKerning;

        /// <summary>
        /// Starts true for parser-built fonts; the SubsetFont setter can only clear it.
        /// </summary>
        private bool subsetFont;

        private string fontName;

        /// <summary>
        /// Reads an existing font dictionary. When loadFontFile is true and an embedded /FontFile2
        /// exists, the parser is built from it and supplies the name; otherwise the name comes from
        /// /BaseFont. Widths and metrics are loaded last, after the encoding is set.
        /// </summary>
        internal PdfTrueTypeFont(PdfCosDictionary fontDictionary, bool loadFontFile)
        {
            FontCosDictionary = fontDictionary;

            PdfCosDictionary fontDescriptor = FontCosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (fontDescriptor != null)
            {
                PdfCosStream fontFile = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
                if (fontFile != null && loadFontFile)
                {
                    fontParser = new TrueTypeFontParser(fontFile.DecodedStream);
                    fontName = fontParser.PostScriptName;
                }
                else
                {
                    // Drops the leading slash and any subset prefix up to '+', so /ABCDEF+Arial
                    // becomes Arial.
                    fontName = fontDictionary.GetKeyValueAsString("/BaseFont", "/").Substring(1);
                    int i = fontName.IndexOf("+");
                    if (i != -1)
                    {
                        fontName = fontName.Substring(i + 1);
                    }
                }
            }

            // /Encoding may be a name or a dictionary; for the dictionary form only its
            // /BaseEncoding name is used.
            PdfCosName encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;
            if (encodingName == null)
            {
                PdfCosDictionary encodingDictionary = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;
                if (encodingDictionary != null)
                {
                    encodingName = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
                }
            }
            string baseEncoding = encodingName != null ? encodingName.Value : "";

            encoding = PdfEncoding.CreateEncoding(baseEncoding);

            enableTextCopy = true;
            LoadFontMetrics();
        }

        /// <summary>
        /// Same as the four-argument constructor with the second flag false.
        /// </summary>
        internal PdfTrueTypeFont(Stream stream, double size, bool firstFlag)
            : this(stream, size, firstFlag, false)
        {
        }

        /// <summary>
        /// Builds a new font from a font file; both flags go unchanged to the parser's
        /// BuildFontDictionary.
        /// </summary>
        internal PdfTrueTypeFont(Stream stream, double size, bool firstFlag, bool secondFlag)
        {
            Size = size;

            fontParser = new TrueTypeFontParser(stream);
            InitializeFromParser(firstFlag, secondFlag);
        }

        /// <summary>
        /// Shares the source's parser, dictionary and width array instead of duplicating them, so
        /// registering glyphs or editing the dictionary through one font affects the other.
        /// enableKerning and subsetFont are not copied and start false.
        /// </summary>
        internal PdfTrueTypeFont(PdfTrueTypeFont font)
        {
            Size = font.Size;

            fontParser = font.FontParser;

            FontCosDictionary = font.FontCosDictionary;
            fontMetrics = font.fontMetrics;
            encoding = font.FontEncoding;
            enableTextCopy = font.enableTextCopy;
            glyphWidths = font.glyphWidths;
            fontName = font.fontName;
        }

        /// <summary>
        /// Selects face faceIndex of the file; FontIndex is set before InitializeFromParser because
        /// that step reads the font.
        /// </summary>
        internal PdfTrueTypeFont(Stream stream, int faceIndex, double size, bool firstFlag, bool secondFlag)
        {
            Size = size;

            fontParser = new TrueTypeFontParser(stream);
            ((TrueTypeFontParser)fontParser).FontIndex = faceIndex;
            InitializeFromParser(firstFlag, secondFlag);
        }

        internal OpenTypeFontParser FontParser
        {
            get
            {
                return fontParser;
            }
            set
            {
                fontParser = value;
            }
        }

        /// <summary>
        /// Kerning is applied only when it is switched on and the parser has a kerning pair table;
        /// otherwise measuring and encoding skip pair adjustments.
        /// </summary>
        internal override bool UseKerning
        {
            get
            {
                return (enableKerning && fontParser != null && fontParser.KerningPairs != null);
            }
        }

        internal bool SubsetFont
        {
            get
            {
                return subsetFont;
            }
            set
            {
                // The setter acts only while the font is still a subset, so clearing is one-way
                // and setting true on a full font is ignored. When cleared, the parser is told,
                // and the prefix up to '+' is stripped from /BaseFont, with the same name written
                // to /Name: /ABCDEF+Arial becomes /Arial for both.
                if (subsetFont)
                {
                    subsetFont = value;
                    fontParser.IsSubset = subsetFont;
                    if (!subsetFont)
                    {
                        string baseFont = FontCosDictionary.GetKeyValueAsString("/BaseFont", "");
                        int i = baseFont.IndexOf("+");
                        if (i >= 0)
                        {
                            baseFont = "/" + baseFont.Substring(i + 1);
                        }
                        FontCosDictionary[PdfNames.BaseFont] = new PdfCosName(baseFont);
                        FontCosDictionary[PdfNames.Name] = new PdfCosName(baseFont);
                    }
                }
            }
        }

        /// <summary>
        /// Tries /Ascent, then /CapHeight, and uses 750 if both are missing or negative. The result
        /// is then scaled from 1000-unit glyph space to the font size, so Size 12 with Ascent 900
        /// gives 10.8. Composite fonts read the descriptor of their first descendant font.
        /// </summary>
        internal override double ScaledAscent
        {
            get
            {
                double ascent = 750.0;
                PdfCosDictionary fontDescriptor = null;
                if (IsSimpleFont)
                {
                    fontDescriptor = FontCosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                }
                else
                {
                    fontDescriptor =
                     ((PdfCosDictionary)((PdfCosArray)FontCosDictionary[PdfNames.DescendantFonts])[0])[PdfNames.FontDescriptor] as PdfCosDictionary;
                }
                ascent = fontDescriptor?.GetKeyValueAsNumber("/Ascent", -1.0) ?? -1.0;
                if (ascent < 0)
                {
                    ascent = fontDescriptor?.GetKeyValueAsNumber("/CapHeight", -1.0) ?? -1.0;
                    if (ascent < 0)
                    {
                        ascent = 750.0;
                    }
                }
                return Size * ascent / 1000.0;
            }
        }

        /// <summary>
        /// Uses the font size as the line height unless ascent plus the absolute descent exceeds
        /// 1000 units. Ascent 900 and Descent -300 give 1200, so at Size 12 the height is 14.4;
        /// boxes of 1000 or less never go below Size.
        /// </summary>
        internal override double FontLineHeight
        {
            get
            {
                double height = Size;
                double fontHeight = fontMetrics.Ascent + Math.Abs(fontMetrics.Descent);
                if (fontHeight > 1000)
                {
                    height = fontHeight / 1000.0 * Size;
                }
                return height;
            }
        }

        /// <summary>
        /// Only /Subtype /TrueType counts as simple; every other subtype is handled as a composite
        /// font whose data lives under /DescendantFonts.
        /// </summary>
        internal override bool IsSimpleFont
        {
            get
            {
                return (FontCosDictionary.GetKeyValueAsString("/Subtype", "") == "/TrueType");
            }
        }

        public string Name
        {
            get { return fontName; }
        }

        /// <summary>
        /// EnsureFontRead runs before the name and dictionary are taken from the parser.
        /// LoadFontMetrics comes last because it reads widths and the descriptor from the
        /// dictionary just built.
        /// </summary>
        private void InitializeFromParser(bool firstFlag, bool secondFlag)
        {
            subsetFont = true;
            enableTextCopy = true;

            // Parser-built fonts use PcitureSettings.ReduceAction as their encoding, the same
            // object EncodeString uses for simple fonts.
            encoding = PcitureSettings.ReduceAction;

            fontParser.EnsureFontRead();
            fontName = fontParser.PostScriptName;
            FontCosDictionary = fontParser.BuildFontDictionary(firstFlag, secondFlag);
            LoadFontMetrics();
        }

        /// <summary>
        /// Widths are loaded first. Metrics come from the top-level descriptor of a simple font or
        /// from the first descendant's descriptor of a composite one; with no descriptor,
        /// fontMetrics keeps its previous value.
        /// </summary>
        private void LoadFontMetrics()
        {
            LoadGlyphWidths();
            PdfCosDictionary fontDescriptor = FontCosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (fontDescriptor == null)
            {
                PdfCosArray descendantFonts = FontCosDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                if (descendantFonts != null)
                {
                    PdfCosDictionary descendantFont = descendantFonts[0] as PdfCosDictionary;
                    if (descendantFont != null)
                    {
                        fontDescriptor = descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary;
                    }
                }
            }
            if (fontDescriptor != null)
            {
                // The /FontName value has its leading slash dropped and is unescaped. Missing
                // numbers default to 0, and a missing /FontBBox becomes four zeros.
                string name = AssemblySerializer.UnescapeName(fontDescriptor.GetKeyValueAsString("/FontName", "/").Substring(1));
                PdfCosArray fontBBox = fontDescriptor[PdfNames.FontBBox] as PdfCosArray;
                if (fontBBox == null)
                {
                    fontBBox = new PdfCosArray(new double[4]);
                }
                double ascent = fontDescriptor.GetKeyValueAsNumber("/Ascent", 0);
                double descent = fontDescriptor.GetKeyValueAsNumber("/Descent", 0);
                double leading = fontDescriptor.GetKeyValueAsNumber("/Leading", 0);
                double capHeight = fontDescriptor.GetKeyValueAsNumber("/CapHeight", 0);
                double xHeight = fontDescriptor.GetKeyValueAsNumber("/XHeight", 0);
                double stemV = fontDescriptor.GetKeyValueAsNumber("/StemV", 0);
                double stemH = fontDescriptor.GetKeyValueAsNumber("/StemH", 0);
                double avgWidth = fontDescriptor.GetKeyValueAsNumber("/AvgWidth", 0);
                double maxWidth = fontDescriptor.GetKeyValueAsNumber("/MaxWidth", 0);
                fontMetrics = new PdfFontMetrics(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, fontBBox.ToDoubleArray());
            }
        }

        /// <summary>
        /// Turns the dictionary's width data into glyphWidths triples. /Widths is preferred, /W of
        /// the first descendant is used only when /Widths is absent, and /DW only when /W is also
        /// missing. Values are cast to ushort, so fractional widths are truncated.
        /// </summary>
        private void LoadGlyphWidths()
        {
            List<ushort> ranges = new List<ushort>();
            PdfCosArray cidWidths = null;
            PdfCosNumber defaultWidth = null;

            PdfCosArray widths = FontCosDictionary[PdfNames.Widths] as PdfCosArray;
            if (widths == null)
            {
                PdfCosArray descendantFonts = FontCosDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                if (descendantFonts != null)
                {
                    PdfCosDictionary descendantFont = descendantFonts[0] as PdfCosDictionary;
                    if (descendantFont != null)
                    {
                        cidWidths = descendantFont[PdfNames.W] as PdfCosArray;
                        defaultWidth = descendantFont[PdfNames.DW] as PdfCosNumber;
                    }
                }
            }

            if (widths != null)
            {
                // Each /Widths entry becomes a one-code range counted from /FirstChar: FirstChar
                // 32 with [250 333] gives 32,32,250 and 33,33,333.
                int code = FontCosDictionary.GetKeyValueAsInt("/FirstChar", 0);
                for (int i = 0; i < widths.Length; i++)
                {
                    double width = widths.GetElementAsNumber(i);
                    ranges.Add((ushort)code);
                    ranges.Add((ushort)code);
                    ranges.Add((ushort)width);
                    code++;
                }
            }
            else if (cidWidths != null)
            {
                PdfCosArray widthList = null;
                int count = cidWidths.Length;
                int index = 0;
                ushort offset;
                // /W mixes two forms. 'c [w1 w2 ...]' gives consecutive codes their own widths,
                // and 'cfirst clast w' gives a whole range one width. [10 [500 600] 20 30 700]
                // yields 10,10,500, then 11,11,600, then 20,30,700, and the index advances by 2 or
                // 3 to match each form.
                while (index < count)
                {
                    ushort first = (ushort)cidWidths.GetElementAsNumber(index);
                    widthList = cidWidths[index + 1] as PdfCosArray;
                    if (widthList != null)
                    {
                        int widthCount = widthList.Length;
                        for (offset = 0; offset < widthCount; offset++)
                        {
                            ushort width = (ushort)widthList.GetElementAsNumber(offset);
                            ranges.Add((ushort)(first + offset));
                            ranges.Add((ushort)(first + offset));
                            ranges.Add(width);
                        }
                        index += 2;
                    }
                    else
                    {
                        ushort last = (ushort)cidWidths.GetElementAsNumber(index + 1);
                        ushort width = (ushort)cidWidths.GetElementAsNumber(index + 2);
                        ranges.Add(first);
                        ranges.Add(last);
                        ranges.Add(width);
                        index += 3;
                    }
                }
            }
            else if (defaultWidth != null)
            {
                // With only /DW, a single range covers every 16-bit code with the default width.
                ranges.Add(0);
                ranges.Add(65535);
                ranges.Add((ushort)defaultWidth.Value);
            }

            glyphWidths = ranges.ToArray();
        }

        /// <summary>
        /// Returns this unchanged when no parser can be obtained. A parser comes from the embedded
        /// /FontFile2 or, failing that, from the system font found by BaseFontNameWithoutSubset,
        /// and is also stored on this instance. The returned copy keeps the size but gets a
        /// dictionary rebuilt by the parser, so its widths and metrics come from the font file.
        /// </summary>
        internal PdfTrueTypeFont CreateParsedFont()
        {
            PdfTrueTypeFont font = this;

            if (fontParser == null)
            {
                PdfCosDictionary fontDescriptor = FontCosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                if (fontDescriptor != null)
                {
                    PdfCosStream fontFile = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
                    if (fontFile != null)
                    {
                        fontParser = new TrueTypeFontParser(fontFile.DecodedStream);
                        fontParser.EnsureFontRead();
                    }
                    else
                    {
                        Stream fontStream = OpenTypeFontParser.OpenSystemFont(BaseFontNameWithoutSubset, 0);
                        if (fontStream != null)
                        {
                            fontParser = new TrueTypeFontParser(fontStream);
                            fontParser.EnsureFontRead();
                        }
                    }
                }
            }

            if (fontParser != null)
            {
                // loadFontFile is false because the parser is attached afterwards. The metrics the
                // constructor reads from the old dictionary are replaced by LoadFontMetrics on the
                // rebuilt one.
                font = new PdfTrueTypeFont(FontCosDictionary, false);
                font.FontParser = fontParser;
                font.FontCosDictionary = fontParser.BuildFontDictionary(true, true);
                font.Size = Size;
                font.LoadFontMetrics();
            }

            return font;
        }

        /// <summary>
        /// With kerning on, sums parser advance widths in 1000-unit space, adds each adjacent
        /// pair's kerning, and scales by Size/1000. Widths 500 and 600 with kerning -50 at Size 10
        /// give (500+600-50)*10/1000 = 10.5. Without kerning, the base class does the measuring.
        /// </summary>
        internal override double GetTextWidth(string text)
        {
            if (UseKerning)
            {
                double width = 0;
                if (text != null)
                {
                    if (text.Length == 1)
                    {
                        width = GetCharWidth(text[0]);
                    }
                    else
                    {
                        int previousGlyph = fontParser.GetGlyphIndex(text[0]);
                        width = fontParser.GetGlyphWidth(previousGlyph);
                        for (int i = 1; i < text.Length; i++)
                        {
                            int glyph = fontParser.GetGlyphIndex(text[i]);
                            int glyphWidth = fontParser.GetGlyphWidth(glyph);
                            width += glyphWidth;
                            short kerning = fontParser.GetKerning(previousGlyph, glyph);
                            width += kerning;
                            previousGlyph = glyph;
                        }
                    }
                }

                // Bold italic text gets a fixed extra width of Size/10*0.39, which is 0.39 at Size
                // 10; bold or italic alone adds nothing.
                double italicExtra = 0;
                if (Bold)
                {
                    if (Italic)
                    {
                        italicExtra = Size / 10.0 * 0.39;
                    }
                }

                return width * Size / 1000.0 + italicExtra;
            }

            return base.GetTextWidth(text);
        }

        /// <summary>
        /// Simple fonts are escaped and encoded through PcitureSettings.ReduceAction. Composite
        /// fonts with a parser get two big-endian bytes per character, so glyph 0x01A3 becomes 01
        /// A3. Characters with no glyph keep the zero bytes of the new array, so the output in that
        /// branch is twice the text length.
        /// </summary>
        public override byte[] EncodeString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            byte[] encoded = null;
            if (IsSimpleFont)
            {
                text = EscapeText(text);
                encoded = PcitureSettings.ReduceAction.EncodeText(text);
            }
            else
            {
                if (fontParser != null)
                {
                    encoded = new byte[text.Length * 2];
                    for (int i = 0; i < text.Length; i++)
                    {
                        int glyph = fontParser.GetGlyphIndex(text[i]);
                        if (glyph >= 0)
                        {
                            encoded[2 * i] = (byte)((glyph >> 8) & 0xFF);
                            encoded[2 * i + 1] = (byte)(glyph & 0xFF);
                        }
                    }
                }
                else
                {
                    encoded = encoding.EncodeText(text);
                }
            }

            return encoded;
        }

        /// <summary>
        /// Produces operand bytes for a content stream. Simple fonts give a parenthesised literal
        /// string. Composite fonts give a hex string of two-byte glyph ids. With kerning, a pair
        /// kerned by -50 is split as '&lt;0041&gt;50&lt;0042&gt;': PDF text arrays subtract such
        /// numbers from the advance, so the negated kerning tightens the pair, and the result forms
        /// the body of a TJ array.
        /// </summary>
        internal override byte[] EncodeStringOperand(string text, bool kerning)
        {
            byte[] buffer = null;
            if (IsSimpleFont)
            {
                text = "(" + EscapeText(text) + ")";
                buffer = encoding.EncodeText(text);
            }
            else
            {
                StringBuilder builder = new StringBuilder("<");

                if (fontParser != null)
                {
                    if (kerning && text.Length > 1)
                    {
                        int glyph = fontParser.GetGlyphIndex(text[0]);
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (byte)((glyph >> 8) & 0xFF), (byte)(glyph & 0xFF));
                        for (int i = 1; i < text.Length; i++)
                        {
                            int nextGlyph = fontParser.GetGlyphIndex(text[i]);
                            short kerningValue = fontParser.GetKerning(glyph, nextGlyph);
                            if (kerningValue != 0)
                            {
                                builder.AppendFormat(CultureInfo.InvariantCulture, ">{0:0.####}<", -kerningValue);
                            }

                            builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (byte)((nextGlyph >> 8) & 0xFF), (byte)(nextGlyph & 0xFF));

                            glyph = nextGlyph;
                        }
                    }
                    else
                    {
                        // Without kerning, characters with no glyph are left out instead of being
                        // encoded.
                        for (int i = 0; i < text.Length; i++)
                        {
                            int glyph = fontParser.GetGlyphIndex(text[i]);
                            if (glyph >= 0)
                            {
                                builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (byte)((glyph >> 8) & 0xFF), (byte)(glyph & 0xFF));
                            }
                        }
                    }
                }
                else
                {
                    // With no parser, each byte from the encoding is written as two hex digits.
                    buffer = encoding.EncodeText(text);
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", buffer[i]);
                    }
                }

                builder.Append(">");

                // The finished hex text becomes bytes through PcitureSettings.ReduceAction, as in
                // EncodeGlyphIds and EncodeJustifiedText.
                buffer = PcitureSettings.ReduceAction.EncodeText(builder.ToString());
            }

            return buffer;
        }

        /// <summary>
        /// Writes the given glyph ids as one hex string with four hex digits per id, skipping
        /// negative ids. Only the low 16 bits of each id are kept.
        /// </summary>
        internal byte[] EncodeGlyphIds(int[] glyphIds)
        {
            StringBuilder builder = new StringBuilder("<");

            for (int i = 0; i < glyphIds.Length; i++)
            {
                int glyph = glyphIds[i];
                if (glyph >= 0)
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (byte)((glyph >> 8) & 0xFF), (byte)(glyph & 0xFF));
                }
            }

            builder.Append(">");

            return PcitureSettings.ReduceAction.EncodeText(builder.ToString());
        }

        /// <summary>
        /// Simple fonts defer to the base class without kerning. Composite fonts spread the missing
        /// width evenly over the spaces: width 100, measured width 90, two spaces and Size 10 give
        /// 1000*10/2/10 = 500. That value is written as '&gt;-500&lt;' before each space glyph,
        /// widening each space by 5 units of text space. With no spaces, no adjustment is made.
        /// </summary>
        internal override byte[] EncodeJustifiedText(string text, double width, bool kerning)
        {
            byte[] buffer = null;

            if (IsSimpleFont)
            {
                buffer = base.EncodeJustifiedText(text, width, false);
            }
            else
            {
                int spaceCount = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == ' ')
                    {
                        spaceCount++;
                    }
                }

                string wordSpacing = "";
                if (spaceCount > 0)
                {
                    double spacing = 1000.0 * (width - GetTextWidth(text)) / spaceCount / Size;
                    wordSpacing = string.Format(CultureInfo.InvariantCulture, ">{0:0.######}<", -spacing);
                }

                StringBuilder builder = new StringBuilder("<");

                if (kerning && text.Length > 1)
                {
                    int glyph = fontParser.GetGlyphIndex(text[0]);
                    builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (byte)((glyph >> 8) & 0xFF), (byte)(glyph & 0xFF));

                    for (int i = 1; i < text.Length; i++)
                    {
                        int nextGlyph = fontParser.GetGlyphIndex(text[i]);
                        short kerningValue = fontParser.GetKerning(glyph, nextGlyph);
                        if (kerningValue != 0)
                        {
                            builder.AppendFormat(CultureInfo.InvariantCulture, ">{0:0.####}<", -kerningValue);
                        }

                        if (text[i] == ' ')
                        {
                            builder.Append(wordSpacing);
                        }

                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (byte)((nextGlyph >> 8) & 0xFF), (byte)(nextGlyph & 0xFF));

                        glyph = nextGlyph;
                    }
                }
                else
                {
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (text[i] == ' ')
                        {
                            builder.Append(wordSpacing);
                        }

                        int glyph = fontParser.GetGlyphIndex(text[i]);
                        // Unmapped characters are written as glyph 0 here instead of being
                        // dropped, so every character keeps a slot.
                        if (glyph == -1)
                        {
                            glyph = 0;
                        }
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (byte)((glyph >> 8) & 0xFF), (byte)(glyph & 0xFF));
                    }
                }

                builder.Append(">");

                buffer = PcitureSettings.ReduceAction.EncodeText(builder.ToString());
            }

            return buffer;
        }

        /// <summary>
        /// Passes the ids to the parser. For composite fonts, each non-negative id must then be
        /// covered by the first descendant's /W array, and 'id [width]' is appended when no entry
        /// covers it. Appends go into the same array being scanned, so an id repeated in one call
        /// is found the second time.
        /// </summary>
        internal void RegisterUsedGlyphIds(int[] glyphIds)
        {
            fontParser.ShowContext(glyphIds);

            if (!IsSimpleFont)
            {
                PdfCosArray widths =
                 ((PdfCosDictionary)((PdfCosArray)FontCosDictionary[PdfNames.DescendantFonts])[0])[PdfNames.W] as PdfCosArray;
                for (int i = 0; i < glyphIds.Length; i++)
                {
                    bool found = false;
                    int glyph = glyphIds[i];
                    if (glyph >= 0)
                    {
                        // Scans /W entry by entry. A number after 'first' means the 'first last
                        // width' form, skipped with x += 2 plus the loop increment. An array means
                        // the 'first [widths]' form, skipped with x++ plus the increment. W [3
                        // [500] 10 20 600] covers 3 and 10..20, so glyph 5 gets '5 [width]'
                        // appended.
                        for (int x = 0; x < widths.Length; x++)
                        {
                            double first = widths.GetElementAsNumber(x);
                            PdfCosNumber last = widths.GetElement(x + 1) as PdfCosNumber;
                            if (last != null)
                            {
                                double lastValue = last.Value;
                                if (first <= glyph && glyph <= lastValue)
                                {
                                    found = true;
                                    break;
                                }

                                x += 2;
                            }
                            else
                            {
                                PdfCosArray widthList = widths[x + 1] as PdfCosArray;
                                if (widthList != null)
                                {
                                    if (first <= glyph && glyph < first + widthList.Length)
                                    {
                                        found = true;
                                        break;
                                    }
                                    x++;
                                }
                            }
                        }
                        if (!found)
                        {
                            double glyphWidth = fontParser.GetGlyphWidth(glyph);
                            PdfCosArray newWidths = new PdfCosArray(new double[] { glyphWidth });
                            widths.Add(new PdfCosNumber(glyph));
                            widths.Add(newWidths);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each character to a glyph through the parser, drops unmapped ones and registers the
        /// rest. When text copy is on, the original text is also passed to the parser. Does nothing
        /// without a parser.
        /// </summary>
        internal override void RegisterUsedGlyphs(string text)
        {
            if (fontParser != null)
            {
                List<int> glyphIds = new List<int>();
                for (int i = 0; i < text.Length; i++)
                {
                    int glyph = fontParser.GetGlyphIndex(text[i]);
                    if (glyph >= 0)
                    {
                        glyphIds.Add(glyph);
                    }
                }
                RegisterUsedGlyphIds(glyphIds.ToArray());
                if (enableTextCopy)
                {
                    fontParser.ShowContext(text);
                }
            }
        }

        /// <summary>
        /// Returns the advance width from the parser, or 0 when none is attached; GetGlyphEmWidth
        /// returns the same value as an int.
        /// </summary>
        internal ushort GetGlyphWidth(int glyph)
        {
            ushort width = 0;
            if (fontParser != null)
            {
                width = fontParser.GetAdvanceWidth(glyph);
            }
            return width;
        }

        /// <summary>
        /// Sums advance widths in font units, with no kerning and no scaling by size.
        /// </summary>
        internal int GetGlyphsWidth(int[] glyphIds)
        {
            int width = 0;
            for (int i = 0; i < glyphIds.Length; i++)
            {
                width += GetGlyphWidth(glyphIds[i]);
            }
            return width;
        }

        public int GetGlyphEmWidth(int glyph)
        {
            int width = 0;
            if (fontParser != null)
            {
                width = fontParser.GetAdvanceWidth(glyph);
            }
            return width;
        }

        /// <summary>
        /// Registers characters through the glyph mapping of RegisterUsedGlyphs, while
        /// UpdateGlyphsSubset registers glyph ids directly.
        /// </summary>
        public void UpdateCharsSubset(char[] chars)
        {
            string text = new string(chars);
            RegisterUsedGlyphs(text);
        }

        public void UpdateGlyphsSubset(int[] glyphs)
        {
            RegisterUsedGlyphIds(glyphs);
        }

        /// <summary>
        /// With a parser, returns the width of the mapped glyph. Otherwise it uses the first
        /// glyphWidths range that holds the code, so code 33 inside 33,33,333 gives 333. A missing
        /// or zero width becomes 1000 on that path, so unknown characters measure a full 1000
        /// units.
        /// </summary>
        internal override double GetCharWidth(char c)
        {
            double width = 0;
            if (fontParser != null)
            {
                int glyph = fontParser.GetGlyphIndex(c);
                width = fontParser.GetGlyphWidth(glyph);
            }
            else
            {
                if (glyphWidths != null)
                {
                    for (int i = 0; i < glyphWidths.Length; i += 3)
                    {
                        if (c >= glyphWidths[i] && c <= glyphWidths[i + 1])
                        {
                            width = glyphWidths[i + 2];
                            break;
                        }
                    }
                }
                if (width == 0)
                {
                    width = 1000;
                }
            }

            return width;
        }
    }
}
