/*
 * Small numeric helpers: rounded 8-bit multiplication, linear interpolation and the bounding box
 * of a set of points.
 */
using System.Security.Cryptography;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.NetStandard
{
    internal class ConnectionStream
    {
        /// <summary>
        /// Computes value*factor/255 rounded, without a division. For 255*255 the product is 65153,
        /// then (65153+254)&gt;&gt;8 gives 255; 128*255 gives 128.
        /// </summary>
        internal static int MultiplyDiv255(int value, int factor)
        {
            var product = value * factor + 128;
            return (product + (product >> 8)) >> 8;
        }

        /// <summary>
        /// Maps value from the range h0..h1 onto v0..v1, so 5 in 0..10 onto 0..100 gives 50. An
        /// empty input range returns v0 instead of dividing by zero.
        /// </summary>
        internal static double InterpolateLinear(double value, double h0, double h1,
            double v0, double v1)
        {
            if (h0 == h1)
                return v0;

            if (v0 == v1)
                return v0;

            return (v0 + ((value - h0) * (v1 - v0)) / (h1 - h0));
        }

        /// <summary>
        /// An empty array leaves the start values in place, which gives left 9.99999999E8 and a
        /// negative width and height.
        /// </summary>
        internal static PdfVisualRectangle GetBoundingBox(PdfPoint[] offsets)
        {
            double minX = 9.99999999E8, maxX = -9.99999999E8;
            double minY = 9.99999999E8, maxY = -9.99999999E8;

            for (int i = 0; i < offsets.Length; i++)
            {
                if (offsets[i].X < minX)
                    minX = offsets[i].X;
                if (offsets[i].X > maxX)
                    maxX = offsets[i].X;

                if (offsets[i].Y < minY)
                    minY = offsets[i].Y;
                if (offsets[i].Y > maxY)
                    maxY = offsets[i].Y;
            }

            return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
