/*
 * Holds one JavaScript action dictionary whose /S is /JavaScript and whose /JS entry holds the
 * script text in a stream. SourceCode encodes the text and stores it in the /JS stream; above 32
 * bytes it deflates the data and marks the stream FlateDecode, and reading decodes the stream back
 * to text. The dictionary constructor keeps the other entries of an existing dictionary and turns
 * a /JS string into a stream, so SourceCode can rely on a stream from then on. The name is a
 * separate PdfCosString that is not stored in the dictionary; the collection places it next to the
 * dictionary in its names array.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents java script. 
    /// </summary>
    public class PdfJavaScriptBlock
    {
        private PdfCosDictionary dictionary;
                                        
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfJavaScriptBlock"/> class.
        /// </summary>
        public PdfJavaScriptBlock()
        {
            PdfCosStream jsStream = new PdfCosStream();
            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.S] = PdfNames.JavaScript;
            dictionary[PdfNames.JS] = jsStream;

            name = new PdfCosString();
        }

        public PdfJavaScriptBlock(string javaScript)
            : this()
        {
            SourceCode = javaScript;
        }

        /// <summary>
        /// Wraps the passed dictionary, so its other entries (/Next, /Type) are kept.
        /// </summary>
        internal PdfJavaScriptBlock(PdfCosDictionary dictionary)
            : this()
        {
            this.dictionary = dictionary;
            PdfCosObject jsObject = dictionary[PdfNames.JS];
            // When there is no /JS entry, an empty stream is added so that SourceCode has
            // somewhere to write.
            if (jsObject == null)
            {
                jsObject = new PdfCosStream();
                this.dictionary[PdfNames.JS] = jsObject;
            }
            else
            {
                PdfCosString jsString = jsObject as PdfCosString;
                if (jsString != null)
                {
                    jsObject = new PdfCosStream();
                    this.dictionary[PdfNames.JS] = jsObject;
                    SourceCode = jsString.Value; // replace this string with stream object from now onward.
                }
                else
                {
                    this.dictionary[PdfNames.JS] = jsObject;
                }
            }
        }
				
        internal PdfCosDictionary JavaScriptDictionary
        {
            get
            {
                return dictionary;
            }   
        }

        private PdfCosString name;
        internal PdfCosString NameString
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        public string Name
        {
            get
            {
                return name.Value;
            }

            set
            {
                if (string.IsNullOrEmpty(value) == true)
                {
                    throw new ArgumentNullException("Name");
                }

                name.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates java script source code.
        /// </summary>
        public string SourceCode
        {
            get
            {
                byte[] data = ((dictionary[PdfNames.JS] as PdfCosStream).DecodedStream as PdfBlockStream).ToArray();
                return QueueOptions.DecodeTextString(data, 0, data.Length);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Script", "script cannot be null.");
                }

                byte[] data = PcitureSettings.ReduceAction.EncodeText(value);
                PdfBlockStream stream = new PdfBlockStream();
                stream.Write(data, 0, data.Length);
                data = null;
                PdfCosStream jsStream = dictionary[PdfNames.JS] as PdfCosStream;

                // Short scripts are stored raw. For example, a 20-byte script keeps no filter,
                // while a 100-byte one is deflated.
                if (stream.Length > 32)
                {
                    stream = PluginHelper.DeflateData(stream);
                    jsStream[PdfNames.Filter] = PdfNames.FlateDecode;
                }
                else
                {
                    // Clearing /Filter and /DecodeParms matters when a short script replaces a
                    // longer, deflated one, because the raw bytes must not be read through the
                    // earlier filter.
                    jsStream[PdfNames.Filter] = null;
                    jsStream[PdfNames.DecodeParms] = null;
                }

                jsStream.InternalStream = stream;
            }
        }
    }
}
