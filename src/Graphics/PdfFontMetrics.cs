/*
 * Holds a font's vertical metrics and widths in unscaled 1/1000 units, and builds them from a PDF
 * font dictionary. FromType1FontDescriptor picks one of four sources: a Type3 font's matrix,
 * bounding box and widths; the first descendant CID font's descriptor and width array; a simple
 * font's descriptor and Widths array; or, when there is no descriptor, the built-in FileSet tables
 * looked up by base-font name. Every path except the CID one yields a Type1FontMetrics with a
 * code-indexed width array. The CID path yields a CidFontMetrics with a sparse width map. Callers
 * then read widths through the virtual GetCharacterWidth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Fonts;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents PDF font metrics.
    /// </summary>
    public class PdfFontMetrics
    {
        #region Members

    string name;
    double ascent;
    double descent;
    double leading;
    double capHeight;
    double xHeight;
    double stemV;
    double stemH;
    double averageWidth;
    double maxWidth;
    /// <summary>
    /// Built in the constructor from elements 0 to 3 of the bbox array, in that order.
    /// </summary>
    PdfStandardRectangle boundingBox;

    /// <summary>
    /// Upper limit for the last index of a ranged entry when the CID width array is parsed in
    /// FromType1FontDescriptor.
    /// </summary>
    const int MaxCid = 65535;

        
        /// <summary>
        /// bbox must have at least four elements, or an IndexOutOfRangeException is thrown. Callers
        /// in this file that have no box pass new double[4], which gives an all-zero box.
        /// </summary>
        internal PdfFontMetrics(string name, double ascent, double descent, double leading, double capHeight, double xHeight, double stemV, double stemH, double averageWidth, double maxWidth, double[] bbox)
        {
            this.name = name;
            
            this.ascent = ascent;
            this.descent = descent;
            this.leading = leading;
            
            this.capHeight = capHeight;
            
            this.xHeight = xHeight;
            this.stemV = stemV;
            this.stemH = stemH;
            this.averageWidth = averageWidth;
            this.maxWidth = maxWidth;
            
            boundingBox = new PdfStandardRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);
        }
        
        
        /// <summary>
        /// Copies all eleven fields of the source, so a derived instance can be created from
        /// existing metrics.
        /// </summary>
        internal PdfFontMetrics(PdfFontMetrics metrics)
        {
            name = metrics.name;
            
            ascent = metrics.ascent;
            descent = metrics.descent;
            leading = metrics.leading;
            
            capHeight = metrics.capHeight;
            
            xHeight = metrics.xHeight;
            stemV = metrics.stemV;
            stemH = metrics.stemH;
            averageWidth = metrics.averageWidth;
            maxWidth = metrics.maxWidth;
            
            boundingBox = metrics.boundingBox;
        }
        #endregion



        #region Metrics

        /// <summary>
        /// Gets the name of the font.
        /// </summary>
        public string Name
        {
            get { return name; }
        }
        
        /// <summary>
        /// Gets the maximum distance in unscaled 1/1000 units above the baseline of the highest glyph in the font..
        /// </summary>
        public double Ascent
        {
            get { return ascent; }
        }

        /// <summary>
        /// Gets the maximum distance in unscaled 1/1000 units below the baseline of the lowest glyph in the font.
        /// </summary>
        public double Descent
        {
            get { return descent; }
        }
        
        /// <summary>
        /// Gets the unscaled 1/1000 units known as leading, which is the vertical distance between the bottom of one text line and the top of the next.
        /// </summary>
        public double Leading
        {
            get { return leading; }
        }
        
        /// <summary>
        /// Gets the vertical distance in unscaled 1/1000 units from the baseline of Latin text to the top of the of characters (excluding accents or other marks).
        /// </summary>
        public double CapHeight
        {
            get { return capHeight; }
        }
        
        /// <summary>
        /// Gets the vertical distance in unscaled 1/1000 units from the baseline of Latin text to the top of the of LowerCase x.
        /// </summary>
        public double XHeight
        {
            get { return xHeight; }
        }
        
        /// <summary>
        /// Gets the thickness in unscaled 1/1000 units of the primary vertical stems of glyphs in the font.
        /// </summary>
        public double StemV
        {
            get { return stemV; }
        }
        
        /// <summary>
        /// Gets the thickness in unscaled 1/1000 units of the primary horizontal stems of glyphs in the font.
        /// </summary>
        public double StemH
        {
            get { return stemH; }
        }
        
        /// <summary>
        /// Gets the average width in unscaled 1/1000 units of glyphs in the font.
        /// </summary>
        public double AverageWidth
        {
            get { return averageWidth; }
        }
        
        /// <summary>
        /// Gets the maximum width in unscaled 1/1000 units of glyphs in the font.
        /// </summary>
        public double MaxWidth
        {
            get { return maxWidth; }
        }
        
        /// <summary>
        /// Gets the bounding box that would enclose a black rectangle if placed at (0,0) of every glyph in unscaled 1/1000 units.
        /// </summary>
        public PdfStandardRectangle BoundingBox
        {
            get { return boundingBox; }
        }
        #endregion




        #region Standard Font Metrics

        /// <summary>
        /// Returns 0 for every index. Type1FontMetrics and CidFontMetrics override it with their
        /// own width lookups.
        /// </summary>
        internal virtual int GetCharacterWidth(int index)
        {
            return 0;
        }
        
        #endregion




        #region Type1Font Metrics
        
        /// <summary>
        /// Returns null when no descriptor exists and the base-font name matches no built-in face,
        /// or when the first descendant font is not a dictionary. encoding is only used in the
        /// built-in-table path, to map codes to Unicode characters.
        /// </summary>
        internal static PdfFontMetrics FromType1FontDescriptor(PdfCosDictionary font, PdfEncoding encoding)
        {
            PdfFontMetrics fontMetrics = null;

            string baseFont = font.GetKeyValueAsString("/BaseFont", "");
            // A /Type3 subtype takes precedence over all other checks, so such a font never
            // reaches the descriptor or DescendantFonts paths.
            if (font.GetKeyValueAsString(PdfNames.Subtype, "") == "/Type3")
            {
                // Defaults used when FontBBox is absent or malformed. In this branch descent stays
                // 0 whatever the font says.
                double ascent = 750;
                double descent = 0;
                double capHeight = 750;
                double horizontalScale = 1;
                double verticalScale = 1;

                PdfCosArray fontMatrix = font[PdfNames.FontMatrix] as PdfCosArray;

                if (fontMatrix != null)
                {
                    // Only a six-element matrix is read. Elements 0 and 3 become the horizontal
                    // and vertical scales, and any other length leaves both at 1.
                    if (fontMatrix.Length == 6)
                    {
                        horizontalScale = fontMatrix.GetElementAsNumber(0);
                        verticalScale = fontMatrix.GetElementAsNumber(3);
                    }
                }

                PdfCosArray fontBBox = font[PdfNames.FontBBox] as PdfCosArray;

                if (fontBBox != null && fontBBox.Length == 4)
                {

                    double[] bbox = fontBBox.ToDoubleArray();

                    // Height of the box in glyph space, converted to 1/1000 units. For example, a
                    // box [0 -200 800 700] with vertical scale 0.001 gives |700 - (-200)| * 0.001
                    // * 1000 = 900. Math.Abs keeps the value positive for an inverted box.
                    double maxYValue = Math.Abs(bbox[3] - bbox[1]) * verticalScale * 1000;

                    ascent = maxYValue;
                    capHeight = maxYValue;

                }

                // Only ascent, descent, capHeight and the name are known here. All other metrics
                // are 0 and the bounding box is all zeros.
                Type1FontMetrics fontMetricsInstance = new Type1FontMetrics(baseFont, ascent, descent, 0, capHeight, 0, 0, 0, 0, 0, new double[4]);
                fontMetricsInstance.Widths = new int[256];
                // Fallback widths from the FileSet table at index 8, used as-is when the
                // dictionary has no Widths array.
                int[] widths = FileSet.charCodeWidths[8];

                PdfCosArray widthsArray = font[PdfNames.Widths] as PdfCosArray;
                if (widthsArray != null)
                {
                    widths = new int[widthsArray.Length];
                    double[] items = widthsArray.ToDoubleArray();

                    for (int i = 0; i < widths.Length; i++)
                    {
                        // Scales each width to 1/1000 units and rounds half up. For example, 600
                        // with horizontal scale 0.001 gives 600 * 0.001 * 1000 + 0.5 = 600.5,
                        // which truncates to 600.
                        widths[i] = (int)(items[i] * horizontalScale * 1000 + 0.5);
                    }

                }

                // With neither key present, all 256 codes are taken from the widths array starting
                // at code 0.
                int firstChar = font.GetKeyValueAsInt("/FirstChar", 0);
                int lastChar = font.GetKeyValueAsInt("/LastChar", 255);

                // Fills all 256 codes. For example, FirstChar 32, LastChar 34 and widths [250 333]
                // give code 32 = 250, 33 = 333, 34 = 333 (the last width is reused once the array
                // runs out), and every other code = 500. An empty widths array leaves codes in
                // range at 0.
                for (int i = 0; i < fontMetricsInstance.Widths.Length; i++)
                {
                    if (i < firstChar || i > lastChar)
                    {
                        fontMetricsInstance.Widths[i] = 500;
                    }
                    else
                    {
                        if (widths.Length > 0)
                        {
                            fontMetricsInstance.Widths[i] = (i - firstChar) < widths.Length ? widths[i - firstChar] : widths[widths.Length - 1];
                        }
                    }
                }


                fontMetrics = fontMetricsInstance;

            }
            else
            {

                // A DescendantFonts array selects the CID path. Without one, the font is treated
                // as simple and its own FontDescriptor is used.
                PdfCosDictionary fontDescriptor = null;

                PdfCosArray cidArray = font[PdfNames.DescendantFonts] as PdfCosArray;
                if (cidArray == null)
                {
                    fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;

                    if (fontDescriptor == null)
                    {
                        // Matches the exact /BaseFont name, slash included, against the FileSet
                        // name table. If that fails, the switch below tries a few aliases.
                        int fontFace =  Array.IndexOf(FileSet.baseFontNames, baseFont);

                        if (fontFace == -1)
                        {
                            // The numbers are positions in PdfStandardFontFace order: Helvetica 0,
                            // TimesRoman 4, Courier 8, CourierBold 9. This matches the order in
                            // which PdfStandardFont indexes the same FileSet tables.
                            switch (baseFont)
                            {
                                case "/Arial":
                                    fontFace = 0;
                                    break;
                                case "/TimesNewRoman":
                                    fontFace = 4;
                                    break;
                                case "/CourierNew":
                                    fontFace = 8;
                                    break;
                                case "/CourierNew,Bold":
                                    fontFace = 9;
                                    break;
                             }
                        }

                        if (fontFace != -1)
                        {

                            Type1FontMetrics fontMetricsInstance = new Type1FontMetrics(baseFont, FileSet.ascents[fontFace], FileSet.descents[fontFace], 0, FileSet.capHeights[fontFace], FileSet.xHeights[fontFace], 0, 0, FileSet.averageWidths[fontFace], 0, FileSet.boundingBoxes[fontFace]);

                            // Cloned so that the per-code overrides below change only this
                            // instance and not the shared FileSet table.
                            fontMetricsInstance.Widths = (int[])FileSet.charCodeWidths[fontFace].Clone();

                            // Indexes 0 to 7 are the Helvetica and Times families in enum order.
                            // Their widths are re-mapped through the encoding, while the Courier,
                            // Symbol and ZapfDingbats entries keep the table's code order.
                            if (fontFace >= 0 && fontFace < 8)
                            {
                                Dictionary<char, int> widths = FileSet.GetUnicodeWidths(fontFace);

                                for (int i = 0; i < 256; i++)
                                {
                                    // Looks up each code's first Unicode character in the face's
                                    // Unicode width map. For example, if code 0x80 decodes to a
                                    // character with a width entry, that entry replaces the table
                                    // width for 0x80. Codes with no characters, or with no entry,
                                    // keep the cloned width.
                                    char[] chars = encoding.GetCharsForCode(i);
                                    if (chars != null && chars.Length > 0)
                                    {
                                        if (widths.ContainsKey(chars[0]))
                                        {
                                            fontMetricsInstance.Widths[i] = widths[chars[0]];
                                        }
                                    }
                                }

                            }

                            fontMetrics = fontMetricsInstance;

                        }

                    }
                    else
                    {

                        // Defaults for keys missing from the descriptor. Other metrics stay 0 and
                        // the box is all zeros.
                        double ascent = fontDescriptor.GetKeyValueAsNumber("/Ascent", 750);
                        double descent = fontDescriptor.GetKeyValueAsNumber("/Descent", -250);
                        double capHeight = fontDescriptor.GetKeyValueAsNumber("/CapHeight", 750);
                        Type1FontMetrics fontMetricsInstance = new Type1FontMetrics(baseFont, ascent, descent, 0, capHeight, 0, 0, 0, 0, 0, new double[4]);

                        fontMetricsInstance.Widths = new int[256];

                        // Fallback widths from the first FileSet table when the font has no Widths
                        // array.
                        int[] widths = FileSet.charCodeWidths[0];

                        PdfCosArray widthsArray = font[PdfNames.Widths] as PdfCosArray;
                        if (widthsArray != null)
                        {
                            // Unlike the Type3 path, these widths are taken as integers without
                            // any scaling.
                            widths = widthsArray.ToIntArray();
                        }


                        // The same fill rule as the Type3 branch: 500 outside FirstChar..LastChar,
                        // and the last width reused past the end of the array.
                        int firstChar = font.GetKeyValueAsInt("/FirstChar", 0);
                        int lastChar = font.GetKeyValueAsInt("/LastChar", 255);

                        for (int i = 0; i < fontMetricsInstance.Widths.Length; i++)
                        {
                            if (i < firstChar || i > lastChar)
                            {
                                fontMetricsInstance.Widths[i] = 500;
                            }
                            else
                            {
                                if (widths.Length > 0)
                                {
                                    fontMetricsInstance.Widths[i] = (i - firstChar) < widths.Length ? widths[i - firstChar] : widths[widths.Length - 1];
                                }
                            }
                        }


                        fontMetrics = fontMetricsInstance;
                    }

                }
                else
                {


                    // Only the first descendant font is used. If that element is not a dictionary,
                    // fontMetrics stays null.
                    PdfCosDictionary cidFont = cidArray[0] as PdfCosDictionary;
                    if (cidFont != null)
                    {

                        fontDescriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;

                        double ascent = fontDescriptor.GetKeyValueAsNumber("/Ascent", 750);
                        double descent = fontDescriptor.GetKeyValueAsNumber("/Descent", -250);
                        double capHeight = fontDescriptor.GetKeyValueAsNumber("/CapHeight", 750);
                        CidFontMetrics fontMetricsInstance = new CidFontMetrics(baseFont, ascent, descent, 0, capHeight, 0, 0, 0, 0, 0, new double[4]);

                        // The width returned by CidFontMetrics.GetCharacterWidth for any index
                        // that the array below does not set.
                        fontMetricsInstance.DefaultWidth = cidFont.GetKeyValueAsNumber("/DW", 1000);

                        // Parses the array under PdfNames.W, which holds two entry forms. A number
                        // followed by an array sets consecutive indexes. Three numbers set a whole
                        // range to one width. For example, [1 [500 600] 10 12 250] gives 1 = 500,
                        // 2 = 600, and 10, 11 and 12 = 250. Later entries overwrite earlier ones
                        // for the same index.
                        PdfCosArray widths = cidFont[PdfNames.W] as PdfCosArray;
                        if (widths != null)
                        {
                            for (int i = 0; i < widths.Length; i++)
                            {

                                PdfCosNumber cid = widths[i] as PdfCosNumber;
                                if (cid != null)
                                {
                                    int value = (int)cid.Value;

                                    if (i + 1 < widths.Length)
                                    {

                                        PdfCosArray w = widths[i + 1] as PdfCosArray;
                                        if (w != null)
                                        {
                                            double[] items = w.ToDoubleArray();

                                            for (int j = 0; j < items.Length; j++)
                                            {
                                                // Consecutive indexes starting at value. For
                                                // example, a start of 1 with [500 600] writes
                                                // indexes 1 and 2.
                                                fontMetricsInstance.Widths[value + j] = items[j];
                                            }

                                            // Skips the array just consumed, so that the loop's
                                            // own increment lands on the next start number.
                                            i++;

                                        }
                                        else
                                        {
                                            PdfCosNumber n = widths[i + 1] as PdfCosNumber;
                                            
                                            if (n != null)
                                            {
                                                if (i + 2 < widths.Length)
                                                {
                                                    PdfCosNumber width = widths[i + 2] as PdfCosNumber;
                                                    if (width != null)
                                                    {
                                                        // The end of the range is capped at MaxCid and the
                                                        // start at 0, so the loop runs from max(start, 0) to
                                                        // min(end, MaxCid) inclusive.
                                                        int last = Math.Min((int)n.Value, MaxCid);
                                                        double widthValue = width.Value;

                                                        for (int j = Math.Max(value, 0); j <= last; j++)
                                                        {
                                                            fontMetricsInstance.Widths[j] = widthValue;
                                                        }

                                                        // Skips the end and width numbers just consumed.
                                                        i += 2;

                                                    }
                                                }
                                                
                                            }
                                        }


                                    }

                                }

                            }
                        }

                        fontMetrics = fontMetricsInstance;

                    }

                }

            }

            return fontMetrics;
        }
        #endregion
    }
}
