/*
 * Writes image data as an uncompressed BMP. WriteBitmap uses 24-bit color when the first three hyk
 * entries agree on horizontal and vertical separation and on bit depth. Otherwise it writes an
 * 8-bit image with a 256-entry gray palette, using the first entry alone. Both paths emit the
 * 14-byte file header and the 40-byte info header byte by byte, little-endian. Pixel rows then
 * follow bottom-up, with each sample scaled to 8 bits with rounding, clamped to 0–255, and each
 * row padded to a multiple of four bytes. WriteSignature writes the leading "BM".
 */
using System.IO;
using System.Text;

internal class BmpWriter
{
    /// <summary>
    /// Only the first hyk entry is checked against the 8-bit minimum; the other entries' depths are
    /// only compared with it. Output starts at the stream's current position, and the stream is
    /// neither flushed nor closed here.
    /// </summary>
    public static void WriteBitmap(jw image, Stream stream)
    {
        if (image.hyk[0].BitsPerPixel < 8)
        {
            throw new BitMiracle.Jpeg2k.J2kException(string.Format("Unsupported bits per pixel value: {0}. At least 8 bpp required.", image.hyk[0].BitsPerPixel));
        }

        // Needs three entries with identical separations and depths. Fewer entries, or any
        // mismatch, falls through to the gray path, and entries past the third are ignored.
        if (image.hyk.Count >= 3)
        {
            int firstSeparation = image.hyk[0].HorizontalSeparation;
            int secondSeparation = image.hyk[1].HorizontalSeparation;
            if (firstSeparation == secondSeparation && image.hyk[1].HorizontalSeparation == image.hyk[2].HorizontalSeparation && image.hyk[0].VerticalSeparation == image.hyk[1].VerticalSeparation && image.hyk[1].VerticalSeparation == image.hyk[2].VerticalSeparation && image.hyk[0].BitsPerPixel == image.hyk[1].BitsPerPixel && image.hyk[1].BitsPerPixel == image.hyk[2].BitsPerPixel)
            {
                // Dimensions come from the first entry only; the other two entries' pixels are
                // read with the same row*width+column offsets.
                int width = image.hyk[0].Width;
                int height = image.hyk[0].Height;
                WriteSignature(stream);
                // The file size field is 3*width*height + 3*height*(width%2) + 54, written low
                // byte first; for width 5 and height 2 this gives 30 + 6 + 54 = 90.
                stream.WriteByte((byte)((height * width * 3 + 3 * height * (width % 2) + 54) & 0xFF));
                stream.WriteByte((byte)(((height * width * 3 + 3 * height * (width % 2) + 54) >> 8) & 0xFF));
                stream.WriteByte((byte)(((height * width * 3 + 3 * height * (width % 2) + 54) >> 16) & 0xFF));
                stream.WriteByte((byte)(((height * width * 3 + 3 * height * (width % 2) + 54) >> 24) & 0xFF));
                // Four reserved zero bytes, then a pixel data offset of 54, which is the 14-byte
                // file header plus the 40-byte info header.
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)54);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                // Info header size 40, then the width and a positive height. A positive height
                // marks bottom-up row order, which is why the pixel loop starts at the last row.
                stream.WriteByte((byte)40);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)(width & 0xFF));
                stream.WriteByte((byte)((width >> 8) & 0xFF));
                stream.WriteByte((byte)((width >> 16) & 0xFF));
                stream.WriteByte((byte)((width >> 24) & 0xFF));
                stream.WriteByte((byte)(height & 0xFF));
                stream.WriteByte((byte)((height >> 8) & 0xFF));
                stream.WriteByte((byte)((height >> 16) & 0xFF));
                stream.WriteByte((byte)((height >> 24) & 0xFF));
                // One plane, 24 bits per pixel, and compression 0, which means uncompressed RGB.
                stream.WriteByte((byte)1);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)24);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                // The image size field uses the same formula as the file size, without the 54
                // header bytes.
                stream.WriteByte((byte)((3 * height * width + 3 * height * (width % 2)) & 0xFF));
                stream.WriteByte((byte)(((height * width * 3 + 3 * height * (width % 2)) >> 8) & 0xFF));
                stream.WriteByte((byte)(((height * width * 3 + 3 * height * (width % 2)) >> 16) & 0xFF));
                stream.WriteByte((byte)(((height * width * 3 + 3 * height * (width % 2)) >> 24) & 0xFF));
                // Horizontal and vertical resolution, each 154 + 30*256 = 7834 pixels per metre.
                stream.WriteByte((byte)154);
                stream.WriteByte((byte)30);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)154);
                stream.WriteByte((byte)30);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                // Colors used and important colors are both zero, because no palette follows
                // 24-bit data.
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                stream.WriteByte((byte)0);
                // Shift that brings a deeper sample down to 8 bits: a 12-bit depth gives 4, and
                // depths of 8 or less keep 0.
                int redShift = 0;
                if (image.hyk[0].BitsPerPixel > 8)
                {
                    redShift = image.hyk[0].BitsPerPixel - 8;
                }

                int greenShift = 0;
                if (image.hyk[1].BitsPerPixel > 8)
                {
                    greenShift = image.hyk[1].BitsPerPixel - 8;
                }

                int blueShift = 0;
                if (image.hyk[2].BitsPerPixel > 8)
                {
                    blueShift = image.hyk[2].BitsPerPixel - 8;
                }

                BitMiracle.Jpeg2k.J2kPixels redPixels = image.hyk[0].GetPixels();
                BitMiracle.Jpeg2k.J2kPixels greenPixels = image.hyk[1].GetPixels();
                BitMiracle.Jpeg2k.J2kPixels bluePixels = image.hyk[2].GetPixels();
                for (int row = height - 1; row >= 0; row--)
                {
                    int rowOffset = row * width;
                    for (int column = 0; column < width; column++)
                    {
                        int red = redPixels.guj(rowOffset + column);
                        // Adds the highest discarded bit, so the result rounds half up. With shift
                        // 4, 248 >> 4 = 15 and 248 >> 3 = 31 is odd, giving 16. With shift 0 the
                        // count -1 is masked to 31, so a non-negative sample gains 0 and passes
                        // unchanged. Rounding can reach 256 (4095 at 12 bits gives 255 + 1), hence
                        // the clamp.
                        red = (red >> redShift) + (red >> redShift - 1) % 2;
                        if (red > 255)
                        {
                            red = 255;
                        }
                        else if (red < 0)
                        {
                            red = 0;
                        }

                        byte redValue = (byte)red;
                        int green = greenPixels.guj(rowOffset + column);
                        green = (green >> greenShift) + (green >> greenShift - 1) % 2;
                        if (green > 255)
                        {
                            green = 255;
                        }
                        else if (green < 0)
                        {
                            green = 0;
                        }

                        byte greenValue = (byte)green;
                        int blue = bluePixels.guj(rowOffset + column);
                        blue = (blue >> blueShift) + (blue >> blueShift - 1) % 2;
                        if (blue > 255)
                        {
                            blue = 255;
                        }
                        else if (blue < 0)
                        {
                            blue = 0;
                        }

                        byte blueValue = (byte)blue;
                        // BMP stores 24-bit pixels in blue, green, red order.
                        stream.WriteByte(blueValue);
                        stream.WriteByte(greenValue);
                        stream.WriteByte(redValue);
                        // True only after the last column, so padding is added once per row: 4 -
                        // 3*width % 4 zero bytes unless the row is already aligned. Width 5 gives
                        // 15 bytes and 1 pad byte.
                        if ((column + 1) % width == 0)
                        {
                            for (int padding = ((3 * width % 4 != 0) ? (4 - 3 * width % 4) : 0); padding > 0; padding--)
                            {
                                stream.WriteByte(0);
                            }
                        }
                    }
                }

                return;
            }
        }

        // Gray path reads only the first entry, even when more entries exist.
        int grayWidth = image.hyk[0].Width;
        int grayHeight = image.hyk[0].Height;
        WriteSignature(stream);
        // This size adds the 1024-byte palette (256 entries of 4 bytes) to the 54 header bytes,
        // plus one byte per pixel and height*(width%2).
        stream.WriteByte((byte)((grayHeight * grayWidth + 54 + 1024 + grayHeight * (grayWidth % 2)) & 0xFF));
        stream.WriteByte((byte)(((grayHeight * grayWidth + 54 + 1024 + grayHeight * (grayWidth % 2)) >> 8) & 0xFF));
        stream.WriteByte((byte)(((grayHeight * grayWidth + 54 + 1024 + grayHeight * (grayWidth % 2)) >> 16) & 0xFF));
        stream.WriteByte((byte)(((grayHeight * grayWidth + 54 + 1024 + grayHeight * (grayWidth % 2)) >> 24) & 0xFF));
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        // Offset bytes 54, 4 form 54 + 4*256 = 1078: both headers plus the palette.
        stream.WriteByte((byte)54);
        stream.WriteByte((byte)4);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)40);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)(grayWidth & 0xFF));
        stream.WriteByte((byte)((grayWidth >> 8) & 0xFF));
        stream.WriteByte((byte)((grayWidth >> 16) & 0xFF));
        stream.WriteByte((byte)((grayWidth >> 24) & 0xFF));
        stream.WriteByte((byte)(grayHeight & 0xFF));
        stream.WriteByte((byte)((grayHeight >> 8) & 0xFF));
        stream.WriteByte((byte)((grayHeight >> 16) & 0xFF));
        stream.WriteByte((byte)((grayHeight >> 24) & 0xFF));
        stream.WriteByte((byte)1);
        stream.WriteByte((byte)0);
        // 8 bits per pixel, each byte an index into the palette.
        stream.WriteByte((byte)8);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)((grayHeight * grayWidth + grayHeight * (grayWidth % 2)) & 0xFF));
        stream.WriteByte((byte)(((grayHeight * grayWidth + grayHeight * (grayWidth % 2)) >> 8) & 0xFF));
        stream.WriteByte((byte)(((grayHeight * grayWidth + grayHeight * (grayWidth % 2)) >> 16) & 0xFF));
        stream.WriteByte((byte)(((grayHeight * grayWidth + grayHeight * (grayWidth % 2)) >> 24) & 0xFF));
        stream.WriteByte((byte)154);
        stream.WriteByte((byte)30);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)154);
        stream.WriteByte((byte)30);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        // Colors used and important colors are both 256, written as bytes 0, 1, 0, 0.
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)1);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)1);
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
        int grayShift = 0;
        if (image.hyk[0].BitsPerPixel > 8)
        {
            grayShift = image.hyk[0].BitsPerPixel - 8;
        }

        // Identity gray palette: entry n has blue, green and red all equal to n, followed by a
        // zero reserved byte, so each pixel byte shows as that gray level.
        for (int level = 0; level < 256; level++)
        {
            stream.WriteByte((byte)level);
            stream.WriteByte((byte)level);
            stream.WriteByte((byte)level);
            stream.WriteByte(0);
        }

        BitMiracle.Jpeg2k.J2kPixels grayPixels = image.hyk[0].GetPixels();
        for (int grayRow = grayHeight - 1; grayRow >= 0; grayRow--)
        {
            int grayRowOffset = grayRow * grayWidth;
            for (int grayColumn = 0; grayColumn < grayWidth; grayColumn++)
            {
                int gray = grayPixels.guj(grayRowOffset + grayColumn);
                // Same round-half-up scaling and clamp as the color path.
                gray = (gray >> grayShift) + (gray >> grayShift - 1) % 2;
                if (gray > 255)
                {
                    gray = 255;
                }
                else if (gray < 0)
                {
                    gray = 0;
                }

                stream.WriteByte((byte)gray);
                // Runs padding only after a row's last column: 4 - width % 4 zero bytes unless the
                // width is a multiple of four, so width 5 gives 3.
                if ((grayColumn + 1) % grayWidth != 0)
                {
                    continue;
                }

                for (int grayPadding = ((grayWidth % 4 != 0) ? (4 - grayWidth % 4) : 0); grayPadding > 0; grayPadding--)
                {
                    stream.WriteByte(0);
                }
            }
        }
    }

    /// <summary>
    /// Writes the two ASCII bytes 'B' and 'M' that open a BMP file.
    /// </summary>
    private static void WriteSignature(Stream stream)
    {
        byte[] bytes = Encoding.ASCII.GetBytes("BM");
        stream.Write(bytes, 0, bytes.Length);
    }
}
