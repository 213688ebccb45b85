/*
 * Holds one segment of a drawn path, a segment type plus the points it needs, and renders it two
 * ways: as a readable description through ToString, and as PDF content stream operator text
 * through GetStreamContent, which PdfPathVisualObject joins line by line. Both renderers read
 * points by fixed index for each type and format numbers the same way, so the point layout is a
 * rule every producer of items must keep.
 */
using Mivoza.Pdf.Graphics;
using System.Globalization;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents path item.
    /// </summary>
    public class PdfPathItem
    {
        /// <summary>
        /// Decides which operator is written and how many entries of m_Points the formatters read.
        /// </summary>
        private PdfPathItemType m_Type;
        /// <summary>
        /// Index layout by type: MoveTo and LineTo use [0]; Rectangle uses [0] and [1] as opposite
        /// corners; CCurveTo uses [0] to [2]; VCurveTo and YCurveTo use [0] and [1]; CloseSubpath
        /// reads none.
        /// </summary>
        private PdfPoint[] m_Points;

        /// <summary>
        /// Points stays null here until the internal setter assigns an array.
        /// </summary>
        internal PdfPathItem(PdfPathItemType type)
        {
            m_Type = type;
        }

        /// <summary>
        /// Builds a new array of new PdfPoint values from X and Y, so the copy does not share the
        /// source array.
        /// </summary>
        internal PdfPathItem(PdfPathItem item)
        {
            m_Type = item.Type;

            // A source with null Points yields a copy whose Points is also null, which fits
            // CloseSubpath.
            if (item.Points != null)
            {
                m_Points = new PdfPoint[item.Points.Length];
                for (int i = 0; i < m_Points.Length; i++)
                {
                    m_Points[i] = new PdfPoint(item.Points[i].X, item.Points[i].Y);
                }
            }
        }

        /// <summary>
        /// Gets path item type.
        /// </summary>
        public PdfPathItemType Type
        {
            get
            {
                return m_Type;
            }
        }

        /// <summary>
        /// Gets path points.
        /// </summary>
        public PdfPoint[] Points
        {
            get
            {
                return m_Points;
            }
            internal set
            {
                m_Points = value;
            }
        }

        /// <summary>
        /// Returns a string that represents the path item.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Stays null for any type not listed in the switch.
            string str = null;

            switch (m_Type)
            {
                case PdfPathItemType.MoveTo:
                    // Invariant culture keeps a dot as decimal separator whatever the thread
                    // culture; "0.######" allows at most six decimals and drops trailing zeros, so
                    // 2.0 prints "2" and 0.1234567 prints "0.123457".
                    str = string.Format(CultureInfo.InvariantCulture, "Move to X: {0:0.######} Y: {1:0.######}", m_Points[0].X, m_Points[0].Y);
                    break;
                case PdfPathItemType.LineTo:
                    str = string.Format(CultureInfo.InvariantCulture, "Line to X: {0:0.######} Y: {1:0.######}", m_Points[0].X, m_Points[0].Y);
                    break;
                case PdfPathItemType.Rectangle:
                    // Width and height come from the two stored corners: (10, 20) and (40, 70)
                    // give W: 30 H: 50.
                    str = string.Format(CultureInfo.InvariantCulture, "Rectangle to X: {0:0.######} Y: {1:0.######} W: {2:0.######} H: {3:0.######}", m_Points[0].X, m_Points[0].Y, m_Points[1].X - m_Points[0].X, m_Points[1].Y - m_Points[0].Y);
                    break;
                case PdfPathItemType.CCurveTo:
                    str = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X2: {2:0.######} Y2: {3:0.######} X3: {4:0.######} Y3: {5:0.######}", m_Points[0].X, m_Points[0].Y, m_Points[1].X, m_Points[1].Y, m_Points[2].X, m_Points[2].Y);
                    break;
                case PdfPathItemType.VCurveTo:
                    // Only two points are stored; the PDF v operator takes its first control point
                    // from the current point, hence labels X2 and X3.
                    str = string.Format(CultureInfo.InvariantCulture, "Curve to X2: {0:0.######} Y2: {1:0.######} X3: {2:0.######} Y3: {3:0.######}", m_Points[0].X, m_Points[0].Y, m_Points[1].X, m_Points[1].Y);
                    break;
                case PdfPathItemType.YCurveTo:
                    // The PDF y operator reuses its end point as the second control point, so the
                    // stored points are X1 and X3.
                    str = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X3: {2:0.######} Y3: {3:0.######}", m_Points[0].X, m_Points[0].Y, m_Points[1].X, m_Points[1].Y);
                    break;
                case PdfPathItemType.CloseSubpath:
                    str = "Close subpath";
                    break;
            }

            return str;
        }

        /// <summary>
        /// Writes operands before the operator, as PDF content streams require; no line end is
        /// added here, PdfPathVisualObject.GetStreamContent appends one per item.
        /// </summary>
        internal string GetStreamContent()
        {
            string str = null;

            switch (m_Type)
            {
                case PdfPathItemType.MoveTo:
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} m", m_Points[0].X, m_Points[0].Y);
                    break;
                case PdfPathItemType.LineTo:
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} l", m_Points[0].X, m_Points[0].Y);
                    break;
                case PdfPathItemType.Rectangle:
                    // The re operator takes x, y, width, height, so corners (10, 20) and (40, 70)
                    // emit "10 20 30 50 re".
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} re", m_Points[0].X, m_Points[0].Y, m_Points[1].X - m_Points[0].X, m_Points[1].Y - m_Points[0].Y);
                    break;
                case PdfPathItemType.CCurveTo:
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} {4:0.######} {5:0.######} c", m_Points[0].X, m_Points[0].Y, m_Points[1].X, m_Points[1].Y, m_Points[2].X, m_Points[2].Y);
                    break;
                case PdfPathItemType.VCurveTo:
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} v", m_Points[0].X, m_Points[0].Y, m_Points[1].X, m_Points[1].Y);
                    break;
                case PdfPathItemType.YCurveTo:
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} y", m_Points[0].X, m_Points[0].Y, m_Points[1].X, m_Points[1].Y);
                    break;
                case PdfPathItemType.CloseSubpath:
                    // Closing a subpath takes no operands.
                    str = "h";
                    break;
            }

            return str;
        }
    }
}
