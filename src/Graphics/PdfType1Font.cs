/*
 * Builds a simple single-byte PDF font, either from a metrics stream plus an optional font program
 * or from a font dictionary already in a PDF. On the stream path, metrics are parsed as AFM text
 * when the flag is true and otherwise through GroupAttribute, which the PFM factory selects.
 * BuildFontDictionary then fills a 256-entry width table and writes the font and descriptor
 * dictionaries. Both constructors end with ReadFontMetrics, which reads the descriptor back out of
 * FontCosDictionary into fontMetrics. GetCharWidth and EncodeStringOperand then use the width
 * table and the chosen encoding.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an Type 1 PdfFont font.
    /// PDF also supports Adobe Type 1 fonts with either Standard or User encoding.
    /// To use Type 1 PdfFonts, you need to provide tables in the PostScript format of PdfFont program (composite .PFB or text .PFA)
    /// and optionally the metrics in text (.AFM), binary (.PFM) or composite (.AMFM) format.
    /// This class allows you to specify the metric file using Stream object.
    /// For more information about PdfFont standards visit http://www.adobe.com/products/type/pdfs/main.html.
    /// </summary>
    public class PdfType1Font : PdfFont
    {
        /// <summary>
        /// Widths indexed directly by single-byte character code, 256 entries once filled; it stays
        /// null when a wrapped dictionary has no Widths array, and GetCharWidth then returns 0 for
        /// every character.
        /// </summary>
        private double[] fontWidths;

        /// <summary>
        /// Size is set first and the metrics stream is parsed before the dictionary is built; the
        /// font program stream is passed on, and so embedded, only when namesInstance is true.
        /// </summary>
        internal PdfType1Font(Stream currentUrl, bool dataMap, Stream addressPosition, double windowDisposed, bool namesInstance)
        {
            Size = windowDisposed;
            ControlProvider editorTable;
            if (dataMap)
            {
                editorTable = EditorTable.ParseAfm(currentUrl);
            }
            else
            {
                GroupAttribute groupAttribute = new GroupAttribute("");
                editorTable = groupAttribute.BatchBuildStream(currentUrl);
            }

            FontCosDictionary = BuildFontDictionary(editorTable, namesInstance ? addressPosition : null);
            // Stream-built fonts encode through PcitureSettings.ReduceAction, the same encoder
            // GetCharWidth uses to find a width index, so measured and written codes agree.
            encoding = PcitureSettings.ReduceAction;
            // Must run after FontCosDictionary is assigned, because it reads the descriptor back
            // from that dictionary.
            ReadFontMetrics();
        }

        internal PdfType1Font(PdfCosDictionary currentUrl)
        {
            FontCosDictionary = currentUrl;
            if (currentUrl[PdfNames.Widths] is PdfCosArray pdfCosArray)
            {
                double[] dataMap = pdfCosArray.ToDoubleArray();
                // FirstChar and LastChar default to 0 and 255 when absent, so a Widths array
                // without them is read as starting at code 0.
                int num = currentUrl.GetKeyValueAsInt("/FirstChar", 0);
                int num2 = currentUrl.GetKeyValueAsInt("/LastChar", 255);
                fontWidths = new double[256];
                // Widths[k] belongs to code FirstChar + k; the loop clamps to codes 0..255 and
                // leaves codes past the end of the array at 0. Example: FirstChar 32, LastChar 126
                // and 95 widths give code 32 = Widths[0] and code 126 = Widths[94], while codes
                // 0..31 and 127..255 stay 0.
                for (int i = System.Math.Max(num, 0); i <= num2 && i < fontWidths.Length; i++)
                {
                    // Computed in long so that a large negative FirstChar cannot overflow the
                    // subtraction.
                    long index = (long)i - num;
                    if (index < dataMap.Length)
                    {
                        fontWidths[i] = dataMap[index];
                    }
                }
            }

            // Wrapped fonts take their encoding from the dictionary's own Encoding entry instead
            // of the fixed encoder.
            encoding = PdfEncoding.CreateEncoding(currentUrl[PdfNames.Encoding]);
            ReadFontMetrics();
        }

        /// <summary>
        /// Creates an PDF PdfFont with AFM metrics.
        /// </summary>
        public static PdfType1Font CreateWithAfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
            => new PdfType1Font(metricsStream, true, fontStream, size, embed);

        /// <summary>
        /// Creates and PDF font with PFM Metrics.
        /// </summary>
        /// <param name="metricsStream">Metric stream.</param>
        /// <param name="fontStream">Font Stream.</param>
        /// <param name="size">font size.</param>
        /// <param name="embed">true if to embed font into PDF.</param>
        /// <returns>PDF font.</returns>
        public static PdfType1Font CreateWithPfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
            => new PdfType1Font(metricsStream, false, fontStream, size, embed);

        /// <summary>
        /// Codes with no AFM width get the space width, which is 0 if the metrics listed no code
        /// 32. The table becomes the Widths array with FirstChar 0 and LastChar 255, so array
        /// position equals code.
        /// </summary>
        private PdfCosDictionaryContainer BuildFontDictionary(ControlProvider currentUrl, System.IO.Stream dataMap)
        {
            fontWidths = new double[256];
            int i;
            for (i = 0; i < 256; i++)
            {
                if (currentUrl.AfmCharWidths.ContainsKey(i))
                {
                    fontWidths[i] = currentUrl.AfmCharWidths[i];
                }
                else
                {
                    fontWidths[i] = currentUrl.AfmSpaceWidth;
                }
            }

            PdfCosDictionaryContainer pdfCosDictionaryContainer = new PdfCosDictionaryContainer();
            pdfCosDictionaryContainer[PdfNames.Type] = PdfNames.FontDescriptor;
            // The font name is escaped for use as a PDF name and prefixed with a slash; the same
            // value is reused for BaseFont and Name below.
            pdfCosDictionaryContainer[PdfNames.FontName] = new PdfCosName("/" + AssemblySerializer.EscapeName(currentUrl.AfmFontName));
            pdfCosDictionaryContainer[PdfNames.CapHeight] = new PdfCosNumber(currentUrl.AfmCapHeight);
            pdfCosDictionaryContainer[PdfNames.Ascent] = new PdfCosNumber(currentUrl.AfmAscender);
            pdfCosDictionaryContainer[PdfNames.Descent] = new PdfCosNumber(currentUrl.AfmDescender);
            pdfCosDictionaryContainer[PdfNames.ItalicAngle] = new PdfCosNumber(currentUrl.AfmItalicAngle);
            pdfCosDictionaryContainer[PdfNames.StemV] = new PdfCosNumber(currentUrl.AfmStdVW);
            pdfCosDictionaryContainer[PdfNames.FontBBox] = new PdfCosArray(currentUrl.AfmFontBBox);
            pdfCosDictionaryContainer[PdfNames.Flags] = new PdfCosNumber(currentUrl.AfmFlags);
            if (dataMap != null)
            {
                int[] array = new int[3];
                // Returns the three section bodies concatenated and, through the out array, the
                // three lengths declared in their headers.
                PdfBlockStream pdfBlockStream = MenuItemList.BatchBuildGroup(dataMap, out array);
                PdfCosStream pdfCosStream = new PdfCosStream();
                // Only the deflated copy is stored, so the uncompressed block stream can be
                // disposed right after; Filter tells readers to inflate it.
                pdfCosStream.InternalStream = PluginHelper.DeflateData(pdfBlockStream);
                pdfBlockStream.Dispose();
                pdfBlockStream = null;
                pdfCosStream[PdfNames.Filter] = PdfNames.FlateDecode;
                // Length1 to Length3 are the declared header lengths of the three sections, not
                // measured sizes of the copied data.
                pdfCosStream[PdfNames.Length1] = new PdfCosNumber(array[0]);
                pdfCosStream[PdfNames.Length2] = new PdfCosNumber(array[1]);
                pdfCosStream[PdfNames.Length3] = new PdfCosNumber(array[2]);
                pdfCosDictionaryContainer[PdfNames.FontFile] = pdfCosStream;
            }

            PdfCosDictionaryContainer pdfCosDictionaryContainer2 = new PdfCosDictionaryContainer();
            pdfCosDictionaryContainer2[PdfNames.Type] = PdfNames.Font;
            pdfCosDictionaryContainer2[PdfNames.Subtype] = PdfNames.Type1;
            pdfCosDictionaryContainer2[PdfNames.BaseFont] = new PdfCosName("/" + AssemblySerializer.EscapeName(currentUrl.AfmFontName));
            pdfCosDictionaryContainer2[PdfNames.Name] = new PdfCosName("/" + AssemblySerializer.EscapeName(currentUrl.AfmFontName));
            // Encoding is written as WinAnsiEncoding whatever EncodingScheme the metrics declared.
            pdfCosDictionaryContainer2[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
            pdfCosDictionaryContainer2[PdfNames.FirstChar] = new PdfCosNumber(0.0);
            pdfCosDictionaryContainer2[PdfNames.LastChar] = new PdfCosNumber(255.0);
            PdfCosArray pdfCosArray = new PdfCosArray(fontWidths);
            pdfCosDictionaryContainer2[PdfNames.Widths] = pdfCosArray;
            pdfCosDictionaryContainer2[PdfNames.FontDescriptor] = pdfCosDictionaryContainer;
            return pdfCosDictionaryContainer2;
        }

        /// <summary>
        /// Rebuilds fontMetrics from the descriptor whichever constructor produced it; without a
        /// descriptor, fontMetrics is left unchanged. A missing FontName defaults to a lone slash,
        /// so dropping the first character yields an empty family name.
        /// </summary>
        private void ReadFontMetrics()
        {
            if (FontCosDictionary[PdfNames.FontDescriptor] is PdfCosDictionary pdfCosDictionary)
            {
                string familyName = AssemblySerializer.UnescapeName(pdfCosDictionary.GetKeyValueAsString("/FontName", "/").Substring(1));
                PdfCosArray pdfCosArray = pdfCosDictionary[PdfNames.FontBBox] as PdfCosArray;
                if (pdfCosArray == null)
                {
                    // A missing or non-array FontBBox becomes four zeros, so the metrics always
                    // get a four-number box.
                    pdfCosArray = new PdfCosArray(new double[4]);
                }

                // Absent numeric keys read as 0; BuildFontDictionary never writes Leading,
                // XHeight, StemH, AvgWidth or MaxWidth, so stream-built fonts always get 0 for
                // those.
                double ascent = pdfCosDictionary.GetKeyValueAsNumber("/Ascent", 0.0);
                double descent = pdfCosDictionary.GetKeyValueAsNumber("/Descent", 0.0);
                double leading = pdfCosDictionary.GetKeyValueAsNumber("/Leading", 0.0);
                double capHeight = pdfCosDictionary.GetKeyValueAsNumber("/CapHeight", 0.0);
                double xHeight = pdfCosDictionary.GetKeyValueAsNumber("/XHeight", 0.0);
                double stemV = pdfCosDictionary.GetKeyValueAsNumber("/StemV", 0.0);
                double stemH = pdfCosDictionary.GetKeyValueAsNumber("/StemH", 0.0);
                double averageWidth = pdfCosDictionary.GetKeyValueAsNumber("/AvgWidth", 0.0);
                double maximumWidth = pdfCosDictionary.GetKeyValueAsNumber("/MaxWidth", 0.0);
                fontMetrics = new PdfFontMetrics(familyName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maximumWidth, pdfCosArray.ToDoubleArray());
            }
        }

        /// <summary>
        /// Prefers CapHeight, then Ascent, then 750, treating negative or missing values as absent,
        /// and scales the choice as thousandths of Size. Example: Size 12 with CapHeight 700 gives
        /// 12 * 700 / 1000 = 8.4; with no descriptor it gives 12 * 750 / 1000 = 9.
        /// </summary>
        internal override double ScaledAscent
        {
            get
            {
                double num = 750.0;
                PdfCosDictionary pdfCosDictionary = FontCosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                num = pdfCosDictionary?.GetKeyValueAsNumber("/CapHeight", -1.0) ?? -1.0;
                if (num < 0.0)
                {
                    num = pdfCosDictionary?.GetKeyValueAsNumber("/Ascent", -1.0) ?? -1.0;
                    if (num < 0.0)
                    {
                        num = 750.0;
                    }
                }

                return Size * num / 1000.0;
            }
        }

        internal override double FontLineHeight => Size;

        internal override bool IsSimpleFont => true;

        /// <summary>
        /// Escapes the text and wraps it in parentheses to form a PDF literal string operand, then
        /// encodes the whole operand, parentheses included, with the font's encoding.
        /// </summary>
        internal override byte[] EncodeStringOperand(string currentUrl, bool dataMap)
        {
            currentUrl = "(" + EscapeText(currentUrl) + ")";
            return encoding.EncodeText(currentUrl);
        }

        /// <summary>
        /// Looks the width up by the first byte the fixed encoder produces for the character and
        /// returns it unscaled, as stored in the table; a null table gives 0.
        /// </summary>
        internal override double GetCharWidth(char currentUrl)
        {
            byte[] array = PcitureSettings.ReduceAction.EncodeText(currentUrl.ToString());
            double result = 0.0;
            if (fontWidths != null && array[0] < fontWidths.Length)
            {
                result = fontWidths[array[0]];
            }

            return result;
        }
    }
}
