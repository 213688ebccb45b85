/*
 * Holds a signature dictionary and writes it as an indirect object, recording where its /Contents
 * and /ByteRange values land in the output. Built from a signature, each write first puts in place
 * a zero-filled hex /Contents sized by the signature's reserve size and a blank /ByteRange array.
 * Built from an existing dictionary, it copies the entries and keeps /Contents as raw hex. The
 * three offsets are filled during WriteNoCheck and read back through OrderToolbar, ChangeToolbox
 * and ExtractLine.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf.NetStandard
{
    internal class VectorScope : PdfCosDictionaryContainer
    {
        private PdfBaseDigitalSignature m_DigitalSignature;

        /// <summary>
        /// Output positions set by WriteNoCheck: the start and end of the /Contents value and the
        /// start of the /ByteRange value. Each stays zero, or keeps its last value, when its key is
        /// not written.
        /// </summary>
        private long m_Contents_Data_Offset;
        private long m_Contents_Data_End;
        private long m_Byte_Range_Data_Offset;

        internal VectorScope(PdfBaseDigitalSignature signature)
        {
            m_DigitalSignature = signature;
        }

        internal VectorScope(PdfCosDictionary dictionary)
        {
            // Every entry is deep-cloned, and types whose DeepClone returns this stay shared with
            // the source dictionary.
            foreach (string key in dictionary.Keys)
            {
                this[key] = dictionary[key].DeepClone();
            }

            // A /Contents string is replaced by its bytes as raw hex, so Save writes that hex text
            // unchanged instead of going through PdfCosString's own Save.
            if (dictionary[PdfNames.Contents] is PdfCosString stringObject)
            {
                string rawString = QueueOptions.ToHexString(stringObject.BinaryValue);
                this[PdfNames.Contents] = new PdfCosRawString(rawString);
            }
        }

        internal long OrderToolbar { get => m_Contents_Data_Offset; set => m_Contents_Data_Offset = value; }

        internal long ChangeToolbox { get => m_Contents_Data_End; set => m_Contents_Data_End = value; }

        internal long ExtractLine { get => m_Byte_Range_Data_Offset; set => m_Byte_Range_Data_Offset = value; }

        internal override void Save(XmlFileResolver saveContext, long objectNumber)
        {
            WriteNoCheck(saveContext, objectNumber);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void WriteNoCheck(object saveContextObj, long objectNumber)
        {
            XmlFileResolver saveContext = saveContextObj as XmlFileResolver;
            // Only an instance given a signature by the first constructor reserves placeholders;
            // one built from a dictionary writes its copied /Contents and /ByteRange as they are.
            if (m_DigitalSignature != null)
            {
                // Both entries are replaced on every write from a signature, overwriting whatever
                // they held before; /Contents becomes the hex form of GetSignatureReserveSize zero
                // bytes.
                int expectedLength = m_DigitalSignature.GetSignatureReserveSize();
                string rawString = QueueOptions.ToHexString(new byte[expectedLength]);

                this[PdfNames.Contents] = new PdfCosRawString(rawString);
                // A bracketed run of spaces gives /ByteRange a fixed width, and its start is
                // recorded in ExtractLine during the loop below.
                this[PdfNames.ByteRange] = new PdfCosRawString("[                                ]");
            }

            // The object's file offset is recorded before its header is written, keyed by
            // AssignedNumber rather than by the objectNumber argument.
            saveContext.ObjectOffsets[AssignedNumber] = saveContext.SaveOutput.Position;

            FileHelper.WriteIntegers(saveContext.SaveOutput, AssignedNumber);
            FileHelper.BatchBuildStream(saveContext.SaveOutput, "0 obj\n");
            FileHelper.BatchBuildStream(saveContext.SaveOutput, "<<\n");

            foreach (KeyValuePair<PdfCosName, PdfCosObject> kv in BackingDictionary)
            {
                // Values that are dictionary containers are written as indirect references using
                // their AssignedNumber and generation 0, not inline.
                if (kv.Value is PdfCosDictionaryContainer container)
                {
                    FileHelper.BatchBuildStream(saveContext.SaveOutput, kv.Key.Value + " ");
                    FileHelper.WriteIntegers(saveContext.SaveOutput, container.AssignedNumber);
                    FileHelper.BatchBuildStream(saveContext.SaveOutput, "0 R\n");
                    continue;
                }

                FileHelper.BatchBuildStream(saveContext.SaveOutput, kv.Key.Value + " ");

                if (kv.Key.Equals(PdfNames.ByteRange))
                {
                    // Taken after the key and its trailing space, so the offset points at the
                    // first byte of the value.
                    m_Byte_Range_Data_Offset = saveContext.SaveOutput.Position;
                }

                if (kv.Key.Equals(PdfNames.Contents))
                {
                    m_Contents_Data_Offset = saveContext.SaveOutput.Position;
                }

                // Example: if the /Contents value starts at position 1000 and its Save writes 1024
                // bytes, OrderToolbar becomes 1000 and ChangeToolbox becomes 2024.
                kv.Value.Save(saveContext, objectNumber);

                if (kv.Key.Equals(PdfNames.Contents))
                {
                    m_Contents_Data_End = saveContext.SaveOutput.Position;
                }
            }

            FileHelper.BatchBuildStream(saveContext.SaveOutput, ">>");
            FileHelper.BatchBuildStream(saveContext.SaveOutput, "\nendobj\r\n");
        }
    }
}
