/*
 * Parses a PDF page content stream into operator calls and gives subclasses helpers that apply
 * those operators to a graphics state. ParseContent pulls tokens from a scanner over the stream.
 * It collects numbers in operandDoubles, whose slot 0 holds the count, and every other operand in
 * operandObjects. At each operator it passes both to the virtual HandleOperator and then empties
 * them. An override can check operand shapes with IsValidOperator, resolve names with the
 * Find*InResources walks up the Parent chain, and update a PdfGraphicsState with the Handle*
 * helpers; HandleInlineImage reads from the scanner that ParseContent creates and sets to null on
 * return.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents base functionality for PDF page content parser.
    /// </summary>
    public class PdfContentParser
    {
        #region Protected Fields

        /// <summary>
        /// Current graphics state
        /// </summary>
        protected Stack<PdfGraphicsState> graphicsState;

        #endregion Protected Fields

        #region Private Fields

        /// <summary>
        /// Created anew by each ParseContent call over its stream and set to null when the loop
        /// ends normally; HandleInlineImage reads the image dictionary and data straight from its
        /// input stream.
        /// </summary>
        internal ConnectionDictionary scanner;

        /// <summary>
        /// Volatile because Stop may write it while ParseContent is reading it in its loop. Nothing
        /// in this class sets it back to false, so after Stop every later ParseContent on this
        /// instance leaves at its first check and skips HandleEndParsing.
        /// </summary>
        volatile bool cancelCollection;

        /// <summary>
        /// Opaque value held only for the Context property; no parsing code here reads it.
        /// </summary>
        protected object context;

        /// <summary>
        /// Non-numeric operands (arrays, dictionaries, names, strings) in stream order, waiting for
        /// the next operator; cleared after each dispatch.
        /// </summary>
        List<PdfCosObject> operandObjects;

        /// <summary>
        /// Count-prefixed number buffer: slot 0 holds how many numbers are pending and slots 1 to
        /// count hold them. Slots past the count keep values from earlier operators, so readers
        /// must respect the count.
        /// </summary>
        double[] operandDoubles;

        #endregion Private Fields

        #region Protected Fields

        /// <summary>
        /// At each operator this takes the previous end value, so the pair brackets the bytes from
        /// just after the prior operator to just after the current one.
        /// </summary>
        protected long operatorStartIndex;

        /// <summary>
        /// Set to the stream position right after the operator token, as the stream reports it at
        /// that moment.
        /// </summary>
        protected long operatorEndIndex;

        /// <summary>
        /// Scratch area that the tokenizer fills with each token's bytes; it is reused for every
        /// token, so any value kept past the next token must be copied out.
        /// </summary>
        protected byte[] workBuffer;

        #endregion Protected Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfContentParser class.
        /// </summary>
        public PdfContentParser() : base()
        {
            // The stack starts with one state, so code that reads the top finds a state before any
            // save operator.
            graphicsState = new Stack<PdfGraphicsState>();
            graphicsState.Push(new PdfGraphicsState());

            operandObjects = new List<PdfCosObject>();
            // 65 slots: slot 0 for the count plus room for 64 numeric operands, the limit enforced
            // in ParseContent.
            operandDoubles = new double[65];
            // Zero pending numbers.
            operandDoubles[0] = 0;

            cancelCollection = false;

            // 64 KiB buffer for token bytes, shared by every token of every parse on this
            // instance.
            workBuffer = new byte[64 * 1024];
        }

        /// <summary>
        /// Initializes a new instance of the PdfContentParser class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfContentParser(PdfGraphicsState initialGraphicsState)
            : base()
        {
            graphicsState = new Stack<PdfGraphicsState>();
            // The bottom of the stack is a new PdfGraphicsState built from the caller's state, not
            // the caller's object itself.
            graphicsState.Push(new PdfGraphicsState(initialGraphicsState));

            operandObjects = new List<PdfCosObject>();
            operandDoubles = new double[65];
            operandDoubles[0] = 0;

            // Unlike the other constructor, this one leaves cancelCollection at its default value
            // of false.
            workBuffer = new byte[64 * 1024]; ;
        }

        #endregion Constructors

        #region PDFInterface-Public Methods

        /// <summary>
        /// Gets or sets custom context object.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public object Context
        {
            get
            {
                return context;
            }
            set
            {
                context = value;
            }
        }

        /// <summary>
        /// Runs the token loop over one stream until an end token, a Stop call or an exception.
        /// Passing clearOperandsList as false keeps operands still pending from an earlier call, so
        /// they reach the first operator in this stream. HandleEndParsing runs only when
        /// notifyEndParsing is true and the loop was not stopped. An exception skips the final
        /// cleanup, so scanner keeps referring to this stream.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ParseContent(PdfStream stream, bool clearOperandsList, bool notifyEndParsing)
        {
            // Holds the tokenizer's result: negative means failure, otherwise it is the token's
            // byte length in workBuffer.
            int retValueln = 0;
            bool endOperator = false;

            // Both indices restart at zero for each stream, so the first operator's start index is
            // 0.
            operatorStartIndex = operatorEndIndex = 0;

            // Resetting slot 0 is enough to empty the number buffer, because only slots up to the
            // count are ever read.
            if (clearOperandsList)
            {
                operandObjects.Clear();
                operandDoubles[0] = 0;
            }

            PdfCosObject cosObject = null;

            // The scanner wraps the given stream and reads from its current position; tokens and
            // nested objects all come through it.
            scanner = new ConnectionDictionary(stream);

            while (!endOperator)
            {
                // Checked once per token, so after Stop the operator already handed to
                // HandleOperator finishes and parsing ends before the next token.
                if (cancelCollection)
                {
                    break;
                }

                ToolboxEventArgs token;
                //指向命令|得到下一个标记
                retValueln = scanner.ObjectTokenizer.ReduceContext(workBuffer, out token);
                if (retValueln < 0)
                {
                    // A negative length from the tokenizer aborts the whole parse;
                    // HandleEndParsing is not called and the scanner is not cleared.
                    throw new PdfInvalidPageContentException("Invalid token in page content stream.");
                }

                switch (token)
                {
                    // Either of these token kinds ends the loop; any operands read after the last
                    // operator stay in the buffers.
                    case ToolboxEventArgs.optionsList:
                    case ToolboxEventArgs.addressToken:
                        endOperator = true;
                        break;
                    case ToolboxEventArgs.firstSession:
                        // This token kind makes the scanner read a whole array from the stream,
                        // including nested objects, as one operand.
                        cosObject = scanner.ReadArray(workBuffer, 0, 0);
                        operandObjects.Add(cosObject);


                        break;
                    case ToolboxEventArgs.currentAddress:

                        // This token kind is read as a full dictionary operand in the same way.
                        cosObject = scanner.ReadDictionary(workBuffer, 0, 0);
                        operandObjects.Add(cosObject);

                        break;
                    case ToolboxEventArgs.dataSet:
                        {
                            // The token bytes are decoded to text and given a leading slash, which
                            // matches the form of names compared elsewhere such as "/DeviceRGB";
                            // GetMatchingName then supplies the name object.
                            cosObject = PdfNames.GetMatchingName("/" + PcitureSettings.ReduceAction.DecodeBytes(workBuffer, 0, retValueln));

                            operandObjects.Add(cosObject);
                        }
                        break;
                    case ToolboxEventArgs.currentUrl:
                    case ToolboxEventArgs.dataMap:
                        // With 64 numbers pending, 64 + 1 >= 65 and the 65th number throws, so an
                        // operator can receive at most 64 numeric operands.
                        if (operandDoubles[0] + 1 >= operandDoubles.Length)
                        {
                            throw new PdfInvalidPageContentException("Too many operands in page content stream.");
                        }
                        // Count first, then store at the new count: for "1 0 0 1 50 50 cm" the
                        // slots end as [6, 1, 0, 0, 1, 50, 50] when the operator token arrives.
                        operandDoubles[0] = operandDoubles[0] + 1;
                        // Both numeric token kinds go through the same ASCII parse of the token
                        // bytes.
                        operandDoubles[(int)operandDoubles[0]] = QueueOptions.ParseAsciiNumber(workBuffer, 0, retValueln);
                        break;
                    case ToolboxEventArgs.rootGenerator:

                        // The string bytes are copied out because workBuffer is overwritten by the
                        // next token while the string operand stays pending.
                        byte[] valueBuffer = new byte[retValueln];
                        Array.Copy(workBuffer, valueBuffer, retValueln);

                        cosObject = new PdfCosString();
                        (cosObject as PdfCosString).BinaryValue = valueBuffer;

                        operandObjects.Add(cosObject);

                        break;
                    case ToolboxEventArgs.nextUserData:
                        // Sets the byte span for this operator before dispatch, so HandleOperator
                        // can read operatorStartIndex and operatorEndIndex for the current
                        // operator.
                        operatorStartIndex = operatorEndIndex;
                        operatorEndIndex = stream.Position;

                        PdfContentStreamOperatorType op = PdfContentStreamOperator.GetOperatorType(workBuffer, retValueln);

                        // The handler receives the live buffers, which are cleared right after it
                        // returns, so an override must copy any operand it wants to keep.
                        HandleOperator(op, operandDoubles, operandObjects);
                        // Clearing after every operator keeps operands from leaking into the next
                        // one, whether the handler used them or not.
                        operandObjects.Clear();
                        operandDoubles[0] = 0;
                        break;

                }//end switch

            }//end while 

            // A stopped parse does not report completion, even though it returned without an
            // error.
            if (notifyEndParsing && !cancelCollection)
            {
                HandleEndParsing();
            }

            // Dropping the scanner ends access to this stream; HandleInlineImage cannot read data
            // once this line has run.
            scanner = null;
        }//end ParseContent

        /// <summary>
        /// Called once per operator token. doubleOperands[0] is the numeric operand count with
        /// values in slots 1 onward, and objectOperands holds the other operands in order; the
        /// default does nothing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
        }

        /// <summary>
        /// Called once after a normal end of the token loop when ParseContent was asked to notify;
        /// the default does nothing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual void HandleEndParsing()
        {
        }

        /// <summary>
        /// Only sets the flag; the running loop sees it before reading its next token.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Stop()
        {
            cancelCollection = true;
        }

        /// <summary>
        /// Discards every saved state and leaves the given one as the only entry, so later reads of
        /// the top see it.
        /// </summary>
        internal void ResetStateStack(PdfGraphicsState state)
        {
            graphicsState.Clear();
            graphicsState.Push(state);
        }

        #endregion PDFInterface-Public Methods

        #region Protected Methods

        //用于检查PDF内容流中的操作符是否有效。它根据操作符的类型和相关的操作数进行判断，并返回一个布尔值表示操作符的有效性
        protected bool IsValidOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Starts as true, so any operator with no case below is reported valid whatever its
            // operands are.
            bool result = true;

            switch (op)
            {
                case PdfContentStreamOperatorType.ConcatenateMatrix:

                    // Needs exactly six numbers and no other operands; "1 0 0 1 50 50 cm" gives
                    // count 6 and an empty list, so it passes.
                    result = doubleOperands[0] == 6 && objectOperands.Count == 0;
                    break;

                case PdfContentStreamOperatorType.DisplayXObject:

                    // A single name operand and no numbers, the form used to look the object up in
                    // the XObject resources.
                    result = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
                    break;

                case PdfContentStreamOperatorType.MoveTo:
                case PdfContentStreamOperatorType.LineTo:
                case PdfContentStreamOperatorType.MoveTextPosition:
                case PdfContentStreamOperatorType.MoveTextPositionSetLeading:

                    // These four all take exactly two numbers, for example "100 200 m" gives count
                    // 2.
                    result = doubleOperands[0] == 2 && objectOperands.Count == 0;
                    break;

                case PdfContentStreamOperatorType.Rectangle:

                    // Four numbers, for example x, y, width and height in "10 10 200 100 re".
                    result = doubleOperands[0] == 4 && objectOperands.Count == 0;
                    break;

                case PdfContentStreamOperatorType.CCurveTo:
                case PdfContentStreamOperatorType.SetTextMatrix:

                    // Six numbers each, the same shape as ConcatenateMatrix above.
                    result = doubleOperands[0] == 6 && objectOperands.Count == 0;
                    break;

                case PdfContentStreamOperatorType.SetCharacterSpacing:
                case PdfContentStreamOperatorType.SetMiterLimit:
                case PdfContentStreamOperatorType.SetGrayFill:
                case PdfContentStreamOperatorType.SetGrayStroke:
                case PdfContentStreamOperatorType.SetFlatnessTolerance:
                case PdfContentStreamOperatorType.SetLineCap:
                case PdfContentStreamOperatorType.SetLineJoin:
                case PdfContentStreamOperatorType.SetLineWidth:
                case PdfContentStreamOperatorType.SetTextLeading:
                case PdfContentStreamOperatorType.SetTextRendering:
                case PdfContentStreamOperatorType.SetWordSpacing:
                case PdfContentStreamOperatorType.SetTextHorizontalScaling:
                case PdfContentStreamOperatorType.SetTextRise:


                    // Each of these takes exactly one number and nothing else, as in "2 w" for
                    // line width.
                    result = doubleOperands[0] == 1 && objectOperands.Count == 0;
                    break;

                case PdfContentStreamOperatorType.SetCmykFill:
                case PdfContentStreamOperatorType.SetCmykStroke:
                case PdfContentStreamOperatorType.VCurveTo:
                case PdfContentStreamOperatorType.YCurveTo:

                    // Four numbers: four colour components for the CMYK setters, two point pairs
                    // for the two curve forms.
                    result = doubleOperands[0] == 4 && objectOperands.Count == 0;
                    break;

                case PdfContentStreamOperatorType.SetRgbFill:
                case PdfContentStreamOperatorType.SetRgbStroke:


                    // Three numbers, one per RGB component.
                    result = doubleOperands[0] == 3 && objectOperands.Count == 0;
                    break;

                case PdfContentStreamOperatorType.SetFillColorSpace:
                case PdfContentStreamOperatorType.SetStrokeColorSpace:

                    result = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
                    break;

                case PdfContentStreamOperatorType.SetGraphicsState:
                case PdfContentStreamOperatorType.SetShading:


                    // One name and no numbers, matching the name lookups in
                    // FindExtGStateInResources and FindShadingInResources.
                    result = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
                    break;

                case PdfContentStreamOperatorType.ShowText:

                    // One string operand and no numbers.
                    result = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
                    break;

                case PdfContentStreamOperatorType.ShowText2:

                    // One array operand, which may mix strings and numbers inside it; numbers
                    // inside the array do not count toward slot 0.
                    result = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosArray;
                    break;

                case PdfContentStreamOperatorType.ShowText3:

                    result = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
                    break;

                case PdfContentStreamOperatorType.ShowText4:

                    // Two numbers plus one string; numbers and objects are kept apart, so their
                    // order relative to each other is not checked.
                    result = doubleOperands[0] == 2 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
                    break;

                case PdfContentStreamOperatorType.SetTextFontAndSize:

                    // One name plus one number: "/F1 12 Tf" gives count 1 and a single name in the
                    // list.
                    result = doubleOperands[0] == 1 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
                    break;



            }//end switch

            return result;
        }

        /// <summary>
        /// Looks for the font under Resources then Font in the container, then moves to its Parent
        /// and repeats; the first hit wins. The walk ends at a dictionary with no Parent
        /// dictionary, and null means no level had a dictionary under that font name.
        /// </summary>
        protected PdfCosDictionary FindFontInResources(PdfCosDictionary containerDictionary, PdfCosName fontID)
        {
            PdfCosDictionary resultFontDictionary = null;

            while (containerDictionary != null)
            {
                PdfCosDictionary resourceDictionary = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (resourceDictionary != null)
                {
                    PdfCosDictionary fontDictionary = resourceDictionary[PdfNames.Font] as PdfCosDictionary;
                    if (fontDictionary != null)
                    {
                        // An entry that exists but is not a dictionary gives null here, so the
                        // search goes on at the parent level.
                        resultFontDictionary = fontDictionary[fontID] as PdfCosDictionary;
                    }
                }

                if (resultFontDictionary != null)
                {
                    break;
                }

                // Moving up also happens when a level has no Resources or no Font dictionary, so
                // resources inherited from ancestors are found.
                containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
            }//end while

            return resultFontDictionary;
        }//end FindFontInResources

        /// <summary>
        /// The three device names are returned at once as the name object itself, with no resource
        /// lookup; any other name is looked up under Resources then ColorSpace, going up the Parent
        /// chain.
        /// </summary>
        protected PdfCosObject FindColorSpaceInResources(PdfCosDictionary containerDictionary, PdfCosName colorSpaceID)
        {
            //predefined device color spaces
            if ((colorSpaceID.Value == "/DeviceRGB") ||
                (colorSpaceID.Value == "/DeviceCMYK") ||
                (colorSpaceID.Value == "/DeviceGray"))
            {
                // Callers get the name back, not null, so device spaces count as found.
                return colorSpaceID;
            }

            PdfCosObject resultColorSpace = null;

            //find color space in page or inherited resources
            while (containerDictionary != null)
            {
                PdfCosDictionary resourceDictionary = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (resourceDictionary != null)
                {
                    PdfCosDictionary colorSpacesDictionary = resourceDictionary[PdfNames.ColorSpace] as PdfCosDictionary;
                    if (colorSpacesDictionary != null)
                    {
                        // The entry is returned as whatever object it is, such as a name or an
                        // array, with no type check, unlike the other lookups.
                        resultColorSpace = colorSpacesDictionary[colorSpaceID];
                    }
                }

                if (resultColorSpace != null)
                {
                    break;
                }

                containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
            }//end while

            return resultColorSpace;
        }//end FindColorSpaceInResources

        /// <summary>
        /// Same Parent-chain walk under Resources then XObject; only a stream entry counts as
        /// found.
        /// </summary>
        protected PdfCosStream FindXObjectInResources(PdfCosDictionary containerDictionary, PdfCosName xObjectID)
        {
            PdfCosStream resultXObjectStream = null;

            while (containerDictionary != null)
            {
                PdfCosDictionary resourceDictionary = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (resourceDictionary != null)
                {
                    PdfCosDictionary xObjectDictionary = resourceDictionary[PdfNames.XObject] as PdfCosDictionary;
                    if (xObjectDictionary != null)
                    {
                        resultXObjectStream = xObjectDictionary[xObjectID] as PdfCosStream;
                    }
                }

                if (resultXObjectStream != null)
                {
                    break;
                }

                containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
            }//end while

            return resultXObjectStream;
        }

        /// <summary>
        /// Same walk under Resources then Shading; only a dictionary entry counts as found.
        /// </summary>
        protected PdfCosDictionary FindShadingInResources(PdfCosDictionary containerDictionary, PdfCosName shadingID)
        {
            PdfCosDictionary resultShadingDictionary = null;

            while (containerDictionary != null)
            {
                PdfCosDictionary resourceDictionary = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (resourceDictionary != null)
                {
                    PdfCosDictionary shadingDictionary = resourceDictionary[PdfNames.Shading] as PdfCosDictionary;
                    if (shadingDictionary != null)
                    {
                        resultShadingDictionary = shadingDictionary[shadingID] as PdfCosDictionary;
                    }
                }

                if (resultShadingDictionary != null)
                {
                    break;
                }

                containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
            }//end while

            return resultShadingDictionary;
        }

        /// <summary>
        /// Same walk under Resources then Pattern; only a dictionary entry counts as found.
        /// </summary>
        protected PdfCosDictionary FindPatternInResources(PdfCosDictionary containerDictionary, PdfCosName patternID)
        {
            PdfCosDictionary resultPatternDictionary = null;

            while (containerDictionary != null)
            {
                PdfCosDictionary resourceDictionary = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (resourceDictionary != null)
                {
                    PdfCosDictionary patternDictionary = resourceDictionary[PdfNames.Pattern] as PdfCosDictionary;
                    if (patternDictionary != null)
                    {
                        resultPatternDictionary = patternDictionary[patternID] as PdfCosDictionary;
                    }
                }

                if (resultPatternDictionary != null)
                {
                    break;
                }

                containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
            }//end while

            return resultPatternDictionary;
        }//end FindPatternInResources

        /// <summary>
        /// Same walk under Resources then ExtGState; only a dictionary entry counts as found.
        /// </summary>
        protected PdfCosDictionary FindExtGStateInResources(PdfCosDictionary containerDictionary, PdfCosName gsID)
        {
            PdfCosDictionary resultGsDictionary = null;

            while (containerDictionary != null)
            {
                PdfCosDictionary resourceDictionary = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (resourceDictionary != null)
                {
                    PdfCosDictionary extGStateDictionary = resourceDictionary[PdfNames.ExtGState] as PdfCosDictionary;
                    if (extGStateDictionary != null)
                    {
                        resultGsDictionary = extGStateDictionary[gsID] as PdfCosDictionary;
                    }
                }

                if (resultGsDictionary != null)
                {
                    break;
                }

                containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
            }//end while

            return resultGsDictionary;
        }

        /// <summary>
        /// Same walk under Resources then Properties; only a dictionary entry counts as found.
        /// </summary>
        protected PdfCosDictionary FindPropertyInResources(PdfCosDictionary containerDictionary, PdfCosName propertyID)
        {
            PdfCosDictionary resultPropertyDictionary = null;

            while (containerDictionary != null)
            {
                PdfCosDictionary resourceDictionary = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
                if (resourceDictionary != null)
                {
                    PdfCosDictionary propertiesDictionary = resourceDictionary[PdfNames.Properties] as PdfCosDictionary;
                    if (propertiesDictionary != null)
                    {
                        resultPropertyDictionary = propertiesDictionary[propertyID] as PdfCosDictionary;
                    }
                }

                if (resultPropertyDictionary != null)
                {
                    break;
                }

                containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
            }//end while

            return resultPropertyDictionary;
        }

        /// <summary>
        /// Reads slots 1 to 6 whatever the count is, so callers should first check for six numbers,
        /// as IsValidOperator does.
        /// </summary>
        protected void HandleConcatenateMatrix(PdfGraphicsState gs, double[] doubleOperands)
        {
            PdfMatrix newMatrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
            // The current matrix is changed in place by PdfMatrix.Multiply rather than replaced.
            gs.CTM.Multiply(newMatrix);
        }

        /// <summary>
        /// Records the requested name first, then resolves it through the container's resources to
        /// a colour space object. Device families change the ID to their device name and reset the
        /// colour to a default of the right length, while other families keep the requested name.
        /// If the name resolves to nothing, only "/Pattern" changes anything further.
        /// </summary>
        protected void HandleSetStrokeColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
        {
            gs.StrokeColorSpaceID = colorSpaceID.Value;

            PdfCosObject colorSpaceObject = FindColorSpaceInResources(container, colorSpaceID);
            if (colorSpaceObject != null)
            {
                // Assigned even when creation yields null; the current space then becomes null and
                // the colour is left as it was.
                gs.StrokeColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);
                if (gs.StrokeColorSpace != null)
                {
                    // The space keeps the name it was selected by, for example "/CS0", even when
                    // the ID below is changed to a device name.
                    gs.StrokeColorSpace.ColorSpaceName = colorSpaceID.Value;

                    switch (gs.StrokeColorSpace.Type)
                    {
                        case PdfColorSpaceType.Rgb:
                            // A resource such as "/CS0" that resolves to an RGB space ends with ID
                            // "/DeviceRGB" and colour {0, 0, 0}.
                            gs.StrokeColorSpaceID = "/DeviceRGB";
                            gs.StrokeColor = new double[3];
                            break;

                        case PdfColorSpaceType.Cmyk:
                            gs.StrokeColorSpaceID = "/DeviceCMYK";
                            // Four components with the last set to 1, while the other device
                            // families start at all zeros.
                            gs.StrokeColor = new double[4] { 0, 0, 0, 1 };
                            break;

                        case PdfColorSpaceType.Gray:
                            gs.StrokeColorSpaceID = "/DeviceGray";
                            gs.StrokeColor = new double[1];
                            break;

                        case PdfColorSpaceType.Indexed:
                            (gs.StrokeColorSpace as PdfIndexedColorSpace).Init();
                            break;

                        case PdfColorSpaceType.IccBased:
                            PdfIccColorSpace iccColorSpace = gs.StrokeColorSpace as PdfIccColorSpace;
                            // The colour length follows the alternate space: 3, 4 or 1 components.
                            // Any other alternate type keeps the previous colour array, and the ID
                            // stays the requested name.
                            if (iccColorSpace.AlternateColorSpace.Type == PdfColorSpaceType.Rgb)
                            {
                                gs.StrokeColor = new double[3];
                            }
                            else if (iccColorSpace.AlternateColorSpace.Type == PdfColorSpaceType.Cmyk)
                            {
                                gs.StrokeColor = new double[4] { 0, 0, 0, 1 };
                            }
                            else if (iccColorSpace.AlternateColorSpace.Type == PdfColorSpaceType.Gray)
                            {
                                gs.StrokeColor = new double[1];
                            }
                            break;

                        case PdfColorSpaceType.Pattern:
                            // Marks the stroke as pattern-based; the later colour setter clears
                            // this mark again.
                            gs.StrokePatternColorID = "/Pattern";
                            break;

                    }//end switch
                }
            }
            else
            {
                // "/Pattern" with no resource entry still selects a pattern space with no
                // underlying space; any other unresolved name changes only the ID set above.
                if (colorSpaceID.Value == "/Pattern")
                {
                    gs.StrokePatternColorID = "/Pattern";
                    gs.StrokeColorSpace = new PdfPatternColorSpace(null);
                    gs.StrokeColorSpace.ColorSpaceName = colorSpaceID.Value;
                }
            }
        }

        /// <summary>
        /// Mirrors HandleSetStrokeColorSpace for the fill side, with the same name resolution,
        /// device-ID rewriting and default colours.
        /// </summary>
        protected void HandleSetFillColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
        {
            gs.FillColorSpaceID = colorSpaceID.Value;

            PdfCosObject colorSpaceObject = FindColorSpaceInResources(container, colorSpaceID);
            if (colorSpaceObject != null)
            {
                // As on the stroke side, a null result replaces the current fill space and leaves
                // the colour untouched.
                gs.FillColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);
                if (gs.FillColorSpace != null)
                {
                    gs.FillColorSpace.ColorSpaceName = colorSpaceID.Value;

                    switch (gs.FillColorSpace.Type)
                    {
                        case PdfColorSpaceType.Rgb:
                            gs.FillColorSpaceID = "/DeviceRGB";
                            gs.FillColor = new double[3];
                            break;

                        case PdfColorSpaceType.Cmyk:
                            gs.FillColorSpaceID = "/DeviceCMYK";
                            // The same CMYK default as for stroke: {0, 0, 0, 1}.
                            gs.FillColor = new double[4] { 0, 0, 0, 1 };
                            break;

                        case PdfColorSpaceType.Gray:
                            gs.FillColorSpaceID = "/DeviceGray";
                            gs.FillColor = new double[1];
                            break;

                        case PdfColorSpaceType.Indexed:
                            (gs.FillColorSpace as PdfIndexedColorSpace).Init();
                            break;

                        case PdfColorSpaceType.IccBased:
                            PdfIccColorSpace iccColorSpace = gs.FillColorSpace as PdfIccColorSpace;
                            // Sized by the alternate space's type; other alternates keep the old
                            // fill colour.
                            if (iccColorSpace.AlternateColorSpace.Type == PdfColorSpaceType.Rgb)
                            {
                                gs.FillColor = new double[3];
                            }
                            else if (iccColorSpace.AlternateColorSpace.Type == PdfColorSpaceType.Cmyk)
                            {
                                gs.FillColor = new double[4] { 0, 0, 0, 1 };
                            }
                            else if (iccColorSpace.AlternateColorSpace.Type == PdfColorSpaceType.Gray)
                            {
                                gs.FillColor = new double[1];
                            }
                            break;

                        case PdfColorSpaceType.Pattern:
                            gs.FillPatternColorID = "/Pattern";
                            break;

                    }//end switch
                }
            }
            else
            {
                // The fill pattern fallback matches the stroke one exactly.
                if (colorSpaceID.Value == "/Pattern")
                {
                    gs.FillPatternColorID = "/Pattern";
                    gs.FillColorSpace = new PdfPatternColorSpace(null);
                    gs.FillColorSpace.ColorSpaceName = colorSpaceID.Value;
                }
            }
        }

        /// <summary>
        /// Copies the pending numbers in order, so "0.2 0.4 0.6 SC" gives {0.2, 0.4, 0.6}. The
        /// colour space is left unchanged, and with no numbers the colour becomes an empty array.
        /// </summary>
        protected void HandleSetStrokeColor(PdfGraphicsState gs, double[] operands)
        {
            // Setting a plain colour clears any pattern mark left by a pattern colour space.
            gs.StrokePatternColorID = "";
            gs.StrokeColor = new double[(int)operands[0]];
            Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
        }

        /// <summary>
        /// Fill version of HandleSetStrokeColor: the pattern mark is cleared and the pending
        /// numbers become the fill colour.
        /// </summary>
        protected void HandleSetFillColor(PdfGraphicsState gs, double[] operands)
        {
            gs.FillPatternColorID = "";
            gs.FillColor = new double[(int)operands[0]];
            Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
        }

        /// <summary>
        /// Switches to a new RGB space and copies the pending numbers; the length comes from the
        /// count, not a fixed 3.
        /// </summary>
        protected void HandleSetRgbStroke(PdfGraphicsState gs, double[] operands)
        {
            gs.StrokeColorSpaceID = "/DeviceRGB";
            gs.StrokeColorSpace = new PdfRgbColorSpace();
            gs.StrokeColor = new double[(int)operands[0]];
            Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
        }

        /// <summary>
        /// Fill counterpart of HandleSetRgbStroke.
        /// </summary>
        protected void HandleSetRgbFill(PdfGraphicsState gs, double[] operands)
        {
            gs.FillColorSpaceID = "/DeviceRGB";
            gs.FillColorSpace = new PdfRgbColorSpace();
            gs.FillColor = new double[(int)operands[0]];
            Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
        }

        /// <summary>
        /// Same shape for CMYK: the space and ID change and the count decides the colour length.
        /// </summary>
        protected void HandleSetCmykStroke(PdfGraphicsState gs, double[] operands)
        {
            gs.StrokeColorSpaceID = "/DeviceCMYK";
            gs.StrokeColorSpace = new PdfCmykColorSpace();
            gs.StrokeColor = new double[(int)operands[0]];
            Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
        }

        /// <summary>
        /// Fill counterpart of HandleSetCmykStroke.
        /// </summary>
        protected void HandleSetCmykFill(PdfGraphicsState gs, double[] operands)
        {
            gs.FillColorSpaceID = "/DeviceCMYK";
            gs.FillColorSpace = new PdfCmykColorSpace();
            gs.FillColor = new double[(int)operands[0]];
            Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
        }

        /// <summary>
        /// Gray stroke: one number is expected, and the count decides the array length.
        /// </summary>
        protected void HandleSetGrayStroke(PdfGraphicsState gs, double[] operands)
        {
            gs.StrokeColorSpaceID = "/DeviceGray";
            gs.StrokeColorSpace = new PdfGrayColorSpace();
            gs.StrokeColor = new double[(int)operands[0]];
            Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
        }

        /// <summary>
        /// Fill counterpart of HandleSetGrayStroke.
        /// </summary>
        protected void HandleSetGrayFill(PdfGraphicsState gs, double[] operands)
        {
            gs.FillColorSpaceID = "/DeviceGray";
            gs.FillColorSpace = new PdfGrayColorSpace();
            gs.FillColor = new double[(int)operands[0]];
            Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
        }

        protected void HandleSetLineWidth(PdfGraphicsState gs, double[] operands)
        {
            // Takes slot 1, the first pending number.
            gs.LineWidth = operands[1];
        }

        protected void HandleSetLineCap(PdfGraphicsState gs, double[] operands)
        {
            // The number is truncated toward zero before the enum cast, so 1.7 becomes 1.
            gs.LineCap = (PdfLineCap)(int)operands[1];
        }

        protected void HandleSetLineJoin(PdfGraphicsState gs, double[] operands)
        {
            gs.LineJoin = (PdfLineJoin)(int)operands[1];
        }

        /// <summary>
        /// For "[3 2] 0 d" the array gives pattern {3, 2} and the single number gives phase 0. Each
        /// part is set only when present, so a missing part keeps its previous value.
        /// </summary>
        protected void HandleSetLineDashPattern(PdfGraphicsState gs, double[] operands, List<PdfCosObject> objectOperands)
        {
            if (operands[0] > 0)
            {//dash phase is present
                gs.DashPhase = operands[1];
            }

            if (objectOperands.Count > 0)
            {
                // The first object operand is expected to be an array; each element is read as a
                // number.
                PdfCosArray dashArray = objectOperands[0] as PdfCosArray;

                double[] dashPattern = new double[dashArray.Length];

                for (int i = 0; i < dashPattern.Length; i++)
                {
                    dashPattern[i] = dashArray.GetElementAsNumber(i);
                }

                gs.DashPattern = dashPattern;
            }
        }

        //begin new text object
        protected void HandleBeginText(PdfGraphicsState gs)
        {
            // Both text matrices start fresh at each text object, so positions from an earlier
            // text object do not carry over.
            gs.Tm = new PdfMatrix();
            gs.Tlm = new PdfMatrix();
        }

        protected void HandleSetTextMatrix(PdfGraphicsState gs, double[] operands)
        {
            // Tm takes the six numbers and Tlm gets its own PdfMatrix built from Tm.
            gs.Tm = new PdfMatrix(operands[1], operands[2], operands[3], operands[4], operands[5], operands[6]);
            gs.Tlm = new PdfMatrix(gs.Tm);
        }

        protected void HandleMoveTextPosition(PdfGraphicsState gs, double[] operands)
        {
            // Moves Tm in place by the two numbers, then rebuilds Tlm from it so both start the
            // new line at the same point.
            gs.Tm.Translate(operands[1], operands[2]);
            gs.Tlm = new PdfMatrix(gs.Tm);
        }

        protected void HandleMoveTextPositionSetLeading(PdfGraphicsState gs, double[] operands)
        {
            HandleMoveTextPosition(gs, operands);
            // Uses the negated vertical offset as leading: "0 -14 TD" moves down 14 and sets
            // leading to 14.
            gs.TextLeading = -operands[2];
        }

        protected void HandleMoveStartNextTextLine(PdfGraphicsState gs)
        {
            // Moves down by the current leading; with leading 14 this translates by (0, -14).
            gs.Tm.Translate(0.0, -gs.TextLeading);
            gs.Tlm = new PdfMatrix(gs.Tm);
        }

        protected void HandleSetCharacterSpacing(PdfGraphicsState gs, double[] operands)
        {
            gs.CharacterSpacing = operands[1];
        }

        protected void HandleSetWordSpacing(PdfGraphicsState gs, double[] operands)
        {
            gs.WordSpacing = operands[1];
        }

        protected void HandleSetTextHorizontalScaling(PdfGraphicsState gs, double[] operands)
        {
            // The operand is a percentage, stored as a factor: 100 gives 1.0 and 50 gives 0.5.
            gs.HorizontalScaling = operands[1] / 100;
        }

        protected void HandleSetTextLeading(PdfGraphicsState gs, double[] operands)
        {
            gs.TextLeading = operands[1];
        }

        protected void HandleSetTextRendering(PdfGraphicsState gs, double[] operands)
        {
            // Truncated to an integer before the enum cast, the same as line cap and join.
            gs.TextRenderingMode = (PdfTextRenderingMode)(int)operands[1];
        }

        protected void HandleSetTextRise(PdfGraphicsState gs, double[] operands)
        {
            gs.TextRise = operands[1];
        }

        /// <summary>
        /// Reads an inline image dictionary and its data from the scanner and leaves the stream
        /// just past the closing "EI" operator. Long abbreviated keys are first renamed to their
        /// full names. When decodeImageData is false the result is null and the data is only
        /// skipped. This works only while ParseContent has a scanner open.
        /// </summary>
        protected PdfVisualImage HandleInlineImage(PdfContentStreamContainer container, PdfCosDictionary imageDictionary, bool decodeImageData)
        {
            if (imageDictionary == null)
            {
                // With no dictionary given, it is read from the scanner now, from the current
                // stream position.
                imageDictionary = scanner.ReadDictionary(workBuffer, 0, 0);
            }

            int nextByte = scanner.InputStream.Peek();
            // Skips one separator byte (13, 10 or 32) between the dictionary and the data; a 13
            // directly followed by 10 is consumed as a pair, so the data starts at the next byte.
            if (nextByte == 13 || nextByte == 10 || nextByte == 32)
            {
                scanner.InputStream.ReadByte();
                if (nextByte == 13 && scanner.InputStream.Peek() == 10)
                {
                    nextByte = scanner.InputStream.ReadByte();
                }
            }

            PdfCosStream inlineImageStream = imageDictionary.ToStream();

            // Each abbreviated key is copied to its full name only when the full key is absent,
            // then removed by assigning null. This rename must come before the colour space lookup
            // below, which reads only the full key.
            if (inlineImageStream[PdfNames.ColorSpace] == null)
            {
                inlineImageStream[PdfNames.ColorSpace] = inlineImageStream[PdfNames.CS];
                inlineImageStream[PdfNames.CS] = null;
            }

            PdfCosName cosColorSpaceName = inlineImageStream[PdfNames.ColorSpace] as PdfCosName;

            if (cosColorSpaceName != null)
            {
                // A colour space given by name is replaced by its resource object when the
                // container finds one; otherwise the name stays.
                PdfCosObject colorSpaceObject = container.GetColorSpaceResource(cosColorSpaceName);
                if (colorSpaceObject != null)
                {
                    inlineImageStream[PdfNames.ColorSpace] = colorSpaceObject;
                }
            }

            if (inlineImageStream[PdfNames.Width] == null)
            {
                inlineImageStream[PdfNames.Width] = inlineImageStream[PdfNames.W];
                inlineImageStream[PdfNames.W] = null;
            }

            if (inlineImageStream[PdfNames.Height] == null)
            {
                inlineImageStream[PdfNames.Height] = inlineImageStream[PdfNames.H];
                inlineImageStream[PdfNames.H] = null;
            }

            if (inlineImageStream[PdfNames.BitsPerComponent] == null)
            {
                inlineImageStream[PdfNames.BitsPerComponent] = inlineImageStream["/BPC"];
                inlineImageStream["/BPC"] = null;
            }

            if (inlineImageStream[PdfNames.Decode] == null)
            {
                inlineImageStream[PdfNames.Decode] = inlineImageStream[PdfNames.D];
                inlineImageStream[PdfNames.D] = null;
            }

            if (inlineImageStream[PdfNames.ImageMask] == null)
            {
                inlineImageStream[PdfNames.ImageMask] = inlineImageStream["/IM"];
                inlineImageStream["/IM"] = null;
            }

            if (inlineImageStream[PdfNames.DecodeParms] == null)
            {
                inlineImageStream[PdfNames.DecodeParms] = inlineImageStream[PdfNames.DP];
                inlineImageStream[PdfNames.DP] = null;
            }

            if (inlineImageStream[PdfNames.Filter] == null)
            {
                inlineImageStream[PdfNames.Filter] = inlineImageStream[PdfNames.F];
                inlineImageStream[PdfNames.F] = null;
            }

            //this is tricky piece of code. it's necessary to support filters decoding (like CCITT) that require exact data decoded length to be available
            //so, we need to decode image in memory so buffered stream is disposed after image decoding completed
            //it's necessary to know precise position of the inline image data end

            int prevNextByte = 0;
            long operatorPosition;

            PdfVisualImage result = null;

            if (decodeImageData)
            {
                // The decoder reads the image bytes straight from the scanner's stream at its
                // current position, so after decoding the position tells how far the data ran.
                inlineImageStream.InternalStream = scanner.InputStream;
                inlineImageStream.DecodeFromCurrentPosition = true;

                long positionBeforeDecode = scanner.InputStream.Position;
                result = PdfImageDecoder.Decode(inlineImageStream, true, true, null);
                operatorPosition = scanner.InputStream.Position;

                // An unchanged position means the decoder consumed nothing, so the stream is moved
                // forward by the length of the returned image stream.
                if (positionBeforeDecode == operatorPosition)
                {
                    //decoding failed - skip the data
                    scanner.InputStream.Position += result.ImageStream.Length;
                }

                //check for EI operator
                nextByte = scanner.InputStream.Peek();

                if (nextByte == 73)
                {
                    //I, assume EI
                    nextByte = 69;
                    prevNextByte = 32;
                }
                else if (nextByte == 69)
                {
                    //E
                    prevNextByte = 32;

                    //skip the character
                    int ch = scanner.InputStream.ReadByte();
                }
            }
            else
            {
                //skip the data
                if (inlineImageStream[PdfNames.Filter] == null)
                {
                    // Without a filter the data size is computed and skipped; with a filter
                    // nothing is skipped and the scan below starts right at the data.
                    int width = inlineImageStream.GetKeyValueAsInt(PdfNames.Width, 0);
                    int height = inlineImageStream.GetKeyValueAsInt(PdfNames.Height, 0);
                    int bitsPerComponent = inlineImageStream.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);

                    int colorComponents = 1;

                    if (inlineImageStream[PdfNames.ColorSpace] != null)
                    {
                        colorComponents = PdfColorSpace.CreateFromCosColorSpace(inlineImageStream[PdfNames.ColorSpace]).ColorComponentCount;
                    }

                    int rowSize = 0;

                    switch (bitsPerComponent)
                    {
                        case 1:
                            // One bit per component gives (width + 7) / 8 bytes per row with no
                            // colour count, so width 10 gives 2 bytes per row and height 5 skips
                            // 10 bytes.
                            rowSize = (width + 7) / 8;
                            break;
                        case 8:
                            // Eight bits gives one byte per component: width 10 with three
                            // components gives 30 bytes per row.
                            rowSize = width * colorComponents;
                            break;
                    }

                    // Other bit depths leave rowSize at 0, so nothing is skipped and the scan
                    // below walks the whole data looking for "EI".
                    scanner.InputStream.Position += height * rowSize;

                    // Acts as a separator before the first scanned byte, so an "EI" right after
                    // the skipped data can be matched.
                    nextByte = 32;
                }
            }//end else

            //locate the EI operator by scanning the data
            while (nextByte != -1)
            {
                if (nextByte == 69)
                {
                    nextByte = scanner.InputStream.ReadByte();

                    if (nextByte == 73)
                    {
                        if (AssemblySerializer.IsPdfWhiteSpace(scanner.InputStream.Peek()))
                        {
                            // Requiring a separator, '>' or '~' before the E stops an "EI" pair
                            // inside the image bytes from ending the scan early.
                            if (AssemblySerializer.IsPdfWhiteSpace(prevNextByte) || prevNextByte == '>' || prevNextByte == '~')
                            {
                                break;
                            }
                        }
                    }
                }

                // Remembers the byte before the next candidate E; after an E that was not followed
                // by I, it holds the byte read after that E.
                prevNextByte = nextByte;
                nextByte = scanner.InputStream.ReadByte();
            }//end while

            // Null when decoding was not requested; otherwise the decoded image, returned with the
            // stream already past "EI".
            return result;
        }//end HandleInlineImage

        #endregion Protected Methods
    }//end PdfContentParser
}//end namespace
