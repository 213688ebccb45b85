/*
 * Holds a PDF stream object: a dictionary from the container base plus the raw bytes in
 * InternalStream. DecodedStream turns /Filter and /DecodeParms into two arrays with one slot per
 * filter and passes them, with a clone of the raw bytes, to PluginHelper.DecodeFilters, returning
 * the decoded data in a new block stream. Stream reads or replaces the raw bytes. When saving,
 * Save decides whether the object is written in the current pass. WriteNoCheck then encrypts the
 * data when the handler calls for it, sets /Length, and writes the header, dictionary, data and
 * end markers in that order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// The PdfCosStream class.
    /// </summary>
    public class PdfCosStream : PdfCosDictionaryContainer
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCosStream"/> class.
        /// </summary>
        public PdfCosStream()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCosStream"/> class.
        /// </summary>
        /// <param name="pdfDictionary">The dictionary.</param>
        internal PdfCosStream(Dictionary<PdfCosName, PdfCosObject> pdfDictionary)
            : base(pdfDictionary)
        {
        }
        #endregion

        #region Internal Properties

        internal bool IsContentPending
        {
            get;
            set;
        }

        internal bool IsGraphicsStream
        {
            get;
            set;
        }

        internal bool DecodeFromCurrentPosition
        {
            get;
            set;
        }

        internal long StreamDataOffset
        {
            get;
            set;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the internal stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfStream InternalStream
        {
            // Holds the raw, still-encoded bytes; DecodedStream and Stream both read from it and
            // WriteNoCheck writes it out, possibly encrypted.
            get;
            set;
        }

        /// <summary>
        /// Gets a decoded stream.
        /// </summary>
        public PdfStream DecodedStream
        {
            get
            {
                // With no data the property yields null rather than an empty stream.
                if (InternalStream == null)
                {
                    return null;
                }
                // The clone is decoded so the stored stream keeps its own position, except where
                // DecodeFromCurrentPosition copies the position back afterwards.
                PdfStream stream = InternalStream.Clone();

                // Without DecodeFromCurrentPosition decoding always starts from the first byte; with it,
                // decoding starts where the stored stream currently stands.
                if (!DecodeFromCurrentPosition)
                {
                    stream.Position = 0;
                }
                // /Filter may be an array of names or a single name, and both forms become an
                // array; with no /Filter the array stays empty and the loops below do nothing.
                PdfCosArray filters = this[PdfNames.Filter] as PdfCosArray;
                if (filters == null)
                {
                    filters = new PdfCosArray();
                    PdfCosName filter = this[PdfNames.Filter] as PdfCosName;
                    if (filter != null)
                    {
                        filters.Add(filter);
                    }
                }
                // /DecodeParms is normalized the same way: a single dictionary becomes a
                // one-element array, and an array is copied so the slot changes and padding below
                // are made on the copy, not on the stored /DecodeParms array.
                PdfCosArray decodeParams = this[PdfNames.DecodeParms] as PdfCosArray;
                if (decodeParams == null)
                {
                    PdfCosDictionary d = this[PdfNames.DecodeParms] as PdfCosDictionary;
                    if (d != null)
                    {
                        decodeParams = new PdfCosArray();
                        decodeParams.Add(d);
                    }
                }
                else
                {
                    PdfCosArray decodeParamsArray = new PdfCosArray();
                    for (int x = 0; x < decodeParams.Length; x++)
                    {
                        decodeParamsArray.Add(decodeParams[x]);
                    }
                    decodeParams = decodeParamsArray;
                }
                if (decodeParams == null)
                {
                    decodeParams = new PdfCosArray();
                }
                // Padding with one null per filter gives an entry at every filter index, however
                // many parameters were supplied. Example: filters [/FlateDecode, /DCTDecode] with
                // a single dictionary d give [d, null, null].
                for (int x = 0; x < filters.Length; x++)
                {
                    decodeParams.Add(PdfCosNull.SharedInstance);
                }
                // Filter names are compared with their leading slash, and both the full and the
                // abbreviated spelling are accepted.
                for (int x = 0; x < filters.Length; x++)
                {
                    string filter = (filters[x] as PdfCosName).Value;
                    if (filter == "/DCTDecode" || filter == "/DCT")
                    {
                        // For DCT the parameter slot is replaced by this stream's own dictionary,
                        // so in the example above slot 1 becomes this object: [d, this, null].
                        decodeParams[x] = this;
                    }
                    if (filter == "/CCITTFaxDecode" || filter == "/CCF")
                    {
                        PdfCosDictionary fp = decodeParams[x] as PdfCosDictionary;
                        if (fp != null)
                        {
                            // CCITT parameters receive /Height copied from the stream dictionary,
                            // but only when a parameter dictionary exists for that filter.
                            fp[PdfNames.Height] = this[PdfNames.Height];
                        }
                    }
                }
                if (DecodeFromCurrentPosition)
                {
                    stream.Position = InternalStream.Position;
                }
                // The decoded output goes into a fresh block stream passed by reference; the
                // inline bit depth and color space outputs are discarded here.
                PdfBlockStream bs = new PdfBlockStream();
                int inlineBitsPerComponent = 0;
                int inlineColorSpace = 0;
                PluginHelper.DecodeFilters(stream, filters, decodeParams, true, DecodeFromCurrentPosition, ref bs, ref inlineBitsPerComponent, ref inlineColorSpace);
                // Copying the end position back lets repeated reads in this mode step through the
                // stored data instead of starting over each time.
                if (DecodeFromCurrentPosition)
                {
                    InternalStream.Position = stream.Position;
                }
                return bs;
            }
        }

        /// <summary>
        /// Gets or sets the stream.
        /// </summary>
        public byte[] Stream
        {
            get
            {
                if (InternalStream == null)
                {
                    return null;
                }
                // Returns the bytes as stored, still encoded; DecodedStream gives the filtered
                // content.
                return InternalStream.ToArray();
            }
            set
            {
                // Setting replaces InternalStream with a new block stream holding value's bytes;
                // null removes the data, and WriteNoCheck then writes no stream section.
                if (value != null)
                {
                    InternalStream = new PdfBlockStream();
                    InternalStream.Write(value, 0, value.Length);
                }
                else
                {
                    InternalStream = null;
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the fully qualified type name of this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> containing a fully qualified type name.
        /// </returns>
        public override string ToString()
        {
            // The data is shown as a placeholder between stream and endstream, so the text never
            // contains the stream's bytes.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", this.AssignedNumber, this.Generation, base.ToString());
        }

        #endregion

        #region Internal Methods

        internal override void Save(XmlFileResolver saveContext, long objectNumber)
        {
            // An incremental save writes only modified objects, while a full save writes every one
            // reached.
            if (IsModified || !saveContext.IsIncrementalSave)
            {
                // WriteNoCheck stores the save context id, so this check writes the object at most
                // once per save, however often Save is reached.
                if (saveContext.SaveContextId != this.saveContextID)
                {
                    this.WriteNoCheck(saveContext, objectNumber);
                }
            }
        }

        /// <summary>
        /// Writes this instance to the specified stream.
        /// </summary>
        /// <param name="saveContextObj">The stream.</param>
        /// <param name="objectNumber">The stream object number.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void WriteNoCheck(object saveContextObj, long objectNumber)
        {
            XmlFileResolver saveContext = saveContextObj as XmlFileResolver;
            // Storing the id before writing is what lets Save skip a second write during the same
            // save.
            this.saveContextID = saveContext.SaveContextId;
            var dataStream = InternalStream;
            if (dataStream != null)
            {
                // The position is reset so EncryptData sees the whole stream rather than whatever
                // remains after an earlier read.
                dataStream.Position = 0;
                // With EncryptMetadata false the XMP stream (/Type /Metadata) is written unencrypted.
                if (!(saveContext.SaveSecurityHandler is PdfStandardSecurityHandler standard && !standard.EncryptMetadata && GetKeyValueAsString("/Type", "") == "/Metadata"))
                    dataStream = saveContext.SaveSecurityHandler.EncryptData(dataStream, (int)this.AssignedNumber, 0) as PdfStream;

                // /Length is taken from the stream that is actually written, after any encryption,
                // since encryption can change the byte count; it has to be set before
                // WriteDictionary below emits the dictionary.
                this["/Length"] = new PdfCosNumber(dataStream.Length);
            }
            // The output position is recorded before the object number is written, giving this
            // object's offset for the cross-reference data, keyed by AssignedNumber.
            saveContext.ObjectOffsets[this.AssignedNumber] = saveContext.SaveOutput.Position;
            FileHelper.WriteIntegers(saveContext.SaveOutput, new long[] { this.AssignedNumber });
            saveContext.SaveOutput.Write(PdfCosObject.ObjBuf, 0, PdfCosObject.ObjBufLength);
            this.WriteDictionary(saveContext, this.AssignedNumber);
            if (dataStream != null)
            {
                // Without data only the header, the dictionary and the end-of-object marker are
                // written.
                saveContext.SaveOutput.Write(PdfCosObject.StreamNoLengthBuf, 0, PdfCosObject.StreamNoLengthBufLength);
                dataStream.WriteTo(saveContext.SaveOutput);
                saveContext.SaveOutput.Write(PdfCosObject.EndStreamBuf, 0, PdfCosObject.EndStreamBufLength);
            }
            saveContext.SaveOutput.Write(PdfCosObject.EndObjBuf, 0, PdfCosObject.EndObjBufLength);
        }
        #endregion
    }
}
