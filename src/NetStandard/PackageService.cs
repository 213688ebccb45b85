/*
 * Walks a page content stream one operator at a time, keeps the graphics-state stack current, and
 * copies out only the part inside an /OC marked-content section whose properties /Name equals
 * SortConfig. When that BDC is reached, the saved-state stack is first replayed into SaveTreeNode
 * as explicit operators separated by q, so the copied operators run under the state they had in
 * place. Each later operator is then re-serialized with its operands until the matching EMC, which
 * closes any open text object and writes one Q per replayed level. Named resources are gathered
 * into the category dictionaries held in CloneReference.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.NetStandard
{
    internal class PackageService : PdfContentParser
    {
        /// <summary>
        /// The optional content name compared with the /Name entry of a BDC /OC properties
        /// dictionary; copying begins only on a match.
        /// </summary>
        private string timer;
        /// <summary>
        /// Marked-content nesting depth inside the copied section: 0 means not copying, 1 means
        /// directly inside the matching BDC, and each nested BDC or BMC adds one until its EMC.
        /// </summary>
        private int currentAddress;
        /// <summary>
        /// True between BT and ET, so that entering or leaving the section inside a text object can
        /// reopen it with BT and close it with ET in the copied output.
        /// </summary>
        private bool previousValues;
        /// <summary>
        /// Writer bound to nextGenerator; operand objects and inline image dictionaries are
        /// serialized through it, while operator keywords go to the stream directly.
        /// </summary>
        private XmlFileResolver firstSession;
        private PdfBlockStream nextGenerator;
        /// <summary>
        /// Resource dictionary for the copied content; the constructor links one sub-dictionary per
        /// category, and each maps a resource name to the object found in the current resources.
        /// </summary>
        private PdfCosDictionary optionsHandle;
        private readonly PdfCosDictionary syncObjectCount;
        private readonly PdfCosDictionary dataSet;
        private readonly PdfCosDictionary rootGenerator;
        private readonly PdfCosDictionary rootWindow;
        private readonly PdfCosDictionary userDataCollection;
        private readonly PdfCosDictionary versionInitialized;
        private readonly PdfCosDictionary filterEnabled;

        internal PackageService() : this(new PdfGraphicsState())
        {
            
        }

        internal PackageService(PdfGraphicsState currentUrl) : base(currentUrl)
        {
            nextGenerator = new PdfBlockStream();
            // Created after the stream it is given, so serialized objects and plain operator text
            // land in the same PdfBlockStream.
            firstSession = new XmlFileResolver(0, nextGenerator, new ContextProvider(), false);
            currentAddress = 0;
            previousValues = false;
            syncObjectCount = new PdfCosDictionary();
            dataSet = new PdfCosDictionary();
            rootGenerator = new PdfCosDictionary();
            rootWindow= new PdfCosDictionary();
            userDataCollection = new PdfCosDictionary();
            versionInitialized = new PdfCosDictionary();
            filterEnabled = new PdfCosDictionary();
            optionsHandle = new PdfCosDictionary();
            // Because the category dictionaries are linked here once, later additions made through
            // the fields show up in CloneReference without further linking.
            optionsHandle[PdfNames.XObject] = syncObjectCount;
            optionsHandle[PdfNames.Font] = dataSet;
            optionsHandle[PdfNames.ColorSpace] = rootGenerator;
            optionsHandle[PdfNames.ExtGState] = rootWindow;
            optionsHandle[PdfNames.Shading] = userDataCollection;
            optionsHandle[PdfNames.Pattern] = versionInitialized;
            optionsHandle[PdfNames.Properties] = filterEnabled;
        }

        internal string SortConfig
        {
            get => timer;
            set => timer = value;
        }

        internal PdfBlockStream SaveTreeNode
        {
            get => nextGenerator;
            set => nextGenerator = value;
        }

        internal PdfCosDictionary CloneReference
        {
            get => optionsHandle;
            set => optionsHandle = value;
        }

        /// <summary>
        /// Updates the graphics-state stack for the operator and records any resource it names.
        /// While the depth counter is above zero, it also appends the operator to the output; the
        /// inline image and marked-content cases write extra text of their own.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {

            // Taken before the branch, so q pushes a copy of the state that was current, while the
            // other branches change the top state in place.
            var dataMap = graphicsState.Peek();

            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                graphicsState.Push(new PdfGraphicsState(dataMap));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // The bottom state is never popped, so an unmatched Q leaves a state for the next
                // Peek.
                if (graphicsState.Count > 1)
                {
                    graphicsState.Pop();
                }
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                HandleConcatenateMatrix(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                HandleSetLineWidth(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                HandleSetLineCap(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                HandleSetLineJoin(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                // XObjects, like shadings below, are recorded only while copying, because the
                // state replayed at entry never names them.
                if (currentAddress > 0)
                {
                    var currentUrl = objectOperands[0] as PdfCosName;
                    var fileEvt = FindXObjectInResources(context as PdfCosDictionary, currentUrl);
                    if (fileEvt != null)
                    {
                        syncObjectCount[currentUrl] = fileEvt;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                previousValues = true;
                // BT resets the text matrix to the identity matrix.
                dataMap.Tm = new PdfMatrix();
            }
            else if (op == PdfContentStreamOperatorType.EndText)
            {
                previousValues = false;
            }
            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                HandleSetTextRendering(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                HandleSetTextMatrix(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                HandleMoveStartNextTextLine(dataMap);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                HandleMoveTextPosition(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                HandleMoveTextPositionSetLeading(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                var currentUrl = objectOperands[0] as PdfCosName;
                // Fonts are recorded even outside the section, because the state replayed at entry
                // can write a Tf naming a font selected earlier.
                var optionsHandle = FindFontInResources(context as PdfCosDictionary, currentUrl);
                if (optionsHandle != null)
                {
                    dataSet[currentUrl] = optionsHandle;
                }
                dataMap.FontSize = doubleOperands[1];
                // The name string, for example "/F1", is kept so a Tf can later be written back
                // from the state alone.
                dataMap.FontDictionaryID = currentUrl.Value;
            }
            else if (op == PdfContentStreamOperatorType.SetGraphicsState)
            {
                var currentUrl = objectOperands[0] as PdfCosName;
                var syncObjectCount = FindExtGStateInResources(context as PdfCosDictionary, currentUrl);
                if (syncObjectCount != null)
                {
                    rootWindow[currentUrl] = syncObjectCount;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                HandleSetStrokeColorSpace(dataMap, context as PdfCosDictionary, objectOperands[0] as PdfCosName);

                var currentUrl = objectOperands[0] as PdfCosName;
                dataMap.StrokeColorSpaceID = currentUrl.Value;

                // The three device spaces are not resource names, so only named spaces are looked
                // up and recorded.
                if (currentUrl.Value != "/DeviceRGB" && currentUrl.Value != "/DeviceCMYK" && currentUrl.Value != "/DeviceGray")
                {

                    var dataSet = FindColorSpaceInResources(context as PdfCosDictionary, currentUrl);
                    if (dataSet != null)
                    {
                        rootGenerator[currentUrl] = dataSet;
                    }
                }
            }


            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                HandleSetFillColorSpace(dataMap, context as PdfCosDictionary, objectOperands[0] as PdfCosName);

                var currentUrl = objectOperands[0] as PdfCosName;

                dataMap.FillColorSpaceID = currentUrl.Value;

                if (currentUrl.Value != "/DeviceRGB" && currentUrl.Value != "/DeviceCMYK" && currentUrl.Value != "/DeviceGray")
                {
                    var scheduler = FindColorSpaceInResources(context as PdfCosDictionary, currentUrl);
                    if (scheduler != null)
                    {
                        rootGenerator[currentUrl] = scheduler;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetShading)
            {
                if (currentAddress > 0)
                {
                    var currentUrl = objectOperands[0] as PdfCosName;
                    var jobHandle = FindShadingInResources(context as PdfCosDictionary, currentUrl);
                    if (jobHandle != null)
                    {
                        userDataCollection[currentUrl] = jobHandle;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Reads the inline image dictionary; when copying, it is written back between BI
                // and ID so the copied image keeps its parameters.
                var ackInvocation = scanner.ReadDictionary(workBuffer, 0L, 0);
                if (currentAddress > 0)
                {
                    FileHelper.BatchBuildStream(nextGenerator, "\nBI\n");
                    ackInvocation.WriteEntries(firstSession, 0L);
                    FileHelper.BatchBuildStream(nextGenerator, "\nID");
                }

                // The separator byte after ID; a CR followed by LF is taken as one separator, so
                // the LF is not treated as image data.
                var upperCaseInsensitive = scanner.InputStream.ReadByte();

                if (currentAddress > 0)
                {
                    nextGenerator.WriteByte((byte)upperCaseInsensitive);
                }

                if (upperCaseInsensitive == '\r')
                {
                    if (scanner.InputStream.Peek() == '\n')
                    {
                        upperCaseInsensitive = scanner.InputStream.ReadByte();
                        if (currentAddress > 0)
                        {
                            nextGenerator.WriteByte((byte)upperCaseInsensitive);
                        }
                    }
                }

                // Expected raw data length, used when the size can be worked out and the data has no filter. For example, W
                // 10, H 4, BPC 8 and /RGB give 10*4*3 = 120 bytes. At BPC 1, rows are padded to
                // whole bytes, so W 10 and H 4 give 2*4 = 8 bytes. Any other combination leaves
                // the value at 0 and falls back to scanning for EI.
                var state = 0;

                var width = ackInvocation.GetKeyValueAsInt(PdfNames.W, 0);
                var height = ackInvocation.GetKeyValueAsInt(PdfNames.H, 0);
                var bitsPerComponent = ackInvocation.GetKeyValueAsInt("/BPC", 0);

                // When /CS is missing the default "/Mask" is used, so a 1-bit image with no colour
                // space gets the padded-row size.
                var filter = ackInvocation.GetKeyValueAsString("/CS", "/Mask");
                // Sizing applies only when W, H and BPC are all non-zero and neither /F nor
                // /Filter is present.
                if (width != 0 && height != 0 && bitsPerComponent != 0 && ackInvocation[PdfNames.F] == null && ackInvocation[PdfNames.Filter] == null)
                {
                    if (bitsPerComponent == 8)
                    {
                        if (filter == "/RGB")
                        {
                            state = width * height * 3;
                        }
                        else if (filter == "/CMYK")
                        {
                            state = width * height * 4;
                        }
                        else if (filter == "/Gray")
                        {
                            state = width * height;
                        }
                    }
                    if (bitsPerComponent == 1)
                    {
                        if (filter == "/Gray" || filter == "/Mask")
                        {
                            state = ((width + 7) / 8) * height;
                        }
                    }
                }

                byte[] oreoembed;
                // With a known size the data is read in one block, so bytes inside binary data
                // that happen to spell EI cannot end the image early; otherwise one byte is read
                // to start the scan.
                if (state > 0)
                {
                    oreoembed = new byte[state];
                    var scaleY = scanner.InputStream.Read(oreoembed, 0, state);
                    if (currentAddress > 0)
                    {
                        nextGenerator.Write(oreoembed, 0, state);
                    }
                }
                else
                {
                    upperCaseInsensitive = scanner.InputStream.ReadByte();
                    if (currentAddress > 0)
                    {
                        nextGenerator.WriteByte((byte)upperCaseInsensitive);
                    }
                }

                // Previous byte seen. EI counts as the end only when preceded by whitespace, '>'
                // or '~' and followed by whitespace; for example, the bytes LF, 'E', 'I', space
                // end the loop, with 'E' and 'I' already copied as they were read.
                var onlyIfSet = 0;
                while (upperCaseInsensitive != -1)
                {
                    if (upperCaseInsensitive == 'E')
                    {
                        upperCaseInsensitive = scanner.InputStream.ReadByte();
                        if (currentAddress > 0)
                        {
                            nextGenerator.WriteByte((byte)upperCaseInsensitive);
                        }
                        if (upperCaseInsensitive == 'I')
                        {
                            if (AssemblySerializer.IsPdfWhiteSpace(scanner.InputStream.Peek()) == true)
                            {
                                if (AssemblySerializer.IsPdfWhiteSpace(onlyIfSet) == true || onlyIfSet == '>' || onlyIfSet == '~')
                                {
                                    if (currentAddress > 0)
                                    {
                                        nextGenerator.WriteByte((byte)'\n');
                                    }
                                    // The whitespace after EI stays unread; only a newline is
                                    // written to keep the copied EI apart from the next operator.
                                    break;
                                }
                            }
                        }
                    }
                    onlyIfSet = upperCaseInsensitive;
                    upperCaseInsensitive = scanner.InputStream.ReadByte();
                    if (currentAddress > 0)
                    {
                        nextGenerator.WriteByte((byte)upperCaseInsensitive);
                    }
                }

            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColor)
            {
                HandleSetStrokeColor(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                HandleSetStrokeColor(dataMap, doubleOperands);
                // For SCN a pattern name can follow the components; it is recorded in the
                // resources and kept in the state so a pattern colour can be replayed later.
                if (objectOperands.Count > 0)
                {
                    var currentUrl = objectOperands[0] as PdfCosName;
                    var kellyEvt = FindPatternInResources(context as PdfCosDictionary, currentUrl);
                    if (kellyEvt != null)
                    {
                        versionInitialized[currentUrl] = kellyEvt;
                    }

                    dataMap.StrokePatternColorID = currentUrl.Value;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetFillColor)
            {
                HandleSetFillColor(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorN)
            {
                HandleSetFillColor(dataMap, doubleOperands);
                if (objectOperands.Count > 0)
                {
                    var currentUrl = objectOperands[0] as PdfCosName;
                    var filterPatch = FindPatternInResources(context as PdfCosDictionary, currentUrl);
                    if (filterPatch != null)
                    {
                        versionInitialized[currentUrl] = filterPatch;
                    }

                    dataMap.FillPatternColorID = currentUrl.Value;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                HandleSetRgbStroke(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                HandleSetRgbFill(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                HandleSetCmykStroke(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                HandleSetCmykFill(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                HandleSetGrayStroke(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                HandleSetGrayFill(dataMap, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // Starts true when already copying, so any nested BDC raises the depth and is
                // matched by its EMC.
                var inCondition = currentAddress > 0;

                PdfCosDictionary syncConfig = null;
                var cosTagProperty = objectOperands[0] as PdfCosName;
                var cosPropertiesName = objectOperands[1] as PdfCosName;
                if (cosPropertiesName != null)
                {
                    syncConfig = FindPropertyInResources(context as PdfCosDictionary, cosPropertiesName);
                }
                if (cosTagProperty.Value == "/OC" && syncConfig != null)
                {
                    // A match while already copying only raises the depth; the state replay below
                    // runs only on the first entry.
                    if (syncConfig.GetKeyValueAsString("/Name", "") == timer)
                    {
                        inCondition = true;

                        if (currentAddress == 0)
                        {
                            FileHelper.BatchBuildStream(nextGenerator, "\n");

                            // The stack is emptied into a list bottom-first and pushed back in the
                            // same order. Each level except the top is written followed by q, so a
                            // depth of 3 gives state0 q state1 q, and the top state is written
                            // after the loop.
                            var eventPackage = graphicsState.Count;
                            var activityContext = new List<PdfGraphicsState>();
                            while (graphicsState.Count > 0)
                            {
                                activityContext.Insert(0, graphicsState.Pop());
                            }

                            var definition = 0;
                            for (definition = 0; definition < eventPackage - 1; definition++)
                            {
                                WriteGraphicsState(nextGenerator, activityContext[definition]);
                                FileHelper.BatchBuildStream(nextGenerator, "q\n");
                            }

                            var counter = 0;
                            while (counter < activityContext.Count)
                            {
                                graphicsState.Push(activityContext[counter]);
                                counter++;
                            }

                            WriteGraphicsState(nextGenerator, dataMap);

                            // If the section starts inside a text object, BT and the current font,
                            // rendering mode and text matrix are written, so the copied text
                            // operators have an open text object with the same text state.
                            if (previousValues)
                            {
                                FileHelper.BatchBuildStream(nextGenerator, "BT\n");

                                if (!string.IsNullOrEmpty(dataMap.FontDictionaryID))
                                {
                                    FileHelper.BatchBuildStream(nextGenerator, dataMap.FontDictionaryID + " ");
                                    FileHelper.WriteDoubles((Stream)nextGenerator, new double[] { dataMap.FontSize });
                                    FileHelper.BatchBuildStream(nextGenerator, "Tf\n");
                                }
                                FileHelper.WriteIntegers(nextGenerator, new long[] { (int)dataMap.TextRenderingMode });
                                FileHelper.BatchBuildStream(nextGenerator, "Tr\n");

                                FileHelper.WriteDoubles((Stream)nextGenerator, new double[] { dataMap.Tm.M11, dataMap.Tm.M12, dataMap.Tm.M21, dataMap.Tm.M22, dataMap.Tm.TX, dataMap.Tm.TY });
                                FileHelper.BatchBuildStream(nextGenerator, "Tm\n");
                            }
                        }
                    }
                }

                // Once the depth is above zero, the BDC operator itself and its operands are
                // written by the common output block at the end.
                if (inCondition == true)
                {
                    currentAddress++;
                }

                // Properties dictionaries are recorded only while copying, including the one that
                // started the section.
                if(currentAddress > 0 && syncConfig != null)
                {
                    filterEnabled[cosPropertiesName] = syncConfig;
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                if (currentAddress > 0)
                {
                    currentAddress++;
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                // Depth 1 means this EMC closes the matching section. The text object is closed if
                // open, EMC is written here, and one Q is written per level below the top of the
                // stack to balance the q written at entry; a depth of 3 gives two Q. Because the
                // depth then drops to 0, the common block does not write EMC a second time.
                if (currentAddress == 1)
                {
                    if(previousValues)
                    {
                        FileHelper.BatchBuildStream(nextGenerator, "ET\n");
                    }

                    FileHelper.BatchBuildStream(nextGenerator, "\nEMC\n");
                    var counter = 0;
                    while(counter < graphicsState.Count - 1)
                    {
                        FileHelper.BatchBuildStream(nextGenerator, "Q\n");
                        counter++;
                    }
                }
                if (currentAddress > 0)
                {
                    currentAddress--;
                }
            }

            // Common output for every copied operator; inline images are excluded because their
            // branch has already written BI, the dictionary, the data and EI.
            if (currentAddress > 0 && op != PdfContentStreamOperatorType.BeginImage)
            {
                var counter = 0;
                // doubleOperands[0] holds the count of numeric operands stored after it. For SCN
                // and scn the components come before the pattern name, as in "0.2 0.4 /P1 scn";
                // for other operators names come first, as in "/F1 12 Tf".
                if (op == PdfContentStreamOperatorType.SetStrokeColorN || op == PdfContentStreamOperatorType.SetFillColorN)
                {
                    if (doubleOperands[0] > 0)
                    {
                        FileHelper.WriteDoubles((Stream)nextGenerator, doubleOperands, 1, (int)doubleOperands[0]);
                    }
                    for (counter = 0; counter < objectOperands.Count; counter++)
                    {
                        objectOperands[counter].Save(firstSession, 0L);
                        nextGenerator.WriteByte((byte)' ');
                    }
                }
                else
                {
                    for (counter = 0; counter < objectOperands.Count; counter++)
                    {
                        objectOperands[counter].Save(firstSession, 0L);
                        nextGenerator.WriteByte((byte)' ');
                    }
                    if (doubleOperands[0] > 0)
                    {
                        FileHelper.WriteDoubles((Stream)nextGenerator, doubleOperands, 1, (int)doubleOperands[0]);
                    }
                }

                // The operator keyword comes from its type and ends the line.
                var counterInt = PdfContentStreamOperator.GetOperatorName(op);
                FileHelper.BatchBuildStream(nextGenerator, counterInt + "\n");
            }

        }

        /// <summary>
        /// Writes one graphics state as operators: transform, line cap, line join, line width,
        /// miter limit, then the stroke and fill colour spaces with their colours, then the dash
        /// pattern. A BT/ET pair follows that sets the font, rendering mode and text matrix.
        /// </summary>
        void WriteGraphicsState(Stream currentUrl, PdfGraphicsState dataMap)
        {
            WindowScope.WriteTransform(currentUrl, dataMap.CTM.M11, dataMap.CTM.M12, dataMap.CTM.M21, dataMap.CTM.M22, dataMap.CTM.TX, dataMap.CTM.TY);
            WindowScope.WriteLineCap(currentUrl, (int)dataMap.LineCap);
            WindowScope.WriteLineJoin(currentUrl, (int)dataMap.LineJoin);
            WindowScope.WriteLineWidth(currentUrl, dataMap.LineWidth);
            WindowScope.WriteMiterLimit(currentUrl, dataMap.MiterLimit);
            WindowScope.WriteStrokeColorSpace(currentUrl, dataMap.StrokeColorSpaceID);

            // A pattern colour is written together with its pattern name when the space ID is
            // /Pattern or the resolved space is of pattern type; otherwise only the colour
            // components are written.
            if (dataMap.StrokeColorSpaceID == "/Pattern" || (dataMap.StrokeColorSpace != null && dataMap.StrokeColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                WindowScope.WriteStrokePatternColor(currentUrl, dataMap.StrokeColorSpace, dataMap.StrokePatternColorID, dataMap.StrokeColor, 0, dataMap.StrokeColor.Length);
            }
            else
            {
                WindowScope.WriteStrokeColor(currentUrl, dataMap.StrokeColorSpace, dataMap.StrokeColor, 0, dataMap.StrokeColor.Length);
            }

            WindowScope.WriteFillColorSpace(currentUrl, dataMap.FillColorSpaceID);

            if (dataMap.FillColorSpaceID == "/Pattern" || (dataMap.FillColorSpace != null && dataMap.FillColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                WindowScope.WriteFillPatternColor(currentUrl, dataMap.FillColorSpace, dataMap.FillPatternColorID, dataMap.FillColor, 0, dataMap.FillColor.Length);
            }
            else
            {
                WindowScope.WriteFillColor(currentUrl, dataMap.FillColorSpace, dataMap.FillColor, 0, dataMap.FillColor.Length);
            }

            WindowScope.WriteDashPattern(currentUrl, dataMap.DashPattern, dataMap.DashPhase);

            // Tf, Tr and Tm are written inside their own BT and ET pair, and the font is skipped
            // when no font name was set.
            FileHelper.BatchBuildStream(currentUrl, "BT\n");
            if (!string.IsNullOrEmpty(dataMap.FontDictionaryID))
            {
                FileHelper.BatchBuildStream(currentUrl, dataMap.FontDictionaryID + " ");
                FileHelper.WriteDoubles(currentUrl, new double[] { dataMap.FontSize });
                FileHelper.BatchBuildStream(currentUrl, "Tf\n");
            }
            FileHelper.WriteIntegers(currentUrl, new long[] { (int)dataMap.TextRenderingMode });
            FileHelper.BatchBuildStream(currentUrl, "Tr\n");
            FileHelper.WriteDoubles(currentUrl, new double[] { dataMap.Tm.M11, dataMap.Tm.M12, dataMap.Tm.M21, dataMap.Tm.M22, dataMap.Tm.TX, dataMap.Tm.TY });
            FileHelper.BatchBuildStream(currentUrl, "Tm\n");
            FileHelper.BatchBuildStream(currentUrl, "ET\n");
        }
    }
}
