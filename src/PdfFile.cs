using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The file behind a document: its catalog and trailer, and the writer that saves them as a
    /// PDF file. The reading side is in PdfFile.Load.cs.
    /// </summary>
    public partial class PdfFile
    {
        /// <summary>
        /// Id of the last save pass; each pass takes a new one, so the objects, which remember the
        /// pass they were numbered and written in, are numbered and written once a pass.
        /// </summary>
        private static int lastSaveContextId;

        /// <summary>
        /// Creates a new, empty file: a catalog with an empty page tree, and an information
        /// dictionary.
        /// </summary>
        public PdfFile()
        {
            PdfCatalog = new StubQueue();
            PdfCatalog[PdfNames.Type] = PdfNames.Catalog;
            PdfCatalog[PdfNames.Version] = new PdfCosName("/1.7");

            PdfCosDictionaryContainer pages = new PdfCosDictionaryContainer();
            pages[PdfNames.Type] = PdfNames.Pages;
            pages[PdfNames.Kids] = new PdfCosArray();
            pages[PdfNames.Count] = new PdfCosNumber(0);
            PdfCatalog[PdfNames.Pages] = pages;

            // A new file gets an information dictionary that tells when it was created.
            PdfCosDictionaryContainer info = new PdfCosDictionaryContainer();
            info[PdfNames.CreationDate] = new PdfCosString(QueueOptions.FormatPdfDate(DateTime.Now));
            Trailer = new PdfCosDictionary();
            Trailer[PdfNames.Info] = info;
        }

        /// <summary>
        /// The document catalog, the root of the objects written.
        /// </summary>
        internal StubQueue PdfCatalog { get; set; }

        /// <summary>
        /// The trailer dictionary: /Info and /ID of the file.
        /// </summary>
        internal PdfCosDictionary Trailer { get; set; }

        /// <summary>
        /// The security handler of a loaded encrypted file.
        /// </summary>
        internal PdfSecurityHandler SecurityHandler { get; set; }

        /// <summary>
        /// Writes the whole file: header, every object reachable from the catalog and the
        /// information dictionary, the cross-reference table and the trailer. With
        /// enableObjectCompression the objects that are not streams go into one object stream, and
        /// a cross-reference stream replaces the table and the trailer.
        /// </summary>
        internal void Save(Stream stream, byte[] id, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            long start = stream.Position;
            XmlFileResolver context = NewContext(stream, securityHandler);
            PdfCosDictionaryContainer encrypt = securityHandler != null ? securityHandler.CreateEncryptDictionary() : null;

            WriteHeader(stream);

            List<PartitionSite> objects = CollectObjects(context);
            long nextNumber = 1;
            foreach (PartitionSite cosObject in objects)
            {
                nextNumber = cosObject.AssignObjectNumber(context, nextNumber);
            }
            nextNumber = WriteEncryptionDictionary(context, encrypt, nextNumber);

            if (!enableObjectCompression)
            {
                foreach (PartitionSite cosObject in objects)
                {
                    cosObject.Write(context, cosObject.Number);
                }

                WriteEnd(context, start, nextNumber, id, encrypt);
                return;
            }

            // The object stream: "number offset" pairs, then the objects one after another. Its
            // content is encrypted as a whole, so the objects are written unencrypted.
            PdfBlockStream bodies = new PdfBlockStream();
            XmlFileResolver bodyContext = NewContext(bodies, null);
            StringBuilder offsets = new StringBuilder();
            Dictionary<long, int> streamIndexes = new Dictionary<long, int>();

            foreach (PartitionSite cosObject in objects)
            {
                // Signature dictionaries stay out: a signature records the offsets of its own
                // dictionary in the file while it is written.
                PdfCosDictionaryContainer dictionary = cosObject as PdfCosDictionaryContainer;
                string type = dictionary != null ? dictionary.GetKeyValueAsString("/Type", "") : "";
                if (dictionary != null && !(dictionary is PdfCosStream) && type != "/Sig" && type != "/DocTimeStamp")
                {
                    offsets.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} ", dictionary.Number, bodies.Position);
                    dictionary.WriteDictionary(bodyContext, dictionary.Number);
                    bodies.WriteByte((byte)'\n');
                    streamIndexes[dictionary.Number] = streamIndexes.Count;
                }
                else
                {
                    cosObject.Write(context, cosObject.Number);
                }
            }

            long objectStreamNumber = 0;
            if (streamIndexes.Count > 0)
            {
                PdfBlockStream data = new PdfBlockStream();
                byte[] header = Encoding.ASCII.GetBytes(offsets.ToString());
                data.Write(header, 0, header.Length);
                bodies.WriteTo(data);

                PdfCosStream objectStream = new PdfCosStream();
                objectStream[PdfNames.Type] = PdfNames.ObjStm;
                objectStream[PdfNames.N] = new PdfCosNumber(streamIndexes.Count);
                objectStream[PdfNames.First] = new PdfCosNumber(header.Length);
                objectStream[PdfNames.Filter] = PdfNames.FlateDecode;
                objectStream.InternalStream = PluginHelper.DeflateData(data);

                objectStreamNumber = nextNumber;
                nextNumber = objectStream.AssignObjectNumber(context, nextNumber);
                objectStream.Write(context, objectStreamNumber);
            }

            // The cross-reference stream is the last object. It is never encrypted.
            long xrefNumber = nextNumber;
            long size = xrefNumber + 1;
            long xrefPosition = stream.Position - start;

            // Each entry: type (1 byte), offset or object stream number (4 bytes), generation or
            // index in the object stream (2 bytes).
            byte[] entries = new byte[size * 7];
            for (long number = 0; number < size; number++)
            {
                long offset;
                int index;
                if (streamIndexes.TryGetValue(number, out index))
                {
                    SetEntry(entries, number, 2, objectStreamNumber, index);
                }
                else if (number == xrefNumber)
                {
                    SetEntry(entries, number, 1, xrefPosition, 0);
                }
                else if (number != 0 && context.ObjectOffsets.TryGetValue(number, out offset))
                {
                    SetEntry(entries, number, 1, offset - start, 0);
                }
                else
                {
                    SetEntry(entries, number, 0, 0, 65535);
                }
            }

            PdfCosStream xrefStream = new PdfCosStream();
            xrefStream[PdfNames.Type] = PdfNames.XRef;
            xrefStream[PdfNames.Size] = new PdfCosNumber(size);
            xrefStream[PdfNames.W] = new PdfCosArray(new int[] { 1, 4, 2 });
            FillTrailer(xrefStream, id, encrypt);
            xrefStream[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfBlockStream entryData = new PdfBlockStream();
            entryData.Write(entries, 0, entries.Length);
            xrefStream.InternalStream = PluginHelper.DeflateData(entryData);

            XmlFileResolver xrefContext = NewContext(stream, null);
            xrefStream.AssignObjectNumber(xrefContext, xrefNumber);
            xrefStream.Write(xrefContext, xrefNumber);

            FileHelper.BatchBuildStream(stream, string.Format(CultureInfo.InvariantCulture, "startxref\n{0}\n%%EOF\n", xrefPosition));
        }

        /// <summary>
        /// Starts a streaming save: writes the header and returns the writer that pages write
        /// their objects through as they are done.
        /// </summary>
        internal PdfStreamingWriter BeginSave(Stream stream, PdfSecurityHandler securityHandler, long totalPageCount)
        {
            PdfStreamingWriter writer = new PdfStreamingWriter(Interlocked.Increment(ref lastSaveContextId), stream, securityHandler);
            WriteHeader(stream);
            return writer;
        }

        /// <summary>
        /// Ends a streaming save: writes the objects not written yet, the cross-reference table
        /// and the trailer.
        /// </summary>
        internal void FinishSave(PdfStreamingWriter writer, byte[] id)
        {
            PdfCosDictionaryContainer encrypt = writer.SecurityHandler != null ? writer.SecurityHandler.CreateEncryptDictionary() : null;

            List<PartitionSite> objects = CollectObjects(writer);
            // Then the fonts of saved pages that the catalog does not reach (one used only in a
            // released annotation's appearance); their holder itself is not written.
            LinkedList<PartitionSite> pendingFonts = writer.pendingFontResources.EditCondition(writer);
            pendingFonts.RemoveFirst();
            objects.AddRange(pendingFonts);
            long nextNumber = writer.NextObjectNumber;
            foreach (PartitionSite cosObject in objects)
            {
                nextNumber = cosObject.AssignObjectNumber(writer, nextNumber);
            }
            nextNumber = WriteEncryptionDictionary(writer, encrypt, nextNumber);
            foreach (PartitionSite cosObject in objects)
            {
                cosObject.Write(writer, cosObject.Number);
            }

            WriteEnd(writer, writer.Start, nextNumber, id, encrypt);
        }

        private static XmlFileResolver NewContext(Stream stream, PdfSecurityHandler securityHandler)
        {
            return new XmlFileResolver(Interlocked.Increment(ref lastSaveContextId), stream, securityHandler ?? new ContextProvider(), false);
        }

        private void WriteHeader(Stream stream)
        {
            // The version is the catalog's; the second line marks the file as binary.
            string version = PdfCatalog.GetKeyValueAsString(PdfNames.Version, "/1.7").Substring(1);
            FileHelper.BatchBuildStream(stream, "%PDF-" + version + "\n%");
            stream.Write(new byte[] { 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' }, 0, 5);
        }

        /// <summary>
        /// The objects to write, in the order met: everything reachable from the catalog, then the
        /// information dictionary.
        /// </summary>
        private List<PartitionSite> CollectObjects(XmlFileResolver context)
        {
            List<PartitionSite> objects = new List<PartitionSite>(PdfCatalog.EditCondition(context));

            PdfCosDictionaryContainer info = Trailer[PdfNames.Info] as PdfCosDictionaryContainer;
            if (info != null && info.ProcessObject(context))
            {
                objects.Add(info);
            }
            return objects;
        }

        /// <summary>
        /// Numbers and writes the encryption dictionary, which is itself never encrypted.
        /// </summary>
        private long WriteEncryptionDictionary(XmlFileResolver context, PdfCosDictionaryContainer encrypt, long nextNumber)
        {
            if (encrypt != null)
            {
                nextNumber = encrypt.AssignObjectNumber(context, nextNumber);
                XmlFileResolver plainContext = NewContext(context.SaveOutput, null);
                encrypt.Write(plainContext, encrypt.Number);
                context.ObjectOffsets[encrypt.Number] = plainContext.ObjectOffsets[encrypt.Number];
            }
            return nextNumber;
        }

        /// <summary>
        /// Writes the cross-reference table and the trailer. Numbers that no object was written
        /// under are listed as free.
        /// </summary>
        private void WriteEnd(XmlFileResolver context, long start, long size, byte[] id, PdfCosDictionaryContainer encrypt)
        {
            Stream stream = context.SaveOutput;
            long xrefPosition = stream.Position - start;

            StringBuilder table = new StringBuilder();
            table.AppendFormat(CultureInfo.InvariantCulture, "xref\n0 {0}\n0000000000 65535 f\r\n", size);
            for (long number = 1; number < size; number++)
            {
                long offset;
                if (context.ObjectOffsets.TryGetValue(number, out offset))
                {
                    table.AppendFormat(CultureInfo.InvariantCulture, "{0:D10} 00000 n\r\n", offset - start);
                }
                else
                {
                    table.Append("0000000000 65535 f\r\n");
                }
            }
            table.Append("trailer\n");
            FileHelper.BatchBuildStream(stream, table.ToString());

            PdfCosDictionary trailer = new PdfCosDictionary();
            trailer[PdfNames.Size] = new PdfCosNumber(size);
            FillTrailer(trailer, id, encrypt);
            // The trailer's strings are never encrypted.
            trailer.Save(NewContext(stream, null), 0);

            FileHelper.BatchBuildStream(stream, string.Format(CultureInfo.InvariantCulture, "\nstartxref\n{0}\n%%EOF\n", xrefPosition));
        }

        private void FillTrailer(PdfCosDictionary trailer, byte[] id, PdfCosDictionaryContainer encrypt)
        {
            trailer[PdfNames.Root] = PdfCatalog;
            trailer[PdfNames.Info] = Trailer[PdfNames.Info];
            trailer[PdfNames.Encrypt] = encrypt;

            PdfCosArray idArray = new PdfCosArray();
            idArray.Add(new PdfCosBinaryString(id));
            idArray.Add(new PdfCosBinaryString(id));
            trailer[PdfNames.ID] = idArray;
        }

        private static void SetEntry(byte[] entries, long number, int type, long field2, int field3)
        {
            long i = number * 7;
            entries[i] = (byte)type;
            entries[i + 1] = (byte)(field2 >> 24);
            entries[i + 2] = (byte)(field2 >> 16);
            entries[i + 3] = (byte)(field2 >> 8);
            entries[i + 4] = (byte)field2;
            entries[i + 5] = (byte)(field3 >> 8);
            entries[i + 6] = (byte)field3;
        }
    }
}
