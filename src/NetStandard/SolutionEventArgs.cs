/*
 * Text layout helpers for drawing strings. They classify text by character code ranges, pick a
 * mode from the pen and brush colors, and shift an anchor point for alignment before a rotation.
 * They also break text into lines that fit a width and keep the lines that fit a box height for a
 * given vertical alignment. ReduceStream works out offsets from the font's scaled ascent and the
 * text width and hands them to ProcessQueue, which applies the shift and rotation to the caller's
 * x and y.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Mivoza.Pdf.Actions;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.NetStandard
{
    internal class SolutionEventArgs
    {
        /// <summary>
        /// Returns 0 when no character is above 255, and 1 when some character is but none falls in
        /// the listed ranges. A character in 13312..40959 gives 3, which replaces a 1, and the scan
        /// continues. A character in the ranges for 2 or 4 ends the scan at once. Because 1 is set
        /// only while the result is still 0, a character at 20000 followed by one at 300 gives 3,
        /// while one at 20000 followed by one at 12400 gives 4.
        /// </summary>
        internal static int BatchBuildGroup(string text)
        {
            int doubleBytesCount = 0;
            int j = 0;

            while (j < text.Length)
            {
                if (text[j] > 255)
                    if (0 == doubleBytesCount)
                        doubleBytesCount = 1;

                if ((text[j] >= 4352 && text[j] <= 4607) ||
                    (text[j] >= 12592 && text[j] <= 12687) ||
                    (text[j] >= 44032 && text[j] <= 55203))
                {
                    doubleBytesCount = 2;
                    break;
                }

                if (13312 <= text[j])
                    if (text[j] <= 40959)
                        doubleBytesCount = 3;

                if (12352 <= text[j])
                    if (text[j] <= 12543)
                    {
                        doubleBytesCount = 4;
                        break;
                    }

                j++;
            }

            return doubleBytesCount;
        }

        /// <summary>
        /// Returns 2 when both pen and brush have a color, 1 for the pen only, 0 for the brush only
        /// and 3 when neither does.
        /// </summary>
        internal static int BatchBuildStream(PdfPen textPen, PdfBrush brush)
        {
            int penBrushConfigured = 3;

            if (textPen != null && textPen.Color != null && brush != null && brush.Color != null)
                penBrushConfigured = 2;
            else if (textPen != null && textPen.Color != null)
                penBrushConfigured = 1;
            else if (brush != null && brush.Color != null)
                penBrushConfigured = 0;

            return penBrushConfigured;
        }

        /// <summary>
        /// Measures the string with the font and passes the width to the overload below.
        /// </summary>
        internal static void ReduceStream(string text, PdfFont font,
            PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign,
            ref double x, ref double y,
            double angle)
        {
            double textWidth = font.GetTextWidth(text);

            ReduceStream(textWidth, font, horizontalAlign, verticalAlign, ref x, ref y, angle);
        }

        /// <summary>
        /// Top alignment adds the full scaled ascent to y and Middle adds half of it. Center and
        /// Right shift x by half or all of the width; with width 100, Center and x 200, the shifted
        /// x is 150 before rotation.
        /// </summary>
        internal static void ReduceStream(double textWidth, PdfFont font,
            PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign,
            ref double x, ref double y,
            double angle)
        {
            var offsetX = 0.0;
            var offsetY = 0.0;

            if (PdfStringVerticalAlign.Top == verticalAlign)
                offsetY = font.ScaledAscent;

            if (verticalAlign == PdfStringVerticalAlign.Middle)
                offsetY = font.ScaledAscent / 2;

            if (verticalAlign == PdfStringVerticalAlign.Bottom)
                offsetY = 0;

            if (PdfStringHorizontalAlign.Left == horizontalAlign)
                offsetX = 0;

            if (horizontalAlign == PdfStringHorizontalAlign.Center)
                offsetX = textWidth / 2;

            if (horizontalAlign == PdfStringHorizontalAlign.Right)
                offsetX = textWidth;

            ProcessQueue(ref x, ref y, offsetX, offsetY, angle);
        }

        /// <summary>
        /// x moves by -offsetX and y by +offsetY. The unshifted point, the shifted point and the
        /// angle go to WindowScope.RotatePoint, whose outputs replace x and y.
        /// </summary>
        internal static void ProcessQueue(ref double x, ref double y, double offsetX, double offsetY, double angle)
        {
            var shiftedX = x - offsetX;
            var shiftedY = y + offsetY;

            WindowScope.RotatePoint(x, y, shiftedX, shiftedY, angle, out x, out y);
        }

        internal static System.Collections.Generic.List<string> DeployIcon(string text,
            PdfFont font,
            PdfStringLayoutOptions layout)
        {
            List<string> lines = new List<string>();
            int fittedLength = 0;

            // Tabs become single spaces before measuring, so each tab is measured as one space.
            var sb = new StringBuilder(text);

            sb.Replace("\t", " ");

            string line = sb.ToString();

            while (true)
            {
                double lineWidth = layout.Width;

                // The extra 0.01 lets text that fits the width up to rounding still count as
                // fitting. A result of 0 ends the loop and drops the remaining text; a negative
                // result is used as its magnitude.
                fittedLength = font.GetFittedTextLength(line, lineWidth + 0.01f, layout);

                if (fittedLength == 0)
                    break;

                if (fittedLength < 0)
                    fittedLength = -fittedLength;


                string fittedLine = line.Substring(0, fittedLength);
                lines.Add(fittedLine);

                // Stops once the rest fits on one line; otherwise the fitted part is removed and
                // the remainder is measured again.
                if (fittedLength == line.Length)
                    break;

                line = line.Substring(fittedLength);
            }


            return lines;
        }

        /// <summary>
        /// Chooses the lines that fit layout.Height for the vertical alignment and sets firstLineY
        /// to the first kept line's baseline position. firstLineY stays NaN when no branch sets it.
        /// A Height of 0 or less keeps every line.
        /// </summary>
        internal static List<string> SaveIcon(List<string> sourceLines, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout, out double firstLineY)
        {
            firstLineY = Double.NaN;

            double lineHeight = appearance.Font.FontLineHeight;

            bool isSingleLine = layout.Height <= 0;

            List<string> lines = new List<string>();

            if (layout.VerticalAlign == PdfStringVerticalAlign.Top)
            {
                firstLineY = appearance.Font.ScaledAscent;
                double currentHeight = 0;
                for (int i = 0; i < sourceLines.Count; i++)
                {
                    if (isSingleLine)
                    {
                        lines.Add(sourceLines[i]);
                        continue;
                    }

                    // With Height 30, line height 12 and spacing 2, Top keeps two lines: 0+12 and
                    // 12+14=26 fit, while 26+14=40 does not. Setting i to Count ends the loop at
                    // the first line that overflows, allowing 0.001 of tolerance.
                    if (currentHeight + lineHeight - layout.Height > 0.001)
                    {
                        i = sourceLines.Count;
                        continue;
                    }

                    lines.Add(sourceLines[i]);

                    currentHeight = currentHeight + lineHeight;

                    // Line spacing adjustment is applied from the second line onward.
                    lineHeight = appearance.Font.FontLineHeight + layout.LineSpacingAdjustment;
                }
            }

            if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                // Middle centers the block. With ascent 10, line height 12, no spacing, three
                // lines and Height 40, the block is 34 high and starts at 3, which gives a first
                // baseline at 13 and keeps all three lines.
                double totalHeigt = appearance.Font.ScaledAscent + ((sourceLines.Count - 1) * (lineHeight + layout.LineSpacingAdjustment));
                double currentStartY = (layout.Height - totalHeigt) / 2;
                double multiLineHeight = lineHeight;
                for (int i = 0; i < sourceLines.Count; i++)
                {
                    multiLineHeight = (i == 0) ? appearance.Font.ScaledAscent : lineHeight;

                    if (isSingleLine)
                    {
                        if (double.IsNaN(firstLineY))
                            firstLineY = currentStartY + appearance.Font.ScaledAscent;

                        lines.Add(sourceLines[i]);
                    }
                    else
                    {
                        // A line whose start plus line height does not exceed the ascent is
                        // skipped but still advances the position. The first kept line fixes
                        // firstLineY, and the loop stops at the first line that reaches past
                        // Height.
                        if (currentStartY + lineHeight > appearance.Font.ScaledAscent)
                        {
                            if (double.IsNaN(firstLineY))
                                firstLineY = currentStartY + appearance.Font.ScaledAscent;

                            if (currentStartY + multiLineHeight > layout.Height)
                            {
                                i = sourceLines.Count;
                                continue;
                            }

                            lines.Add(sourceLines[i]);
                        }

                        currentStartY = currentStartY + multiLineHeight;

                        lineHeight = appearance.Font.FontLineHeight + layout.LineSpacingAdjustment;
                    }
                }
            }

            if (layout.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                // Bottom works upward from the last line and inserts at the front, which keeps the
                // original order. With Height 30, ascent 10 and line height 12, the last two lines
                // fit (30 and 18 exceed the ascent) and the first does not (6), so firstLineY ends
                // at 18.
                double y = layout.Height;
                for (int i = sourceLines.Count - 1; i >= 0; i--)
                {
                    if (isSingleLine)
                    {
                        if (i == 0)
                            firstLineY = y;

                        lines.Insert(0, sourceLines[i]);
                        y = y - lineHeight;
                        continue;
                    }

                    if (y - appearance.Font.ScaledAscent > 0)
                    {
                        lines.Insert(0, sourceLines[i]);
                        y = y - lineHeight;

                        if (i == 0)
                            firstLineY = y + lineHeight;
                    }
                    else
                    {
                        firstLineY = y + lineHeight;
                        i = -1;
                        continue;
                    }

                    // Spacing is added only to the steps above the bottom line.
                    if (i > 0)
                        lineHeight = appearance.Font.FontLineHeight + layout.LineSpacingAdjustment;
                }
            }

            return lines;
        }

        /// <summary>
        /// Counts the occurrences of character in rule; a null rule gives 0.
        /// </summary>
        internal static int ReduceTemplate(string rule, char character)
        {
            int result = 0;

            if (rule != null)
                for (int i = 0; i < rule.Length; ++i)
                    if (rule[i] == character)
                        result++;

            return result;
        }

    }
}
