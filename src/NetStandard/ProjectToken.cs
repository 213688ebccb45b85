/*
 * Reads an XFDF XML document. It takes the href attribute of the "f" element as PdfFile and builds
 * fields from the children of the "fields" element. The fields are first read into a nested tree
 * and then flattened into a list of leaf fields with dotted names. Fields stays null when there is
 * no "fields" element, and PdfFile stays null when "f" or its href is missing.
 */
using Mivoza.Pdf.Core.Xml;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	internal class ProjectToken
	{
		Mivoza.Pdf.Core.Xml.XmlDocument m_xmlDoc;
		XfdfFieldCollection m_fields;
		string m_pdfFile;

		internal ProjectToken(Mivoza.Pdf.Core.Xml.XmlDocument xmlDoc)
		{
			m_xmlDoc = xmlDoc;
		}

		internal XfdfFieldCollection Fields => m_fields;
		internal string PdfFile => m_pdfFile;

		internal void Load()
		{
			XmlNode root = m_xmlDoc.Root;
			var filesNode = root.SelectSingleNode(new string[1] { "f" });
			XmlName name = new XmlName("href");
			if (filesNode != null)
			{
				if (filesNode.Attributes[name] != null)
				{
					m_pdfFile = filesNode.Attributes[name].Trim();
				}
			}

			var fieldsNode = root.SelectSingleNode(new string[1] { "fields" });
			if (fieldsNode != null)
			{
				m_fields = LoadFields(fieldsNode.ChildNodes);
			}
		}

		private XfdfFieldCollection LoadFields(List<XmlNode> fields)
		{
			var fields2 = this.ReadFields(fields);
			fields2 = this.FlattenFields(fields2);
			return fields2;
		}

		/// <summary>
		/// Nodes whose trimmed name attribute is missing or empty are skipped, along with
		/// everything below them. A node that has child "field" elements gets a nested collection
		/// and its own value nodes are not read. Otherwise one "value" node sets Value, several set
		/// Values, and none leave Value as "".
		/// </summary>
		private XfdfFieldCollection ReadFields(List<XmlNode> fieldNodes)
		{
			var result = new XfdfFieldCollection(null);

			var nameAttribute = new XmlName("name");
			for (int i = 0; i < fieldNodes.Count; i++)
			{
				var fieldName = "";
				var fieldValue = "";
				var fieldNode = fieldNodes[i];
				if (fieldNode.Attributes[nameAttribute] != null)
				{
					fieldName = fieldNode.Attributes[nameAttribute].Trim();
				}

				if (fieldName.Length > 0)
				{
					var field = new XfdfFieldEntry(fieldName, fieldValue, null);
					result.Add(field);
					var childFields = fieldNode.SelectNodes(new string[1] { "field" });
					if (childFields.Count > 0)
					{
						field.Fields = ReadFields(childFields);
					}
					else
					{
						var valueNodes = fieldNode.SelectNodes(new string[1] { "value" });
						if (valueNodes.Count > 0)
						{
							if (valueNodes.Count > 1)
							{
								var fieldValues = new string[valueNodes.Count];
								for (int j = 0; j < valueNodes.Count; j++)
								{
									fieldValues[j] = valueNodes[j].Content;
								}
								field.Values = fieldValues;
							}
							else
								field.Value = valueNodes[0].Content;
						}
					}
				}
			}

			return result;
		}

		private XfdfFieldCollection FlattenFields(XfdfFieldCollection fields)
		{
			XfdfFieldCollection result = new XfdfFieldCollection(null);
			for (int i = 0; i < fields.Count; i++)
			{
				ProcessField(result, fields[i].Name, fields[i]);
			}
			return result;
		}

		/// <summary>
		/// Only leaves are emitted, and parents contribute just their name as a prefix. Example:
		/// "a" holding "b" and "c", where "c" holds "d", produces "a.b" and "a.c.d". An empty child
		/// collection is treated as a leaf.
		/// </summary>
		private void ProcessField(XfdfFieldCollection fields, string baseFieldName, XfdfFieldEntry field)
		{
			if (field.Fields != null)
			{
				if (field.Fields.Count > 0)
				{
					for (int i = 0; i < field.Fields.Count; i++)
					{
						ProcessField(fields, baseFieldName + "." + field.Fields[i].Name, field.Fields[i]);
					}
					return;
				}
			}

			var newField = new XfdfFieldEntry(baseFieldName, field.Value, field.Values);
			fields.Add(newField);
		}
	}
}
