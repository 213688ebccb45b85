using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The document information dictionary (/Info of the trailer).
    /// </summary>
    public class PdfDocumentInformation
    {
        private PdfCosDictionary dictionary;

        /// <summary>
        /// Initializes a new, empty document information dictionary.
        /// </summary>
        public PdfDocumentInformation()
        {
            dictionary = new PdfCosDictionaryContainer();
        }

        internal PdfDocumentInformation(PdfCosObject cosObject)
        {
            dictionary = cosObject as PdfCosDictionary;
            if (dictionary == null)
            {
                dictionary = new PdfCosDictionaryContainer();
            }
        }

        /// <summary>
        /// Gets the information dictionary.
        /// </summary>
        public PdfCosDictionary CosObject
        {
            get { return dictionary; }
        }

        /// <summary>Gets or sets the document title.</summary>
        public string Title
        {
            get { return GetText("/Title"); }
            set { SetText("/Title", value); }
        }

        /// <summary>Gets or sets the author.</summary>
        public string Author
        {
            get { return GetText("/Author"); }
            set { SetText("/Author", value); }
        }

        /// <summary>Gets or sets the subject.</summary>
        public string Subject
        {
            get { return GetText("/Subject"); }
            set { SetText("/Subject", value); }
        }

        /// <summary>Gets or sets the keywords.</summary>
        public string Keywords
        {
            get { return GetText("/Keywords"); }
            set { SetText("/Keywords", value); }
        }

        /// <summary>Gets or sets the application that created the original document.</summary>
        public string Creator
        {
            get { return GetText("/Creator"); }
            set { SetText("/Creator", value); }
        }

        /// <summary>Gets or sets the application that produced the PDF.</summary>
        public string Producer
        {
            get { return GetText("/Producer"); }
            set { SetText("/Producer", value); }
        }

        /// <summary>
        /// Gets or sets the creation date, DateTime.MinValue when there is none.
        /// </summary>
        public DateTime CreationDate
        {
            get { return QueueOptions.ParsePdfDate(GetText("/CreationDate")); }
            set { dictionary[PdfNames.CreationDate] = new PdfCosString(QueueOptions.FormatPdfDate(value)); }
        }

        /// <summary>
        /// Gets or sets the date of the last change, DateTime.MinValue when there is none.
        /// </summary>
        public DateTime ModifyDate
        {
            get { return QueueOptions.ParsePdfDate(GetText("/ModDate")); }
            set { dictionary[PdfNames.ModDate] = new PdfCosString(QueueOptions.FormatPdfDate(value)); }
        }

        private string GetText(string key)
        {
            PdfCosString text = dictionary[key] as PdfCosString;
            return text != null ? text.Value : "";
        }

        private void SetText(string key, string value)
        {
            dictionary[key] = value != null ? new PdfCosString(value) : null;
        }
    }
}
