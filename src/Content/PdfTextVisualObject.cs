using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.Content
{

    /// <summary>
    /// Represents any PDF visual object on PDF Page or PDF Form XObject.
    /// </summary>
    public class PdfTextVisualObject : PdfVisualObject
    {
        private PdfTextFragment m_TextFragment;
        private PdfTextRenderingMode m_RenderingMode;
        /// <summary>
        /// Spacing, leading and rise are stored in unscaled text space units, so the font size and
        /// text matrix have not been applied to them.
        /// </summary>
        private double m_CharacterSpacing; //Unscaled text space units
        private double m_WordSpacing; //Unscaled text space units
        /// <summary>
        /// This value is a percentage, so 100 means no horizontal stretch.
        /// </summary>
        private double m_HorizontalScaling;
        private double m_TextLeading; //Unscaled text space units
        private double m_TextRise; //Unscaled text space units
        private PdfMatrix m_TextMatrix;
        private string m_TK_Key;
        private PdfCosDictionary m_CO_Dictionary;

        internal PdfTextVisualObject(PdfTextFragment texFragment, PdfContentStreamContainer owner)
            : base(owner)
        {
            m_TextFragment = texFragment;
            type = PdfVisualObjectType.Text;
        }

        /// <summary>
        /// Gets text fragment of visual object.
        /// </summary>
        public PdfTextFragment TextFragment
        {
            get
            {
                return m_TextFragment;
            }
        }

        /// <summary>
        /// Gets text rendering mode.
        /// </summary>
        public PdfTextRenderingMode RenderingMode
        {
            get
            {
                return m_RenderingMode;
            }
            internal set
            {
                m_RenderingMode = value;
            }
        }

        /// <summary>
        /// Gets character spacing. Unscaled text space units.
        /// </summary>
        public double CharacterSpacing
        {
            get
            {
                return m_CharacterSpacing;
            }
            internal set
            {
                m_CharacterSpacing = value;
            }
        }

        /// <summary>
        /// Gets word spacing. Unscaled text space units.
        /// </summary>
        public double WordSpacing
        {
            get
            {
                return m_WordSpacing;
            }
            internal set
            {
                m_WordSpacing = value;
            }
        }

        /// <summary>
        /// Gets horizontal scaling in percents.
        /// </summary>
        public double HorizontalScaling
        {
            get
            {
                return m_HorizontalScaling;
            }
            internal set
            {
                m_HorizontalScaling = value;
            }
        }

        /// <summary>
        /// Gets text leading. Unscaled text space units.
        /// </summary>
        public double TextLeading
        {
            get
            {
                return m_TextLeading;
            }
            internal set
            {
                m_TextLeading = value;
            }
        }

        /// <summary>
        /// Gets text rise. Unscaled text space units.
        /// </summary>
        public double TextRise
        {
            get
            {
                return m_TextRise;
            }
            internal set
            {
                m_TextRise = value;
            }
        }

        /// <summary>
        /// Gets text matrix.
        /// </summary>
        public PdfMatrix TextMatrix
        {
            get
            {
                return m_TextMatrix;
            }
            internal set
            {
                m_TextMatrix = value;
            }
        }

        /// <summary>
        /// Gets visual object visual bounds.
        /// </summary>
        public override PdfVisualRectangle VisualBounds
        {
            get
            {
                // Bounds come from the fragment's corner points. This throws if the fragment is
                // null, even though ToString allows a null fragment.
                return Mivoza.Pdf.NetStandard.OutlineProvider.PointsBoundingBox(m_TextFragment.FragmentCorners);
            }
        }

        internal string TK_Key
        {
            get
            {
                return m_TK_Key;
            }
            set
            {
                m_TK_Key = value;
            }
        }

        internal PdfCosDictionary CO_Dictionary
        {
            get
            {
                return m_CO_Dictionary;
            }
            set
            {
                m_CO_Dictionary = value;
            }
        }

        public override string ToString()
        {
            // A null fragment is returned as an empty string, so that ToString never fails.
            if (m_TextFragment == null)
            {
                return "";
            }

            return m_TextFragment.ToString();
        }
    }
}
