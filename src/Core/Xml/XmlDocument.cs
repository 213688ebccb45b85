/*
 * Builds a tree of XmlNode objects from a System.Xml reader in one forward pass. A single variable
 * holds the open element, and each end tag climbs back to its parent. Each piece of text becomes a
 * child text node and is also appended to its element's Content. When a style element closes, its
 * text is parsed as CSS into selector rules, which later style elements extend or override.
 */
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Core.Xml
{
    /// <summary>
    /// An XML document read into XmlNode objects; the parsing is done by System.Xml.
    /// </summary>
    internal class XmlDocument
    {
        internal XmlNode Root
        {
            get { return this.root; }
            set { this.root = value; }
        }

        /// <summary>
        /// The rules of the document's "style" elements, by selector (".class" or element name);
        /// null when it has none.
        /// </summary>
        internal Dictionary<string, Dictionary<string, string>> Css
        {
            get { return this.css; }
        }

        /// <summary>
        /// Reads the document. White space between elements, comments and processing
        /// instructions are left out; a DTD is skipped.
        /// </summary>
        internal void Load(Stream stream)
        {
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            // DTDs are not processed, and with no resolver no external resource is fetched while
            // reading.
            settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
            settings.XmlResolver = null;

            // One cache per load, so all nodes of this document with the same name text share one
            // XmlName object.
            XmlNameCache names = new XmlNameCache();
            XmlName textName = names.GetName("#text");
            XmlNode current = null;
            // Both are reset so that a second Load keeps nothing from the first.
            this.root = null;
            this.css = null;

            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, settings))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            XmlNode element = new XmlNode(names.GetName(reader.Name));
                            element.Document = this;
                            // This is read before moving to the attributes, because once the
                            // reader sits on an attribute the property no longer describes the
                            // element.
                            bool empty = reader.IsEmptyElement;
                            while (reader.MoveToNextAttribute())
                            {
                                element.Attributes[names.GetName(reader.Name)] = reader.Value;
                            }

                            if (current == null)
                            {
                                this.root = element;
                            }
                            else
                            {
                                current.ChildNodes.Add(element);
                                element.ParentNode = current;
                            }

                            // An empty element such as <a/> sends no end tag event, so it must not
                            // become current, or the next end tag would close the wrong element.
                            if (!empty)
                            {
                                current = element;
                            }
                            break;

                        case System.Xml.XmlNodeType.EndElement:
                            // Style rules are taken only when the element closes, once all its
                            // text is gathered in Content.
                            if (current.Name.LocalName == "style" && current.Content != null)
                            {
                                AddCss(current.Content);
                            }
                            current = current.ParentNode;
                            break;

                        case System.Xml.XmlNodeType.Text:
                        case System.Xml.XmlNodeType.CDATA:
                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            // Text outside the root element has no parent and is dropped.
                            if (current != null)
                            {
                                XmlNode text = new XmlNode(textName, XmlNodeType.Text);
                                text.Content = reader.Value;
                                text.Document = this;
                                text.ParentNode = current;
                                current.ChildNodes.Add(text);
                                // Content joins all the direct text pieces: "a<b/>c" gives Content
                                // "ac", while the child list keeps the two text nodes around b.
                                current.Content += reader.Value;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the rules of a style sheet ("rect, .a { fill: red }"); comments are dropped.
        /// </summary>
        private void AddCss(string text)
        {
            int start;
            string s = text;
            while ((start = s.IndexOf("/*")) >= 0)
            {
                int end = s.IndexOf("*/", start + 2);
                s = s.Substring(0, start) + (end < 0 ? "" : s.Substring(end + 2));
            }

            if (this.css == null)
            {
                this.css = new Dictionary<string, Dictionary<string, string>>();
            }

            // Splitting on '}' leaves one piece per rule, "selectors { declarations"; pieces with
            // no '{', such as text after the last rule, are skipped.
            string[] rules = s.Split('}');
            for (int i = 0; i < rules.Length; i++)
            {
                int open = rules[i].IndexOf('{');
                if (open < 0)
                {
                    continue;
                }

                Dictionary<string, string> declarations = Mivoza.Pdf.NetStandard.SVGConverter.ParseStyle(rules[i].Substring(open + 1));
                // "rect, .a { fill: red }" gives the selectors "rect" and ".a", and each gets
                // fill.
                string[] selectors = rules[i].Substring(0, open).Split(',');
                for (int j = 0; j < selectors.Length; j++)
                {
                    string selector = selectors[j].Trim();
                    if (selector.Length == 0)
                    {
                        continue;
                    }

                    Dictionary<string, string> rule;
                    if (!this.css.TryGetValue(selector, out rule))
                    {
                        rule = new Dictionary<string, string>();
                        this.css[selector] = rule;
                    }

                    foreach (KeyValuePair<string, string> declaration in declarations)
                    {
                        // Declarations merge into any earlier rule for the same selector:
                        // ".a{fill:red} .a{stroke:blue}" leaves .a with both, and a repeated
                        // property keeps its last value.
                        rule[declaration.Key] = declaration.Value;
                    }
                }
            }
        }

        private XmlNode root;
        private Dictionary<string, Dictionary<string, string>> css;
    }
}
