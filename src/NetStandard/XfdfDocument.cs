/*
 * Loads an XFDF stream into an XML document and lets ProjectToken pull out the referenced file and
 * the flattened field list. Load(string, Stream) disposes the source stream afterwards, even when
 * loading fails, unless the name is null. PdfFile reads and writes m_href, which starts as "" and
 * is set only by callers, while PdfFileName returns the href read from the document.
 */
using Mivoza.Pdf.Core.Xml;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class XfdfDocument
	{
		string m_href;
		string m_pdfFile;
		XfdfFieldCollection m_fields;
		bool m_formsPresent = true;

		internal XfdfDocument()
		{
			m_href = "";
		}
		internal XfdfDocument(Stream source)
		{
			m_href = "";
			LoadContent(source);
		}

		internal string PdfFile { get => m_href; set => m_href = value; }
		internal string PdfFileName => m_pdfFile;
		internal XfdfFieldCollection Fields => m_fields;

		internal static XfdfDocument Load(Stream stream)
		{
			return Load("", stream);
		}

		internal static XfdfDocument Load(string baseFileName, Stream sourceStream)
		{
			var result = new XfdfDocument();

			try
			{
				result.LoadContent(sourceStream);
			}
			finally
			{
				if (baseFileName != null)
					sourceStream.Dispose();
			}

			return result;
		}

		public void Save()
		{
			IsXMLFile(true);
		}

		protected void IsXMLFile(bool writeFiles)
		{
			if (!m_formsPresent)
			{
				if (m_href != "")
				{
					m_formsPresent = true;
				}
			}
		}

		protected void LoadContent(Stream stream)
		{
			var doc = new Mivoza.Pdf.Core.Xml.XmlDocument();
			doc.Load(stream);
			var doccat = new ProjectToken(doc);
			doccat.Load();
			m_fields = doccat.Fields;
			m_pdfFile = doccat.PdfFile;
		}
	}
}
