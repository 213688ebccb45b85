/*
 * Keeps the document's interactive-form dictionary (/AcroForm in the root catalog) and the field
 * objects built from it. The constructor makes sure that dictionary exists, and Initialize must
 * then run to fill the field collection, find the page of each widget and clear the modified flags
 * on the field tree. AddField and DeleteField change the /Fields and /Kids tree in place.
 * ImportData matches incoming FDF, XFDF or XML values to fields by full dotted name, while
 * ExportData walks /Fields recursively to write one of the same three formats. FlattenFields
 * stamps every page and then replaces the form with an empty one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    public class PdfForm
    {
        /// <summary>
        /// Backs NeedReapplyAppearance only; it is separate from the /NeedAppearances entry that
        /// NeedAppearances reads and writes in the dictionary.
        /// </summary>
        bool m_needAppearances;
        /// <summary>
        /// Starts empty and can be replaced through the Dictionary property; no method in this
        /// class reads it.
        /// </summary>
        Dictionary<string, object> m_dictionary;
        PdfCosDictionary m_acroForm;
        PdfFixedDocument m_document;
        /// <summary>
        /// Filled by Initialize and emptied by ResetForm; lookup by name returns null for an
        /// unknown name, which AddField and the import methods test for.
        /// </summary>
        PdfFieldCollection m_fields;
        PdfCalculatedFieldCollection m_calculatedFields;
        /// <summary>
        /// Reuses the root's /AcroForm when it is a dictionary, otherwise creates one with an empty
        /// /Fields array and stores it back in the root, so m_acroForm is never null afterwards.
        /// The collections start empty until Initialize runs.
        /// </summary>
        internal PdfForm(PdfFixedDocument document, PdfCosDictionary root)
        {
            m_document = document;
            m_acroForm = root[PdfNames.AcroForm] as PdfCosDictionary;
            if (m_acroForm == null)
            {
                m_acroForm = new PdfCosDictionaryContainer();
                m_acroForm[PdfNames.Fields] = new PdfCosArray();
                root[PdfNames.AcroForm] = m_acroForm;
            }
            m_fields = new PdfFieldCollection(this);
            m_calculatedFields = new PdfCalculatedFieldCollection(this);
            m_dictionary = new Dictionary<string, object>();
        }
        internal bool NeedReapplyAppearance
        {
            get
            {
                return m_needAppearances;
            }
            set
            {
                m_needAppearances = value;
            }
        }
        internal Dictionary<string, object> Dictionary
        {
            get
            {
                return m_dictionary;
            }
            set
            {
                m_dictionary = value;
            }
        }
        internal PdfCosDictionary CosObject
        {
            get
            {
                return m_acroForm;
            }
            set
            {
                m_acroForm = value;
            }
        }
        internal PdfFixedDocument Document
        {
            get
            {
                return m_document;
            }
        }
        public PdfFieldCollection Fields
        {
            get
            {
                return m_fields;
            }
        }
        public PdfCalculatedFieldCollection CalculatedFields
        {
            get
            {
                return m_calculatedFields;
            }
        }
        /// <summary>
        /// The getter treats a missing key as false; the setter always writes an explicit boolean,
        /// so assigning false adds the key with value false instead of removing it.
        /// </summary>
        public bool NeedAppearances
        {
            get
            {
                return m_acroForm.GetKeyValueAsBool(PdfNames.NeedAppearances, false);
            }
            set
            {
                m_acroForm[PdfNames.NeedAppearances] = new PdfCosBoolean(value);
            }
        }
        /// <summary>
        /// When a field of the same name already exists, the new field's widgets are moved to it
        /// and no dictionary is added. Otherwise the new field's dictionary path is matched against
        /// the tree one /T name per level, and the first level not found is attached at the right
        /// place.
        /// </summary>
        internal void AddField(PdfField field, string name)
        {
            if (m_fields[name] != null)
            {
                PdfField mfield = m_fields[name];
                // Both fields run UpdateValue before their widgets are merged.
                mfield.UpdateValue();
                field.UpdateValue();
                for (int i = 0; i < field.Widgets.Count; i++)
                {
                    // The widget's Field link is cleared before the widget joins the existing
                    // field's widget collection.
                    field.Widgets[i].Field = null;
                    mfield.Widgets.Add(field.Widgets[i]);
                }
            }
            else
            {
                // kid holds the deepest matched existing dictionary, and kids is the array
                // searched at the current level.
                PdfCosDictionary kid = null;
                PdfCosArray kids = m_acroForm[PdfNames.Fields] as PdfCosArray;
                List<PdfCosDictionary> dicts = field.DictionaryPath;
                // dicts[0] is compared with the top-level /Fields array, so nothing is added when
                // the outermost dictionary of the path is already there.
                if (kids.IndexOf(dicts[0]) == -1)
                {
                    for (int i = 0; i < dicts.Count; i++)
                    {
                        bool nameExists = false;
                        // A dictionary with no /T reads as "", so it matches an existing entry
                        // that also lacks /T.
                        string f_name = dicts[i].GetKeyValueAsString("/T", "");
                        for (int j = 0; j < kids.Length; j++)
                        {
                            PdfCosDictionary kidDict = kids[j] as PdfCosDictionary;
                            if (kidDict.GetKeyValueAsString("/T", "") == f_name)
                            {
                                nameExists = true;
                                kid = kidDict;
                                // Going down one level: the next path entry is searched among the
                                // matched dictionary's /Kids.
                                kids = kid[PdfNames.Kids] as PdfCosArray;
                                break;
                            }
                        }
                        if (nameExists)
                        {
                            // Every level of the path already exists. The new terminal
                            // dictionary's children are then appended to the existing one's /Kids
                            // and re-parented to it. For example, path [A, B] with A and B both
                            // present moves B's new kids under the old B.
                            if (i + 1 == dicts.Count)
                            {
                                PdfCosDictionary f_o = VectorToken.DeployIcon(kid);
                                PdfCosDictionary f_n = VectorToken.DeployIcon(dicts[i]);
                                PdfCosArray o_kids = kid[PdfNames.Kids] as PdfCosArray;
                                PdfCosArray n_kids = dicts[i][PdfNames.Kids] as PdfCosArray;
                                for (int k = 0; k < n_kids.Length; k++)
                                {
                                    PdfCosDictionary k_dict = n_kids[k] as PdfCosDictionary;
                                    o_kids.Add(k_dict);
                                    k_dict[PdfNames.Parent] = kid;
                                }
                            }
                        }
                        else
                        {
                            // At the first unmatched level the dictionary hangs under the last
                            // match, or at the top with a null /Parent when nothing matched. Its
                            // own descendants travel with it, so the method returns. For example,
                            // path [A, B] with only A present gives B a /Parent of A and adds it
                            // to A's /Kids.
                            if (kid != null)
                            {
                                dicts[i][PdfNames.Parent] = kid;
                            }
                            else
                            {
                                dicts[i][PdfNames.Parent] = null;
                            }
                            kids.Add(dicts[i]);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlinks the field dictionary from its parent's /Kids and climbs upward, also removing
        /// each ancestor left with no kids. It stops at the first parent that still has kids. If
        /// the climb reaches a dictionary with no parent, or a parent without a /Kids array, that
        /// dictionary is removed from the top-level /Fields. A top-level field whose /Parent
        /// Initialize set to the form dictionary ends the climb at the kids == null test when that
        /// dictionary has no /Kids.
        /// </summary>
        internal void DeleteField(PdfField field)
        {
            PdfCosDictionary field_dict = field.FieldDictionary;
            PdfCosDictionary parent = field_dict[PdfNames.Parent] as PdfCosDictionary;
            while (parent != null)
            {
                PdfCosArray kids = parent[PdfNames.Kids] as PdfCosArray;
                if (kids == null)
                {
                    break;
                }
                // The /Parent link is cleared before removal so the detached dictionary no longer
                // points into the tree.
                field_dict[PdfNames.Parent] = null;
                kids.Remove(field_dict);
                if (kids.Length > 0)
                {
                    // Clearing field_dict tells the code after the loop that nothing is left to
                    // remove from /Fields.
                    field_dict = null;
                    break;
                }
                else
                {
                    field_dict = parent;
                    parent = field_dict[PdfNames.Parent] as PdfCosDictionary;
                }
            }
            if (field_dict != null)
            {
                (CosObject[PdfNames.Fields] as PdfCosArray).Remove(field_dict);
            }
        }
        /// <summary>
        /// Rebuilds the field collection from /Fields, connects each widget to the page whose
        /// /Annots lists it, and finally clears modified flags across the whole field tree. Returns
        /// at once if the form dictionary is null.
        /// </summary>
        internal void Initialize()
        {
            if (m_acroForm == null)
            {
                return;
            }
            m_fields.Clear();
            PdfCosArray kids = m_acroForm[PdfNames.Fields] as PdfCosArray;
            for (int i = 0; kids != null && i < kids.Length; i++)
            {
                PdfCosDictionary field = kids[i] as PdfCosDictionary;
                if (field != null)
                {
                    // Top-level entries get the form dictionary as /Parent. IsModified is reset
                    // right after, so this link alone does not count as an edit.
                    if (field[PdfNames.Parent] == null) // root
                    {
                        field[PdfNames.Parent] = m_acroForm;
                        field.IsModified = false;
                    }
                }
            }
            if (kids != null)
            {
                VectorToken.SaveIcon(kids, m_fields);
            }
            // The calculated fields are the loaded fields that /CO names, in its order.
            m_calculatedFields.Load(m_fields);
            //-----find page for the widget, becouse Page property is not mandatory element------
            for (int i = 0; i < m_fields.Count; i++)
            {
                PdfField field = m_fields[i];
                field.Form = this;
                for (int j = 0; j < field.Widgets.Count; j++)
                {
                    // pg stays -1 when no page lists the widget; such a widget gets no Page and
                    // its field is not attached for it.
                    int pg = -1;
                    for (int p = 0; p < m_document.Pages.Count; p++)
                    {
                        // /Annots may be stored directly or as an indirect reference, which is
                        // resolved through the document's parser and security handler.
                        PdfCosDictionary page_dict = m_document.Pages[p].ContentStreamContainer;
                        PdfCosArray annots = page_dict[PdfNames.Annots] as PdfCosArray;
                        if (annots == null)
                        {
                            PdfCosIndirectReference annots_ref = page_dict[PdfNames.Annots] as PdfCosIndirectReference;
                            if (annots_ref != null)
                            {
                                annots = m_document.pdfFile.Parser.ResolveReference(annots_ref, m_document.pdfFile.Parser.SecurityHandler, true) as PdfCosArray;
                            }
                        }
                        if (annots != null)
                        {
                            // The first test is by identity with the widget's annotation
                            // dictionary object.
                            int wdg = annots.IndexOf(field.Widgets[j].AnnotationDictionary);
                            if (wdg != -1)
                            {
                                pg = p;
                                break;
                            }
                            else
                            {
                                //if widget dictionary is embedded in field dict lokup for references in widgets collections
                                PdfCosDictionaryContainer wdgc = field.Widgets[j].AnnotationDictionary as PdfCosDictionaryContainer;
                                if (wdgc != null)
                                {
                                    PdfCosIndirectReference wref = null;
                                    for (int l = 0; l < annots.Length; l++)
                                    {
                                        wref = annots[l] as PdfCosIndirectReference;
                                        if (wref != null)
                                        {
                                            // Fallback for a widget dictionary held inside a
                                            // container: the page's indirect references are
                                            // compared with the container's original object
                                            // number.
                                            if (wref.ObjectNumber == wdgc.OriginalObjectNumber)
                                            {
                                                pg = p;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Stops the page scan after a match found by the fallback loop, whose
                            // break only leaves the inner loop.
                            if (pg != -1)
                            {
                                break;
                            }
                        }
                    }
                    // AttachField runs once per located widget, so a field with two widgets on the
                    // same page is passed to that page twice.
                    if (pg >= 0)
                    {
                        m_document.Pages[pg].Fields.AttachField(field);
                        field.Widgets[j].Page = m_document.Pages[pg];
                    }
                }
            }
            // /Fields is read again so the flag reset walks the array as it now stands in the
            // dictionary.
            kids = m_acroForm[PdfNames.Fields] as PdfCosArray;
            // The visited set and one random number are shared by the whole recursive walk. The
            // set stops cycles in Kids, and the number is passed unchanged to every
            // SetModifiedRecursively call.
            Dictionary<PdfCosDictionary, bool> d = new Dictionary<PdfCosDictionary, bool>();
            Random random = new Random();
            if (kids != null)
            {
                FixFlags(kids, false, d, random.Next());
            }
        }
        /// <summary>
        /// Drops all fields and puts a fresh dictionary with an empty /Fields into the document
        /// catalog; the old field dictionaries are no longer reached from the catalog.
        /// </summary>
        internal void ResetForm()
        {
            m_fields.Clear();
            m_acroForm = new PdfCosDictionaryContainer();
            m_acroForm[PdfNames.Fields] = new PdfCosArray();
            m_document.CosDictionary[PdfNames.AcroForm] = m_acroForm;
        }
        /// <summary>
        /// Depth first, sets IsModified to up on each dictionary in kids, its /Kids subtree, its
        /// /AP dictionary and the /AP /N entry. The visited map d makes each dictionary processed
        /// once even when several arrays reach it. The number i is passed unchanged to every
        /// SetModifiedRecursively call.
        /// </summary>
        internal void FixFlags(PdfCosArray kids, bool up, Dictionary<PdfCosDictionary, bool> d, int i)
        {
            for (int p = 0; p < kids.Length; p++)
            {
                PdfCosDictionary kid = kids[p] as PdfCosDictionary;
                if (kid != null)
                {
                    if (!d.ContainsKey(kid)) //check if not added - avoid circular references
                    {
                        kid.IsModified = up;
                        d[kid] = true;
                        PdfCosArray sub_kids = kid[PdfNames.Kids] as PdfCosArray;
                        if (sub_kids != null)
                        {
                            FixFlags(sub_kids, up, d, i);
                        }
                        PdfCosDictionary ap = kid[PdfNames.AP] as PdfCosDictionary;
                        if (ap != null)
                        {
                            ap.SetModifiedRecursively(up, i);
                            // /N gets IsModified directly as well as through its own recursive
                            // call.
                            PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;
                            if (n != null)
                            {
                                n.IsModified = up;
                                n.SetModifiedRecursively(up, i);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The three formats are tested independently; any other value leaves the stream unread and
        /// changes nothing.
        /// </summary>
        public void ImportData(Stream stream, PdfFormDataFormat dataFormat)
        {
            if (dataFormat == PdfFormDataFormat.FDF)
            {
                FdfDocument fdf = FdfDocument.Load(stream);
                LoadFdfData(fdf);
            }
            if (dataFormat == PdfFormDataFormat.XFDF)
            {
                XfdfDocument xfdf_doc = XfdfDocument.Load(stream);
                LoadXfdfData(xfdf_doc);
            }
            if (dataFormat == PdfFormDataFormat.XML)
            {
                LoadXmlData(stream);
            }
        }
        /// <summary>
        /// FDF entries whose name matches no form field are skipped. Any exception from ImportValue
        /// is discarded, so one bad value does not stop the remaining fields.
        /// </summary>
        internal void LoadFdfData(FdfDocument fdf)
        {
            for (int i = 0; i < fdf.Fields.Count; i++)
            {
                FdfFieldEntry field = fdf.Fields[i];
                PdfField form_field = m_fields[field.FieldName];
                if (form_field != null)
                {
                    try
                    {
                        form_field.ImportValue(field);
                    }
                    catch { }
                }
            }
        }
        internal void LoadXfdfData(XfdfDocument xfdf)
        {
            // A null field collection in the XFDF document imports nothing.
            XfdfFieldCollection xfdf_fields = xfdf.Fields;
            if (xfdf_fields != null)
            {
                for (int i = 0; i < xfdf_fields.Count; i++)
                {
                    PdfField form_field = m_fields[xfdf_fields[i].Name];
                    if (form_field != null)
                    {
                        try
                        {
                            form_field.ImportValue(xfdf_fields[i]);
                        }
                        catch { }
                    }
                }
            }
        }
        void LoadXmlData(Stream stream)
        {
            XmlDocument xml_doc = new XmlDocument();
            xml_doc.Load(stream);
            // Only a root element named "fields" is accepted, the same root that CreateXml writes.
            if (xml_doc.Root.Name.Value != "fields")
            {
                throw new ArgumentException("The XML form data stream is not valid");
            }
            ImportXml(xml_doc.Root.ChildNodes);
        }
        /// <summary>
        /// For each node, collects the values and builds the dotted full name, then offers the
        /// values to the field of that name. A node whose children include "value" elements
        /// supplies those texts as a multi-value array and counts as a leaf. Any other node
        /// supplies its own Content as one value, and the walk continues into its children. For
        /// &lt;fields&gt;&lt;A&gt;&lt;B&gt;&lt;value&gt;x&lt;/value&gt;&lt;value&gt;y&lt;/value&gt;&lt;/B&gt;&lt;/A&gt;&lt;/fields&gt;,
        /// the B node yields name "A.B" and values ["x","y"].
        /// </summary>
        internal void ImportXml(List<XmlNode> list)
        {
            XmlName orig = new XmlName("xfdf:original");
            for (int i = 0; i < list.Count; i++)
            {
                bool has_value = false;
                string node_name = list[i].Content;
                string[] value = new string[] { node_name };
                if (list[i].ChildNodes.Count > 0)
                {
                    List<string> values = new List<string>();
                    for (int j = 0; j < list[i].ChildNodes.Count; j++)
                    {
                        if (list[i].ChildNodes[j].Name.LocalName == "value")
                        {
                            values.Add(list[i].ChildNodes[j].Content);
                        }
                    }
                    if (values.Count > 0)
                    {
                        value = values.ToArray();
                        has_value = true;
                    }
                }
                XmlNode parent = list[i].ParentNode;
                // A node without value children adds no name of its own; its name comes only from
                // its ancestors.
                string name = has_value ? list[i].Name.LocalName : "";
                // Climbs to the "fields" root, prefixing each ancestor's name with a dot
                // separator. An ancestor's xfdf:original attribute is used instead of its element
                // name, as AddXmlField writes for names that are not valid XML.
                while (parent.Name.Value != "fields")
                {
                    if (name.Length > 0)
                    {
                        name = "." + name;
                    }
                    if (parent.Attributes.ContainsKey(orig))
                    {
                        name = parent.Attributes[orig] + name;
                    }
                    else
                    {
                        name = parent.Name.Value + name;
                    }
                    parent = parent.ParentNode;
                }
                PdfField form_field = m_fields[name];
                if (form_field != null)
                {
                    // An unknown name gives a null field and is skipped; ImportValue exceptions
                    // are discarded so import goes on.
                    try
                    {
                        form_field.ImportValue(value);
                    }
                    catch { }
                }
                if (list[i].ChildNodes != null && !has_value)
                {
                    ImportXml(list[i].ChildNodes);
                }
            }
        }
        /// <summary>
        /// pdfFileName is written as /F in FDF and as the f href in XFDF; XML output does not use
        /// it.
        /// </summary>
        public void ExportData(Stream stream, PdfFormDataFormat format, string pdfFileName)
        {
            if (format == PdfFormDataFormat.FDF)
            {
                CreateFdf(stream, pdfFileName);
            }
            if (format == PdfFormDataFormat.XFDF)
            {
                CreateXfdf(stream, pdfFileName);
            }
            if (format == PdfFormDataFormat.XML)
            {
                CreateXml(stream);
            }
        }
        /// <summary>
        /// Builds a minimal FDF file: the header text, then a single dictionary numbered 1 with an
        /// /FDF entry, then a trailer whose /Root points at object 1.
        /// </summary>
        void CreateFdf(Stream stream, string fileName)
        {
            XmlFileResolver wr = new XmlFileResolver(1, stream, new ContextProvider(), false);
            FileHelper.BatchBuildStream(stream, "%FDF-1.2\n");
            PdfCosDictionaryContainer root = new PdfCosDictionaryContainer();
            long obj1 = root.AssignObjectNumber(wr, 1);
            PdfCosDictionary fdf1 = new PdfCosDictionary();
            fdf1[PdfNames.F] = new PdfCosString(fileName);
            PdfCosArray id = new PdfCosArray();
            // The one ID string object fills both /ID slots, so both entries carry the same
            // document ID.
            PdfCosRawString raw = new PdfCosRawString(QueueOptions.ToHexString(m_document.ID));
            id.Add(raw);
            id.Add(raw);
            fdf1[PdfNames.ID] = id;
            PdfCosArray fields = new PdfCosArray();
            fdf1[PdfNames.Fields] = fields;
            // Each top-level field is mirrored recursively into the FDF /Fields array.
            PdfCosArray kids = m_acroForm[PdfNames.Fields] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    AddFdfField(fields, kid);
                }
            }
            root[PdfNames.FDF] = fdf1;
            root.Save(wr, 1);
            FileHelper.BatchBuildStream(stream, "trailer\n<</Root 1 0 R>>\n");
            stream.Flush();
        }
        /// <summary>
        /// Copies only dictionaries that have /T, keeping the /Kids nesting. A dictionary without
        /// /T is skipped together with its subtree. /V is copied as the same object, not converted.
        /// </summary>
        void AddFdfField(PdfCosArray fields, PdfCosDictionary field)
        {
            PdfCosObject name = field[PdfNames.T];
            if (name != null)
            {
                PdfCosDictionary f = new PdfCosDictionary();
                f[PdfNames.T] = name;
                PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    PdfCosArray f_kids = new PdfCosArray();
                    f[PdfNames.Kids] = f_kids;
                    for (int k = 0; k < kids.Length; k++)
                    {
                        PdfCosDictionary kid = kids[k] as PdfCosDictionary;
                        AddFdfField(f_kids, kid);
                    }
                }
                if (field[PdfNames.V] != null)
                {
                    f[PdfNames.V] = field[PdfNames.V];
                }
                fields.Add(f);
            }
        }
        /// <summary>
        /// Writes XFDF with the xfdf namespace, an f element holding the file name, an ids element,
        /// and a nested field tree built from /Fields.
        /// </summary>
        void CreateXfdf(Stream stream, string fileName)
        {
            System.Xml.XmlWriterSettings sett = new System.Xml.XmlWriterSettings();
            sett.Encoding = System.Text.Encoding.UTF8;
            System.Xml.XmlWriter wr = System.Xml.XmlWriter.Create(stream, sett);
            wr.WriteStartDocument();
            wr.WriteStartElement("", "xfdf", "http://ns.adobe.com/xfdf/");
            wr.WriteAttributeString("xmlns", "http://ns.adobe.com/xfdf/");
            wr.WriteStartElement("f");
            wr.WriteAttributeString("href", fileName);
            wr.WriteEndElement();
            wr.WriteStartElement("ids");
            string id = QueueOptions.ToHexString(m_document.ID);
            // The first and last characters of the hex-converted ID are dropped, and the result is
            // used for both original and modified.
            id = id.Substring(1, id.Length - 2);
            wr.WriteAttributeString("original", id);
            wr.WriteAttributeString("modified", id);
            wr.WriteEndElement();
            wr.WriteStartElement("fields");
            PdfCosArray kids = m_acroForm[PdfNames.Fields] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    AddXfdfField(wr, kid);
                }
            }
            wr.WriteEndElement();
            wr.WriteEndElement();
            wr.Flush();
        }
        /// <summary>
        /// Writes a field element when the dictionary has a /T or has /Kids, so an unnamed node
        /// with kids appears with name="". Nested fields come before values. An array /V gives one
        /// value element per entry, which wins over the string form. A /V starting with "/" loses
        /// the slash and goes through UnescapeName.
        /// </summary>
        void AddXfdfField(System.Xml.XmlWriter wr, PdfCosDictionary field)
        {
            string name = field.GetKeyValueAsString("/T", "");
            string value = field.GetKeyValueAsString("/V", "");
            PdfCosArray value_array = field[PdfNames.V] as PdfCosArray;
            PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;
            if (name != "" || kids != null)
            {
                wr.WriteStartElement("field");
                wr.WriteAttributeString("name", name);
                if (kids != null)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                        AddXfdfField(wr, kid);
                    }
                }
                if (value_array != null)
                {
                    for (int i = 0; i < value_array.Length; i++)
                    {
                        wr.WriteStartElement("value");
                        wr.WriteString(value_array[i].ToString());
                        wr.WriteEndElement();
                    }
                }
                else if (value != "")
                {
                    wr.WriteStartElement("value");
                    if (value.StartsWith("/"))
                    {
                        value = value.Substring(1);
                        value = AssemblySerializer.UnescapeName(value);
                    }
                    wr.WriteString(value);
                    wr.WriteEndElement();
                }
                wr.WriteEndElement();
            }
        }
        /// <summary>
        /// Writes the element-per-field XML that LoadXmlData and ImportXml read back.
        /// </summary>
        void CreateXml(Stream stream)
        {
            System.Xml.XmlWriterSettings sett = new System.Xml.XmlWriterSettings();
            sett.Encoding = System.Text.Encoding.UTF8;
            System.Xml.XmlWriter wr = System.Xml.XmlWriter.Create(stream, sett);
            wr.WriteStartDocument();
            wr.WriteStartElement("fields");
            PdfCosArray kids = m_acroForm[PdfNames.Fields] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    AddXmlField(wr, kid);
                }
            }
            wr.WriteEndElement();
            wr.Flush();
        }
        /// <summary>
        /// Only dictionaries with /T are written, and an unnamed node is skipped with its whole
        /// subtree. A single value becomes the element's text, while an array /V becomes "value"
        /// children, which ImportXml treats as a multi-value leaf.
        /// </summary>
        void AddXmlField(System.Xml.XmlWriter wr, PdfCosDictionary field)
        {
            string name = field.GetKeyValueAsString("/T", "");
            string value = field.GetKeyValueAsString("/V", "");
            PdfCosArray value_array = field[PdfNames.V] as PdfCosArray;
            PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;
            if (name != "")
            {
                // Names that are not valid XML element names, such as those starting with a digit,
                // are written as a "field" element with the real name in xfdf:original, which
                // ImportXml reads back.
                if (!IsXmlNCName(name)) //node name not valid in XML, in this case write using attribute element name
                {
                    wr.WriteStartElement("field");
                    wr.WriteAttributeString("xfdf", "original", "http://ns.adobe.com/xfdf/", name);
                }
                else
                {
                    wr.WriteStartElement(name);
                }
                if (kids != null)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                        AddXmlField(wr, kid);
                    }
                }
                if (value_array != null)
                {
                    for (int i = 0; i < value_array.Length; i++)
                    {
                        wr.WriteStartElement("value");
                        wr.WriteString(value_array[i].ToString());
                        wr.WriteEndElement();
                    }
                }
                else if (value != "")
                {
                    if (value.StartsWith("/"))
                    {
                        value = value.Substring(1);
                        value = AssemblySerializer.UnescapeName(value);
                    }
                    wr.WriteString(value);
                }
                wr.WriteEndElement();
            }
        }
        /// <summary>
        /// Expects a non-empty name, since name[0] is read first; AddXmlField calls it only after
        /// checking name is not "". For example, "1abc" fails on its first character and "a b"
        /// fails on the space.
        /// </summary>
        private static bool IsXmlNCName(string name)
        {
            if (!System.Xml.XmlConvert.IsStartNCNameChar(name[0]))
            {
                return false;
            }
            for (int i = 1; i < name.Length; i++)
            {
                if (!System.Xml.XmlConvert.IsNCNameChar(name[i]))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Every page is stamped before ResetForm, so the appearances are applied while the fields
        /// still exist. Afterwards the form has no fields.
        /// </summary>
        public void FlattenFields()
        {
            for (int j = 0; j < m_document.Pages.Count; j++)
            {
                m_document.Pages[j].ApplyStamp();
            }
            ResetForm();
        }
        public void FlattenField(PdfField field)
        {
            FlattenField(field, null);
        }
        /// <summary>
        /// structureElement may be null, as the one-argument overload passes. Going from the last
        /// widget back keeps the indices still to visit valid if Flatten takes widgets out of the
        /// collection.
        /// </summary>
        public void FlattenField(PdfField field, PdfStructureElement structureElement)
        {
            for (int i = field.Widgets.Count - 1; i >= 0; i--)
            {
                field.Widgets[i].Flatten(structureElement);
            }
        }
    }
}
