using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents any path visual object on PDF Page or Form XObject.
    /// </summary>
    public class PdfPathVisualObject : PdfVisualObject
    {
        //fields
        private PdfPathItemCollection m_PathItems;
        /// <summary>
        /// The fill mode matters only when Brush is set, because a null brush means the path is not
        /// filled.
        /// </summary>
        private PdfFillMode m_FillMode;
        private PdfPen m_Pen;
        private PdfBrush m_Brush;
        private bool m_IsClippingPath;

        internal PdfPathVisualObject(PdfContentStreamContainer owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets path items (segments) of visual object.
        /// </summary>
        public PdfPathItemCollection PathItems
        {
            get
            {
                return m_PathItems;
            }
            internal set
            {
                m_PathItems = value;
            }
        }

        /// <summary>
        /// Gets fill mode of path visual object.
        /// </summary>
        public PdfFillMode FillMode
        {
            get
            {
                return m_FillMode;
            }
            internal set
            {
                m_FillMode = value;
            }
        }

        /// <summary>
        /// Gets pen of path visual object. Can be null if path visual object should not be stroked.
        /// </summary>
        public PdfPen Pen
        {
            get
            {
                return m_Pen;
            }
            internal set
            {
                m_Pen = value;
            }
        }

        /// <summary>
        /// Gets brush of path visual object. Can be null if path visual object should not be filled.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return m_Brush;
            }
            internal set
            {
                m_Brush = value;
            }
        }

        /// <summary>
        /// Gets value indicating visual object represents clipping path.
        /// </summary>
        public bool IsClippingPath
        {
            get
            {
                return m_IsClippingPath;
            }
            internal set
            {
                m_IsClippingPath = value;
            }
        }

        /// <summary>
        /// Gets visual object visual bounds.
        /// </summary>
        public override PdfVisualRectangle VisualBounds
        {
            get
            {
                double left = double.MaxValue;
                double bottom = double.MaxValue;
                double right = double.MinValue;
                double top = double.MinValue;

                // An empty path reports a zero rectangle at the origin instead of the inverted
                // MaxValue/MinValue extremes.
                if (m_PathItems.Count == 0)
                {
                    left = bottom = right = top = 0d;
                }
                else
                {
                    for (int i = 0; i < m_PathItems.Count; i++)
                    {
                        PdfPoint[] points = m_PathItems[i].Points;

                        // Items without points, such as a close subpath, are skipped. If every
                        // item lacks points, the extremes stay inverted and the width comes out
                        // negative.
                        if (points != null)
                        {
                            for (int j = 0; j < points.Length; j++)
                            {
                                if (left > points[j].X)
                                {
                                    left = points[j].X;
                                }

                                if (bottom > points[j].Y)
                                {
                                    bottom = points[j].Y;
                                }

                                if (right < points[j].X)
                                {
                                    right = points[j].X;
                                }

                                if (top < points[j].Y)
                                {
                                    top = points[j].Y;
                                }
                            }
                        }
                    }
                }

                // Half the stroke width is added on every side, because the stroke straddles the
                // path. For example, a 2-unit pen grows a 10x10 box to 12x12.
                if (m_Pen != null)
                {
                    left -= m_Pen.Width / 2.0d;
                    bottom -= m_Pen.Width / 2.0d;
                    right += m_Pen.Width / 2.0d;
                    top += m_Pen.Width / 2.0d;
                }

                // Only the segment end and control points are used, so a curve that bulges past
                // its control hull is still covered, while the box can be larger than the drawn
                // curve.
                return new PdfVisualRectangle(left, bottom, right - left, top - bottom);
            }
        }

        /// <summary>
        /// Returns a string that represents the path visual object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < m_PathItems.Count; i++)
            {
                sb.Append(m_PathItems[i].ToString() + "\r\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Emits one operator per line, joined with CRLF. Paint and clip operators are not added
        /// here, so the caller must append them.
        /// </summary>
        internal string GetStreamContent()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < m_PathItems.Count; i++)
            {
                sb.Append(m_PathItems[i].GetStreamContent() + "\r\n");
            }

            return sb.ToString();
        }
    }
}
