using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents any PDF visual object on PDF Form XObject.
    /// </summary>
    public class PdfFormXObjectVisualObject : PdfVisualObject
    {
        private string m_FormXObjectID;
        private double m_Width;
        private double m_Height;
        private PdfVisualObjectCollection m_VisualObjects;
        private PdfPoint[] m_FormXObjectCorners;
        /// <summary>
        /// Null when the form has no transparency group, as the public getter documents.
        /// </summary>
        private PdfGroupXObject m_TransparencyGroup;

        internal PdfFormXObjectVisualObject(PdfContentStreamContainer owner)
            : base(owner)
        {
            // The type tag is set by each subclass constructor, because the base constructor
            // leaves it at its default value.
            type = PdfVisualObjectType.FormXObject;
        }

        /// <summary>
        /// Gets Form XObject ID within current pdf page scope.
        /// </summary>
        public string FormXObjectID
        {
            get
            {
                return m_FormXObjectID;
            }
            internal set
            {
                m_FormXObjectID = value;
            }
        }

        /// <summary>
        /// Gets width of Form XObject.
        /// </summary>
        public double Width
        {
            get
            {
                return m_Width;
            }
            internal set
            {
                m_Width = value;
            }
        }

        /// <summary>
        /// Gets height of Form XObject.
        /// </summary>
        public double Height
        {
            get
            {
                return m_Height;
            }
            internal set
            {
                m_Height = value;
            }
        }

        /// <summary>
        /// Gets collection of visual objects of the current Form XObject.
        /// </summary>
        public PdfVisualObjectCollection VisualObjects
        {
            get
            {
                return m_VisualObjects;
            }
            internal set
            {
                m_VisualObjects = value;
            }
        }

        /// <summary>
        /// Gets Form XObject corners.
        /// </summary>
        public PdfPoint[] FormXObjectCorners
        {
            get
            {
                return m_FormXObjectCorners;
            }
            internal set
            {
                m_FormXObjectCorners = value;
            }
        }

        /// <summary>
        /// Gets transparency group of Form XObject. Null if it does not have transparency group.
        /// </summary>
        public PdfGroupXObject TransparencyGroup
        {
            get
            {
                return m_TransparencyGroup;
            }
            internal set
            {
                m_TransparencyGroup = value;
            }
        }

        /// <summary>
        /// Gets visual object visual bounds.
        /// </summary>
        public override PdfVisualRectangle VisualBounds
        {
            get
            {
                // Bounds come from the enclosing rectangle of the stored corner points, so they
                // stay unset until FormXObjectCorners is assigned; Width and Height are not used
                // here.
                return Mivoza.Pdf.NetStandard.OutlineProvider.PointsBoundingBox(m_FormXObjectCorners);
            }
        }
    }
}
