/*
 * Parses a content stream in one of two modes, chosen through IsRemoveMode before parsing starts.
 * In collect mode it gathers the /Contents strings of marked-content sequences whose property
 * dictionary has /Subtype /BatesN. In remove mode it copies the raw bytes of every operator
 * outside such sequences into an output stream. HandleOperator sends each parsed operator to
 * CollectBatesTexts or CopyWithoutBates. In collect mode, forms drawn with Do are parsed by a
 * child instance that shares the activeForms set, and the child's texts are appended in drawing
 * order. In remove mode, a depth counter drops a whole Bates block, including nested marked
 * content and its closing EMC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    class DatabaseType : PdfContentParser
    {
        private bool removeMode;
        private byte[] copyBuffer;
        private PdfBlockStream outputStream;
        /// <summary>
        /// Nesting depth inside the current Bates block. 0 means operators are copied, 1 is the
        /// BatesN BDC itself, and each nested BDC or BMC adds one until its EMC.
        /// </summary>
        private int batesDepth;
        /// <summary>
        /// Stream offset of the BatesN BDC that opened the current block, or -1 when none is open.
        /// CopyWithoutBates uses it to tell the EMC closing a Bates block, which is dropped, from
        /// an ordinary EMC, which is copied.
        /// </summary>
        private long batesStartIndex;
        private List<string> batesTexts;
        /// <summary>
        /// Forms being parsed on the current call chain. The set is shared by reference with child
        /// parsers, so a form that draws itself, directly or through other forms, is skipped
        /// instead of recursing without end.
        /// </summary>
        private HashSet<PdfCosStream> activeForms = new HashSet<PdfCosStream>();
        internal DatabaseType()
        {
            batesTexts = new List<string>();
            outputStream = new PdfBlockStream();
            // Reused chunk buffer for copying operator bytes. An operator longer than 16 KB is
            // copied in several reads.
            copyBuffer = new byte[16 * 1024];
            batesDepth = 0;
            batesStartIndex = -1;
        }

        /// <summary>
        /// Read by HandleOperator for every operator, so it must be set before ParseContent runs.
        /// </summary>
        internal bool IsRemoveMode
        {
            get
            {
                return removeMode;
            }
            set
            {
                removeMode = value;
            }
        }

        /// <summary>
        /// Destination of copied bytes in remove mode. Replacing it redirects later output only;
        /// bytes already written stay in the previous stream.
        /// </summary>
        internal PdfBlockStream RemovalOutputStream
        {
            get
            {
                return outputStream;
            }
            set
            {
                outputStream = value;
            }
        }

        /// <summary>
        /// Texts gathered in collect mode, in the order their marked content and forms appear.
        /// Empty /Contents values are not added.
        /// </summary>
        internal List<string> BatesTexts
        {
            get
            {
                return batesTexts;
            }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (removeMode)
            {
                CopyWithoutBates(op, doubleOperands, objectOperands);
            }
            else
            {
                CollectBatesTexts(op, doubleOperands, objectOperands);
            }
        }

        internal void CollectBatesTexts(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                PdfCosName xObjectName = objectOperands[0] as PdfCosName;
                PdfCosStream xObject = FindXObjectInResources(context as PdfCosDictionary, xObjectName);
                if (xObject != null)
                {
                    string subtype = xObject.GetKeyValueAsString("/Subtype", "");
                    // activeForms.Add returns false for a form already on the call chain, which
                    // skips it. Images and other XObject subtypes are ignored here.
                    if (subtype == "/Form" && activeForms.Add(xObject))
                    {
                        try
                        {
                            DatabaseType formParser = new DatabaseType();
                            formParser.activeForms = activeForms;
                            // The form gets the current context as its Parent only while it is
                            // parsed, and the entry is cleared afterwards.
                            xObject[PdfNames.Parent] = context as PdfCosDictionary;
                            formParser.Context = xObject;
                            formParser.IsRemoveMode = removeMode;
                            formParser.ParseContent(xObject.DecodedStream, false, true);
                            xObject[PdfNames.Parent] = null;
                            for (int i = 0; i < formParser.BatesTexts.Count; i++)
                            {
                                batesTexts.Add(formParser.BatesTexts[i]);
                            }
                        }
                        finally
                        {
                            // Removing the form in finally lets it be parsed again when it is
                            // drawn later from elsewhere, and keeps the set consistent if parsing
                            // throws.
                            activeForms.Remove(xObject);
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // For an inline image, the BI dictionary is read so the scanner moves past it. The
                // image data is then skipped byte by byte, because it is raw and must not be
                // parsed as operators.
                PdfCosDictionary imageDictionary = scanner.ReadDictionary(workBuffer, 0, 0);

                // One whitespace byte follows ID, and a CR LF pair is consumed as one unit.
                int current = scanner.InputStream.ReadByte();
                if (current == '\r')
                {
                    if (scanner.InputStream.Peek() == '\n')
                    {
                        current = scanner.InputStream.ReadByte();
                    }
                }

                int previous = 0;
                int nextByte;
                for (; current != -1; current = nextByte) // skip inline image data up to 'EI'
                {
                    if (current == 'E')
                    {
                        current = scanner.InputStream.ReadByte();
                        if (current == 'I')
                        {
                            if (AssemblySerializer.IsPdfWhiteSpace(scanner.InputStream.Peek()))
                            {
                                // An EI ends the data only when whitespace follows it and
                                // whitespace, '>' or '~' precedes its E. For example, the bytes "
                                // EI\n" stop the loop, while "xEI\n" inside binary data does not.
                                if (AssemblySerializer.IsPdfWhiteSpace(previous) || previous == 62/*>*/ || previous == 126/*~*/)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    previous = current;
                    nextByte = scanner.InputStream.ReadByte();
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                if (objectOperands.Count > 1)
                {
                    // Only the second operand, the property dictionary, is inspected. An operand
                    // that is not an inline dictionary is ignored.
                    PdfCosDictionary properties = objectOperands[1] as PdfCosDictionary;
                    if (properties != null)
                    {
                        if (properties.GetKeyValueAsString("/Subtype", "") == "/BatesN")
                        {
                            string batesText = properties.GetKeyValueAsString("/Contents", "");
                            if (batesText != "")
                            {
                                batesTexts.Add(batesText);
                            }
                        }
                    }
                }
            }
        }

        internal void CopyWithoutBates(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Byte length of the operator with its operands, taken from the parser's offsets
            // before the stream is repositioned below.
            long remaining = operatorEndIndex - operatorStartIndex;
            if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // Once inside a Bates block, every BDC only deepens the nesting. Only a BDC at
                // depth 0 can open a new block.
                if (batesDepth > 0)
                {
                    batesDepth++;
                }
                else if (objectOperands.Count > 1)
                {
                    PdfCosDictionary properties = objectOperands[1] as PdfCosDictionary;
                    if (properties != null)
                    {
                        if (properties.GetKeyValueAsString("/Subtype", "") == "/BatesN")
                        {
                            batesDepth = batesDepth + 1;
                            // The block now has depth 1, so this BDC is not copied.
                            batesStartIndex = this.operatorStartIndex;
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                if (batesDepth > 0)
                {
                    batesDepth++;
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                if (batesDepth > 0)
                {
                    batesDepth--;
                }
            }
            // Trace for "BDC(BatesN) BMC EMC EMC Tj": the depths are 1, 2, 1, 0, so the first
            // three are skipped. The last EMC arrives at depth 0 with batesStartIndex set, so it
            // is dropped and the marker reset. Tj is then copied.
            if (batesDepth == 0)
            {
                if (op != PdfContentStreamOperatorType.EndMarkedContent || batesStartIndex < 0)
                {
                    // Only operators kept in the output reach the base handler; skipped ones do
                    // not.
                    base.HandleOperator(op, doubleOperands, objectOperands);
                    // Rewinds to the operator start and copies its exact source bytes. This leaves
                    // the stream at the operator's end, where parsing continues.
                    scanner.InputStream.Position = this.operatorStartIndex;
                    while (remaining > 0)
                    {
                        int count = (int)System.Math.Min(remaining, copyBuffer.Length);
                        count = scanner.InputStream.Read(copyBuffer, 0, count);
                        outputStream.Write(copyBuffer, 0, count);
                        remaining -= count;
                    }
                }

                if (op == PdfContentStreamOperatorType.EndMarkedContent)
                {
                    if (batesStartIndex >= 0)
                    {
                        batesStartIndex = -1;
                    }
                }
            }
        }
    }
}
