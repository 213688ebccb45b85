/*
 * Small numeric helpers that share no state: an 8-bit alpha product, a guarded linear
 * interpolation and the bounding box of a point array.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    internal class OutlineProvider
    {
        internal static int MultiplyByAlpha(int value, int alpha)
        {
            // Computes value*alpha/255 rounded, with no division: it adds 128 and folds the high
            // byte back in before the final shift. Example: 255 and 255 give 255, and 128 and 128
            // give 64.
            int num = value * alpha + 128;
            return ((num >> 8) + num) >> 8;
        }

        internal static double InterpolateLinear(double x, double x1, double x2, double y1, double y2)
        {
            // Equal x1 and x2 would divide by zero, so y1 is returned instead.
            if (x1 == x2)
                return y1;
            if (y1 == y2)
                return y1;
            return y1 + (x - x1) * (y2 - y1) / (x2 - x1);
        }

        internal static PdfVisualRectangle PointsBoundingBox(PdfPoint[] points)
        {
            // An empty array leaves the sentinels, giving a rectangle at 999999999 with negative
            // size.
            double left = 999999999.0;
            double right = -999999999.0;
            double top = 999999999.0;
            double bottom = -999999999.0;
            for (int index = 0; index < points.Length; ++index)
            {
                if (points[index].X < left)
                    left = points[index].X;
                if (points[index].X > right)
                    right = points[index].X;
                if (points[index].Y < top)
                    top = points[index].Y;
                if (points[index].Y > bottom)
                    bottom = points[index].Y;
            }
            return new PdfVisualRectangle(left, top, right - left, bottom - top);
        }
    }
}
