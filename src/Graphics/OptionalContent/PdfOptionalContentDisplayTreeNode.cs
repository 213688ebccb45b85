using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents node in Optional Content Groups display tree.
    /// </summary>
    public class PdfOptionalContentDisplayTreeNode
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfOptionalContentDisplayTreeNode(PdfOptionalContentGroup group)
        {
            Group = group;
            _label = null;
            _nodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfOptionalContentDisplayTreeNode(string label)
        {
            Label = label;
            _group = null;
            _nodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }

        #endregion

        #region Members

        string _label;
        PdfOptionalContentGroup _group;
        PdfOptionalContentDisplayTreeNodeCollection _nodes;

        #endregion

        #region Methods

        /// <summary>
        /// Returns the elements this node adds to its parent's Order array: a group dictionary
        /// followed by an optional array of children, a label-headed array when the label has
        /// children, or a bare label string.
        /// </summary>
        internal PdfCosArray BuildOrderArrayElements()
        {
            var orderArrayElements = new PdfCosArray();

            if (_group != null)
            {
                // The group's own dictionary object is written, so the Order entry refers to the
                // same object that appears in the OCGs array.
                orderArrayElements.Add(_group.CosOptionalContentGroup);
                if (_nodes.Count > 0)
                {
                    orderArrayElements.Add(_nodes.BuildOrderArray());
                }
            }
            else if (_nodes.Count > 0)
            {
                // A label with children is written as an array whose first element is the label
                // string, followed by the children inline, for example ["Layers" g1 g2].
                var label = new PdfCosArray();
                label.Add(new PdfCosString(_label));
                var children = _nodes.BuildOrderArray();
                for (int i = 0; i < children.Length; i++)
                {
                    label.Add(children[i]);
                };
                orderArrayElements.Add(label);
            }
            else
            {
                // A label without children is written as a bare string. Reading it back gives a
                // label node with no children.
                orderArrayElements.Add(new PdfCosString(_label));
            }

            return orderArrayElements;
        }

        #endregion


        /// <summary>
        /// Gets or sets label of the PdfOptionalContentDisplayTreeNode.
        /// Node label can be set only if Group property equals null.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set
            {
                // A label is required here, which means a node cannot be emptied by setting Label
                // to null.
                if (value == null)
                {
                    throw new ArgumentNullException("Label");
                }

                _label = value;

                // Ensure that only label or group is available for display. Set Group to null if _label is not null
                _group = null;
            }
        }

        /// <summary>
        /// Gets or sets Optional Content Group to display in a tree of PdfOptionalContentConfiguration.
        /// Node label and Group is mutually exclusive. Only one of them can be available at any given time.
        /// </summary>
        public PdfOptionalContentGroup Group
        {
            get { return _group; }
            set
            {
                // A group is required here. Assigning a group clears the label, so the node then
                // writes the group's dictionary instead.
                if (value == null)
                {
                    throw new ArgumentNullException("Group");
                }

                _group = value;

                // Ensure that only label or group is available for display. Set Label to null if _group is not null
                _label = null;
            }
        }

        /// <summary>
        /// Gets child nodes of the PdfOptionalContentDisplayTreeNode.
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection Nodes
        {
            get { return _nodes; }
            // Internal setter so that parsing can replace the children wholesale with the
            // collection built from a subarray.
            internal set { _nodes = value; }
        }
    }
}
