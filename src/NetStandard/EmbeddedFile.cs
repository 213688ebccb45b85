/*
 * Wraps the PDF stream object that holds an embedded file's bytes and its metadata. Setting Data
 * deflates the bytes into the stream, marks it FlateDecode, records the uncompressed length twice,
 * and stamps the modification date. Reading Data returns the stream's decoded contents. The MIME
 * type is kept as the stream's /Subtype name, and both dates live in a Params dictionary that any
 * setter creates on first use and later setters reuse.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Provides access to embedded file.
	/// </summary>
	internal class EmbeddedFile
    {

        #region private fields

        /// <summary>
        /// The wrapped stream; every property reads and writes it directly, so changes show up
        /// wherever this stream object is referenced.
        /// </summary>
        private PdfCosStream stream;

        #endregion //private fields

        #region constructos

        internal EmbeddedFile()
        {
            // Starts with an empty stream; Params is added only when a setter first needs it.
            stream = new PdfCosStream();
        }

        internal EmbeddedFile(PdfCosStream stream)
		{
            this.stream = stream;
		}

		#endregion //constructos

		/// <summary>
		/// Gets embedded file object. 
		/// </summary>
		internal PdfCosStream Stream
		{
			get
			{
				return stream;
			}
		}

		#region internal properties

		/// <summary>
		/// Gets or sets file data. 
		/// </summary>
		internal byte[] Data
		{
			get
			{
				// Reads through DecodedStream, which pairs with the FlateDecode filter the setter
				// writes, so callers get uncompressed bytes.
				return (stream.DecodedStream as PdfBlockStream).ToArray();
			}

			set
			{
                if (value == null)
                {
                    // The check runs before any entry is touched, so a rejected call leaves the
                    // stream unchanged; the reported parameter name is "fileData".
                    throw new System.ArgumentNullException("fileData", "fileData cannot be null.");
                }

                // Compressed content and its Filter are written together so a reader knows to
                // inflate it.
                stream.InternalStream = PluginHelper.DeflateData(new System.IO.MemoryStream(value));
                stream[PdfNames.Filter] = PdfNames.FlateDecode;
                // DL holds the uncompressed length, for example 1000 for a 1000-byte array
                // whatever size the deflated data has.
                stream[PdfNames.DL] = new PdfCosNumber(value.Length);

                // An existing Params dictionary is reused, so dates already stored there survive a
                // data change.
                PdfCosDictionary paramsObject = stream[PdfNames.Params] as PdfCosDictionary;
                if (paramsObject == null)
                {
                    paramsObject = new PdfCosDictionary();
                    stream[PdfNames.Params] = paramsObject;
                }

                paramsObject[PdfNames.Size] = new PdfCosNumber(value.Length);
                // Goes through the ModificationDate setter, which writes ModDate into Params using
                // local time.
                ModificationDate = DateTime.Now;
            }
		}

		/// <summary>
		/// Gets or sets file MIME subtype. 
		/// </summary>
		internal string MimeType
		{
			get
			{
                // The name is read with its leading slash, which Substring(1) drops; an absent
                // entry gives the empty string.
                string subtype = stream.GetKeyValueAsString("/Subtype", "");
                if (subtype.Length > 0)
                {
                    subtype = AssemblySerializer.UnescapeName(subtype.Substring(1));
                }
                return subtype;
            }

            set
			{
                // The value is passed to AssemblySerializer.EscapeName before it is stored.
                value = AssemblySerializer.EscapeName(value);
                // The "/" prefix matches the Substring(1) in the getter.
                stream[PdfNames.Subtype] = new PdfCosName("/" + value);
            }
		}

		/// <summary>
		/// Gets or sets file creation date. 
		/// </summary>
		internal DateTime CreationDate
		{
			get
			{
                // DateTime.MinValue is returned when Params or a non-empty CreationDate entry is
                // missing.
                DateTime creationDate = DateTime.MinValue;
                PdfCosDictionary paramsObject = stream[PdfNames.Params] as PdfCosDictionary;
                if (paramsObject != null)
                {
                    string encodedDate = paramsObject.GetKeyValueAsString("/CreationDate", "");
                    if (encodedDate != "")
                    {
                        creationDate = QueueOptions.ParsePdfDate(encodedDate);
                    }
                }
                return creationDate;
            }

            set
			{
                PdfCosDictionary paramsObject = stream[PdfNames.Params] as PdfCosDictionary;
                if (paramsObject == null)
                {
                    paramsObject = new PdfCosDictionary();
                    stream[PdfNames.Params] = paramsObject;
                }

                // The date is written as a PDF date string.
                paramsObject[PdfNames.CreationDate] = new PdfCosString(QueueOptions.FormatPdfDate(value));
            }
		}

		/// <summary>
		/// Gets or sets modification date. 
		/// </summary>
		public DateTime ModificationDate
		{
			get
			{
                // DateTime.MinValue is returned when Params or a non-empty ModDate entry is
                // missing.
                DateTime modDate = DateTime.MinValue;
                PdfCosDictionary paramsObject = stream[PdfNames.Params] as PdfCosDictionary;
                if (paramsObject != null)
                {
                    string encodedDate = paramsObject.GetKeyValueAsString("/ModDate", "");
                    if (encodedDate != "")
                    {
                        modDate = QueueOptions.ParsePdfDate(encodedDate);
                    }
                }
                return modDate;
            }

			set
			{
                PdfCosDictionary paramsObject = stream[PdfNames.Params] as PdfCosDictionary;
                if (paramsObject == null)
                {
                    paramsObject = new PdfCosDictionary();
                    stream[PdfNames.Params] = paramsObject;
                }

                paramsObject[PdfNames.ModDate] = new PdfCosString(QueueOptions.FormatPdfDate(value));
            }
		}

		#endregion //internal properties
	}
}
