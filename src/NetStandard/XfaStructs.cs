/*
 * Reads an XDP document from a stream into a flat list of field names and values. ToolbarStream
 * loads the XML and hands it to ReferenceDesigner, which takes the href attribute of the f node
 * and walks the child nodes of the fields node. Child nodes with a name become TreeNodeStream
 * records, nested field elements become child lists, and value elements fill a single value or an
 * array. The tree is then flattened so only leaf fields remain, each named by its dotted path, and
 * ToolbarStream keeps that list and the href.
 */
using System.Collections.Generic;

using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.NetStandard
{
    // 对应XDP的field
    // 此类为字段类型
    internal class TreeNodeStream
    {
        /// <summary>
        /// Holds the field's own name while the tree is built, and the full dotted path once it is
        /// flattened.
        /// </summary>
        private string fieldName;
        /// <summary>
        /// Set only when exactly one value node is present; with several, the values go to
        /// fieldValues and this stays an empty string.
        /// </summary>
        private string fieldValue;
        private string[] fieldValues;
        /// <summary>
        /// Set only when the node has nested field elements, and then no values are read for that
        /// node.
        /// </summary>
        private ImageTree childFields; // 子字段集合

        internal TreeNodeStream(string fieldname, string fieldvalue, string[] fieldvalues)
        {
            this.fieldName = fieldname;
            this.fieldValue = fieldvalue;
            this.fieldValues = fieldvalues;
        }

        internal string DeployIcon
        {
            get
            {
                return fieldName;
            }
            set
            {
                fieldName = value;
            }
        }

        internal string SaveIcon
        {
            get
            {
                return fieldValue;
            }
            set
            {
                fieldValue = value;
            }
        }

        internal string[] ReduceTemplate
        {
            get
            {
                return fieldValues;
            }
            set
            {
                fieldValues = value;
            }
        }

        internal ImageTree UpdateDockingPane
        {
            get
            {
                return childFields;
            }
            set
            {
                childFields = value;
            }
        }

    }


    // 字段列表
    internal sealed class ImageTree : List<TreeNodeStream>
    {
        internal ImageTree(ToolbarStream resource):base()
        {
        }
    }


    // xfa data资源类
    internal class ToolbarStream
    {
        /// <summary>
        /// Nothing in ReduceContext sets this; only the DeployIcon setter changes it.
        /// </summary>
        private string dataText;
        private string href;
        private ImageTree fields;
        private bool keepConfiguration = true;

        internal ToolbarStream()
        {
            this.dataText = "";
        }

        /// <summary>
        /// Parses the stream at once; this constructor does not dispose it.
        /// </summary>
        internal ToolbarStream(System.IO.Stream data)
        {
            this.dataText = "";
            this.ReduceContext(data);
        }

        internal string DeployIcon
        {
            get
            {
                return dataText;
            }
            set
            {
                dataText = value;
            }
        }

        internal string SaveIcon
        {
            get
            {
                return href;
            }
        }

        /// <summary>
        /// Null when the document has no fields node.
        /// </summary>
        internal ImageTree ReduceTemplate
        {
            get
            {
                return fields;
            }
        }

        // Returns XFA resource created from stream.
        internal static ToolbarStream UpdateDockingPane(System.IO.Stream data)
        {
            // Passes an empty url, which is not null, so this overload always disposes the stream,
            // even when parsing throws.
            return UpdateDockingPane("", data);
        }

        // Returns XFA resource created from stream; the stream is disposed when url is not null.
        internal static ToolbarStream UpdateDockingPane(string url, System.IO.Stream data)
        {
            // Exceptions from loading or parsing propagate to the caller once the finally block
            // has run.
            ToolbarStream retValue = new ToolbarStream();
            try
            {
                retValue.ReduceContext(data);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (url != null)
                {
                    data.Dispose();
                }
            }
            return retValue;
        }

        public void ReplaceDeployment()
        {
            PrintBitmap(true);
        }

        protected void PrintBitmap(bool b)
        {
            if (!this.keepConfiguration)
            {
                if (dataText != "")
                {
                    this.keepConfiguration = true;
                }
            }
        }

        /// <summary>
        /// Loads the XML and copies the processor's flat field list and href; a later call replaces
        /// both.
        /// </summary>
        protected void ReduceContext(System.IO.Stream data)
        {
            //载入XDP文档
            Core.Xml.XmlDocument doc = new Core.Xml.XmlDocument();
            doc.Load(data);

            //处理XDP
            ReferenceDesigner processor_ = new ReferenceDesigner(doc);
            processor_.SaveIcon();

            fields = processor_.ProcessQueue;
            href = processor_.DeployIcon;
        }
    }

    // XDP处理器类
    internal class ReferenceDesigner
    {
        private Core.Xml.XmlDocument document;

        private ImageTree fields;
        private string href;

        internal ReferenceDesigner(Core.Xml.XmlDocument doc)
        {
            this.document = doc;
        }

        internal ImageTree ProcessQueue
        {
            get
            {
                return fields;
            }
        }

        internal string DeployIcon
        {
            get
            {
                return href;
            }
        }

        /// <summary>
        /// Each result stays null when the f node, its href attribute or the fields node is
        /// missing; the href is trimmed.
        /// </summary>
        internal void SaveIcon()
        {
            XmlNode xdp_ = document.Root;
            // 获取href,用于匹配表单
            XmlNode form_ = xdp_.SelectSingleNode(new string[] { "f" });
            XmlName href_ = new XmlName("href");
            if (form_ != null)
            {
                if (form_.Attributes[href_] != null)
                {
                    href = form_.Attributes[href_].Trim();
                }
            }
            // 获取表单字段
            XmlNode fields_ = xdp_.SelectSingleNode(new string[] { "fields" });
            if (fields_ != null)
            {
                fields = ReduceTemplate(fields_.ChildNodes);
            }
        }

        // 根据fields获取字段数据集
        private ImageTree ReduceTemplate(List<XmlNode> fieldList_)
        {
            // Builds the nested tree first, then flattens it into leaves named by their paths.
            ImageTree rlist_ = this.UpdateDockingPane(fieldList_);
            // 整理
            rlist_ = this.ReplaceDeployment(rlist_);
            return rlist_;
        }


        // 创建字段列表
        private ImageTree UpdateDockingPane(List<XmlNode> field_)
        {
            ImageTree tmplist_ = new ImageTree(null);
            XmlName attr_ = new XmlName("name");
            // Nodes without a name attribute, or whose trimmed name is empty, are skipped together
            // with everything nested in them.
            for (int i = 0; i < field_.Count; i++)
            {
                string name_ = "";
                string value_ = "";
                XmlNode node_ = field_[i];
                if (node_.Attributes[attr_] != null)
                {
                    name_ = node_.Attributes[attr_].Trim();// 获取字段名称
                }
                if (name_.Length > 0)
                {
                    TreeNodeStream nodefield_ = new TreeNodeStream(name_, value_, null);
                    tmplist_.Add(nodefield_);
                    // 含有field节点时
                    List<XmlNode> posfields_ = node_.SelectNodes(new string[] { "field" });
                    // A node with nested field elements is treated as a group and recursed into;
                    // only nodes without them have their value elements read.
                    if (posfields_.Count > 0)
                    {
                        nodefield_.UpdateDockingPane = this.UpdateDockingPane(posfields_);
                    }
                    else
                    {
                        List<XmlNode> values_ = node_.SelectNodes(new string[] { "value" });
                        if (values_.Count > 0)
                        {
                            // Two value nodes give a two-item array and leave the single value as
                            // an empty string, while one value node gives just the string.
                            if (values_.Count > 1)
                            {
                                string[] valueArray_ = new string[values_.Count];
                                for (int a = 0; a < values_.Count; a++)
                                {
                                    valueArray_[a] = values_[a].Content;
                                }
                                nodefield_.ReduceTemplate = valueArray_;
                            }
                            else
                            {
                                nodefield_.SaveIcon = values_[0].Content;
                            }
                        }
                    }
                }
            }
            return tmplist_;
        }


        // 整理字段为直接的形式(即去除field节点)
        private ImageTree ReplaceDeployment(ImageTree fieldlist)
        {
            ImageTree rlist_ = new ImageTree(null);
            for (int i = 0; i < fieldlist.Count; i++)
            {
                this.PrintBitmap(rlist_, fieldlist[i].DeployIcon, fieldlist[i]);
            }
            return rlist_;
        }

        /// <summary>
        /// Descends depth-first, extending the path with each child's name. A group with children
        /// adds only its descendants, so group a holding b and c yields a.b and a.c. A field with
        /// no child list, or an empty one, is added under its path with its own value and values.
        /// </summary>
        private void PrintBitmap(ImageTree target, string path, TreeNodeStream field)
        {
            if (field.UpdateDockingPane != null)
            {
                if (field.UpdateDockingPane.Count > 0)
                {
                    for (int i = 0; i < field.UpdateDockingPane.Count; i++)
                    {
                        PrintBitmap(target, path + "." + field.UpdateDockingPane[i].DeployIcon, field.UpdateDockingPane[i]);
                    }
                    return;
                }
            }
            // A new record is created, so the tree built earlier keeps its short names.
            TreeNodeStream nodefield_ = new TreeNodeStream(path, field.SaveIcon, field.ReduceTemplate);
            target.Add(nodefield_);
        }
    }

}
