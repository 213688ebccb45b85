/*
 * Exposes a structure element's layout attributes as typed properties, each reading and writing
 * one entry of the attribute's COS dictionary. Getters accept only the expected object type and
 * fall back to a fixed default when the entry is missing or of another type; setters overwrite the
 * entry. Enum properties are written as "/" plus the enum member's name and read back through
 * PdfEnumConverter. Colours are stored as three-number arrays and turned into byte RGB on read.
 * Some numeric properties use negative values as sentinels that are written as name tokens, so
 * reading them back returns the getter's default instead of the original number.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
	
 public class PdfStandardLayoutAttribute : PdfStructureElementAttribute
    {
        /// <summary>
        /// Every new instance stamps its dictionary with the owner O = Layout. This runs before any
        /// property can be set, so an attribute built here is always tagged as a layout attribute.
        /// </summary>
        public PdfStandardLayoutAttribute()
        {
            CosDictionary[PdfNames.O] = PdfNames.Layout;
        }

        /// <summary>
        /// Writing uses the enum member's name, so Block becomes /Block. Reading a missing or
        /// unrecognised entry gives Block.
        /// </summary>
        public PdfStandardLayoutPlacement Placement
        {
            // The stored string is passed with its leading slash, as the WritingMode getter shows
            // for the same method. An empty string, for a missing key, leads to the default.
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.Placement, ""), PdfStandardLayoutPlacement.Block); }
            set { CosDictionary[PdfNames.Placement] = new PdfCosName("/" + value); } 
        }

        public PdfStandardLayoutWritingMode WritingMode
        {
            get
            {
                // Missing entries and names not listed below both end in the default case and
                // yield LeftToRightTopToBottom.
                string val = CosDictionary.GetKeyValueAsString(PdfNames.WritingMode, "");

                 switch (val)
                {
                    case "/LrTb":
                        return PdfStandardLayoutWritingMode.LeftToRightTopToBottom;
                    case "/RlTb":
                        return PdfStandardLayoutWritingMode.RightToLeftTopToBottom;
                    case "/TbRl":
                        return PdfStandardLayoutWritingMode.TopToBottomRightToLeft;
                    case "/TbLr":
                        return PdfStandardLayoutWritingMode.TopToBottomLeftToRight;
                    case "/LrBt":
                        return PdfStandardLayoutWritingMode.LeftToRightBottomToTop;
                    case "/RlBt":
                        return PdfStandardLayoutWritingMode.RightToLeftBottomToTop;
                    case "/BtRl":
                        return PdfStandardLayoutWritingMode.BottomToTopRightToLeft;
                    case "/BtLr":
                        return PdfStandardLayoutWritingMode.BottomToTopLeftToRight;
                    default:
                        return PdfStandardLayoutWritingMode.LeftToRightTopToBottom;
                }
            }
            set
            {
                // Pre-set to /LrTb so that an enum value matched by no case is still written as a
                // valid name rather than an empty one.
                string val = "/LrTb";

                switch (value)
                {
                    case PdfStandardLayoutWritingMode.LeftToRightTopToBottom:
                        val = "/LrTb";
                        break;
                    case PdfStandardLayoutWritingMode.RightToLeftTopToBottom:
                        val = "/RlTb";
                        break;
                    case PdfStandardLayoutWritingMode.TopToBottomRightToLeft:
                        val = "/TbRl";
                        break;
                    case PdfStandardLayoutWritingMode.TopToBottomLeftToRight:
                        val = "/TbLr";
                        break;
                    case PdfStandardLayoutWritingMode.LeftToRightBottomToTop:
                        val = "/LrBt";
                        break;
                    case PdfStandardLayoutWritingMode.RightToLeftBottomToTop:
                        val = "/RlBt";
                        break;
                    case PdfStandardLayoutWritingMode.BottomToTopRightToLeft:
                        val = "/BtRl";
                        break;
                    case PdfStandardLayoutWritingMode.BottomToTopLeftToRight:
                        val = "/BtLr";
                        break;
                }
                
                CosDictionary[PdfNames.WritingMode] = new PdfCosName(val);
            }
        }
        
        public PdfRgbColor BackgroundColor
        {
            get 
            {
                PdfRgbColor res = null;

                // An entry that is not an array, or an array without exactly three items, gives
                // null rather than a partial colour.
                PdfCosArray val = CosDictionary[PdfNames.BackgroundColor] as PdfCosArray;
                if (val != null && val.Length == 3)
                {
                    double[] numbers = val.ToDoubleArray();
                    // Each component is scaled from the 0..1 range to a byte with rounding by
                    // adding 0.5 before the truncating cast: 0.5 gives 128.0 and then 128, and 1.0
                    // gives 255.5 and then 255.
                    res = new PdfRgbColor((byte)(255*numbers[0] + 0.5), (byte)(255 * numbers[1] + 0.5), (byte)(255 * numbers[2] + 0.5));
                }
                return res;
            }
            // Assigning null stores null under the key, and the getter then reads that as no
            // colour.
            set { CosDictionary[PdfNames.BackgroundColor] = value == null ? null : new PdfCosArray(value.ComponentArray); }
        }

        public PdfRgbColor BorderColor
        {
            get
            {
                PdfRgbColor res = null;

                // Same three-number array rule and byte rounding as BackgroundColor, applied to
                // the BorderColor key.
                PdfCosArray val = CosDictionary[PdfNames.BorderColor] as PdfCosArray;
                if (val != null && val.Length == 3)
                {
                    double[] numbers = val.ToDoubleArray();
                    res = new PdfRgbColor((byte)(255 * numbers[0] + 0.5), (byte)(255 * numbers[1] + 0.5), (byte)(255 * numbers[2] + 0.5));
                }
                return res;
            }
            set { CosDictionary[PdfNames.BorderColor] = value == null ? null : new PdfCosArray(value.ComponentArray); }
        }

        public PdfStandardLayoutBorderStyle BorderStyle
        {
            // Reading a missing or unrecognised value gives None.
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.BorderStyle, ""), PdfStandardLayoutBorderStyle.None); }
            set { CosDictionary[PdfNames.BorderStyle] = new PdfCosName("/" + value); }
        }

        public double BorderThickness
        {
            get 
            { 
                double res = 0;

                // Only a single number is read here. An entry of any other object type, such as an
                // array, also reads as 0.
                PdfCosNumber val = CosDictionary[PdfNames.BorderThickness] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.BorderThickness] = new PdfCosNumber(value); }
        }

        public double Padding
        {
            get
            {
                double res = 0;

                // As with BorderThickness, a missing entry or one that is not a single number
                // gives 0.
                PdfCosNumber val = CosDictionary[PdfNames.Padding] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.Padding] = new PdfCosNumber(value); }
        }

        public PdfRgbColor Color
        {
            get
            {
                PdfRgbColor res = null;

                // Stored as a three-number array. The getter rejects other lengths and rounds each
                // component to a byte in the same way as BackgroundColor.
                PdfCosArray val = CosDictionary[PdfNames.Color] as PdfCosArray;
                if (val != null && val.Length == 3)
                {
                    double[] numbers = val.ToDoubleArray();
                    res = new PdfRgbColor((byte)(255 * numbers[0] + 0.5), (byte)(255 * numbers[1] + 0.5), (byte)(255 * numbers[2] + 0.5));
                }
                return res;
            }
            set { CosDictionary[PdfNames.Color] = value == null ? null : new PdfCosArray(value.ComponentArray); }
        }

        public double SpaceBefore
        {
            get
            {
                double res = 0;

                // A missing entry, or one that is not a number, gives 0. The same rule holds for
                // SpaceAfter and for the three indent properties below.
                PdfCosNumber val = CosDictionary[PdfNames.SpaceBefore] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.SpaceBefore] = new PdfCosNumber(value); }
        }

        public double SpaceAfter
        {
            get
            {
                double res = 0;

                PdfCosNumber val = CosDictionary[PdfNames.SpaceAfter] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.SpaceAfter] = new PdfCosNumber(value); }
        }

        public double StartIndent
        {
            get
            {
                double res = 0;

                PdfCosNumber val = CosDictionary[PdfNames.StartIndent] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.StartIndent] = new PdfCosNumber(value); }
        }

        public double EndIndent
        {
            get
            {
                double res = 0;

                // EndIndent follows the same pattern as StartIndent: a missing entry or one of
                // another type reads as 0.
                PdfCosNumber val = CosDictionary[PdfNames.EndIndent] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.EndIndent] = new PdfCosNumber(value); }
        }

        public double TextIndent
        {
            get
            {
                double res = 0;

                // TextIndent also reads as 0 when absent, so a stored 0 cannot be told apart from
                // a missing entry.
                PdfCosNumber val = CosDictionary[PdfNames.TextIndent] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.TextIndent] = new PdfCosNumber(value); }
        }

        public PdfStandardLayoutTextAlign TextAlign
        {
            // Reading a missing or unrecognised entry gives Start.
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.TextAlign, ""), PdfStandardLayoutTextAlign.Start); }
            set { CosDictionary[PdfNames.TextAlign] = new PdfCosName("/" + value); }
        }
        
        public PdfStandardRectangle BoundingBox
        {
            get
            {
                PdfStandardRectangle res = null;

                PdfCosArray val = CosDictionary[PdfNames.BBox] as PdfCosArray;
                // Only a four-element array yields a rectangle. Any other length, or a non-array,
                // gives null.
                if (val != null && val.Length == 4)
                {
                    res = new PdfStandardRectangle(val.ToDoubleArray());
                }
                return res;
            }
            // The rectangle's own CosArray is stored under BBox. Null stores null, which the
            // getter reports as no box.
            set { CosDictionary[PdfNames.BBox] = value == null ? null : value.CosArray; }
        }

        public double Width
        {
            get 
            {
                // -1 is returned when the entry is missing or is a name. This includes /Auto,
                // which the setter writes for negative input.
                double res = -1;

                PdfCosNumber val = CosDictionary[PdfNames.Width] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set 
            {
                // A negative width is the sentinel for automatic sizing. For example, setting -5
                // writes /Auto, and reading it back gives -1, not -5.
                if (value < 0)
                {
                    CosDictionary[PdfNames.Width] = new PdfCosName("/Auto");
                    return;
                }

                CosDictionary[PdfNames.Width] = new PdfCosNumber(value);                    
            }
        }

        public double Height
        {
            get
            {
                // As with Width, -1 means missing or non-numeric, including the /Auto name.
                double res = -1;

                PdfCosNumber val = CosDictionary[PdfNames.Height] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set 
            {
                // Any negative height is written as /Auto, and the getter then reports -1.
                if (value < 0)
                {
                    CosDictionary[PdfNames.Height] = new PdfCosName("/Auto");
                    return;
                }

                CosDictionary[PdfNames.Height] = new PdfCosNumber(value);
            }
        }

        public PdfStandardLayoutBlockAlign BlockAlign
        {
            // Reading a missing or unrecognised entry gives Before.
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.BlockAlign, ""), PdfStandardLayoutBlockAlign.Before); }
            set { CosDictionary[PdfNames.BlockAlign] = new PdfCosName("/" + value); }
        }

        public PdfStandardLayoutInlineAlign InlineAlign
        {
            // Reading a missing or unrecognised entry gives Start.
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.InlineAlign, ""), PdfStandardLayoutInlineAlign.Start); }
            set { CosDictionary[PdfNames.InlineAlign] = new PdfCosName("/" + value); }
        }

        /// <summary>
        /// Uses the same enum as BorderStyle but the separate TBorderStyle key, with None as its
        /// default.
        /// </summary>
        public PdfStandardLayoutBorderStyle TableCellBorderStyle
        {
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.TBorderStyle, ""), PdfStandardLayoutBorderStyle.None); }
            set { CosDictionary[PdfNames.TBorderStyle] = new PdfCosName("/" + value); }
        }

        /// <summary>
        /// Reads and writes the TPadding key, defaulting to 0 when the entry is absent or not a
        /// number.
        /// </summary>
        public double TableCellPadding
        {
            get
            {
                double res = 0;

                PdfCosNumber val = CosDictionary[PdfNames.TPadding] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.TPadding] = new PdfCosNumber(value); }
        }

        public double BaselineShift
        {
            get
            {
                // A missing or non-numeric shift reads as 0.
                double res = 0;

                PdfCosNumber val = CosDictionary[PdfNames.BaselineShift] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.BaselineShift] = new PdfCosNumber(value); }
        }

        public double LineHeight
        {
            get
            {
                // -1 is returned for a missing entry and for either name written by the setter, so
                // /Normal and /Auto read back the same.
                double res = -1;

                PdfCosNumber val = CosDictionary[PdfNames.LineHeight] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set
            {
                // Two sentinel ranges apply here. Values of -2 or lower write /Normal, so -3 gives
                // /Normal.
                if (value <= -2)
                {
                    CosDictionary[PdfNames.LineHeight] = new PdfCosName("/Normal");
                    return;
                }

                // Values above -2 up to and including 0 write /Auto, so -1 and 0 both give /Auto.
                // Only strictly positive values are stored as numbers.
                if (value <= 0)
                {
                    CosDictionary[PdfNames.LineHeight] = new PdfCosName("/Auto");
                    return;
                }

                CosDictionary[PdfNames.LineHeight] = new PdfCosNumber(value);
            }
        }
        public PdfStandardLayoutTextPosition TextPosition
        {
            get
            {
                // Starts at Normal, so a missing entry or an unknown name falls through the switch
                // and yields Normal.
                PdfStandardLayoutTextPosition res = PdfStandardLayoutTextPosition.Normal;

                string val = CosDictionary.GetKeyValueAsString(PdfNames.TextPosition, "");

                switch (val)
                {
                    case "/Sub":
                        res = PdfStandardLayoutTextPosition.Subscript;
                        break;
                    case "/Sup":
                        res = PdfStandardLayoutTextPosition.Superscript;
                        break;
                    case "/Normal":
                        res = PdfStandardLayoutTextPosition.Normal;
                        break;
                }
                return res;
            }
            set
            {
                // Pre-set to /Normal so that an enum value with no matching case still writes a
                // valid name.
                string val = "/Normal";
                switch (value)
                {
                    case PdfStandardLayoutTextPosition.Normal:
                        val = "/Normal";
                        break;
                    case PdfStandardLayoutTextPosition.Subscript:
                        val = "/Sub";
                        break;
                    case PdfStandardLayoutTextPosition.Superscript:
                        val = "/Sup";
                        break;
                }

                CosDictionary[PdfNames.TextPosition] = new PdfCosName(val);
            }
        }

        public PdfRgbColor TextDecorationColor
        {
            get
            {
                PdfRgbColor res = null;

                // Uses the same three-number array rule and byte rounding as the other colour
                // properties.
                PdfCosArray val = CosDictionary[PdfNames.TextDecorationColor] as PdfCosArray;
                if (val != null && val.Length == 3)
                {
                    double[] numbers = val.ToDoubleArray();
                    res = new PdfRgbColor((byte)(255 * numbers[0] + 0.5), (byte)(255 * numbers[1] + 0.5), (byte)(255 * numbers[2] + 0.5));
                }
                return res;
            }
            set { CosDictionary[PdfNames.TextDecorationColor] = value == null ? null : new PdfCosArray(value.ComponentArray); }
        }
       
        public double TextDecorationThickness
        {
            get
            {
                // A missing or non-numeric thickness reads as 0.
                double res = 0;

                PdfCosNumber val = CosDictionary[PdfNames.TextDecorationThickness] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set
            {
                // Negative input is clamped, so -2 is stored as 0 and the stored value is never
                // below 0.
                if (value < 0)
                {
                    value = 0;
                }
                CosDictionary[PdfNames.TextDecorationThickness] = new PdfCosNumber(value); 
            }
        }

        public PdfStandardLayoutTextDecorationType TextDecorationType
        {
            // Reading a missing or unrecognised entry gives None.
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.TextDecorationType, ""), PdfStandardLayoutTextDecorationType.None); }
            set { CosDictionary[PdfNames.TextDecorationType] = new PdfCosName("/" + value); }
        }

        public PdfStandardLayoutRubyAlign RubyAlign
        {
            // Reading a missing or unrecognised entry gives Distribute.
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.RubyAlign, ""), PdfStandardLayoutRubyAlign.Distribute); }
            set { CosDictionary[PdfNames.RubyAlign] = new PdfCosName("/" + value); }
        }
        public PdfStandardLayoutRubyPosition RubyPosition
        {
            // Reading a missing or unrecognised entry gives Before.
            get { return PdfEnumConverter.FromPdfName(CosDictionary.GetKeyValueAsString(PdfNames.RubyPosition, ""), PdfStandardLayoutRubyPosition.Before); }
            set { CosDictionary[PdfNames.RubyPosition] = new PdfCosName("/" + value); }
        }

        public int GlyphOrientationVertical
        {
            get
            {
                // -1 stands for missing or for the /Auto name that the setter writes for negative
                // input.
                int res = -1;

                PdfCosNumber val = CosDictionary[PdfNames.GlyphOrientationVertical] as PdfCosNumber;
                if (val != null)
                {
                    // The cast truncates toward zero, so a stored 90.0 reads as 90 and 89.9 as 89.
                    res = (int)val.Value;
                }
                return res;
            }
            set
            {
                // Any negative angle is stored as /Auto, and reading it back gives -1.
                if (value < 0)
                {
                    CosDictionary[PdfNames.GlyphOrientationVertical] = new PdfCosName("/Auto");
                    return;
                }

                CosDictionary[PdfNames.GlyphOrientationVertical] = new PdfCosNumber(value); 
            }
        }
        
        public int ColumnCount
        {
            get
            {
                // 1 is the default when the entry is absent or not a number. The cast truncates
                // fractional counts.
                int res = 1;

                PdfCosNumber val = CosDictionary[PdfNames.ColumnCount] as PdfCosNumber;
                if (val != null)
                {
                    res = (int)val.Value;
                }
                return res;
            }
            // Counts below 1 store null under the key, so setting 0 later reads back as the
            // default of 1.
            set { CosDictionary[PdfNames.ColumnCount] = value < 1 ? null : new PdfCosNumber(value); }
        }

        public double ColumnGap
        {
            get
            {
                // The default here is 1, not 0, when the entry is absent or not a single number.
                double res = 1;

                PdfCosNumber val = CosDictionary[PdfNames.ColumnGap] as PdfCosNumber;
                if (val != null)
                {
                    res = val.Value;
                }
                return res;
            }
            set { CosDictionary[PdfNames.ColumnGap] = new PdfCosNumber(value); }
        }

        public double[] ColumnWidths
        {
            // The entry may hold either a single number or an array, and both are returned as an
            // array. For example, a stored 72 reads as {72}, and neither form gives null.
            get
            {
                double[] res = null;
                
                PdfCosNumber val = CosDictionary[PdfNames.ColumnWidths] as PdfCosNumber;
                if (val != null)
                {
                    res = new double[] {val.Value};
                }
                else
                {
                    PdfCosArray val1 = CosDictionary[PdfNames.ColumnWidths] as PdfCosArray;
                    if (val1 != null)
                    {
                        res = val1.ToDoubleArray();
                    }
                }
                return res;
            }
            set
            {
                // Null and empty input both store null under the key, and the getter then returns
                // null.
                if (value == null || value.Length == 0)
                {
                    CosDictionary[PdfNames.ColumnWidths] = null;
                    return;
                }
                // A single width is stored as a bare number rather than a one-element array. It
                // still reads back as a one-element array.
                if (value.Length == 1)
                {
                    CosDictionary[PdfNames.ColumnWidths] = new PdfCosNumber(value[0]);
                    return;
                }
                
                CosDictionary[PdfNames.ColumnWidths] = new PdfCosArray(value);
            }
        }
    }
}
