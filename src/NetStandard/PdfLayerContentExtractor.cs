/*
 * Rebuilds the content of one optional-content layer from a page content stream while the base
 * parser feeds it operators one at a time. A stack of graphics states follows q, Q, cm, colour,
 * line and text operators whether or not the layer is active. When a /OC marked-content block
 * whose property list /Name equals LayerNameFilter begins, the state reached so far is written
 * into LayerContentStream as operators. From then on, every operator is written back out with its
 * operands until the matching EMC, which adds ET, EMC and Q operators. Named resources the
 * operators use are gathered into LayerResources so the extracted stream can be paired with them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Parses a content stream and extracts the content of a single layer.
    /// </summary>
    internal class PdfLayerContentExtractor : PdfContentParser
    {
        /// <summary>
        /// Compared with the /Name entry of each /OC property list; it must be set before parsing
        /// starts, because the depth counter only rises when a name matches.
        /// </summary>
        private string m_layerNameFilter;

        /// <summary>
        /// Marked-content nesting depth inside the layer: zero means outside. A matching /OC BDC
        /// sets it to one, and any BDC or BMC nested inside raises it. Each EMC lowers it.
        /// Operators are written to the output only while it is above zero.
        /// </summary>
        private int m_layerNameFilterDepth;

        /// <summary>
        /// True between BT and ET. It is used to reopen a text object when the layer starts in the
        /// middle of one, and to close it with ET when the layer ends.
        /// </summary>
        private bool m_textOutput;

        /// <summary>
        /// Serialises COS operands (names, dictionaries, arrays) through their Save method; the
        /// constructor creates it over the output block stream.
        /// </summary>
        private XmlFileResolver m_layerContentWriter;

        private PdfBlockStream m_layerContentStream;

        /// <summary>
        /// Resource dictionary for the extracted content. The constructor fills it with the seven
        /// sub-dictionaries below, keyed by the standard resource category names.
        /// </summary>
        private PdfCosDictionary m_layerResources;

        /// <summary>
        /// Each of these sub-dictionaries maps a resource name, as it appears in the content
        /// stream, to the object found in the current context's resources. A name seen again
        /// overwrites its earlier entry with the same lookup result.
        /// </summary>
        private PdfCosDictionary m_layerXObjects;

        private PdfCosDictionary m_layerFonts;

        private PdfCosDictionary m_layerColorSpaces;

        private PdfCosDictionary m_layerExtensionGraphicStates;

        private PdfCosDictionary m_layerShadings;

        private PdfCosDictionary m_layerPatterns;

        private PdfCosDictionary m_layerProperties;

        /// <summary>
        /// Starts from a fresh default graphics state, so the stack holds exactly one entry before
        /// parsing.
        /// </summary>
        internal PdfLayerContentExtractor() : this(new PdfGraphicsState())
        {
        }

        /// <summary>
        /// The given state becomes the bottom of the graphics-state stack through the base
        /// constructor. RestoreGraphicsState can write it out later when the layer begins.
        /// </summary>
        internal PdfLayerContentExtractor(PdfGraphicsState currentState) : base(currentState)
        {
            this.m_layerContentStream = new PdfBlockStream();
            this.m_layerContentWriter = new XmlFileResolver(0, this.m_layerContentStream, new ContextProvider(), false);
            this.m_layerNameFilterDepth = 0;
            this.m_textOutput = false;
            this.m_layerXObjects = new PdfCosDictionary();
            this.m_layerFonts = new PdfCosDictionary();
            this.m_layerColorSpaces = new PdfCosDictionary();
            this.m_layerExtensionGraphicStates = new PdfCosDictionary();
            this.m_layerShadings = new PdfCosDictionary();
            this.m_layerPatterns = new PdfCosDictionary();
            this.m_layerProperties = new PdfCosDictionary();

            // The sub-dictionaries are stored by reference. Anything HandleOperator adds to
            // m_layerFonts and the others therefore appears under LayerResources without a
            // separate copy step.
            this.m_layerResources = new PdfCosDictionary();
            this.m_layerResources[PdfNames.XObject] = this.m_layerXObjects;
            this.m_layerResources[PdfNames.Font] = this.m_layerFonts;
            this.m_layerResources[PdfNames.ColorSpace] = this.m_layerColorSpaces;
            this.m_layerResources[PdfNames.ExtGState] = this.m_layerExtensionGraphicStates;
            this.m_layerResources[PdfNames.Shading] = this.m_layerShadings;
            this.m_layerResources[PdfNames.Pattern] = this.m_layerPatterns;
            this.m_layerResources[PdfNames.Properties] = this.m_layerProperties;
        }

        internal string LayerNameFilter
        {
            get
            {
                return this.m_layerNameFilter;
            }
            set
            {
                this.m_layerNameFilter = value;
            }
        }

        internal PdfBlockStream LayerContentStream
        {
            get
            {
                return this.m_layerContentStream;
            }
            set
            {
                this.m_layerContentStream = value;
            }
        }

        /// <summary>
        /// Collection writes into the sub-dictionary fields, which are the entries of the
        /// dictionary the constructor built.
        /// </summary>
        internal PdfCosDictionary LayerResources
        {
            get
            {
                return this.m_layerResources;
            }
            set
            {
                this.m_layerResources = value;
            }
        }

        /// <summary>
        /// Handles content operator.
        /// </summary>
        /// <param name="op">A content stream operator type.</param>
        /// <param name="doubleOperands">A double operands.</param>
        /// <param name="objectOperands">A operands objects.</param>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Operators that change state mutate the top entry in place; only q creates a new
            // entry.
            PdfGraphicsState state = this.graphicsState.Peek();
            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes a copy, so changes up to the matching Q affect only the copy and the
                // saved state beneath it stays intact.
                this.graphicsState.Push(new PdfGraphicsState(state));
            }

            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // The bottom state is never popped, so Peek always has an entry to return; an
                // unmatched Q is ignored.
                if (this.graphicsState.Count > 1)
                {
                    PdfGraphicsState restoredState = this.graphicsState.Pop();
                }
            }

            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                this.HandleConcatenateMatrix(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                this.HandleSetLineWidth(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                this.HandleSetLineCap(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                this.HandleSetLineJoin(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                // XObjects are recorded only inside the layer. Outside it, Do is neither collected
                // nor written.
                if (this.m_layerNameFilterDepth > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    // The current context is used as the resource dictionary; if it is not a
                    // dictionary, the cast gives null.
                    PdfCosStream formStream = this.FindXObjectInResources(this.context as PdfCosDictionary, name);
                    if (formStream != null)
                    {
                        this.m_layerXObjects[name] = formStream;
                    }
                }
            }

            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                this.m_textOutput = true;

                // Each BT starts the text matrix from identity; the CTM is written apart as cm.
                state.Tm = new PdfMatrix();
            }

            else if (op == PdfContentStreamOperatorType.EndText)
            {
                this.m_textOutput = false;
            }

            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                this.HandleSetTextRendering(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                this.HandleSetTextMatrix(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                this.HandleMoveStartNextTextLine(state);
            }

            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                this.HandleMoveTextPosition(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                this.HandleMoveTextPositionSetLeading(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                // Fonts are recorded even outside the layer. The preamble written when the layer
                // starts can emit a Tf naming the font that was current before it, and that name
                // must resolve in LayerResources.
                PdfCosName fontName = objectOperands[0] as PdfCosName;
                PdfCosDictionary font = this.FindFontInResources(this.context as PdfCosDictionary, fontName);
                if (font != null)
                {
                    this.m_layerFonts[fontName] = font;
                }

                // The first element of doubleOperands holds the count of numeric operands and the
                // values follow it. For "/F1 12 Tf" the array is {1, 12}, so index 1 is the size
                // 12.
                state.FontSize = doubleOperands[1];
                state.FontDictionaryID = fontName.Value;
            }

            else if (op == PdfContentStreamOperatorType.SetGraphicsState)
            {
                // ExtGState dictionaries are collected whether or not the layer is active.
                PdfCosName extGStateName = objectOperands[0] as PdfCosName;
                PdfCosDictionary extGState = this.FindExtGStateInResources(this.context as PdfCosDictionary, extGStateName);
                if (extGState != null)
                {
                    this.m_layerExtensionGraphicStates[extGStateName] = extGState;
                }
            }

            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                this.HandleSetStrokeColorSpace(state, this.context as PdfCosDictionary, objectOperands[0] as PdfCosName);

                PdfCosName csName = objectOperands[0] as PdfCosName;
                // The name is kept so RestoreGraphicsState can later write the colour space
                // operator back out by name.
                state.StrokeColorSpaceID = csName.Value;

                // The three device colour spaces need no resource entry. Any other name, such as a
                // named ICC or separation space, is looked up and copied so the extracted stream
                // can resolve it.
                if (csName.Value != "/DeviceRGB" && csName.Value != "/DeviceCMYK" && csName.Value != "/DeviceGray")
                {
                    PdfCosObject cs = this.FindColorSpaceInResources(this.context as PdfCosDictionary, csName);
                    if (cs != null)
                    {
                        this.m_layerColorSpaces[csName] = cs;
                    }
                }
            }

            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                this.HandleSetFillColorSpace(state, this.context as PdfCosDictionary, objectOperands[0] as PdfCosName);

                PdfCosName csName = objectOperands[0] as PdfCosName;
                // Same handling as the stroke case, applied to the fill colour space.
                state.FillColorSpaceID = csName.Value;

                if (csName.Value != "/DeviceRGB" && csName.Value != "/DeviceCMYK" && csName.Value != "/DeviceGray")
                {
                    PdfCosObject cs = this.FindColorSpaceInResources(this.context as PdfCosDictionary, csName);
                    if (cs != null)
                    {
                        this.m_layerColorSpaces[csName] = cs;
                    }
                }
            }

            else if (op == PdfContentStreamOperatorType.SetShading)
            {
                //if current content inside of current layer
                if (this.m_layerNameFilterDepth > 0)
                {
                    // Shadings used by sh are recorded only inside the layer.
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosDictionary shading = this.FindShadingInResources(this.context as PdfCosDictionary, name);
                    if (shading != null)
                    {
                        this.m_layerShadings[name] = shading;
                    }
                }
            }

            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // The inline image dictionary is read straight from the scanner, since the base
                // parser hands over only the BI operator. Inside the layer it is written back
                // between BI and ID, so the image bytes that follow can be copied as they are.
                PdfCosDictionary imageDictionary = this.scanner.ReadDictionary(this.workBuffer, 0L, 0);
                if (this.m_layerNameFilterDepth > 0)
                {
                    FileHelper.BatchBuildStream(this.m_layerContentStream, "\nBI\n");
                    imageDictionary.Save(this.m_layerContentWriter, 0L);
                    FileHelper.BatchBuildStream(this.m_layerContentStream, "\nID");
                }

                //read white space
                int c = this.scanner.InputStream.ReadByte();
                // This consumes the single whitespace byte after ID and, inside the layer, copies
                // it to the output.
                if (this.m_layerNameFilterDepth > 0)
                    this.m_layerContentStream.WriteByte((byte)c);

                // A CR followed by LF counts as one separator, so both bytes are consumed before
                // the image data begins.
                if (c == 13)
                {
                    if (this.scanner.InputStream.Peek() == 10)
                    {
                        c = this.scanner.InputStream.ReadByte();
                        if (this.m_layerNameFilterDepth > 0)
                            this.m_layerContentStream.WriteByte((byte)c);
                    }
                }

                //calculate expected image data length
                long expectedLength = 0;
                // The abbreviated inline-image keys are read with default 0. When /CS is absent,
                // "/Mask" is used, so an image without a colour space is treated like a 1-bit
                // mask.
                int width = imageDictionary.GetKeyValueAsInt(PdfNames.W, 0);
                int height = imageDictionary.GetKeyValueAsInt(PdfNames.H, 0);
                int bitsPerComponent = imageDictionary.GetKeyValueAsInt("/BPC", 0);
                string colorSpace = imageDictionary.GetKeyValueAsString("/CS", "/Mask");
                // A byte length is computed only for the known combinations without a filter; every
                // other image is scanned for EI. For example, an 8-bit /RGB image of 10 by 3 gives
                // 10*3*3 = 90 bytes. A 1-bit image 10 wide and 3 high gives (10+7)/8 = 2 bytes per
                // row, so 6 bytes.
                if (width > 0 && height > 0 && bitsPerComponent != 0 && imageDictionary[PdfNames.F] == null && imageDictionary[PdfNames.Filter] == null)
                {
                    // An 8-bit image with any other colour space name leaves the length at zero
                    // and falls through to the EI scan.
                    if (bitsPerComponent == 8 && colorSpace != null)
                    {
                        switch (colorSpace)
                        {
                            case "/RGB":
                                expectedLength = (long)width * height * 3;
                                break;
                            case "/CMYK":
                                expectedLength = (long)width * height * 4;
                                break;
                            case "/Gray":
                                expectedLength = (long)width * height;
                                break;
                        }
                    }
                    // A 1-bit image is measured only as /Gray or as a mask; each row is padded to
                    // whole bytes.
                    if (bitsPerComponent == 1)
                    {
                        if (colorSpace == "/Gray" || colorSpace == "/Mask")
                        {
                            long line_bytes = ((long)width + 7) / 8;
                            expectedLength = line_bytes * height;
                        }
                    }
                }

                // With a known length, exactly that many bytes are read and copied first. The EI
                // scan below therefore starts after the data, and image bytes that happen to spell
                // "EI" cannot end the image early. For the 90-byte RGB example, one read of 90
                // bytes does it.
                if (expectedLength > 0)
                {
                    // The buffer is capped at 4096 bytes; larger images are read in several passes
                    // of the loop.
                    byte[] buffer = new byte[(int)Math.Min(expectedLength, 4096L)];
                    long remaining = expectedLength;
                    while (remaining > 0)
                    {
                        int readBytes = this.scanner.InputStream.Read(buffer, 0, (int)Math.Min(remaining, (long)buffer.Length));
                        // The loop stops at the end of the input even if fewer bytes arrived than
                        // expected.
                        if (readBytes <= 0)
                            break;
                        if (this.m_layerNameFilterDepth > 0)
                            this.m_layerContentStream.Write(buffer, 0, readBytes);
                        remaining -= readBytes;
                    }
                }
                else
                {
                    //in all other cases just read byte by byte
                    //expecting to find EI operator
                    c = this.scanner.InputStream.ReadByte();
                    // In this branch the first data byte is read here; c then holds it for the EI
                    // scan.
                    if (this.m_layerNameFilterDepth > 0)
                        this.m_layerContentStream.WriteByte((byte)c);
                }

                //read image data
                int previousChar = 0;
                // The scan stops at the end of input (-1) or at an EI that passes the checks
                // below. Every byte read is copied while inside the layer, including the E and I.
                while (c != -1)
                {
                    // 69 and 73 are ASCII 'E' and 'I'.
                    if (c == 69) // assume 'E' begin of EI operator
                    {
                        c = this.scanner.InputStream.ReadByte();
                        if (this.m_layerNameFilterDepth > 0)
                            this.m_layerContentStream.WriteByte((byte)c);

                        // EI counts as the end only if whitespace follows it and whitespace, '>'
                        // (62) or '~' (126) comes before it. This lets image data end in an ASCII
                        // hex or ASCII85 terminator. The byte after EI is only peeked, so it stays
                        // in the input for the parser.
                        if (c == 73)// assume 'I' of EI operator
                        {
                            // peek next character
                            if (AssemblySerializer.IsPdfWhiteSpace(this.scanner.InputStream.Peek()))
                            {
                                // the previous character may not be whitespace
                                // or also it may be delimiter
                                if (AssemblySerializer.IsPdfWhiteSpace(previousChar) || 
                                    previousChar == 62 || previousChar == 126)
                                {
                                    // A newline is written after EI so the next operator written
                                    // out starts on its own line.
                                    if (this.m_layerNameFilterDepth > 0)
                                        this.m_layerContentStream.WriteByte(10);
                                    break;
                                }
                            }
                        }
                    }
                    // The character before the candidate E is tracked so the rule about what must
                    // precede EI can be checked.
                    previousChar = c;
                    c = this.scanner.InputStream.ReadByte();
                    if (this.m_layerNameFilterDepth > 0)
                        this.m_layerContentStream.WriteByte((byte)c);
                }
            }

            else if (op == PdfContentStreamOperatorType.SetStrokeColor)
            {
                this.HandleSetStrokeColor(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // SCN carries numeric components and, for a pattern colour space, a trailing
                // pattern name.
                this.HandleSetStrokeColor(state, doubleOperands);

                //pattern color space
                if (objectOperands.Count > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosDictionary pattern = this.FindPatternInResources(this.context as PdfCosDictionary, name);
                    if (pattern != null)
                    {
                        this.m_layerPatterns[name] = pattern;
                    }
                    // The pattern name is kept so RestoreGraphicsState can write a pattern colour
                    // when the layer starts.
                    state.StrokePatternColorID = name.Value;
                }
            }

            else if (op == PdfContentStreamOperatorType.SetFillColor)
            {
                this.HandleSetFillColor(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetFillColorN)
            {
                // Same handling as the stroke case, applied to the fill colour and fill pattern.
                this.HandleSetFillColor(state, doubleOperands);

                //pattern color space
                if (objectOperands.Count > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosDictionary pattern = this.FindPatternInResources(this.context as PdfCosDictionary, name);
                    if (pattern != null)
                    {
                        this.m_layerPatterns[name] = pattern;
                    }
                    state.FillPatternColorID = name.Value;
                }
            }

            else if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                this.HandleSetRgbStroke(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                this.HandleSetRgbFill(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                this.HandleSetCmykStroke(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                this.HandleSetCmykFill(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                this.HandleSetGrayStroke(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                this.HandleSetGrayFill(state, doubleOperands);
            }

            else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // If the layer is already active, any nested BDC raises the depth whatever its
                // tag, keeping BDC and EMC pairs balanced.
                bool showLayer = (this.m_layerNameFilterDepth > 0);

                PdfCosDictionary propertyList = null;

                PdfCosName tag = objectOperands[0] as PdfCosName;
                // The second operand may also be an inline dictionary. The cast then gives null,
                // so no lookup is made and no match is possible; only a named property list can
                // start the layer.
                PdfCosName propIdOrDict = objectOperands[1] as PdfCosName;

                if (propIdOrDict != null)
                    propertyList = this.FindPropertyInResources(this.context as PdfCosDictionary, propIdOrDict);

                // The layer starts only for an /OC tag whose resolved property list has a /Name
                // equal to the filter.
                if (tag.Value == "/OC" && propertyList != null)
                {
                    if (propertyList.GetKeyValueAsString("/Name", "") == this.m_layerNameFilter)
                    {
                        showLayer = true;
                        // The preamble is written only when entering from outside. A nested block
                        // with the same name does not write it again.
                        if (this.m_layerNameFilterDepth == 0)
                        {
                            //restore state
                            FileHelper.BatchBuildStream(this.m_layerContentStream, "\n");

                            //count saved graphic state
                            int count = this.graphicsState.Count;

                            //fix SaveGraphicState and RestoreGraphicState stack before switching to page content
                            List<PdfGraphicsState> graphicsStack = new List<PdfGraphicsState>();
                            // The stack is emptied into a list with the bottom first. For example,
                            // a stack of three (base plus two open q) gives [base, s1, s2].
                            while (this.graphicsState.Count > 0)
                            {
                                graphicsStack.Insert(0, this.graphicsState.Pop());
                            }

                            // Each open q is written as the state it saved, followed by "q". With
                            // three entries, base and s1 are written, each followed by q. This
                            // leaves two levels open, which EMC later closes with count minus one
                            // Q operators.
                            for (int i = 0; i < count - 1; ++i)
                            {
                                this.RestoreGraphicsState(this.m_layerContentStream, graphicsStack[i]);
                                FileHelper.BatchBuildStream(this.m_layerContentStream, "q\n");
                            }

                            // The states are pushed back bottom first, so the stack is the same as
                            // before the preamble. The current state is then written last.
                            for (int i = 0; i < graphicsStack.Count; ++i)
                            {
                                this.graphicsState.Push(graphicsStack[i]);
                            }

                            //restore graphics and state
                            this.RestoreGraphicsState(this.m_layerContentStream, state);

                            //restore text state
                            if (m_textOutput == true)
                            {
                                // RestoreGraphicsState closes its own text object. If the layer
                                // begins between BT and ET, a new BT is opened here so the text
                                // operators that follow are valid. Tf, Tr and Tm are repeated so
                                // text keeps its position and style.
                                FileHelper.BatchBuildStream(this.m_layerContentStream, "BT\n");

                                //Tf
                                if (!string.IsNullOrEmpty(state.FontDictionaryID))
                                {
                                    FileHelper.BatchBuildStream(this.m_layerContentStream, state.FontDictionaryID + " ");
                                    FileHelper.WriteDoubles(this.m_layerContentStream, new double[] { state.FontSize });
                                    FileHelper.BatchBuildStream(this.m_layerContentStream, "Tf\n");
                                }

                                //Tr
                                FileHelper.WriteIntegers(this.m_layerContentStream, new long[] { (int)state.TextRenderingMode });
                                FileHelper.BatchBuildStream(this.m_layerContentStream, "Tr\n");

                                //Tm
                                FileHelper.WriteDoubles(this.m_layerContentStream, new double[] { state.Tm.M11, state.Tm.M12, state.Tm.M21, state.Tm.M22, state.Tm.TX, state.Tm.TY });
                                FileHelper.BatchBuildStream(this.m_layerContentStream, "Tm\n");
                            }
                        }
                    }
                }

                // Depth rises after the preamble, so the BDC itself is also written out by the
                // common code at the end of this method.
                if (showLayer == true)
                    this.m_layerNameFilterDepth++;

                // The property list is recorded only once inside the layer, which includes the
                // matching BDC, so the written BDC resolves its name.
                if (this.m_layerNameFilterDepth > 0 && propertyList != null)
                {
                    this.m_layerProperties[propIdOrDict] = propertyList;
                }
            }

            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                //if current content inside of current layer
                if (this.m_layerNameFilterDepth > 0)
                {
                    // BMC outside the layer is ignored. Inside, it is counted so its EMC does not
                    // end the layer.
                    this.m_layerNameFilterDepth++;
                }
            }

            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                // Depth 1 means this EMC closes the layer block. EMC is written here because the
                // depth drops to zero below and the common writing code will then skip it. ET
                // comes first if text is open, then one Q for each saved state on the stack.
                if (this.m_layerNameFilterDepth == 1)
                {
                    //restore text state
                    if (m_textOutput == true)
                    {
                        FileHelper.BatchBuildStream(this.m_layerContentStream, "ET\n");
                    }

                    FileHelper.BatchBuildStream(this.m_layerContentStream, "\nEMC\n");
                    for (int i = 0; i < this.graphicsState.Count - 1; i++)
                    {
                        FileHelper.BatchBuildStream(this.m_layerContentStream, "Q\n");
                    }
                }

                //if current content showing layer go to upper level
                if (this.m_layerNameFilterDepth > 0)
                {
                    this.m_layerNameFilterDepth--;
                }
            }

            // While inside the layer, each operator is written back with its operands. BI is
            // excluded because its dictionary and data were already copied. For "1 0 0 1 50 100
            // cm" the array is {6, 1, 0, 0, 1, 50, 100}, and the six values from index 1 are
            // written before "cm".
            if (this.m_layerNameFilterDepth > 0 && op != PdfContentStreamOperatorType.BeginImage)
            {
                // For SCN and scn the numbers come before the pattern name, as in "0.5 /P1 scn".
                // Every other operator writes its names first, as in "/F1 12 Tf".
                if (op == PdfContentStreamOperatorType.SetStrokeColorN || op == PdfContentStreamOperatorType.SetFillColorN)
                {
                    if (doubleOperands[0] > 0)
                        FileHelper.WriteDoubles(this.m_layerContentStream, doubleOperands, 1, (int)doubleOperands[0]);

                    for (int i = 0; i < objectOperands.Count; ++i)
                    {
                        objectOperands[i].Save(this.m_layerContentWriter, 0L);
                        this.m_layerContentStream.WriteByte(32);
                    }
                }
                else
                {
                    for (int i = 0; i < objectOperands.Count; ++i)
                    {
                        objectOperands[i].Save(this.m_layerContentWriter, 0L);
                        this.m_layerContentStream.WriteByte(32);
                    }

                    if (doubleOperands[0] > 0)
                        FileHelper.WriteDoubles(this.m_layerContentStream, doubleOperands, 1, (int)doubleOperands[0]);
                }

                // The operator keyword is looked up from the enum value and ends the line.
                string pdfOperator = Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperator.GetOperatorName(op);
                FileHelper.BatchBuildStream(this.m_layerContentStream, pdfOperator + "\n");
            }
        }

        /// <summary>
        /// Writes a graphics state as content operators: cm with the state's CTM, then line cap,
        /// join, width, miter limit, stroke and fill colour spaces with their colours, and the dash
        /// pattern. It ends with a BT to ET block that sets Tf, Tr and Tm.
        /// </summary>
        private void RestoreGraphicsState(Stream currentStream, PdfGraphicsState graphicsState)
        {
            WindowScope.WriteTransform(currentStream, graphicsState.CTM.M11, graphicsState.CTM.M12, graphicsState.CTM.M21, graphicsState.CTM.M22, graphicsState.CTM.TX, graphicsState.CTM.TY);

            WindowScope.WriteLineCap(currentStream, (int)graphicsState.LineCap);
            WindowScope.WriteLineJoin(currentStream, (int)graphicsState.LineJoin);
            WindowScope.WriteLineWidth(currentStream, graphicsState.LineWidth);
            WindowScope.WriteMiterLimit(currentStream, graphicsState.MiterLimit);

            WindowScope.WriteStrokeColorSpace(currentStream, graphicsState.StrokeColorSpaceID);

            // Pattern colour is written when the stored name is /Pattern or when the resolved
            // colour space has pattern type. Otherwise the component values are written.
            if (graphicsState.StrokeColorSpaceID == "/Pattern" ||
                (graphicsState.StrokeColorSpace != null &&
                 graphicsState.StrokeColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                WindowScope.WriteStrokePatternColor(currentStream, graphicsState.StrokeColorSpace, graphicsState.StrokePatternColorID, graphicsState.StrokeColor, 0, graphicsState.StrokeColor.Length);
            }
            else
            {
                WindowScope.WriteStrokeColor(currentStream, graphicsState.StrokeColorSpace, graphicsState.StrokeColor, 0, graphicsState.StrokeColor.Length);
            }

            // Fill colour space and colour are written the same way as the stroke ones.
            WindowScope.WriteFillColorSpace(currentStream, graphicsState.FillColorSpaceID);

            if (graphicsState.FillColorSpaceID == "/Pattern" ||
                (graphicsState.FillColorSpace != null &&
                 graphicsState.FillColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                WindowScope.WriteFillPatternColor(currentStream, graphicsState.FillColorSpace, graphicsState.FillPatternColorID, graphicsState.FillColor, 0, graphicsState.FillColor.Length);
            }
            else
            {
                WindowScope.WriteFillColor(currentStream, graphicsState.FillColorSpace, graphicsState.FillColor, 0, graphicsState.FillColor.Length);
            }

            WindowScope.WriteDashPattern(currentStream, graphicsState.DashPattern, graphicsState.DashPhase);

            //text state
            FileHelper.BatchBuildStream(currentStream, "BT\n");

            // Tf is skipped when no font has been selected, since it needs a font resource name.
            if (!string.IsNullOrEmpty(graphicsState.FontDictionaryID))
            {
                FileHelper.BatchBuildStream(currentStream, graphicsState.FontDictionaryID + " ");
                FileHelper.WriteDoubles(currentStream, new double[] { graphicsState.FontSize });
                FileHelper.BatchBuildStream(currentStream, "Tf\n");
            }

            FileHelper.WriteIntegers(currentStream, new long[] { (int)graphicsState.TextRenderingMode });
            FileHelper.BatchBuildStream(currentStream, "Tr\n");

            FileHelper.WriteDoubles(currentStream, new double[] { graphicsState.Tm.M11, graphicsState.Tm.M12, graphicsState.Tm.M21, graphicsState.Tm.M22, graphicsState.Tm.TX, graphicsState.Tm.TY });
            FileHelper.BatchBuildStream(currentStream, "Tm\n");
            // Tf and Tr are text state parameters that persist after ET, while Tm is reset by
            // every BT. This is why HandleOperator writes Tm again after reopening BT.
            FileHelper.BatchBuildStream(currentStream, "ET\n");
        }
    }
}
