/*
 * Base for every visual object read from a page or Form XObject content stream: it keeps the
 * owning container, the object kind, its transformation matrix, graphics state and marked content
 * ID, while derived types set the kind and override VisualBounds. StructureElement resolves lazily
 * which logical structure element the object belongs to by climbing to the page, then reading the
 * document's structure tree parent tree with the owner's StructParentID and this object's marked
 * content ID.
 */
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Content
{

    /// <summary>
    /// Base for any visual object on PDF Page or PDF Form XObject.
    /// </summary>
    public abstract class PdfVisualObject
    {
        //fields
        protected PdfContentStreamContainer owner;
        /// <summary>
        /// Assigned in the derived constructors shown, for example Image, Text, FormXObject and
        /// Shading.
        /// </summary>
        protected PdfVisualObjectType type;
        private PdfMatrix m_CTM;
        private PdfVisualObjectGraphicsState m_GraphicsState;
        /// <summary>
        /// -1 means the object carries no marked content ID; StructureElement only indexes a parent
        /// tree array when this is 0 or more.
        /// </summary>
        private int m_MarkContentID = -1;
        private PdfStructureElement m_StructureElement;

        internal PdfVisualObject(PdfContentStreamContainer owner)
        {
            this.owner = owner;
            m_MarkContentID = -1;
        }

        /// <summary>
        /// Gets type of visual object.
        /// </summary>
        public PdfVisualObjectType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Gets effective transformation matrix.
        /// </summary>
        public PdfMatrix CTM
        {
            get
            {
                return m_CTM;
            }
            internal set
            {
                m_CTM = value;
            }
        }

        /// <summary>
        /// Gets visual object visual bounds.
        /// </summary>
        public virtual PdfVisualRectangle VisualBounds
        {
            get
            {
                // An empty rectangle is returned for kinds that do not override, such as shading
                // objects.
                return new PdfVisualRectangle();
            }
        }

        /// <summary>
        /// Gets visual object graphics state.
        /// </summary>
        public PdfVisualObjectGraphicsState GraphicsState
        {
            get
            {
                return m_GraphicsState;
            }
            internal set
            {
                m_GraphicsState = value;
            }
        }

        internal int MarkContentID
        {
            get
            {
                return m_MarkContentID;
            }
            set
            {
                m_MarkContentID = value;
            }
        }

        /// <summary>
        /// Gets visual object structure element.
        /// </summary>
        public PdfStructureElement StructureElement
        {
            get
            {
                // Only a found element is cached; while the lookup yields null, each access
                // repeats the whole walk.
                if (m_StructureElement == null)
                {
                    PdfContentStreamContainer streamContainer = owner;

                    // Form XObject containers have an Owner, so this climbs to the outermost
                    // container, which is expected to be a PdfPage.
                    while (streamContainer.Owner != null)
                    {
                        streamContainer = streamContainer.Owner;
                    }

                    var page = streamContainer as PdfPage;

                    PdfStructureTree structureTree = page.Document.StructureTree;
                    if (structureTree != null)
                    {
                        // The key is the StructParentID of the immediate owner, not of the page;
                        // -1 means it has none.
                        int contentItemID = owner.StructParentID;
                        Mivoza.Pdf.NetStandard.SelectionTree parentTree = structureTree.ParentTree;

                        if (parentTree != null && contentItemID != -1)
                        {
                            // The parent tree value is either one dictionary for the whole
                            // container or an array indexed by marked content ID.
                            PdfCosObject structParents = parentTree.FindValue(contentItemID);
                            var cosMarkedContentDictionary = structParents as PdfCosDictionary;
                            var cosStructParentArray = structParents as PdfCosArray;

                            if (cosStructParentArray != null && m_MarkContentID >= 0)
                            {
                                // An out-of-range ID leaves the dictionary null, because the array
                                // value cast to a dictionary gave null.
                                if (m_MarkContentID < cosStructParentArray.Length)
                                {
                                    cosMarkedContentDictionary = cosStructParentArray[m_MarkContentID] as PdfCosDictionary;
                                }
                            }

                            if (cosMarkedContentDictionary != null)
                            {
                                // The cache maps marked content dictionaries to element objects; a
                                // missing entry leaves m_StructureElement null.
                                page.Document.StructureElementCache.TryGetValue(cosMarkedContentDictionary, out m_StructureElement);
                            }
                        }
                    }
                }
                
                return m_StructureElement;
            }
        }
    }
}
