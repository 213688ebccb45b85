/*
 * Holds the child nodes of an optional content display tree, refuses duplicate inserts, and
 * converts between nodes and a PDF Order array. The internal constructor walks an Order array.
 * Group references and string labels become nodes, and a nested array becomes the children of the
 * node just before it, parsed through this same constructor. BuildOrderArray goes the other way by
 * joining the elements that each node's BuildOrderArrayElements returns.
 */
using System.Linq;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents a collection of PdfOptionalContentDisplayTreeNode objects.
    /// </summary>
    public class PdfOptionalContentDisplayTreeNodeCollection : Collection<PdfOptionalContentDisplayTreeNode>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection()
            : base()
        {
        }

        /// <summary>
        /// An element that is not a group known to dataMap, a string or an array is skipped and
        /// leaves currentNode as it was.
        /// </summary>
        internal PdfOptionalContentDisplayTreeNodeCollection(PdfCosArray orderArray, PdfOptionalContentGroupList dataMap)
        {
            // This starts as the collection itself, but moves into a label's children when the
            // label is the first element.
            PdfOptionalContentDisplayTreeNodeCollection currentCollection = this;
            PdfOptionalContentDisplayTreeNode currentNode = null;

            for (int i = 0; i < orderArray.Length; i++)
            {
                PdfCosDictionaryContainer cosOCG = orderArray[i] as PdfCosDictionaryContainer;
                if (cosOCG != null)
                {
                    // A dictionary that is not listed in dataMap's OCGs array gives null and
                    // produces no node.
                    var ocg = dataMap.GetOptionalContentGroupForCosObject(cosOCG);
                    if (ocg != null)
                    {
                        currentNode = new PdfOptionalContentDisplayTreeNode(ocg);
                        currentCollection.Add(currentNode);
                    }
                }

                PdfCosString cosOCName = orderArray[i] as PdfCosString;
                if (cosOCName != null)
                {
                    currentNode = new PdfOptionalContentDisplayTreeNode(cosOCName.Value);
                    currentCollection.Add(currentNode);

                    // For example, ["Layers" A B] adds "Layers" here and then puts A and B under
                    // it. A label found at any later position stays a sibling.
                    if(i == 0)
                    {
                        // First element is a display tree root.
                        currentCollection = currentNode.Nodes;
                    }
                }

                PdfCosArray subarray = orderArray[i] as PdfCosArray;

                // A subarray seen before any node has been created adds its nodes to the current
                // collection.
                if (subarray != null && currentNode != null)
                {
                    // A subarray replaces the children of the previous node instead of adding to
                    // them, so [A [B C]] gives A with children B and C.
                    currentNode.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(subarray, dataMap);
                }
                else if (subarray != null)
                {
                    // The nested collection is built recursively and its nodes are moved one at a
                    // time; InsertItem drops any node that is already present.
                    foreach (PdfOptionalContentDisplayTreeNode node in new PdfOptionalContentDisplayTreeNodeCollection(subarray, dataMap))
                    {
                        currentCollection.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts an item in the collection.
        /// </summary>
        protected override void InsertItem(int index, PdfOptionalContentDisplayTreeNode newItem)
        {
            // The nodes do not override Equals, so this test compares references: adding the same
            // node instance a second time is ignored, while two separate nodes with equal content
            // are both kept.
            if (IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
            }
        }

        /// <summary>
        /// Sets an item in the collection.
        /// </summary>
        protected override void SetItem(int index, PdfOptionalContentDisplayTreeNode newItem)
        {
            base.SetItem(index, newItem);

        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

        /// <summary>
        /// Clears all items from collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }

        /// <summary>
        /// For example, group A with child B gives [A [B]], a label "L" with child A gives [["L"
        /// A]], and a label with no children gives just its string.
        /// </summary>
        internal PdfCosArray BuildOrderArray()
        {
            var orderArray = new PdfCosArray();

            for (int i = 0; i < this.Count; i++)
            {
                var ocgArray = this[i].BuildOrderArrayElements();
                for (int j = 0; j < ocgArray.Length; j++)
                {
                    orderArray.Add(ocgArray[j]);
                }
            }
            return orderArray;
        }
    }
}
