namespace Mivoza.Pdf.Content
{

    /// <summary>
    /// Represents any PDF visual object on PDF Image.
    /// </summary>
    public class PdfImageVisualObject : PdfVisualObject
    {
        private PdfVisualImage m_Image;
        
        internal PdfImageVisualObject(PdfVisualImage image, PdfContentStreamContainer owner)
            :base(owner)
        {
            m_Image = image;
            // Marks this object as an image so callers can switch on Type without a type test.
            type = PdfVisualObjectType.Image;
        }

        /// <summary>
        /// Gets image visual of visual object.
        /// </summary>
        public PdfVisualImage Image
        {
            get
            {
                return m_Image;
            }
        }

        /// <summary>
        /// Gets visual object visual bounds.
        /// </summary>
        public override Graphics.PdfVisualRectangle VisualBounds
        {
            get
            {
                // Bounds follow the image's transformed corners rather than its pixel size, so a
                // rotated image gets the axis-aligned box that encloses it.
                return Mivoza.Pdf.NetStandard.OutlineProvider.PointsBoundingBox(m_Image.ImageCorners);
            }
        }
    }
}
