/*
 * Holds elements and text as a small tree that can be changed, with lookups by child name paths
 * and a writer back to System.Xml. Names and attribute keys are XmlName objects compared by their
 * full text, so lookups can build fresh XmlName keys, and prefixes must match exactly. Save walks
 * the tree recursively and finds each prefix's namespace by climbing ParentNode through the xmlns
 * attributes, so parents must be set before saving.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Core.Xml
{
    /// <summary>
    /// Only two kinds of node exist: elements, and text nodes that carry just Content.
    /// </summary>
    internal enum XmlNodeType
    {
        Element,
        Text
    }

    /// <summary>
    /// An element or a text node of an XmlDocument. ParentNode is not set by ChildNodes.Add; the
    /// callers set it themselves.
    /// </summary>
    internal class XmlNode
    {
        internal XmlNode(XmlName name)
        {
            this.name = name;
            this.type = XmlNodeType.Element;
        }

        internal XmlNode(XmlName name, XmlNodeType type)
        {
            this.name = name;
            this.type = type;
        }

        internal XmlName Name
        {
            get { return this.name; }
        }

        internal XmlNodeType Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Keys compare by full text, so "xlink:href" and "href" are different attributes.
        /// </summary>
        internal Dictionary<XmlName, string> Attributes
        {
            get { return this.attributes; }
            set { this.attributes = value; }
        }

        internal List<XmlNode> ChildNodes
        {
            get { return this.childNodes; }
        }

        /// <summary>
        /// The text of a text node, or the text directly inside an element.
        /// </summary>
        internal string Content
        {
            get { return this.content; }
            set { this.content = value; }
        }

        internal XmlDocument Document
        {
            get { return this.document; }
            set { this.document = value; }
        }

        internal XmlNode ParentNode
        {
            get { return this.parentNode; }
            set { this.parentNode = value; }
        }

        /// <summary>
        /// The attribute ("xmlns:x") that declares the namespace of this element's prefix.
        /// </summary>
        internal XmlName XmlNamespace
        {
            get { return this.xmlNamespace; }
            set { this.xmlNamespace = value; }
        }

        /// <summary>
        /// The declarations of the "style" attribute ("fill:red; stroke:blue"), or null without one.
        /// </summary>
        internal Dictionary<string, string> Style
        {
            get
            {
                string text;
                if (!this.attributes.TryGetValue(StyleName, out text))
                {
                    return null;
                }

                // The parsed dictionary is cached and rebuilt only when the attribute holds a
                // different string object. An equal text in a new string is parsed again, and the
                // same string returns the same dictionary, including any changes made to it.
                if (!object.ReferenceEquals(text, this.styleText))
                {
                    this.style = Mivoza.Pdf.NetStandard.SVGConverter.ParseStyle(text);
                    this.styleText = text;
                }

                return this.style;
            }
        }

        internal XmlNode SelectSingleNode(string name)
        {
            return SelectSingleNode(name, null, null);
        }

        /// <summary>
        /// The first child element with the given name that has the given attribute; a null
        /// attribute value matches any value.
        /// </summary>
        internal XmlNode SelectSingleNode(string name, string attributeName, string attributeValue)
        {
            for (int i = 0; i < this.childNodes.Count; i++)
            {
                XmlNode child = this.childNodes[i];
                // Names match on their full text, prefix included; text children never match.
                if (child.type != XmlNodeType.Element || child.name.Value != name)
                {
                    continue;
                }

                if (attributeName != null)
                {
                    string value;
                    // A fresh XmlName can serve as the key because equality is by text.
                    if (!child.attributes.TryGetValue(new XmlName(attributeName), out value) ||
                        (attributeValue != null && value != attributeValue))
                    {
                        continue;
                    }
                }

                return child;
            }

            return null;
        }

        /// <summary>
        /// The first element reached by the path of child names.
        /// </summary>
        internal XmlNode SelectSingleNode(string[] path)
        {
            List<XmlNode> nodes = SelectNodes(path);
            return nodes.Count > 0 ? nodes[0] : null;
        }

        /// <summary>
        /// Every element reached by the path of child names, in document order.
        /// </summary>
        internal List<XmlNode> SelectNodes(string[] path)
        {
            List<XmlNode> nodes = new List<XmlNode>();
            // An empty path returns this node itself.
            nodes.Add(this);
            for (int i = 0; i < path.Length; i++)
            {
                List<XmlNode> next = new List<XmlNode>();
                for (int j = 0; j < nodes.Count; j++)
                {
                    for (int k = 0; k < nodes[j].childNodes.Count; k++)
                    {
                        XmlNode child = nodes[j].childNodes[k];
                        if (child.type == XmlNodeType.Element && child.name.Value == path[i])
                        {
                            next.Add(child);
                        }
                    }
                }

                // Each step replaces the list with the matching children of every node from the
                // step before. Path {"a", "b"} yields the b children of every a child, and because
                // the parents stay in document order, so do the results.
                nodes = next;
            }

            return nodes;
        }

        /// <summary>
        /// Writes the element with its attributes, its content and its child elements.
        /// </summary>
        internal virtual void Save(System.Xml.XmlWriter writer)
        {
            if (this.type == XmlNodeType.Text)
            {
                writer.WriteString(this.content);
                return;
            }

            // The element's namespace comes from its XmlNamespace declaration when one is set,
            // otherwise from the nearest xmlns or xmlns:prefix attribute up the tree.
            writer.WriteStartElement(this.name.Prefix, this.name.LocalName, LookupNamespace(this.name.Prefix, this.xmlNamespace));
            foreach (KeyValuePair<XmlName, string> attribute in this.attributes)
            {
                XmlName key = attribute.Key;
                if (key.Value == "xmlns")
                {
                    writer.WriteAttributeString("xmlns", attribute.Value);
                }
                else if (key.Prefix == "xmlns")
                {
                    writer.WriteAttributeString("xmlns", key.LocalName, XmlnsUri, attribute.Value);
                }
                else if (key.Prefix.Length > 0)
                {
                    // Prefixed attributes find their namespace through the plain xmlns:prefix
                    // attributes and ignore XmlNamespace.
                    writer.WriteAttributeString(key.Prefix, key.LocalName, LookupNamespace(key.Prefix, null), attribute.Value);
                }
                else
                {
                    writer.WriteAttributeString(key.LocalName, attribute.Value);
                }
            }

            // All direct text is written before any child element, so "a<b/>c" comes out as
            // "ac<b/>".
            if (!string.IsNullOrEmpty(this.content))
            {
                writer.WriteString(this.content);
            }

            for (int i = 0; i < this.childNodes.Count; i++)
            {
                // Text children are already written as the element's content.
                if (this.childNodes[i].type != XmlNodeType.Text)
                {
                    this.childNodes[i].Save(writer);
                }
            }

            writer.WriteEndElement();
        }

        private string LookupNamespace(string prefix, XmlName declaration)
        {
            if (prefix == "xml")
            {
                // The xml prefix is fixed by the XML standard and never declared, so it is
                // answered without a search.
                return "http://www.w3.org/XML/1998/namespace";
            }

            // With no declaration given, the key is "xmlns" for no prefix and "xmlns:p" for prefix
            // p.
            XmlName key = declaration ?? new XmlName(prefix.Length == 0 ? "xmlns" : "xmlns:" + prefix);
            // The nearest declaration wins: the walk starts at this node and climbs ParentNode.
            for (XmlNode node = this; node != null; node = node.parentNode)
            {
                string ns;
                if (node.attributes.TryGetValue(key, out ns))
                {
                    return ns;
                }
            }

            // If no declaration is found, no prefix means the empty namespace and a prefix gets
            // null.
            return prefix.Length == 0 ? "" : null;
        }

        private const string XmlnsUri = "http://www.w3.org/2000/xmlns/";
        /// <summary>
        /// One shared key for looking up the style attribute.
        /// </summary>
        private static readonly XmlName StyleName = new XmlName("style");

        private XmlName name;
        private XmlNodeType type;
        private Dictionary<XmlName, string> attributes = new Dictionary<XmlName, string>();
        private List<XmlNode> childNodes = new List<XmlNode>();
        private string content;
        private XmlDocument document;
        private XmlNode parentNode;
        private XmlName xmlNamespace;
        private Dictionary<string, string> style;
        /// <summary>
        /// The attribute string that was last parsed into style, compared by reference in Style.
        /// </summary>
        private string styleText;
    }

    /// <summary>
    /// A piece of XML text that is written out as it stands.
    /// </summary>
    internal class XmlRawNode : XmlNode
    {
        internal XmlRawNode(string xml) : base(new XmlName("#raw"))
        {
            this.Content = xml;
        }

        /// <summary>
        /// The text goes out unescaped through WriteRaw, so it must already be well-formed XML; the
        /// node's attributes and children are not written.
        /// </summary>
        internal override void Save(System.Xml.XmlWriter writer)
        {
            writer.WriteRaw(this.Content);
        }
    }
}
