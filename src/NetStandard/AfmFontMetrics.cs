/*
 * Reads Adobe Font Metrics text into a record used to build Type 1 font dictionaries.
 * ControlProvider holds the values, starting from constructor defaults so any key the file omits
 * still has a value, and derives descriptor flag bits from them. EditorTable.ParseAfm fills it in
 * three passes over one reader: header keys up to StartCharMetrics, one line per character up to
 * EndCharMetrics, then a skip to EndFontMetrics. Each missing marker throws, and the space width,
 * code range and maximum width are derived during the character pass.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    internal class ControlProvider
    {

        private string afmFontName;

        private string fullName;

        private string afmFamilyName;

        private string afmWeight;

        private double afmItalicAngle;

        private bool afmIsFixedPitch;

        private string afmCharacterSet;

        private double[] fontBoundingBox;

        private double underlinePosition;

        private double underlineThickness;

        private double capHeight;

        private double xHeight;

        private double ascender;

        private double afmDescender;

        private double afmStdHW;

        private double stemV;

        /// <summary>
        /// Widths keyed by the character code from each line's C field; a key of -1 can appear for
        /// glyphs listed with that code.
        /// </summary>
        private Dictionary<int, double> charWidths;

        /// <summary>
        /// Width of code 32; it stays 0 when the metrics list no such code, and PdfType1Font uses
        /// it for every code without its own width.
        /// </summary>
        private double spaceWidth;

        private double maxWidth;

        /// <summary>
        /// Lowest and highest listed codes; with no character lines, ParseAfm leaves them at its
        /// starting values 999 and 0.
        /// </summary>
        private int firstChar;

        private int afmLastChar;

        /// <summary>
        /// As the default, this scheme matches neither standard name, so AfmFlags sets 0x4 for it.
        /// </summary>
        private string afmEncodingScheme = "FontSpecific";

        /// <summary>
        /// Defaults apply to any header key missing from the file; for example, without a CapHeight
        /// line the descriptor gets 700. Space width, maximum width and the code range are not set
        /// here and read 0 until ParseAfm fills them.
        /// </summary>
        internal ControlProvider()
        {
            afmFontName = "";
            fullName = "";
            afmFamilyName = "";
            afmWeight = "";
            afmItalicAngle = 0.0;
            afmIsFixedPitch = false;
            afmCharacterSet = "";
            fontBoundingBox = new double[4]
            {
                -50.0,
                -200.0,
                1000.0,
                900.0
            };
            underlinePosition = -100.0;
            underlineThickness = 50.0;
            afmEncodingScheme = "FontSpecific";
            capHeight = 700.0;
            xHeight = 480.0;
            ascender = 800.0;
            afmDescender = -200.0;
            afmStdHW = 0.0;
            stemV = 80.0;
            charWidths = new Dictionary<int, double>();
        }

        internal string AfmFontName { get => afmFontName; set => afmFontName = value; }

        internal string AfmFullName { get => fullName; set => fullName = value; }

        internal string AfmFamilyName { get => afmFamilyName; set => afmFamilyName = value; }

        internal string AfmWeight { get => afmWeight; set => afmWeight = value; }

        internal double AfmItalicAngle { get => afmItalicAngle; set => afmItalicAngle = value; }

        internal bool AfmIsFixedPitch { get => afmIsFixedPitch; set => afmIsFixedPitch = value; }

        internal string AfmCharacterSet { get => afmCharacterSet; set => afmCharacterSet = value; }

        internal double[] AfmFontBBox { get => fontBoundingBox; set => fontBoundingBox = value; }

        internal double AfmUnderlinePosition { get => underlinePosition; set => underlinePosition = value; }

        internal double AfmUnderlineThickness { get => underlineThickness; set => underlineThickness = value; }

        internal string AfmEncodingScheme { get => afmEncodingScheme; set => afmEncodingScheme = value; }

        internal double AfmCapHeight { get => capHeight; set => capHeight = value; }

        internal double AfmXHeight { get => xHeight; set => xHeight = value; }

        internal double AfmAscender { get => ascender; set => ascender = value; }

        internal double AfmDescender { get => afmDescender; set => afmDescender = value; }

        internal double AfmStdHW { get => afmStdHW; set => afmStdHW = value; }

        internal double AfmStdVW { get => stemV; set => stemV = value; }

        /// <summary>
        /// Exposes the live dictionary with no setter; ParseAfm adds widths through this property.
        /// </summary>
        internal Dictionary<int, double> AfmCharWidths => charWidths;

        /// <summary>
        /// Combines bits from the parsed values: 1 for fixed pitch; 0x20 for either standard
        /// encoding scheme name and 0x4 otherwise; 0x40 for a negative italic angle; 0x20000 for a
        /// name containing Caps or ending in SC; 0x40000 for a weight of exactly Bold. Example:
        /// fixed pitch, StandardEncoding, ItalicAngle -12, Weight Bold and name Mono-BoldItalic
        /// give 0x1 | 0x20 | 0x40 | 0x40000 = 0x40061.
        /// </summary>
        internal int AfmFlags
        {
            get
            {
                int num = 0;
                if (AfmIsFixedPitch)
                {
                    num |= 1;
                }

                if (AfmEncodingScheme == "AdobeStandardEncoding" || AfmEncodingScheme == "StandardEncoding")
                {
                    num |= 0x20;
                }
                else
                {
                    num |= 0x4;
                }

                if (AfmItalicAngle < 0.0)
                {
                    num |= 0x40;
                }

                // Case-sensitive: SmallCaps matches but smallcaps does not.
                if (AfmFontName.IndexOf("Caps") >= 0 || AfmFontName.EndsWith("SC"))
                {
                    num |= 0x20000;
                }

                if (AfmWeight == "Bold")
                {
                    num |= 0x40000;
                }

                return num;
            }
        }

        internal double AfmSpaceWidth { get => spaceWidth; set => spaceWidth = value; }

        internal double AfmMaxWidth { get => maxWidth; set => maxWidth = value; }

        internal int AfmFirstChar { get => firstChar; set => firstChar = value; }

        internal int AfmLastChar { get => afmLastChar; set => afmLastChar = value; }
    }

    internal class EditorTable
    {
        public EditorTable()
        {
        }

        /// <summary>
        /// Reads the stream as UTF-8 lines; an empty stream, or a first line not beginning with
        /// StartFontMetrics, throws a plain Exception before any record is created.
        /// </summary>
        internal static ControlProvider ParseAfm(System.IO.Stream currentUrl)
        {
            System.IO.StreamReader streamReader = new System.IO.StreamReader(currentUrl, System.Text.Encoding.UTF8);
            string text = streamReader.ReadLine();
            if (text == null)
            {
                throw new System.Exception("The AFM stream is empty.");
            }

            if (!text.StartsWith("StartFontMetrics"))
            {
                throw new System.Exception("The AFM Stream is not valid because it does not starts with StartFontMetrics tag.");
            }

            ControlProvider controlProvider = new ControlProvider();
            bool flag = false;
            string[] array;
            do
            {
                text = streamReader.ReadLine();
                if (text == null)
                {
                    break;
                }

                // Header lines split on spaces. Single-token lines are skipped and unknown keys
                // ignored. Numbers parse with the invariant culture, so a malformed number throws
                // FormatException. String keys keep only the first word after the key, so a
                // multi-word FullName is stored as its first word.
                array = text.Split(new char[1]
                {
                    ' '
                }, StringSplitOptions.RemoveEmptyEntries);
                string text2;
                if (array.Length > 1)
                {
                    text2 = array[0];
                    switch (text2)
                    {
                        case "XHeight":
                            controlProvider.AfmXHeight = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "CapHeight":
                            controlProvider.AfmCapHeight = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Ascender":
                            controlProvider.AfmAscender = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Descender":
                            controlProvider.AfmDescender = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "UnderlinePosition":
                            controlProvider.AfmUnderlinePosition = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "UnderlineThickness":
                            controlProvider.AfmUnderlineThickness = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "ItalicAngle":
                            controlProvider.AfmItalicAngle = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "FontName":
                            controlProvider.AfmFontName = array[1];
                            break;
                        case "FullName":
                            controlProvider.AfmFullName = array[1];
                            break;
                        case "FamilyName":
                            controlProvider.AfmFamilyName = array[1];
                            break;
                        case "Weight":
                            controlProvider.AfmWeight = array[1];
                            break;
                        // FontBBox needs four numbers after the key; fewer raise
                        // IndexOutOfRangeException.
                        case "FontBBox":
                            controlProvider.AfmFontBBox = new double[4]
                            {
                            double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture),
                            double.Parse(array[2], System.Globalization.CultureInfo.InvariantCulture),
                            double.Parse(array[3], System.Globalization.CultureInfo.InvariantCulture),
                            double.Parse(array[4], System.Globalization.CultureInfo.InvariantCulture)
                            };
                            break;
                        case "EncodingScheme":
                            controlProvider.AfmEncodingScheme = array[1];
                            break;
                        case "CharacterSet":
                            controlProvider.AfmCharacterSet = array[1];
                            break;
                        case "IsFixedPitch":
                            // Only the exact lowercase token true counts as fixed pitch.
                            controlProvider.AfmIsFixedPitch = (array[1] == "true");
                            break;
                        // Ends the header pass; since single-token lines are skipped,
                        // StartCharMetrics is seen only when something follows it on the same
                        // line.
                        case "StartCharMetrics":
                            flag = true;
                            break;
                        case "StdHW":
                            controlProvider.AfmStdHW = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "StdVW":
                            controlProvider.AfmStdVW = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }
            while (!flag);
            // The loop also ends when the stream runs out, so this test tells the two exits apart.
            if (!flag)
            {
                throw new System.Exception("The StartCharMetrics section is missing in AFM stream.");
            }

            bool flag2 = false;
            double buildAssistant = 0.0;
            double changeEmulator = 0.0;
            // Starting values for the running minimum and maximum code; the first listed code
            // replaces each.
            int num = 999;
            int reducePciture = 0;
            while (true)
            {
                text = streamReader.ReadLine();
                if (text == null)
                {
                    break;
                }

                if (text.StartsWith("EndCharMetrics"))
                {
                    flag2 = true;
                    break;
                }

                // Splitting on spaces and semicolons turns C 65 ; WX 722 ; N A into the tokens C,
                // 65, WX, 722, N, A. Scanning stops after the first WX, so later fields are not
                // read; the code parses with the current culture.
                array = text.Split(new char[2]
                {
                    ' ',
                    ';'
                }, StringSplitOptions.RemoveEmptyEntries);
                // A line with no C field is treated as code 0.
                int num2 = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    bool flag3 = false;
                    string text3 = array[i];
                    if (text3 == "C")
                    {
                        num2 = int.Parse(array[i + 1]);
                    }
                    else if (text3 == "WX")
                    {
                        controlProvider.AfmCharWidths[num2] = double.Parse(array[i + 1], System.Globalization.CultureInfo.InvariantCulture);
                        flag3 = true;
                    }

                    if (flag3)
                    {
                        break;
                    }
                }

                // Code -1 entries keep their width but stay out of the statistics. Example: C 32 ;
                // WX 250 stores 250 under 32, sets the space width to 250 and can lower the
                // minimum to 32. A listed code with no WX on its line and no earlier width makes
                // these lookups throw KeyNotFoundException.
                if (num2 != -1)
                {
                    if (num2 == 32)
                    {
                        buildAssistant = controlProvider.AfmCharWidths[num2];
                    }

                    if (num2 < num)
                    {
                        num = num2;
                    }

                    if (num2 > reducePciture)
                    {
                        reducePciture = num2;
                    }

                    if (controlProvider.AfmCharWidths[num2] > changeEmulator)
                    {
                        changeEmulator = controlProvider.AfmCharWidths[num2];
                    }
                }

                num2 = -1;
            }

            // These results are stored before the EndCharMetrics check, but a missing marker still
            // throws and the record is not returned.
            controlProvider.AfmSpaceWidth = buildAssistant;
            controlProvider.AfmFirstChar = num;
            controlProvider.AfmLastChar = reducePciture;
            controlProvider.AfmMaxWidth = changeEmulator;
            if (!flag2)
            {
                throw new System.Exception("The EndCharMetrics section is missing in AFM stream.");
            }

            // Everything after EndCharMetrics, such as kerning data, is skipped until
            // EndFontMetrics; if the stream ends first, an exception is thrown.
            bool flag4 = false;
            while (true)
            {
                text = streamReader.ReadLine();
                if (text != null)
                {
                    if (!text.StartsWith("EndFontMetrics"))
                    {
                        continue;
                    }

                    flag4 = true;
                }

                break;
            }

            if (!flag4)
            {
                throw new System.Exception("The EndFontMetrics section is missing in AFM stream.");
            }

            return controlProvider;
        }
    }
}
