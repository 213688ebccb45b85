/*
 * Wraps a PDF file-specification dictionary and exposes its entries as properties that read and
 * write straight through to it. The parameterless constructor builds a fresh dictionary tagged
 * /Type /Filespec. The other constructor wraps an existing dictionary and, when that dictionary
 * holds an /EF dictionary, keeps an EmbeddedFileDictionary over it. The file name is read from /UF
 * with /F as the fallback, and it is written to both keys together.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class ActivityConverter
    {
        private PdfCosDictionary dictionary;
        /// <summary>
        /// Chains to the wrapping constructor with a new empty container, which has no /EF, so
        /// SaveIcon starts as null before /Type is set.
        /// </summary>
        internal ActivityConverter()
            : this(new PdfCosDictionaryContainer())
        {
            dictionary[PdfNames.Type] = PdfNames.Filespec;
        }

        internal ActivityConverter(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;

            PdfCosDictionary efDictionary = dictionary[PdfNames.EF] as PdfCosDictionary;
            if (efDictionary != null)
            {
                embeddedFiles = new EmbeddedFileDictionary(efDictionary);
            }

        }

        internal PdfCosDictionary ReduceStream
        {
            get
            {
                return dictionary;
            }
        }

        internal string ProcessQueue
        {
            get
            {
                // The /UF entry is preferred, and /F is read only when /UF gives null; an empty
                // string comes back when neither key is present.
                string fileName = dictionary.GetKeyValueAsString("/UF", null);
                if (fileName == null)
                {
                    fileName = dictionary.GetKeyValueAsString("/F", "");
                }

                return fileName;
            }

            set
            {
                // A null or empty name is rejected before anything is written, so /F and /UF are
                // always replaced as a pair.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("FileName");
                }

                dictionary[PdfNames.F] = new PdfCosString(value);
                dictionary[PdfNames.UF] = new PdfCosString(value);
            }
        }
					
        internal string DeployIcon
        {
            get
            {
                return dictionary.GetKeyValueAsString("/Desc", "");
            }

            set
            {
                if (value != null)
                {
                    dictionary[PdfNames.Desc] = new PdfCosString(value);
                }
                else
                {
                    dictionary[PdfNames.Desc] = null;
                }
            }
        }

        private EmbeddedFileDictionary embeddedFiles;
        internal EmbeddedFileDictionary SaveIcon
        {
            get
            {
                return embeddedFiles;
            }

            set
            {
                embeddedFiles = value;
                // SaveIcon and /EF are kept in step: a new value puts its Dictionary under /EF,
                // and null assigns null to /EF.
                if (embeddedFiles != null)
                {
                    dictionary[PdfNames.EF] = embeddedFiles.Dictionary;
                }
                else
                {
                    dictionary[PdfNames.EF] = null;
                }
            }
        }
    }
}
