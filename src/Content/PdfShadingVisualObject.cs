using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{

    /// <summary>
    /// Represents any PDF visual object on PDF Page.
    /// </summary>
    public class PdfShadingVisualObject : PdfVisualObject
    {
        /// <summary>
        /// The name is looked up in the resources of the current page.
        /// </summary>
        private string m_ShadingID;
        private PdfShading m_Shading;

        internal PdfShadingVisualObject(PdfContentStreamContainer owner)
            : base(owner)
        {
            // Bounds are not overridden, so a shading reports the base class's empty rectangle.
            type = PdfVisualObjectType.Shading;
        }

        /// <summary>
        /// Gets reference shading ID within current pdf page scope.
        /// </summary>
        public string ShadingID
        {
            get
            {
                return m_ShadingID;
            }
            internal set
            {
                m_ShadingID = value;
            }
        }

        /// <summary>
        /// Gets shading.
        /// </summary>
        public PdfShading Shading
        {
            get
            {
                return m_Shading;
            }
            internal set
            {
                m_Shading = value;
            }
        }
    }
}
