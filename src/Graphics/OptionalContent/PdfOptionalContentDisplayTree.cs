using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents tree structure of Optional Content Groups for UI display.
    /// </summary>
    public class PdfOptionalContentDisplayTree
    {
        #region Members

        private PdfOptionalContentDisplayTreeNodeCollection _nodes;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfOptionalContentDisplayTree()
        {
            _nodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds the tree from a viewer Order array: a dictionary entry becomes a group node
        /// only when it is also found in dataMap, a string becomes a label node, and a nested array
        /// becomes the children of the node just before it.
        /// </summary>
        internal PdfOptionalContentDisplayTree(PdfCosArray orderArray, PdfOptionalContentGroupList dataMap)
            : this()
        {
            // Tracks the most recent node so that a following subarray is attached to it as its
            // children.
            PdfOptionalContentDisplayTreeNode currentNode = null;

            for (int i = 0; i < orderArray.Length; i++)
            {
                PdfCosDictionaryContainer cosOCG = orderArray[i] as PdfCosDictionaryContainer;
                if (cosOCG != null)
                {
                    var ocg = dataMap.GetOptionalContentGroupForCosObject(cosOCG);
                    if (ocg != null)
                    {
                        currentNode = new PdfOptionalContentDisplayTreeNode(ocg);
                        _nodes.Add(currentNode);
                    }
                }

                PdfCosString cosOCName = orderArray[i] as PdfCosString;
                if (cosOCName != null)
                {
                    currentNode = new PdfOptionalContentDisplayTreeNode(cosOCName.Value);
                    _nodes.Add(currentNode);
                }

                PdfCosArray subarray = orderArray[i] as PdfCosArray;

                if (subarray != null)
                {
                    // A subarray that follows a dictionary not found in dataMap attaches to the
                    // last node that was created, because currentNode is not reset.
                    if (currentNode != null)
                    {
                        currentNode.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(subarray, dataMap);
                    }
                    else
                    {
                        // With no node before it, every top-level node parsed from the subarray
                        // is added at the top level. For example, ["Label" A B] yields the "Label"
                        // node, with A and B beneath it, and [A B] yields A and B.
                        var dissambigousArray = new PdfOptionalContentDisplayTreeNodeCollection(subarray, dataMap);
                        for (int j = 0; j < dissambigousArray.Count; j++)
                        {
                            _nodes.Add(dissambigousArray[j]);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets child nodes of the PdfOptionalContentDisplayTree.
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection Nodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// Flattens the top-level nodes into a single Order array, so the top level is written
        /// without a wrapping array.
        /// </summary>
        internal PdfCosArray ToOrderArray()
        {
            return _nodes.BuildOrderArray();
        }
    }
}
