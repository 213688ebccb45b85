/*
 * Wraps a PdfGraphics target with small drawing helpers for barcode output: thin lines, filled
 * bars and positioned labels. TargetGraphics must be set before any draw call, because every
 * helper draws straight onto it. Both DrawLabel overloads end up in one body, and the shorter one
 * always centers the text horizontally.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    // draws lines, rectangles and text on a graphics object
    internal class PcitureManager
    {
        internal PcitureManager()
        {
        }

        PdfGraphics graphics;

        internal PdfGraphics TargetGraphics
        {
            get
            {
                return graphics;
            }
            set
            {
                graphics = value;
            }
        }

        // draws a line
        internal void DrawThinLine(double x1, double y1, double x2, double y2, PdfColor color)
        {
            // The line width is fixed at 0.3 whatever the caller wants.
            PdfPen pen = new PdfPen(color, 0.3f);
            graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        // draws a filled rectangle
        internal void FillBar(double x, double y, double width, double height, PdfColor color)
        {
            // A zero-width bar is skipped entirely. Only an exact 0 is caught, so small non-zero
            // widths are still drawn.
            if (width == 0)
                return;
            PdfBrush brush = new PdfBrush(color);
            // The pen is null, so the rectangle is filled with no outline.
            graphics.DrawRectangle(null, brush, x, y, width, height, 0.0);
        }

        // draws text
        internal void DrawLabel(string st, PdfFont font, double x, double y, double width, double height, double padding, PdfStringVerticalAlign style, PdfColor txtcolor, PdfColor bgColor)
        {
            DrawLabel(st, font, x, y, width, height, padding, PdfStringHorizontalAlign.Center, style, txtcolor, bgColor);
        }

        // draws text
        internal void DrawLabel(string st, PdfFont font, double x, double y, double width, double height, double padding, PdfStringHorizontalAlign align, PdfStringVerticalAlign style, PdfColor txtcolor, PdfColor bgColor)
        {
            PdfBrush txtBrush = new PdfBrush(txtcolor);
            PdfBrush bg = null;
            // With no background color, bg stays null and is passed to DrawRectangle as null.
            if (bgColor != null)
            {
                bg = new PdfBrush(bgColor);
            }
            double fsize = font.Size;
            //draw text
            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions(font, null, txtBrush);
            PdfStringLayoutOptions loptions = new PdfStringLayoutOptions();
            loptions.HorizontalAlign = align;
            loptions.VerticalAlign = style;
            // The text anchor X follows the alignment: the box center for Center, the right edge
            // for Right, and the left edge otherwise. For example, x = 10 and width = 40 give 30,
            // 50 or 10.
            switch (align)
            {
                case PdfStringHorizontalAlign.Center:
                    loptions.X = x + width / 2;
                    break;
                case PdfStringHorizontalAlign.Right:
                    loptions.X = x + width;
                    break;
                default:
                    loptions.X = x;
                    break;
            }

            // The background box is always centered on x + width / 2, is padding wide and is one
            // font size tall, whatever the horizontal alignment. Only its vertical position
            // follows the style: top, middle or bottom of the box.
            if ((int)style == 0)
            {
                graphics.DrawRectangle(null, bg, x + width / 2 - padding / 2, y, padding, fsize, 0.0);
                loptions.Y = y;
            }
            if (style == PdfStringVerticalAlign.Middle)
            {
                graphics.DrawRectangle(null, bg, x + width / 2 - padding / 2, y + height / 2 - fsize / 2, padding, fsize, 0.0);
                loptions.Y = y + height / 2;
            }
            if (style == PdfStringVerticalAlign.Bottom)
            {
                graphics.DrawRectangle(null, bg, x + width / 2 - padding / 2, y + height - fsize, padding, fsize, 0.0);
                // For Bottom, the text anchor sits a tenth of the font size above the box bottom,
                // for example 1 unit for a size 10 font.
                loptions.Y = y + height - fsize * 0.1;
            }
            graphics.DrawString(st, options, loptions);


        }

    }
}
