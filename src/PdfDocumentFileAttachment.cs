using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// A file embedded in the document, listed in the document's attachments.
    /// </summary>
    public class PdfDocumentFileAttachment
    {
        private PdfCosString name;
        private FileSpecification fileSpecification;

        /// <summary>
        /// Initializes a new, empty file attachment.
        /// </summary>
        public PdfDocumentFileAttachment()
        {
            name = new PdfCosString("");
            fileSpecification = new FileSpecification();
        }

        /// <summary>
        /// Initializes a new file attachment with the file name and content given. The name in the
        /// attachments list is the file name.
        /// </summary>
        /// <param name="fileName">Name of the embedded file.</param>
        /// <param name="payload">Content of the embedded file.</param>
        public PdfDocumentFileAttachment(string fileName, byte[] payload)
            : this()
        {
            name = new PdfCosString(fileName);
            FileName = fileName;
            Payload = payload;
        }

        internal PdfDocumentFileAttachment(PdfCosString name, PdfCosDictionary fileSpecification)
        {
            this.name = name;
            this.fileSpecification = new FileSpecification(fileSpecification);
        }

        /// <summary>
        /// Gets or sets the name of the attachment in the document's attachments list.
        /// </summary>
        public PdfCosString Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string FileName
        {
            get { return fileSpecification.FileName; }
            set { fileSpecification.FileName = value; }
        }

        /// <summary>
        /// Gets or sets the description of the attachment.
        /// </summary>
        public string Description
        {
            get { return fileSpecification.Description; }
            set { fileSpecification.Description = value; }
        }

        /// <summary>
        /// Gets or sets the content of the embedded file.
        /// </summary>
        public byte[] Payload
        {
            get
            {
                EmbeddedFileDictionary files = fileSpecification.EmbeddedFiles;
                return (files != null && files.File != null) ? files.File.Data : null;
            }
            set
            {
                EmbeddedFileDictionary files = fileSpecification.EmbeddedFiles;
                if (files == null)
                {
                    files = new EmbeddedFileDictionary();
                    fileSpecification.EmbeddedFiles = files;
                }
                if (files.File == null)
                {
                    files.File = new EmbeddedFile();
                }
                files.File.Data = value;
            }
        }

        /// <summary>
        /// The file specification dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get { return fileSpecification.Dictionary; }
        }
    }
}
