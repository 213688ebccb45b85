/*
 * Holds a PDF metadata stream and rebuilds the XMP packet inside it from document information. The
 * public Metadata property reads and replaces the raw stream bytes as UTF-8 text.
 * SynchronizeWithDocumentInformation parses any existing packet and makes sure an x:xmpmeta root
 * and an rdf:RDF element exist. It then finds or adds one rdf:Description per schema and writes
 * the info values into them through find-or-create helpers that reuse elements already present.
 * Finally it rewrites the whole stream as packet header, indented XML and packet trailer.
 * PdfuaExtension, Modified, PdfaPart and PdfaConformance only take effect if they are set before
 * synchronizing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents PDF XMP metadata attached to the PDF document.
    /// </summary>
    public class PdfXmpMetadata
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfXmpMetadata class.
        /// </summary>
        public PdfXmpMetadata()
        {
            // Builds an empty metadata stream. Type Metadata and Subtype XML are the entries a PDF
            // metadata stream dictionary carries. The block stream is the in-memory buffer that
            // the Metadata setter and SynchronizeWithDocumentInformation write into.
            _stream = new PdfCosStream();
            _stream[PdfNames.Type] = PdfNames.Metadata;
            _stream[PdfNames.Subtype] = PdfNames.XML;
            _stream.InternalStream = new PdfBlockStream();
            // These defaults fill pdfaid:part and pdfaid:conformance when the PDF/A identification
            // is written, so a new instance gives part 1, level B unless PdfaPart or
            // PdfaConformance is changed.
            _pdfaPart = "1";
            _pdfaConformance = "B";
        }

        /// <summary>
        /// Wraps a stream that already exists, with its own dictionary and data. The PDF/A part and
        /// conformance stay null here, so assign PdfaPart and PdfaConformance before a
        /// synchronization with Modified set. Otherwise string.Format writes empty text into the
        /// template for them.
        /// </summary>
        internal PdfXmpMetadata(PdfCosStream stream)
        {
            _stream = stream;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns the same stream instance this object writes into, not a copy, so later changes
        /// through Metadata or synchronization show up in it.
        /// </summary>
        internal PdfCosStream CosDictionary
        {
            get { return _stream; }
        }

        /// <summary>
        /// When true, synchronization also writes the PDF/A identification and the extension schema
        /// description. When false, any such parts of a loaded packet are left as they were.
        /// </summary>
        internal bool Modified
        {
            get { return _modified; }
            set { _modified = value; }
        }

        /// <summary>
        /// Written as pdfaid:part, and also as pdfuaid:part when PdfuaExtension is set, because
        /// FillPdfua reads this same field.
        /// </summary>
        internal string PdfaPart
        {
            get { return _pdfaPart; }
            set { _pdfaPart = value; }
        }

        /// <summary>
        /// Written as pdfaid:conformance, and only on the Modified path of synchronization.
        /// </summary>
        internal string PdfaConformance
        {
            get { return _pdfaConformance; }
            set { _pdfaConformance = value; }
        }

        /// <summary>
        /// When true, synchronization finds or adds a description that declares the pdfuaid
        /// namespace and sets its part element.
        /// </summary>
        internal bool PdfuaExtension
        {
            get { return _pdfuaExtension; }
            set { _pdfuaExtension = value; }
        }

        internal string Author
        {
            get { return _author; }
            set { _author = value; }
        }

        internal string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        internal string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        /// <summary>
        /// Gets or sets xmp metadata.
        /// </summary>
        public string Metadata
        {
            get
            {
                // The getter decodes the stream as UTF-8, matching the encoding the setter and
                // SynchronizeWithDocumentInformation write with.
                byte[] ms = (_stream.DecodedStream as PdfBlockStream).ToArray();
                string xmpmd = Encoding.UTF8.GetString(ms, 0, ms.Length);
                return xmpmd;
            }

            set
            {
                // A null value is stored as an empty stream rather than failing, so reading
                // Metadata back afterwards gives an empty string.
                if (value == null)
                {
                    value = "";
                }

                // GetBytes emits no byte order mark, so the stream holds exactly the characters
                // given.
                byte[] ms = Encoding.UTF8.GetBytes(value);

                // The Filter entry is removed because the bytes written next are plain. Leaving an
                // earlier filter, such as a compression filter, would make readers try to decode
                // text that was never encoded.
                _stream[PdfNames.Filter] = null;

                // Truncating first matters when the new text is shorter. For example, with 500 old
                // bytes and 300 new ones, 200 bytes of the previous packet would otherwise trail
                // the new text.
                _stream.InternalStream.SetLength(0);
                _stream.InternalStream.Write(ms, 0, ms.Length);

            }
        }

        #endregion Properties

        #region SynchronizeWithDocumentInformation

        /// <summary>
        /// Rebuilds the packet in the stream from info, keeping content of a loaded packet that no
        /// step touches. The order is: parse, settle the root, ensure rdf:RDF, update the dc, pdf
        /// and xmp descriptions, add the optional PDF/UA and PDF/A parts, then serialize. All of it
        /// runs inside a try whose catch is empty, so exceptions raised here do not reach the
        /// caller.
        /// </summary>
        internal void SynchronizeWithDocumentInformation(PdfDocumentInformation info)
        {
            // xmldoc is the tree that gets saved. xmpDoc holds the parsed packet only until the
            // code decides whether its root can be used directly or must be wrapped.
            XmlDocument xmldoc = new XmlDocument();
            XmlDocument xmpDoc = new XmlDocument();

	    try
	    {
            XmlNameCache cache = new XmlNameCache();

            // An empty stream (a new instance, or Metadata set to "") skips parsing, so the tree
            // is built from scratch.
            if (_stream.InternalStream.Length > 0)
            {
                xmpDoc.Load(_stream.DecodedStream);
                if (xmpDoc.Root != null)
                {
                    // Only the local name is compared, so an xmpmeta root is accepted whatever its
                    // prefix. Clearing xmpDoc makes the wrapping step below do nothing.
                    if (xmpDoc.Root.Name.LocalName == "xmpmeta")
                    {
                        xmldoc = xmpDoc;
                        xmpDoc = null;
                    }
                }
            }

            // Reached for an empty stream, a packet without a root, or a root other than xmpmeta.
            // For example, a stored packet whose root is rdf:RDF gets a new x:xmpmeta root with
            // the loaded rdf:RDF as its child, and the rdf:RDF lookup below then finds it.
            if (xmldoc.Root == null)
            {

                xmldoc.Root = new XmlNode(cache.GetName("x:xmpmeta"));
                xmldoc.Root.Attributes = new Dictionary<XmlName, string>();
                xmldoc.Root.Attributes[cache.GetName("xmlns:x")] = "adobe:ns:meta/";
                
                xmldoc.Root.XmlNamespace = cache.GetName("xmlns:x");

                if (xmpDoc != null)
                {
                    if (xmpDoc.Root != null)
                    {

		            // The node is linked both ways, through the child list and through ParentNode,
		            // as with the other insertions into this tree.
		            xmldoc.Root.ChildNodes.Add(xmpDoc.Root);
                    xmpDoc.Root.ParentNode = xmldoc.Root;
			        xmpDoc = null;
                    }
                }
            }

            // If no rdf:RDF is found under the root, a new one carrying the RDF namespace
            // declaration is appended, so every later description lookup has a container.
            XmlNode rdfNode = xmldoc.Root.SelectSingleNode("rdf:RDF");
            if (rdfNode == null)
            {
                rdfNode = new XmlNode(cache.GetName("rdf:RDF"));
                rdfNode.Attributes = new Dictionary<XmlName, string>();
                rdfNode.Attributes[cache.GetName("xmlns:rdf")] = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
                
                rdfNode.XmlNamespace = cache.GetName("xmlns:rdf");

                xmldoc.Root.ChildNodes.Add(rdfNode);
                rdfNode.ParentNode = xmldoc.Root;
            }

            // Each schema has its own rdf:Description. The lookup is given the xmlns:dc attribute
            // name, and a new description declares exactly that attribute, so the next
            // synchronization finds the node built here instead of adding another.
            XmlNode dc = rdfNode.SelectSingleNode("rdf:Description", "xmlns:dc", null);
            if (dc == null)
            {
                dc = new XmlNode(cache.GetName("rdf:Description"));
                dc.Attributes = new Dictionary<XmlName, string>();
                dc.Attributes[cache.GetName("rdf:about")] = "";
                dc.Attributes[cache.GetName("xmlns:dc")] = "http://purl.org/dc/elements/1.1/";
                
                rdfNode.ChildNodes.Add(dc);
                dc.ParentNode = rdfNode;

                // dc:format is written only when the dc description is first created, so a loaded
                // packet keeps whatever format value it already had.
                XmlNode format = new XmlNode(cache.GetName("dc:format"));
                format.Content = "application/pdf";
                dc.ChildNodes.Add(format);
                format.ParentNode = dc;
            }

            // Called only after the dc description exists, so the helper can rely on a non-null
            // parent.
            SetDocumentInformationProperties(dc, cache, info);


            // The pdf description is created empty; SetPdfSpecificProperties then adds or
            // refreshes pdf:Keywords and pdf:Producer in it.
            XmlNode pdfDesc = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdf", null);
            if (pdfDesc == null)
            {
                pdfDesc = new XmlNode(cache.GetName("rdf:Description"));
                pdfDesc.Attributes = new Dictionary<XmlName, string>();
                pdfDesc.Attributes[cache.GetName("rdf:about")] = "";
                pdfDesc.Attributes[cache.GetName("xmlns:pdf")] = "http://ns.adobe.com/pdf/1.3/";
                
                rdfNode.ChildNodes.Add(pdfDesc);
                pdfDesc.ParentNode = rdfNode;
            }

            SetPdfSpecificProperties(pdfDesc, cache, info);

            // Found or created the same way as the dc and pdf descriptions, keyed on the xmlns:xmp
            // declaration. SetXapSpecificProperties fills it below.
            XmlNode xmpDesc = rdfNode.SelectSingleNode("rdf:Description", "xmlns:xmp", null);
            if (xmpDesc == null)
            {
                xmpDesc = new XmlNode(cache.GetName("rdf:Description"));
                xmpDesc.Attributes = new Dictionary<XmlName, string>();
                xmpDesc.Attributes[cache.GetName("rdf:about")] = "";
                xmpDesc.Attributes[cache.GetName("xmlns:xmp")] = "http://ns.adobe.com/xap/1.0/";
                
                rdfNode.ChildNodes.Add(xmpDesc);
                xmpDesc.ParentNode = rdfNode;
            }

            SetXapSpecificProperties(xmpDesc, cache, info);

            // The PDF/UA identification is added or refreshed only while the flag is set. Clearing
            // the flag leaves any existing pdfuaid description in the packet.
            if (_pdfuaExtension)
            {
                XmlNode pdfuaidRdf = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfuaid", null);
                if (pdfuaidRdf == null)
                {
                    pdfuaidRdf = new XmlNode(cache.GetName("rdf:Description"));
                    pdfuaidRdf.Attributes = new Dictionary<XmlName, string>();
                    pdfuaidRdf.Attributes[cache.GetName("rdf:about")] = "";
                    pdfuaidRdf.Attributes[cache.GetName("xmlns:pdfuaid")] = "http://www.aiim.org/pdfua/ns/id/";
                    
                    rdfNode.ChildNodes.Add(pdfuaidRdf);
                    pdfuaidRdf.ParentNode = rdfNode;
                }

                FillPdfua(pdfuaidRdf, cache);
            }

            // There are two cases. A description that already declares pdfaExtension is updated in
            // place; otherwise the whole template is inserted.
            if (_modified)
            {
                XmlNode pdfaRdf = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaExtension", null);
                if (pdfaRdf != null)
                {
                    // A separate pdfaid description would repeat the part and conformance that
                    // FillPdfa writes into the extension description, so it is removed. The
                    // identity check keeps the extension node itself when one description declares
                    // both namespaces.
                    XmlNode pdfaidNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaid", null);
                    if (pdfaidNode != null)
                    {
                        if ((pdfaidNode  != pdfaRdf))
                        {
                            bool result = rdfNode.ChildNodes.Remove(pdfaidNode);
                        }
                    }

                    FillPdfa(pdfaRdf, cache);
                }
                else
                {
                    // The template is a format string: {0} takes the part and {1} the conformance,
                    // so "1" and "B" give pdfaid:part 1 and pdfaid:conformance B. Its two
                    // descriptions, the extension schemas and the pdfaid block, go in together as
                    // one raw node.
                    pdfaRdf = new XmlRawNode(string.Format(_pdfaRdfExtension, _pdfaPart, _pdfaConformance));
                    rdfNode.ChildNodes.Add(pdfaRdf);
                    pdfaRdf.ParentNode = rdfNode;
                }
            }


            // The stream is truncated before writing so that no bytes of the longer earlier packet
            // are left after the new trailer. As in the Metadata setter, the filter entry goes:
            // the packet is written as plain UTF-8.
            _stream.InternalStream.SetLength(0);
            _stream[PdfNames.Filter] = null;

            // The packet header is written as UTF-8 bytes before the XML so that it sits outside
            // the element tree; the stream was emptied just above, so the header always opens the
            // packet.
            byte[] header = Encoding.UTF8.GetBytes("<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>" + "\r\n");
            _stream.InternalStream.Write(header, 0, header.Length);

            // The XML declaration is omitted because the xpacket header already opens the stream,
            // and a declaration is only valid at the very start of a document. With
            // CheckCharacters off, info text containing characters that XML forbids is written
            // instead of raising an exception.
            System.Xml.XmlWriterSettings xmlSettings = new System.Xml.XmlWriterSettings();
            xmlSettings.Encoding = Encoding.UTF8;
            xmlSettings.Indent = true;
            xmlSettings.CheckCharacters = false;
            xmlSettings.OmitXmlDeclaration = true;

            // The writer writes straight into the internal stream, after the header bytes. Flush
            // must come before the trailer; otherwise XML still held in the writer's buffer could
            // land after the trailer.
            System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(_stream.InternalStream, xmlSettings);
            xmldoc.Root.Save(xmlWriter);
            xmlWriter.Flush();

            // This trailer closes the packet that the header opened. end="w" marks the packet as
            // writable in place.
            FileHelper.BatchBuildStream(_stream.InternalStream, "\r\n" + "<?xpacket end=\"w\"?>");
	    }
	    catch
	    {
	    }
        }

        /// <summary>
        /// Writes title, description, keywords and creator into the dc description. An existing
        /// element is reused but its children are cleared and replaced, so it keeps its place among
        /// its siblings. Language variants from an earlier packet are dropped, leaving one
        /// x-default rdf:Alt entry.
        /// </summary>
        private void SetDocumentInformationProperties(XmlNode dc, XmlNameCache cache, PdfDocumentInformation info)
        {
            XmlNode title = dc.SelectSingleNode("dc:title");
            if (title == null)
            {
                title = new XmlNode(cache.GetName("dc:title"));
                dc.ChildNodes.Add(title);
                title.ParentNode = dc;
            }

            title.ChildNodes.Clear();

            XmlNode rdfTitle = new XmlNode(cache.GetName("rdf:Alt"));
            title.ChildNodes.Add(rdfTitle);
            rdfTitle.ParentNode = title;
            
            XmlNode titleLi = new XmlNode(cache.GetName("rdf:li"));
            rdfTitle.ChildNodes.Add(titleLi);
            titleLi.ParentNode = rdfTitle;

            titleLi.Attributes = new Dictionary<XmlName, string>();
            titleLi.Attributes[cache.GetName("xml:lang")] = "x-default";
            titleLi.Content = info.Title;


            XmlNode description = dc.SelectSingleNode("dc:description");
            if (description == null)
            {
                description = new XmlNode(cache.GetName("dc:description"));
                dc.ChildNodes.Add(description);
                description.ParentNode = dc;
            }

            description.ChildNodes.Clear();

            XmlNode rdfDescription = new XmlNode(cache.GetName("rdf:Alt"));
            description.ChildNodes.Add(rdfDescription);
            rdfDescription.ParentNode = description;
            
            XmlNode descriptionLi = new XmlNode(cache.GetName("rdf:li"));
            rdfDescription.ChildNodes.Add(descriptionLi);
            descriptionLi.ParentNode = rdfDescription;

            descriptionLi.Attributes = new Dictionary<XmlName, string>();
            descriptionLi.Attributes[cache.GetName("xml:lang")] = "x-default";
            // info.Subject is stored in dc:description, not dc:subject; dc:subject carries the
            // keywords below.
            descriptionLi.Content = info.Subject;

            // dc:subject is written only when keywords are present. With empty keywords, a subject
            // bag already in the packet is removed.
            if (info.Keywords.Length == 0)
            {
                dc.ChildNodes.Remove(dc.SelectSingleNode("dc:subject"));
            }
            else
            {
                XmlNode subject = dc.SelectSingleNode("dc:subject");
                if (subject == null)
                {
                    subject = new XmlNode(cache.GetName("dc:subject"));
                    dc.ChildNodes.Add(subject);
                    subject.ParentNode = dc;
                }

                subject.ChildNodes.Clear();

                XmlNode subjectBag = new XmlNode(cache.GetName("rdf:Bag"));
                subject.ChildNodes.Add(subjectBag);
                subjectBag.ParentNode = subject;

                // Keywords are split on commas and semicolons and then trimmed, so "pdf,
                // xmp;metadata" gives three rdf:li entries: pdf, xmp and metadata. Empty pieces
                // are kept: "a,,b" gives an empty middle entry, and a trailing separator adds an
                // empty last one.
                string[] keywords = info.Keywords.Split(new char[] { ',', ';' });
                for (int i = 0; i < keywords.Length; i++)
                {
                    XmlNode subjectLi = new XmlNode(cache.GetName("rdf:li"));
                    subjectBag.ChildNodes.Add(subjectLi);
                    subjectLi.ParentNode = subjectBag;

                    subjectLi.Content = keywords[i].Trim();
                }
            }

            // dc:creator gets a single rdf:Seq entry holding the whole Author string. It is not
            // split, so "A; B" stays one creator.
            XmlNode author = dc.SelectSingleNode("dc:creator");
            if (author == null)
            {
                author = new XmlNode(cache.GetName("dc:creator"));
                dc.ChildNodes.Add(author);
                author.ParentNode = dc;
            }

            author.ChildNodes.Clear();

            XmlNode authorSeq = new XmlNode(cache.GetName("rdf:Seq"));
            author.ChildNodes.Add(authorSeq);
            authorSeq.ParentNode = author;

            XmlNode authorLi = new XmlNode(cache.GetName("rdf:li"));
            authorSeq.ChildNodes.Add(authorLi);
            authorLi.ParentNode = authorSeq;

            authorLi.Content = info.Author;
        }

        /// <summary>
        /// pdf:Keywords takes the unsplit keyword string, while dc:subject holds the split form of
        /// the same value. Because FindOrCreateNode is used, a short-form attribute of the same
        /// name is removed when the element has to be created.
        /// </summary>
        private void SetPdfSpecificProperties(XmlNode pdfDesc, XmlNameCache cache, PdfDocumentInformation info)
        {
            XmlNode keywords = FindOrCreateNode(pdfDesc, "pdf:Keywords", cache);

            keywords.Content = info.Keywords;

            XmlNode producer = FindOrCreateNode(pdfDesc, "pdf:Producer", cache);

            producer.Content = info.Producer;
        }

        /// <summary>
        /// info.Creator goes to xmp:CreatorTool, while info.Producer goes to pdf:Producer. Each
        /// element is reused if present and its text overwritten on every synchronization.
        /// </summary>
        private void SetXapSpecificProperties(XmlNode xmpDesc, XmlNameCache cache, PdfDocumentInformation info)
        {
            XmlNode creatorTool = xmpDesc.SelectSingleNode("xmp:CreatorTool");
            if (creatorTool == null)
            {
                creatorTool = new XmlNode(cache.GetName("xmp:CreatorTool"));
                xmpDesc.ChildNodes.Add(creatorTool);
                creatorTool.ParentNode = xmpDesc;
            }

            creatorTool.Content = info.Creator;

            XmlNode createDate = xmpDesc.SelectSingleNode("xmp:CreateDate");
            if (createDate == null)
            {
                createDate = new XmlNode(cache.GetName("xmp:CreateDate"));
                xmpDesc.ChildNodes.Add(createDate);
                createDate.ParentNode = xmpDesc;
            }

            // Dates are passed through QueueOptions.FormatXmlDate (XML date with the UTC offset)
            // before they are stored as element text.
            createDate.Content = QueueOptions.FormatXmlDate(info.CreationDate);

            XmlNode modifyDate = xmpDesc.SelectSingleNode("xmp:ModifyDate");
            if (modifyDate == null)
            {
                modifyDate = new XmlNode(cache.GetName("xmp:ModifyDate"));
                xmpDesc.ChildNodes.Add(modifyDate);
                modifyDate.ParentNode = xmpDesc;
            }

            modifyDate.Content = QueueOptions.FormatXmlDate(info.ModifyDate);
        }

        /// <summary>
        /// The namespace attribute is set whether the node was found or just created, so a found
        /// node's pdfuaid prefix ends up pointing at the expected URI. The part value comes from
        /// _pdfaPart.
        /// </summary>
        private void FillPdfua(XmlNode pdfuaid, XmlNameCache cache)
        {
            SetXmlNamespaceAttribute(pdfuaid, "pdfuaid", "http://www.aiim.org/pdfua/ns/id/", cache);

            FindOrCreateNode(pdfuaid, "pdfuaid:part", _pdfaPart, cache);
        }

        /// <summary>
        /// Declares the pdfaid, pdfaSchema and pdfaProperty prefixes on the extension description,
        /// then writes part and conformance there as elements. pdfaExtension:schemas is only made
        /// to exist; whatever it already contains is left as loaded.
        /// </summary>
        private void FillPdfa(XmlNode pdfaRdf, XmlNameCache cache)
        {
            SetXmlNamespaceAttribute(pdfaRdf, "pdfaid", "http://www.aiim.org/pdfa/ns/id/", cache);
            SetXmlNamespaceAttribute(pdfaRdf, "pdfaSchema", "http://www.aiim.org/pdfa/ns/schema#", cache);
            SetXmlNamespaceAttribute(pdfaRdf, "pdfaProperty", "http://www.aiim.org/pdfa/ns/property#", cache);

            FindOrCreateNode(pdfaRdf, "pdfaid:part", _pdfaPart, cache);
            FindOrCreateNode(pdfaRdf, "pdfaid:conformance", _pdfaConformance, cache);
            FindOrCreateNode(pdfaRdf, "pdfaExtension:schemas", cache);
        }

        /// <summary>
        /// Afterwards the attribute always equals nsUrl: a matching value stays, a differing one is
        /// overwritten and a missing one is added. node.Attributes must not be null, because
        /// ContainsKey is called on it.
        /// </summary>
        private void SetXmlNamespaceAttribute(XmlNode node, string prefix, string nsUrl, XmlNameCache cache)
        {
            XmlName attribPrefix = cache.GetName("xmlns:" + prefix);

            if (node.Attributes.ContainsKey(attribPrefix))
            {
                if (node.Attributes[attribPrefix] != nsUrl)
                {
                    node.Attributes[attribPrefix] = nsUrl;
                }
            }
            else
            {
                node.Attributes[attribPrefix] = nsUrl;
            }
        }

        /// <summary>
        /// Returns the existing child found by name, or a new empty one appended at the end.
        /// Repeated calls don't duplicate: two calls with "pdf:Producer" return the same node.
        /// </summary>
        private XmlNode FindOrCreateNode(XmlNode node, string name, XmlNameCache cache)
        {
            XmlNode result = node.SelectSingleNode(name);
            if (result == null)
            {
                // A property written as an attribute (the RDF short form) is replaced by the
                // element, so the property is not given twice.
                if (node.Attributes != null)
                {
                    node.Attributes.Remove(cache.GetName(name));
                }
                result = new XmlNode(cache.GetName(name));
                node.ChildNodes.Add(result);
                result.ParentNode = node;
            }

            return result;
        }

        /// <summary>
        /// Content is overwritten on every call, even when the node already exists, so each
        /// synchronization refreshes the value.
        /// </summary>
        private XmlNode FindOrCreateNode(XmlNode node, string name, string value, XmlNameCache cache)
        {
            XmlNode result = FindOrCreateNode(node, name, cache);
            result.Content = value;
            return result;
        }

        private void FillPdfaExtensionSchemas(XmlNode pdfaExtension, XmlNameCache cache)
        {
            XmlNode pdfaExtensionBag = FindOrCreateNode(pdfaExtension, "rdf:Bag", cache);

            AddPdfSchemaDescription(pdfaExtensionBag.ChildNodes, cache);
            AddXmpMediaManagementSchemaDescription(pdfaExtensionBag.ChildNodes, cache);
            AddPdfaIdSchemaDescription(pdfaExtensionBag.ChildNodes, cache);
        }

        private void AddPdfSchemaDescription(List<XmlNode> schemaList, XmlNameCache cache)
        {
            XmlNode pdfaExtensionBag_pdfDescription = FindPdfaDescriptionByChildNodeValue(
                schemaList, "pdfaSchema:namespaceURI", "http://ns.adobe.com/pdf/1.3/", cache);

            FindOrCreateNode(
                pdfaExtensionBag_pdfDescription, "pdfaSchema:namespaceURI", "http://ns.adobe.com/pdf/1.3/", cache);

            FindOrCreateNode(
                pdfaExtensionBag_pdfDescription, "pdfaSchema:prefix", "pdf", cache);

            FindOrCreateNode(pdfaExtensionBag_pdfDescription, "pdfaSchema:schema", "Adobe PDF Schema", cache);

            XmlNode pdfaExtensionBag_pdfPropertySeq = FindOrCreateNode(pdfaExtensionBag_pdfDescription, "pdfaSchema:property", cache);
            XmlNode pdfaExtensionBag_pdfPropertyList = FindOrCreateNode(pdfaExtensionBag_pdfPropertySeq, "rdf:Seq", cache);

            AddPdfaExtensionDescription(pdfaExtensionBag_pdfPropertyList.ChildNodes,
                "Trapped",
                "internal",
                "A name object indicating whether the document has been modified to include trapping information",
                "Text",
                cache);
        }

        private void AddXmpMediaManagementSchemaDescription(List<XmlNode> schemaList, XmlNameCache cache)
        {
            XmlNode pdfaExtensionBag_xmpMMDescription = FindPdfaDescriptionByChildNodeValue(
                schemaList, "pdfaSchema:namespaceURI", "http://ns.adobe.com/xap/1.0/mm/", cache);

            FindOrCreateNode(
                pdfaExtensionBag_xmpMMDescription, "pdfaSchema:namespaceURI", "http://ns.adobe.com/xap/1.0/mm/", cache);

            FindOrCreateNode(
                pdfaExtensionBag_xmpMMDescription, "pdfaSchema:prefix", "xmpMM", cache);

            FindOrCreateNode(
                pdfaExtensionBag_xmpMMDescription, "pdfaSchema:schema", "XMP Media Management Schema", cache);

            XmlNode pdfaExtensionBag_xmpMMPropertySeq = FindOrCreateNode(pdfaExtensionBag_xmpMMDescription, "pdfaSchema:property", cache);
            XmlNode pdfaExtensionBag_xmpMMPropertyList = FindOrCreateNode(pdfaExtensionBag_xmpMMPropertySeq, "rdf:Seq", cache);

            AddPdfaExtensionDescription(pdfaExtensionBag_xmpMMPropertyList.ChildNodes,
                "InstanceID",
                "internal",
                "UUID based identifier for specific incarnation of a document",
                "URI",
                cache);
        }

        private void AddPdfaIdSchemaDescription(List<XmlNode> schemaList, XmlNameCache cache)
        {
            XmlNode pdfaExtensionBag_pdfaidDescription = FindPdfaDescriptionByChildNodeValue(
                schemaList, "pdfaSchema:namespaceURI", "http://www.aiim.org/pdfa/ns/id/", cache);

            FindOrCreateNode(pdfaExtensionBag_pdfaidDescription, "pdfaSchema:namespaceURI", "http://www.aiim.org/pdfa/ns/id/", cache);

            FindOrCreateNode(
                pdfaExtensionBag_pdfaidDescription, "pdfaSchema:prefix", "pdfaid", cache);

            FindOrCreateNode(pdfaExtensionBag_pdfaidDescription, "pdfaSchema:schema", "PDF/A ID Schema", cache);

            XmlNode pdfaExtensionBag_pdfaidPropertySeq = FindOrCreateNode(pdfaExtensionBag_pdfaidDescription, "pdfaSchema:property", cache);
            XmlNode pdfaExtensionBag_pdfaidPropertyList = FindOrCreateNode(pdfaExtensionBag_pdfaidPropertySeq, "rdf:Seq", cache);

            AddPdfaExtensionDescription(pdfaExtensionBag_pdfaidPropertyList.ChildNodes,
                "part",
                "internal",
                "Part of PDF/A standard",
                "Integer",
                cache);

            AddPdfaExtensionDescription(pdfaExtensionBag_pdfaidPropertyList.ChildNodes,
                "amd",
                "internal",
                "Amendment of PDF/A standard",
                "Text",
                cache);

            AddPdfaExtensionDescription(pdfaExtensionBag_pdfaidPropertyList.ChildNodes,
                "conformance",
                "internal",
                "Conformance level of PDF/A standard",
                "Text",
                cache);
        }

        private void AddPdfaExtensionDescription(List<XmlNode> propertyList,
            string name, string category, string description, string valueType, XmlNameCache cache)
        {
            XmlNode pdfaExtensionBag_pdfPropertyList_property = FindPdfaDescriptionByChildNodeValue(
                propertyList, "pdfaProperty:name", name, cache);

            FindOrCreateNode(
                pdfaExtensionBag_pdfPropertyList_property, "pdfaProperty:category", category, cache);

            FindOrCreateNode(
                pdfaExtensionBag_pdfPropertyList_property, "pdfaProperty:description", description, cache);

            FindOrCreateNode(
                pdfaExtensionBag_pdfPropertyList_property, "pdfaProperty:name", name, cache);

            FindOrCreateNode(
                pdfaExtensionBag_pdfPropertyList_property, "pdfaProperty:valueType", valueType, cache);

        }

        private XmlNode FindPdfaDescriptionByChildNodeValue(List<XmlNode> nodes, string searchNodeName, string searchNodeValue, XmlNameCache cache)
        {
            XmlNode result = null;

            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode cnode = nodes[i].SelectSingleNode(searchNodeName);

                if (cnode != null)
                {
                    if (cnode.Content == searchNodeValue)
                    {
                        result = nodes[i];
                        break;
                    }
                }
            }

            if (result == null)
            {
                result = CreatePdfaDescriptionNode(nodes, cache);
            }

            return result;
        }

        private XmlNode CreatePdfaDescriptionNode(List<XmlNode> node, XmlNameCache cache)
        {
            XmlNode result = new XmlNode(cache.GetName("rdf:li"));
            result.Attributes[cache.GetName("rdf:parseType")] = "Resource";
            node.Add(result);
            return result;
        }

        #endregion SynchronizeWithDocumentInformation

        #region Fields

        /// <summary>
        /// The one stream this object reads and writes. Both the Metadata setter and
        /// synchronization truncate it and refill it completely.
        /// </summary>
        private PdfCosStream _stream;

        /// <summary>
        /// Set from outside through Modified; it is read only to decide whether the PDF/A part of
        /// synchronization runs.
        /// </summary>
        private bool _modified;

        private string _pdfaPart;
        private string _pdfaConformance;

        private bool _pdfuaExtension;

        /// <summary>
        /// This text passes through string.Format, so any literal brace added to it must be
        /// doubled. Only {0} (part) and {1} (conformance) are placeholders.
        /// </summary>
        private const string _pdfaRdfExtension = @"<rdf:Description rdf:about=""""
    xmlns:pdfaExtension=""http://www.aiim.org/pdfa/ns/extension/""    xmlns:pdfaSchema=""http://www.aiim.org/pdfa/ns/schema#""    xmlns:pdfaProperty=""http://www.aiim.org/pdfa/ns/property#"">
<pdfaExtension:schemas>
   <rdf:Bag>
      <rdf:li rdf:parseType=""Resource"">
         <pdfaSchema:namespaceURI>http://ns.adobe.com/pdf/1.3/</pdfaSchema:namespaceURI>
         <pdfaSchema:prefix>pdf</pdfaSchema:prefix>
         <pdfaSchema:schema>Adobe PDF Schema</pdfaSchema:schema>
         <pdfaSchema:property>
            <rdf:Seq>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>A name object indicating whether the document has been modified to include trapping information</pdfaProperty:description>
                  <pdfaProperty:name>Trapped</pdfaProperty:name>
                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>
               </rdf:li>
            </rdf:Seq>
         </pdfaSchema:property>
      </rdf:li>
      <rdf:li rdf:parseType=""Resource"">
         <pdfaSchema:namespaceURI>http://ns.adobe.com/xap/1.0/mm/</pdfaSchema:namespaceURI>
         <pdfaSchema:prefix>xmpMM</pdfaSchema:prefix>
         <pdfaSchema:schema>XMP Media Management Schema</pdfaSchema:schema>
         <pdfaSchema:property>
            <rdf:Seq>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>UUID based identifier for specific incarnation of a document</pdfaProperty:description>
                  <pdfaProperty:name>InstanceID</pdfaProperty:name>
                  <pdfaProperty:valueType>URI</pdfaProperty:valueType>
               </rdf:li>
            </rdf:Seq>
         </pdfaSchema:property>
      </rdf:li>
      <rdf:li rdf:parseType=""Resource"">
         <pdfaSchema:namespaceURI>http://www.aiim.org/pdfa/ns/id/</pdfaSchema:namespaceURI>
         <pdfaSchema:prefix>pdfaid</pdfaSchema:prefix>
         <pdfaSchema:schema>PDF/A ID Schema</pdfaSchema:schema>
         <pdfaSchema:property>
            <rdf:Seq>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>Part of PDF/A standard</pdfaProperty:description>
                  <pdfaProperty:name>part</pdfaProperty:name>
                  <pdfaProperty:valueType>Integer</pdfaProperty:valueType>
               </rdf:li>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>Amendment of PDF/A standard</pdfaProperty:description>
                  <pdfaProperty:name>amd</pdfaProperty:name>
                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>
               </rdf:li>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>Conformance level of PDF/A standard</pdfaProperty:description>
                  <pdfaProperty:name>conformance</pdfaProperty:name>
                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>
               </rdf:li>
            </rdf:Seq>
         </pdfaSchema:property>
      </rdf:li>
   </rdf:Bag>
</pdfaExtension:schemas>
</rdf:Description>
<rdf:Description rdf:about="""" xmlns:pdfaid=""http://www.aiim.org/pdfa/ns/id/"">
    <pdfaid:part>{0}</pdfaid:part>
    <pdfaid:conformance>{1}</pdfaid:conformance>
</rdf:Description>
";

        private string _author;

        private string _title;

        private string _subject;

        private const string _pdfuaRdfExtension = @"<rdf:Description rdf:about="""" xmlns:pdfuaid=""http://www.aiim.org/pdfua/ns/id/"">
    <pdfuaid:part>{0}</pdfuaid:part>
</rdf:Description>
";

        #endregion Fields
    }
}
