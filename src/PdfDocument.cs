using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Base class of PDF documents: fixed documents, flow documents and portfolios.
    /// </summary>
    public abstract class PdfDocument
    {
        /// <summary>
        /// The file behind the document.
        /// </summary>
        internal PdfFile pdfFile;

        /// <summary>
        /// The document catalog.
        /// </summary>
        internal PdfCosDictionary m_catalogDictionary;

        /// <summary>
        /// The trailer dictionary of the file.
        /// </summary>
        internal PdfCosDictionary m_trailerDictionary;

        /// <summary>
        /// The permanent file identifier, written as the first element of the trailer's /ID.
        /// </summary>
        internal byte[] id;

        /// <summary>
        /// The security handler the file was loaded with, null for new or unencrypted files.
        /// </summary>
        internal PdfSecurityHandler securityHandler;

        /// <summary>
        /// Sets the document up on the file given: takes its catalog and trailer, and the file
        /// identifier of a loaded file, or a new one.
        /// </summary>
        protected virtual void InitDocument(PdfFile file)
        {
            pdfFile = file;
            m_catalogDictionary = file.PdfCatalog;
            m_trailerDictionary = file.Trailer;

            id = null;
            PdfCosArray idArray = m_trailerDictionary[PdfNames.ID] as PdfCosArray;
            if (idArray != null && idArray.Length > 0)
            {
                PdfCosBinaryString binary = idArray[0] as PdfCosBinaryString;
                PdfCosString text = idArray[0] as PdfCosString;
                id = binary != null ? binary.Value : (text != null ? text.BinaryValue : null);
            }
            if (id == null)
            {
                id = Guid.NewGuid().ToByteArray();
            }
        }

        /// <summary>
        /// Gets the permanent file identifier.
        /// </summary>
        internal byte[] ID
        {
            get { return id; }
        }

        /// <summary>
        /// Gets the document catalog.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get { return m_catalogDictionary; }
        }

        /// <summary>
        /// Gets or sets the natural language of the document (/Lang), for example "en-US".
        /// </summary>
        public virtual string Language
        {
            get
            {
                PdfCosString language = m_catalogDictionary[PdfNames.Lang] as PdfCosString;
                return language != null ? language.Value : null;
            }
            set
            {
                m_catalogDictionary[PdfNames.Lang] = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Writes the document's file attachments into the catalog before the file is saved.
        /// </summary>
        protected virtual void UpdateFileAttachments()
        {
        }

        /// <summary>
        /// Saves the document to the file given.
        /// </summary>
        /// <param name="fileName">Path of the file to create.</param>
        public void Save(string fileName)
        {
            Save(fileName, null);
        }

        /// <summary>
        /// Saves the document to the file given, encrypted with the security handler given.
        /// </summary>
        /// <param name="fileName">Path of the file to create.</param>
        /// <param name="securityHandler">Encryption settings, null for none.</param>
        public void Save(string fileName, PdfSecurityHandler securityHandler)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                Save(stream, securityHandler, false);
            }
        }

        /// <summary>
        /// Saves the document to the stream given.
        /// </summary>
        /// <param name="stream">Stream that the document is written to.</param>
        public void Save(Stream stream)
        {
            Save(stream, null, false);
        }

        /// <summary>
        /// Saves the document to the stream given, encrypted with the security handler given.
        /// </summary>
        /// <param name="stream">Stream that the document is written to.</param>
        /// <param name="securityHandler">Encryption settings, null for none.</param>
        public void Save(Stream stream, PdfSecurityHandler securityHandler)
        {
            Save(stream, securityHandler, false);
        }

        /// <summary>
        /// Saves the document to the stream given.
        /// </summary>
        /// <param name="stream">Stream that the document is written to.</param>
        /// <param name="securityHandler">Encryption settings, null for none.</param>
        /// <param name="enableObjectCompression">Whether objects are written in object streams
        /// with a cross-reference stream.</param>
        public abstract void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression);
    }
}
