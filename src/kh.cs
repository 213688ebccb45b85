/*
 * Decodes Netpbm images P1 to P7 from a seekable stream into an ax image, filling each component's
 * sample array in raster order. Read first calls ReadHeader, which fills a PnmHeader and sets
 * IsValid only when the sizes and maximum value agree, and for P7 also the depth, the tuple type
 * and ENDHDR. Read then sizes the components and sets the image area from the import options'
 * offset and subsampling. It dispatches on the format to an ASCII, binary-sample or bitmap reader.
 * The line, word and integer helpers share one position, which ends just past the header where the
 * raster data begins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BitMiracle.Jpeg2k;

internal class PnmHeader
{
    public int Width;
    public int Height;
    public int MaxValue;
    public int Depth;
    public int Format;
    public bool IsRgb, IsRgbAlpha, IsGrayscale, IsGrayscaleAlpha, IsBlackAndWhite, IsValid;
}

internal static class PnmReader
{
    /// <summary>
    /// Only the first two bytes are tested: 'P' and then a digit from 1 to 7, so 'P6' passes while
    /// 'P8' or 'PX' fail; for a non-digit int.Parse throws, and the catch turns that into false.
    /// </summary>
    public static bool IsPnm(byte[] a)
    {
        if (a.Length <= 1)
        {
            return false;
        }

        try
        {
            int tmp = int.Parse(new string((char)a[1], 1));
            return a[0] == 'P' && tmp >= 1 && tmp <= 7;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns null when the header is invalid, the format is unknown, or width times height times
    /// components would exceed int.MaxValue; otherwise samples are read from the stream's current
    /// position.
    /// </summary>
    public static ax Read(Stream a, J2kImportOptions b)
    {
        ax axVar = null;
        var bbufs = new PnmHeader();
        ReadHeader(a, bbufs);
        if (!bbufs.IsValid)
        {
            return null;
        }

        int pamType = bbufs.Format;

        int componentCount;
        // P1/P4 bitmaps and P2/P5 gray maps have one component, P3/P6 have three, and P7 uses its
        // validated depth of 1 to 4.
        switch (pamType)
        {
            case 1:
            case 4:
                componentCount = 1;
                break;
            case 2:
            case 5:
                componentCount = 1;
                break;
            case 3:
            case 6:
                componentCount = 3;
                break;
            case 7:
                componentCount = bbufs.Depth;
                break;
            default:
                return null;
        }

        // The product is taken in long, so 50000 by 50000 by 3 is caught here instead of wrapping
        // in int arithmetic.
        if ((long)bbufs.Width * bbufs.Height * componentCount > int.MaxValue)
        {
            return null;
        }

        // Fewer than three components, P7 gray with alpha among them, are tagged grayscale; three
        // or four are tagged sRGB.
        aq colorSpace = componentCount < 3 ? aq.GRAYSCALE : aq.SRGB;
        // The precision is the bit count that holds MaxValue, raised to at least 8: MaxValue 15
        // gives 4 and is stored as 8, while 1023 gives 10.
        int precision = GetPrecision(bbufs.MaxValue);
        if (precision < 8)
        {
            precision = 8;
        }

        int width = bbufs.Width;
        int height = bbufs.Height;
        int dxO = b.SubsamplingDx;
        int dyO = b.SubsamplingDy;
        // Four entries cover the largest P7 depth; only the first componentCount are created, each
        // with aqf and aqg set to the precision, apz and aqa to the subsampling steps, and aqb and
        // aqc to the image size.
        av[] resolutionLevels = new av[4];
        for (int k = 0; k < componentCount; k++)
        {
            resolutionLevels[k] = new av();
            resolutionLevels[k].aqf = (uint)precision;
            resolutionLevels[k].aqg = (uint)precision;
            resolutionLevels[k].aqh = 0;
            resolutionLevels[k].apz = (uint)dxO;
            resolutionLevels[k].aqa = (uint)dyO;
            resolutionLevels[k].aqb = (uint)width;
            resolutionLevels[k].aqc = (uint)height;
        }

        axVar = new ax((uint)componentCount, resolutionLevels, colorSpace);
        axVar.aqw = (uint)b.ImageLeft;
        axVar.aqx = (uint)b.ImageTop;
        // The right and bottom bounds lie one past the last subsampled position: ImageLeft 0,
        // width 4 and dx 2 give 0 + 3 * 2 + 1 = 7.
        axVar.aqy = (uint)(b.ImageLeft + (width - 1) * dxO + 1);
        axVar.aqz = (uint)(b.ImageTop + (height - 1) * dyO + 1);
        int i;
        int j;
        uint tuple;

        // For ASCII gray and color, lines are parsed onto a stack and consumed in file order, one
        // value per component per pixel.
        if (pamType == 2 || pamType == 3)
        {
            var tupleStack = new Stack<uint>(width * componentCount);
            for (i = 0; i < width * height; i++)
            {
                for (j = 0; j < componentCount; j++)
                {
                    while (tupleStack.Count == 0 && a.Position < a.Length)
                    {
                        ReadAsciiValues(a, tupleStack);
                    }

                    tuple = tupleStack.Pop();
                    // Each value is rescaled from 0..MaxValue to 0..2^precision-1 in long
                    // arithmetic: with MaxValue 15 and precision 8, the value 7 becomes 7 * 255 /
                    // 15 = 119.
                    axVar.arc[j].aqt[i] = (int)(tuple * ((1L << precision) - 1) / bbufs.MaxValue);
                }
            }
        }
        else if (pamType == 5 || pamType == 6 || pamType == 7 && (bbufs.IsGrayscale || bbufs.IsGrayscaleAlpha || bbufs.IsRgb || bbufs.IsRgbAlpha))
        {
            // A precision below 9 means MaxValue is under 256, so each sample is one byte scaled
            // to 0..255 (with MaxValue 100, 50 becomes 127); otherwise two bytes are joined high
            // byte first and left unscaled.
            bool byteSample = precision < 9;
            for (i = 0; i < width * height; i++)
            {
                for (j = 0; j < componentCount; j++)
                {
                    byte hiByte = (byte)a.ReadByte();

                    if (byteSample)
                    {
                        axVar.arc[j].aqt[i] = hiByte * 255 / bbufs.MaxValue;
                    }
                    else
                    {
                        byte loByte = (byte)a.ReadByte();
                        axVar.arc[j].aqt[i] = (hiByte << 8) | loByte;
                    }
                }
            }
        }
        else if (pamType == 1)
        {
            var tupleStack = new Stack<uint>(width);
            for (i = 0; i < width * height; i++)
            {
                while (tupleStack.Count == 0 && a.Position < a.Length)
                {
                    ReadAsciiValues(a, tupleStack);
                }

                tuple = tupleStack.Pop();
                // In P1 a 1 means black, so it maps to 0 and a 0 maps to 255.
                axVar.arc[0].aqt[i] = tuple != 0 ? 0 : 255;
            }
        }
        else if (pamType == 4)
        {
            // n runs on across rows while bitIndex restarts at each row, because each P4 row
            // begins on a fresh byte: width 10 uses two bytes per row and skips the last six bits
            // of the second byte.
            int n = 0;
            for (i = 0; i < height; i++)
            {
                int bitIndex = -1;
                byte currentByte = 0;
                for (j = 0; j < width; j++)
                {
                    if (bitIndex == -1)
                    {
                        bitIndex = 7;
                        currentByte = (byte)a.ReadByte();
                    }

                    // Bits are taken from the most significant end, and a set bit means black as
                    // in P1.
                    axVar.arc[0].aqt[n] = ((currentByte >> bitIndex) & 1) != 0 ? 0 : 255;
                    bitIndex--;
                    n++;
                }
            }
        }
        else if (pamType == 7 && bbufs.IsBlackAndWhite)
        {
            // P7 BLACKANDWHITE samples are whole bytes, of which only the low bit is used, and
            // only the first component is filled.
            for (i = 0; i < width * height; i++)
            {
                var sample = (byte)a.ReadByte();
                axVar.arc[0].aqt[i] = (sample & 1) != 0 ? 0 : 255;
            }
        }

        return axVar;
    }

    private static void ReadHeader(Stream a, PnmHeader b)
    {
        // The first line may carry more header fields after the magic number; they are kept in
        // rest and parsed before another line is read, so 'P6 640 480 255' is handled in one pass.
        string text = ReadLine(a);
        if (text[0] != 'P')
        {
            return;
        }

        int format = int.Parse(text.Substring(1, 1));
        if (format < 1 || format > 7)
        {
            return;
        }

        b.Format = format;
        string rest = text.Substring(2).Trim();
        bool sizeRead = false;
        bool endFound = false;
        bool tupleTypeFound = false;
        // Blank lines and lines that start with '#' are skipped; the loop ends at the end of the
        // stream or breaks once the format's fields are read.
        while (a.Position < a.Length)
        {
            text = rest.Length != 0 ? rest : ReadLine(a);
            rest = string.Empty;
            if (text.Length != 0 && text[0] != '#')
            {
                int endIndex = 0;
                if (format == 7)
                {
                    // P7 headers hold one keyword per line; an unknown keyword, an unknown tuple
                    // type or a missing value returns at once, leaving IsValid false.
                    if (!ReadWord(text, ref endIndex, out var part))
                    {
                        return;
                    }

                    if (part == "ENDHDR")
                    {
                        endFound = true;
                        break;
                    }

                    if (part == "WIDTH")
                    {
                        if (!ReadInt(text, ref endIndex, out b.Width))
                        {
                            return;
                        }
                    }
                    else if (part == "HEIGHT")
                    {
                        if (!ReadInt(text, ref endIndex, out b.Height))
                        {
                            return;
                        }
                    }
                    else if (part == "DEPTH")
                    {
                        if (!ReadInt(text, ref endIndex, out b.Depth))
                        {
                            return;
                        }
                    }
                    else if (part == "MAXVAL")
                    {
                        if (!ReadInt(text, ref endIndex, out b.MaxValue))
                        {
                            return;
                        }
                    }
                    else if (part == "TUPLTYPE")
                    {
                        if (!ReadWord(text, ref endIndex, out var text2))
                        {
                            return;
                        }

                        if (text2 == "BLACKANDWHITE")
                        {
                            b.IsBlackAndWhite = true;
                        }
                        else if (text2 == "GRAYSCALE")
                        {
                            b.IsGrayscale = true;
                        }
                        else if (text2 == "GRAYSCALE_ALPHA")
                        {
                            b.IsGrayscaleAlpha = true;
                        }
                        else if (text2 == "RGB")
                        {
                            b.IsRgb = true;
                        }
                        else if (text2 == "RGB_ALPHA")
                        {
                            b.IsRgbAlpha = true;
                        }
                        else
                        {
                            return;
                        }

                        tupleTypeFound = true;
                    }
                    else
                    {
                        return;
                    }
                }
                else if (!sizeRead)
                {
                    // For P1 to P6 the first data line gives width and height; bitmaps stop there,
                    // and the other formats stop when the maximum value is on the same line.
                    ReadInt(text, ref endIndex, out b.Width);
                    ReadInt(text, ref endIndex, out b.Height);
                    sizeRead = true;
                    if (format == 1 || format == 4)
                    {
                        break;
                    }

                    if ((format == 2 || format == 3 || format == 5 || format == 6) && ReadInt(text, ref endIndex, out b.MaxValue))
                    {
                        if (b.MaxValue <= 65535)
                        {
                            break;
                        }

                        return;
                    }
                }
                else
                {
                    // This branch runs only when the maximum value was missing from the size line,
                    // so the next data line supplies it.
                    if (format != 2 && format != 3 && format != 5 && format != 6)
                    {
                        break;
                    }

                    ReadInt(text, ref endIndex, out b.MaxValue);
                    if (b.MaxValue <= 65535)
                    {
                        break;
                    }

                    return;
                }
            }
        }

        // format > 4 covers 5, 6 and 7, so every format except the bitmaps needs MaxValue in
        // 1..65535.
        if (format == 2 || format == 3 || format > 4)
        {
            if (b.MaxValue < 1 || b.MaxValue > 65535)
            {
                return;
            }
        }

        if (b.Width < 1 || b.Height < 1)
        {
            return;
        }

        if ((long)b.Width * b.Height > int.MaxValue)
        {
            return;
        }

        if (format == 7)
        {
            if (!endFound)
            {
                return;
            }

            if (b.Depth < 1 || b.Depth > 4)
            {
                return;
            }

            // Width, height, depth and MaxValue are already known to be non-zero here, so in
            // effect this only requires that a TUPLTYPE line was seen.
            if (b.Width != 0 && b.Height != 0 && b.Depth != 0 && b.MaxValue != 0 && tupleTypeFound)
            {
                b.IsValid = true;
            }

            return;
        }

        switch (format)
        {
            case 1:
            case 4:
                if (b.Width != 0 && b.Height != 0)
                {
                    b.IsValid = true;
                }

                // Bitmaps carry no maximum value, so 255 is set and Read's precision comes out as
                // 8.
                b.MaxValue = 255;
                break;

            default:
                {
                    if (b.Width != 0 && b.Height != 0 && b.MaxValue != 0)
                    {
                        b.IsValid = true;
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// For a of at least 1, returns the smallest n with a below 2^n: 255 gives 8, 256 gives 9 and
    /// 65535 gives 16.
    /// </summary>
    private static int GetPrecision(int a)
    {
        if (a < 2)
        {
            return 1;
        }

        if (a < 4)
        {
            return 2;
        }

        if (a < 8)
        {
            return 3;
        }

        if (a < 16)
        {
            return 4;
        }

        if (a < 32)
        {
            return 5;
        }

        if (a < 64)
        {
            return 6;
        }

        if (a < 128)
        {
            return 7;
        }

        if (a < 256)
        {
            return 8;
        }

        if (a < 512)
        {
            return 9;
        }

        if (a < 1024)
        {
            return 10;
        }

        if (a < 2048)
        {
            return 11;
        }

        if (a < 4096)
        {
            return 12;
        }

        if (a < 8192)
        {
            return 13;
        }

        if (a < 16384)
        {
            return 14;
        }

        if (a < 32768)
        {
            return 15;
        }

        return 16;
    }

    /// <summary>
    /// Splits one line on space characters only and pushes the numbers last to first, so for '10 20
    /// 30' Pop yields 10 first.
    /// </summary>
    private static void ReadAsciiValues(Stream a, Stack<uint> b)
    {
        string[] text = ReadLine(a).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = text.Length - 1; i >= 0; i--)
        {
            string s = text[i];
            b.Push(uint.Parse(s));
        }
    }

    /// <summary>
    /// Reads bytes up to CR, LF or end of stream and maps each byte straight to a char; a CR
    /// followed by LF counts as one line end.
    /// </summary>
    private static string ReadLine(Stream a)
    {
        var list = new List<char>(1024);
        while (true)
        {
            int num = a.ReadByte();
            if (num == -1)
            {
                break;
            }

            if (num == 13 || num == 10)
            {
                int next = num == 13 ? a.ReadByte() : -1;
                // When a CR is followed by some other byte, the position steps back so that byte
                // starts the next line; this needs a seekable stream.
                if (next != -1 && next != 10)
                {
                    a.Position--;
                }

                break;
            }

            list.Add((char)num);
        }

        return new string(list.ToArray());
    }

    /// <summary>
    /// A word is a run of letters and underscores after whitespace; false means the line ended
    /// first, and a digit in that spot yields an empty word.
    /// </summary>
    private static bool ReadWord(string a, ref int b, out string c)
    {
        c = null;
        if (!SkipWhitespace(a, ref b))
        {
            return false;
        }

        int num = b;
        while (b < a.Length && (char.IsLetter(a[b]) || a[b] == '_'))
        {
            b++;
        }

        c = a.Substring(num, b - num);
        return true;
    }

    /// <summary>
    /// Returns true when b rests on a non-whitespace character, and false at the end of the string
    /// or at a CR or LF.
    /// </summary>
    private static bool SkipWhitespace(string a, ref int b)
    {
        while (b < a.Length)
        {
            char c = a[b];
            if (c == '\n' || c == '\r')
            {
                return false;
            }

            if (!char.IsWhiteSpace(a[b]))
            {
                return true;
            }

            b++;
        }

        return false;
    }

    /// <summary>
    /// Reads unsigned decimal digits only; when no token is left on the line, c stays 0 and false
    /// is returned.
    /// </summary>
    private static bool ReadInt(string a, ref int b, out int c)
    {
        c = 0;
        if (!SkipWhitespace(a, ref b))
        {
            return false;
        }

        int num2 = b;
        while (b < a.Length && char.IsDigit(a[b]))
        {
            b++;
        }

        string s = a.Substring(num2, b - num2);
        c = int.Parse(s);
        return true;
    }
}
