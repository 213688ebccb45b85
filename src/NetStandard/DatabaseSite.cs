/*
 * Helpers for laying out text strings. They classify a string's script, pick a paint mode from a
 * pen and brush, shift a text anchor for alignment and rotation, break text into width-limited
 * lines and trim such lines to a box height. The string overload of AlignTextAnchor measures the
 * text and passes the width to the numeric overload. That overload hands its offsets to
 * ApplyRotatedOffset.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    internal class DatabaseSite
    {
        /// <summary>
        /// Returns 0 when every char is at most 255 and 1 once any char is above 255. Hangul
        /// (U+1100–U+11FF, U+3130–U+318F, U+AC00–U+D7A3) gives 2 and kana (U+3040–U+30FF) gives 4,
        /// and either ends the scan. U+3400–U+9FFF gives 3 but the scan continues, so a later
        /// Hangul or kana char still wins. Example: for 漢字かな the first char sets 1 and then 3, and
        /// か ends the scan with 4.
        /// </summary>
        internal static int GetScriptType(string text)
        {
            int num = 0;
            for (int index = 0; index < text.Length; ++index)
            {
                if (text[index] > 255 && num == 0)
                    num = 1;
                if (text[index] >= 4352 && text[index] <= 4607 || text[index] >= 12592 && text[index] <= 12687 || text[index] >= 44032 && text[index] <= 55203)
                {
                    num = 2;
                    break;
                }
                if (text[index] >= 13312 && text[index] <= 40959)
                    num = 3;
                if (text[index] >= 12352 && text[index] <= 12543)
                {
                    num = 4;
                    break;
                }
            }
            return num;
        }

        /// <summary>
        /// A pen or brush counts only when it is non-null with a non-null Color. Both give 2, pen
        /// alone 1, brush alone 0, neither 3.
        /// </summary>
        internal static int GetPaintMode(PdfPen pen, PdfBrush brush)
        {
            int num = 3;
            if (pen != null && pen.Color != null && brush != null && brush.Color != null)
                num = 2;
            else if (pen != null && pen.Color != null)
                num = 1;
            else if (brush != null && brush.Color != null)
                num = 0;
            return num;
        }

        internal static void AlignTextAnchor(string text, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
        {
            DatabaseSite.AlignTextAnchor(font.GetTextWidth(text), font, horizontalAlign, verticalAlign, ref x, ref y, angle);
        }

        /// <summary>
        /// Top adds the scaled ascent to y and Middle adds half of it. Center and Right subtract
        /// half or all of the width from x. Any other value leaves that offset at 0. Example:
        /// x=100, y=50, width 80, Center and Top with ascent 10 give the shifted point (60, 60)
        /// before the rotation.
        /// </summary>
        internal static void AlignTextAnchor(double textWidth, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
        {
            double offsetX = 0.0;
            double offsetY = 0.0;
            if (verticalAlign == PdfStringVerticalAlign.Top)
                offsetY = font.ScaledAscent;
            if (verticalAlign == PdfStringVerticalAlign.Middle)
                offsetY = font.ScaledAscent / 2.0;
            if (verticalAlign == PdfStringVerticalAlign.Bottom)
                offsetY = 0.0;
            if (horizontalAlign == PdfStringHorizontalAlign.Left)
                offsetX = 0.0;
            if (horizontalAlign == PdfStringHorizontalAlign.Center)
                offsetX = textWidth / 2.0;
            if (horizontalAlign == PdfStringHorizontalAlign.Right)
                offsetX = textWidth;
            DatabaseSite.ApplyRotatedOffset(ref x, ref y, offsetX, offsetY, angle);
        }

        /// <summary>
        /// The shifted point is rotated by angle about the unshifted (x, y), and the result
        /// overwrites x and y.
        /// </summary>
        internal static void ApplyRotatedOffset(ref double x, ref double y, double offsetX, double offsetY, double angle)
        {
            double shiftedX = x - offsetX;
            double shiftedY = y + offsetY;
            ServerDictionary.RotateAboutPoint(x, y, shiftedX, shiftedY, angle, out x, out y);
        }

        /// <summary>
        /// Tabs become spaces first. Each pass then asks the font how many leading chars of the
        /// remaining text fit within the width plus about 0.01, keeps those chars as a line and
        /// continues with the rest. A negative count is taken as its absolute value. A count of 0
        /// ends the loop and drops whatever text is left.
        /// </summary>
        internal static List<string> WrapLines(string text, PdfFont font, PdfStringLayoutOptions options)
        {
            List<string> stringList = new List<string>();
            int num = 0;
            StringBuilder builder = new StringBuilder(text);
            builder.Replace("\t", " ");
            string remaining = builder.ToString();
            while (true)
            {
                num = font.GetFittedTextLength(remaining, options.Width + 0.009999999776482582, options);
                if (num != 0)
                {
                    if (num < 0)
                        num = -num;
                    stringList.Add(remaining.Substring(0, num));
                    if (num != remaining.Length)
                        remaining = remaining.Substring(num);
                    else
                        break;
                }
                else
                    break;
            }
            return stringList;
        }

        /// <summary>
        /// Keeps the lines that fit layout.Height under the vertical alignment and reports the
        /// offset of the first kept line from the box top. A Height of 0 or less keeps every line.
        /// firstLineOffset stays NaN for an empty input under Middle or Bottom, and for an
        /// alignment outside the three cases, which also returns an empty list.
        /// </summary>
        internal static List<string> FitLinesToHeight(List<string> lines, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout, out double firstLineOffset)
        {
            firstLineOffset = double.NaN;
            double num1 = appearance.Font.FontLineHeight;
            bool flag = layout.Height <= 0.0;
            List<string> stringList = new List<string>();
            // Lines are added while the used height plus the next line's height exceeds Height by
            // at most 0.001. The spacing adjustment enters num1 only after the second line is
            // added. Example: line height 12, Height 30: heights 12 and 24 fit but 36 does not, so
            // two lines are kept.
            if (layout.VerticalAlign == PdfStringVerticalAlign.Top)
            {
                firstLineOffset = appearance.Font.ScaledAscent;
                double num2 = 0.0;
                for (int index = 0; index < lines.Count; ++index)
                {
                    if (flag)
                        stringList.Add(lines[index]);
                    else if (num2 + num1 - layout.Height > 0.001)
                    {
                        index = lines.Count;
                    }
                    else
                    {
                        stringList.Add(lines[index]);
                        num2 += num1;
                        if (index > 0)
                            num1 = appearance.Font.FontLineHeight + layout.LineSpacingAdjustment;
                    }
                }
            }
            if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                double num3 = appearance.Font.ScaledAscent + (lines.Count - 1) * (num1 + layout.LineSpacingAdjustment);
                double num4 = (layout.Height - num3) / 2.0;
                double num5 = num1;
                for (int index = 0; index < lines.Count; ++index)
                {
                    num5 = index == 0 ? appearance.Font.ScaledAscent : num1;
                    if (flag)
                    {
                        if (double.IsNaN(firstLineOffset))
                            firstLineOffset = num4 + appearance.Font.ScaledAscent;
                        stringList.Add(lines[index]);
                    }
                    else
                    {
                        if (num4 + num1 > appearance.Font.ScaledAscent)
                        {
                            if (double.IsNaN(firstLineOffset))
                                firstLineOffset = num4 + appearance.Font.ScaledAscent;
                            if (num4 + num5 > layout.Height)
                            {
                                index = lines.Count;
                                continue;
                            }
                            stringList.Add(lines[index]);
                        }
                        num4 += num5;
                        if (index > 0)
                            num1 = appearance.Font.FontLineHeight + layout.LineSpacingAdjustment;
                    }
                }
            }
            if (layout.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                double num6 = layout.Height;
                for (int index = lines.Count - 1; index >= 0; --index)
                {
                    if (flag)
                    {
                        if (index == 0)
                            firstLineOffset = num6;
                        stringList.Insert(0, lines[index]);
                        num6 -= num1;
                    }
                    else
                    {
                        if (num6 - appearance.Font.ScaledAscent > 0.0)
                        {
                            stringList.Insert(0, lines[index]);
                            num6 -= num1;
                            if (index == 0)
                                firstLineOffset = num6 + num1;
                        }
                        else
                        {
                            firstLineOffset = num6 + num1;
                            index = -1;
                            continue;
                        }
                        if (index > 0)
                            num1 = appearance.Font.FontLineHeight + layout.LineSpacingAdjustment;
                    }
                }
            }
            return stringList;
        }

        /// <summary>
        /// A null text counts as zero occurrences.
        /// </summary>
        internal static int CountCharacter(string text, char character)
        {
            int num = 0;
            if (text != null)
            {
                for (int index = 0; index < text.Length; ++index)
                {
                    if (text[index] == character)
                        ++num;
                }
            }
            return num;
        }
    }
}
