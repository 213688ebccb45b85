/*
 * Turns the text-showing operators of a PDF content stream into PdfTextFragment objects, collected
 * in order in CleanVector. HandleOperator keeps a graphics-state stack and the text state,
 * resolves fonts in the current resources and caches their decoders and metrics in the
 * ResourceProvider it expects as Context. Each fragment is built by QuotePackage or the TJ branch,
 * given a brush and pen through RegisterBuilder, and, when metrics exist, laid out by
 * DisableEditor, which places glyph boxes, advances the text line matrix, optionally crops to a
 * rectangle and builds the text with inferred spaces. Forms are parsed by a nested GroupFactory
 * whose fragments are appended here.
 */
using System.Collections.Generic;
using System.Text;

using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
    // Parser and text extractor
    internal class StoreResolver : PdfContentParser
    {
        /// <summary>
        /// Fragments in the order their operators ran; a form's fragments are added when its Do
        /// operator finishes.
        /// </summary>
        protected List<PdfTextFragment> rootUserData;
        private PdfContentStreamOperatorType lastOperator;
        /// <summary>
        /// Form streams being parsed on the current chain of nested forms; the same set is handed
        /// to every nested parser, so a form that draws itself, directly or through other forms, is
        /// skipped instead of recursing.
        /// </summary>
        private HashSet<PdfCosStream> activeForms = new HashSet<PdfCosStream>();

        public StoreResolver() : base()
        {
            rootUserData = new List<PdfTextFragment>();
            lastOperator = PdfContentStreamOperatorType.Stroke;
        }

        internal StoreResolver(PdfGraphicsState state) : base(state)
        {
            rootUserData = new List<PdfTextFragment>();
            lastOperator = PdfContentStreamOperatorType.Stroke;
        }

        internal List<PdfTextFragment> CleanVector
        {
            get { return rootUserData; }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (!IsValidOperator(op, doubleOperands, objectOperands))
            {
                return;
            }

            ResourceProvider provider = context as ResourceProvider;
            PdfGraphicsState state = graphicsState.Peek();

            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // A new state built from the current one becomes the top that later operators
                // change until the matching restore.
                graphicsState.Push(new PdfGraphicsState(state));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // The bottom state is never popped, so an unbalanced restore leaves Peek usable
                // for the rest of the stream.
                if (graphicsState.Count > 1)
                {
                    PdfGraphicsState gsTemp = graphicsState.Pop();
                }
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                HandleConcatenateMatrix(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                HandleBeginText(state);
            }
            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                HandleSetTextMatrix(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                HandleMoveTextPosition(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                HandleMoveTextPositionSetLeading(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                HandleMoveStartNextTextLine(state);
            }
            else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
            {
                HandleSetCharacterSpacing(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetWordSpacing)
            {
                HandleSetWordSpacing(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
            {
                HandleSetTextHorizontalScaling(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextLeading)
            {
                HandleSetTextLeading(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                HandleSetTextRendering(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextRise)
            {
                HandleSetTextRise(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                HandleInlineImage(new PdfContentStreamContainer(provider.CurrentResources as PdfCosDictionaryContainer), null, false);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                provider = context as ResourceProvider;
                PdfCosDictionary resources = provider.CurrentResources;


                PdfCosName xobjectName = objectOperands[0] as PdfCosName;
                PdfCosStream xobject = FindXObjectInResources(resources, xobjectName);
                // Missing XObjects and forms already on the chain are skipped, and only the /Form
                // subtype is parsed, so image XObjects add nothing.
                if (xobject != null && !activeForms.Contains(xobject))
                {
                    if (xobject.GetKeyValueAsString("/Subtype", "") == "/Form")
                    {
                        // With /Matrix, it is multiplied into the CTM of a new state built from
                        // the current one; without it the nested parser starts from the current
                        // state object itself.
                        PdfCosArray matrix = xobject[PdfNames.Matrix] as PdfCosArray;
                        if (matrix != null)
                        {
                            PdfMatrix mtx;
                            mtx = new PdfMatrix(matrix.ToDoubleArray());
                            state = new PdfGraphicsState(state);
                            state.CTM.Multiply(mtx);
                        }

                        // The form is marked active before parsing so a reference to it from
                        // inside is caught.
                        GroupFactory formParser = new GroupFactory(state);
                        ((StoreResolver)formParser).activeForms = activeForms;
                        activeForms.Add(xobject);
                        // While parsed, the form points back to the enclosing resources under
                        // /Parent and becomes the current resources; both are set back after
                        // parsing.
                        xobject[PdfNames.Parent] = resources;
                        provider.CurrentResources = xobject;
                        formParser.Context = provider;
                        try
                        {
                            // The finally block releases the form from activeForms even if parsing
                            // throws, so a later Do can draw it again.
                            formParser.ParseContent(xobject.DecodedStream, true, true);
                        }
                        finally
                        {
                            activeForms.Remove(xobject);
                        }
                        xobject[PdfNames.Parent] = null;
                        provider.CurrentResources = resources;

                        for (int x = 0; x < formParser.CleanVector.Count; x++)
                        {
                            rootUserData.Add(formParser.CleanVector[x]);
                        }
                    }

                }
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                provider = context as ResourceProvider;
                // Operand 1 is the size and operand 0 the font name; a non-name operand leaves the
                // ID empty and does the lookup with null.
                state.FontSize = doubleOperands[1];
                PdfCosName fontName = (objectOperands[0] as PdfCosName);
                state.FontDictionaryID = fontName != null ? fontName.Value : "";
                state.FontDictionary = FindFontInResources(provider.CurrentResources, fontName);
                if (state.FontDictionary != null)
                {
                    // Decoders and metrics are cached per font dictionary in the shared provider,
                    // so reselecting a font, here or in a nested form, reuses them; the decoder
                    // comes first because the metrics read its Encoding.
                    if (!provider.FontDecoders.ContainsKey(state.FontDictionary))
                    {
                        provider.FontDecoders[state.FontDictionary] = new PdfFontTextDecoder(state.FontDictionary, provider.FontEncodings);
                    }

                    if (!provider.FontMetricsByFont.ContainsKey(state.FontDictionary))
                    {
                        PdfFontMetrics metrix = PdfFontMetrics.FromType1FontDescriptor(state.FontDictionary, provider.FontDecoders[state.FontDictionary].Encoding);
                        // Metrics are stored only when the descriptor yields them; without them
                        // DisableEditor never runs for that font, so its fragments get no boxes or
                        // text.
                        if (metrix != null)
                        {
                            provider.FontMetricsByFont[state.FontDictionary] = metrix;
                        }
                    }
                }
            }

            else if (op == PdfContentStreamOperatorType.ShowText)
            {
                PdfCosString text = (objectOperands[0] as PdfCosString);
                QuotePackage(state, context as ResourceProvider, text, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText3)
            {
                HandleMoveStartNextTextLine(state);
                PdfCosString text = (objectOperands[0] as PdfCosString);
                QuotePackage(state, context as ResourceProvider, text, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText4)
            {
                // Operand 1 is word spacing and operand 2 character spacing, both set before
                // moving to the next line and showing operand 0.
                state.WordSpacing = doubleOperands[1];
                state.CharacterSpacing = doubleOperands[2];
                HandleMoveStartNextTextLine(state);
                PdfCosString text = (objectOperands[0] as PdfCosString);
                QuotePackage(state, context as ResourceProvider, text, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText2)
            {
                PdfCosArray textArray = (objectOperands[0] as PdfCosArray);
                provider = context as ResourceProvider;
                // Without a font or its decoder the whole array is skipped and Tlm is left
                // unchanged.
                if (state.FontDictionary != null && provider.FontDecoders.ContainsKey(state.FontDictionary))
                {
                    List<PdfTextGlyph> entry = new List<PdfTextGlyph>();
                    PdfFontTextDecoder buildContext = provider.FontDecoders[state.FontDictionary];
                    // textDataX sums every number seen so far; unscaledTextDataX sums only the
                    // numbers after the latest string.
                    double textDataX = 0, unscaledTextDataX = 0;
                    for (int i = 0; i < textArray.Length; i++)
                    {
                        PdfCosString text = textArray[i] as PdfCosString;
                        if (text != null)
                        {
                            List<PdfTextGlyph> glyphsd = buildContext.DecodeGlyphs(text.BinaryValue);
                            for (int x = 0; x < glyphsd.Count; x++)
                            {
                                // Each glyph of a string gets the running adjustment in corner 0's
                                // X, which DisableEditor subtracts from its offset, so a negative
                                // number moves later glyphs right. In [(A) -200 (B)], A gets 0 and
                                // B gets -200.
                                glyphsd[x].GlyphCorners[0].X = textDataX;
                            }
                            unscaledTextDataX = 0;
                            entry.AddRange(glyphsd);
                        }
                        else
                        {
                            PdfCosNumber textOffset = textArray[i] as PdfCosNumber;
                            if (textOffset != null)
                            {
                                textDataX += textOffset.Value;
                                unscaledTextDataX += textOffset.Value;
                            }
                        }
                    }

                    PdfMatrix ctm = new PdfMatrix(state.CTM);
                    ctm.Multiply(state.Tm);
                    // TransformedFontSize is the font size times the Y scale of CTM combined with
                    // Tm: size 12 with a Y scale of 2 gives 24.
                    PdfPoint pf = ctm.GetScaleFromMatrix();


                    PdfTextFragment textData = new PdfTextFragment();
                    textData.FontSize = state.FontSize;
                    textData.TransformedFontSize = (state.FontSize * pf.Y);
                    textData.PostScriptFontName = state.GetFontNameWithoutSubset();
                    textData.FontDictionary = state.FontDictionary;
                    textData.Glyphs = new PdfTextGlyphCollection(entry);

                    rootUserData.Add(textData);

                    RegisterBuilder(textData, state);
                    if (provider.FontMetricsByFont.ContainsKey(state.FontDictionary))
                    {
                        PdfFontMetrics metrix = provider.FontMetricsByFont[state.FontDictionary];
                        DisableEditor(textData, state, metrix, provider.ExtractionOptions);
                    }

                    // DisableEditor advanced Tlm only to the end of the last glyph, so numbers
                    // after the last string are applied here: [(AB) -250] at size 10 with
                    // HorizontalScaling 1 moves Tlm a further 2.5 units right.
                    if (unscaledTextDataX != 0)
                    {
                        state.Tlm.Translate(-unscaledTextDataX * state.FontSize / 1000d * state.HorizontalScaling, 0);
                    }
                }

            }


            lastOperator = op;
        }

        /// <summary>
        /// Builds one fragment from a single string for Tj and both quote operators, decoding the
        /// bytes with the current font's cached decoder; nothing is recorded when no font is set or
        /// it has no decoder.
        /// </summary>
        protected internal virtual void QuotePackage(PdfGraphicsState state, ResourceProvider provider, PdfCosString text, PdfContentStreamOperatorType operatorType)
        {
            byte[] bytes = text.BinaryValue;
            if (state.FontDictionary != null)
            {
                if (provider.FontDecoders.ContainsKey(state.FontDictionary))
                {
                    List<PdfTextGlyph> glyphData = provider.FontDecoders[state.FontDictionary].DecodeGlyphs(bytes);
                    PdfMatrix ctm = new PdfMatrix(state.CTM);
                    ctm.Multiply(state.Tm);
                    PdfPoint pf = ctm.GetScaleFromMatrix();

                    PdfTextFragment textData = new PdfTextFragment();
                    textData.FontSize = state.FontSize;
                    textData.TransformedFontSize = (state.FontSize * pf.Y);
                    textData.PostScriptFontName = state.GetFontNameWithoutSubset();
                    textData.FontDictionary = state.FontDictionary;
                    textData.Glyphs = new PdfTextGlyphCollection(glyphData);
                    rootUserData.Add(textData);

                    RegisterBuilder(textData, state);
                    if (provider.FontMetricsByFont.ContainsKey(state.FontDictionary))
                    {
                        PdfFontMetrics metrix = provider.FontMetricsByFont[state.FontDictionary];
                        DisableEditor(textData, state, metrix, provider.ExtractionOptions);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on each new fragment before DisableEditor; here it does nothing, so only subclasses
        /// such as GroupFactory attach a brush or pen.
        /// </summary>
        protected virtual void RegisterBuilder(PdfTextFragment fragment, PdfGraphicsState state)
        {

        }
        /// <summary>
        /// Widths come from the metrics in thousandths of an em; the loop keeps a running offset in
        /// those units and stores each glyph's start and width as a pair in glyphWidths, used later
        /// for the advance and the spacing pass.
        /// </summary>
        protected void DisableEditor(PdfTextFragment fragment, PdfGraphicsState state, PdfFontMetrics metrics, PdfTextExtractionOptions options)
        {
           PdfTextGlyphCollection glyphs = fragment.Glyphs;
            double offset = 0;
            double dataWidth = 0;
            // An ascent of 1 or less is treated as missing, and 750 thousandths is used as box
            // height.
            double charAscent = metrics.Ascent > 1 ? metrics.Ascent : 750;
            double emMatrix = state.FontSize / 1000;
            double[] glyphWidths = new double[glyphs.Count * 2];
            PdfMatrix matrix = new PdfMatrix(state.CTM);
            matrix.Multiply(state.Tlm);
            matrix.Translate(0, state.TextRise);
            PdfPoint[] points = null;

            for (int i = 0; i < glyphs.Count; i++)
            {
                points = glyphs[i].GlyphCorners;
                dataWidth = metrics.GetCharacterWidth(glyphs[i].CharCode);
                // Word spacing is added only for code 32 decoded as a single space, converted to
                // thousandths: 2 units at size 10 adds 200.
                if (glyphs[i].CharCode == 32)
                {
                    if (glyphs[i].Text == " ")
                    {
                        dataWidth += (state.WordSpacing * 1000 / state.FontSize);
                    }
                }

                // The start subtracts the TJ adjustment stored in corner 0 before that corner is
                // overwritten.
                glyphWidths[2 * i] = offset - points[0].x;
                glyphWidths[2 * i + 1] = dataWidth;

                // Corners run bottom-left, bottom-right, top-right, top-left. At size 10,
                // HorizontalScaling 1, start 0, width 500 and ascent 750, the box spans x 0 to 5
                // and y 0 to 7.5 before transformation.
                points[0].x = (offset - points[0].x) * emMatrix * state.HorizontalScaling;
                points[0].y = 0;
                points[1].x = points[0].x + dataWidth * emMatrix * state.HorizontalScaling;
                points[1].y = 0;
                points[2].x = points[1].x;
                points[2].y = charAscent * emMatrix;
                points[3].x = points[0].x;
                points[3].y = charAscent * emMatrix;

                offset += dataWidth + ((state.CharacterSpacing * 1000) / state.FontSize);

                // Corners are transformed in place by the matrix built from CTM, Tlm and text
                // rise, leaving GroupCorners in device space.
                matrix.TransformPoints(points);
            }
            double offsetX = 0;
            if (glyphs.Count > 0)
            {
                // The advance is the last glyph's start plus width, leaving out trailing character
                // spacing: widths 500 and 600 give 1100, or 11 units at size 10. It is taken
                // before cropping, so removed glyphs still advance the line.
                offsetX = glyphWidths[glyphWidths.Length - 2] + glyphWidths[glyphWidths.Length - 1];
            }
            state.Tlm.Translate(offsetX * emMatrix * state.HorizontalScaling, 0);

            if (options != null)
            {
                if (options.ExtractionBounds != null)
                {
                    // Cropping removes glyphs from the collection and returns the pairs of the
                    // kept ones, keeping both aligned by index for the loop below.
                    glyphWidths = FilterGlyphsInRectangle(glyphs, options.ExtractionBounds, options.IncludePartialMatches, glyphWidths);
                }
            }

            StringBuilder textBuffer = new StringBuilder();
            List<int> position = new List<int>();
            int indexUpdate;
            for (indexUpdate = 0; indexUpdate < glyphWidths.Length; indexUpdate += 2)
            {
                if (indexUpdate != 0)
                {
                    // A gap over 170 thousandths between this start and the previous end adds a
                    // space, unless either glyph is a space. With [(A) -200 (B)] and A 500 wide, B
                    // starts at 700, the gap is 200 and a space is added.
                    if (((glyphWidths[indexUpdate] - (glyphWidths[indexUpdate - 2] + glyphWidths[indexUpdate - 1])) > 170))
                    {
                        if (glyphs[indexUpdate / 2].Text != " ")
                        {
                            if (glyphs[(indexUpdate - 2) / 2].Text != " ")
                            {
                                textBuffer.Append(" ");
                                position.Add(indexUpdate / 2);
                            }
                        }

                    }
                }

                textBuffer.Append(glyphs[indexUpdate / 2].Text);
            }

            for (indexUpdate = 0; indexUpdate < position.Count; indexUpdate++)
            {
                // Insertions wait until the text is built; each one shifts later glyphs by one,
                // hence the added loop index: gaps before glyphs 2 and 5 insert at 2 and 6.
                InsertSpaceGlyph(glyphs, position[indexUpdate] + indexUpdate);
            }

            fragment.Text = textBuffer.ToString();
        }

        /// <summary>
        /// The new glyph's box runs from the previous glyph's right edge (corners 1 and 2) to the
        /// next glyph's left edge (corners 0 and 3); at index 0 its left edge is x 0 at the first
        /// glyph's heights.
        /// </summary>
        private void InsertSpaceGlyph(PdfTextGlyphCollection glyphs, int index)
        {
            PdfTextGlyph textGlyph = new PdfTextGlyph();
            textGlyph.Text = " ";
            textGlyph.CharCode = 0;
            textGlyph.BytesCount = 1;
            textGlyph.GlyphCorners = new PdfPoint[]
            {
                new PdfPoint(),
                new PdfPoint(),
                new PdfPoint(),
                new PdfPoint()
            };

            if (index == 0)
            {
                textGlyph.GlyphCorners[0].X = 0;
                textGlyph.GlyphCorners[0].Y = glyphs[0].GlyphCorners[0].Y;
                textGlyph.GlyphCorners[1].X = glyphs[0].GlyphCorners[0].X;
                textGlyph.GlyphCorners[1].Y = glyphs[0].GlyphCorners[0].Y;
                textGlyph.GlyphCorners[2].X = glyphs[0].GlyphCorners[3].X;
                textGlyph.GlyphCorners[2].Y = glyphs[0].GlyphCorners[3].Y;
                textGlyph.GlyphCorners[3].X = 0;
                textGlyph.GlyphCorners[3].Y = glyphs[0].GlyphCorners[3].Y;
            }
            else
            {
                textGlyph.GlyphCorners[0].X = glyphs[index - 1].GlyphCorners[1].X;
                textGlyph.GlyphCorners[0].Y = glyphs[index - 1].GlyphCorners[1].Y;
                textGlyph.GlyphCorners[1].X = glyphs[index].GlyphCorners[0].X;
                textGlyph.GlyphCorners[1].Y = glyphs[index].GlyphCorners[0].Y;
                textGlyph.GlyphCorners[2].X = glyphs[index].GlyphCorners[3].X;
                textGlyph.GlyphCorners[2].Y = glyphs[index].GlyphCorners[3].Y;
                textGlyph.GlyphCorners[3].X = glyphs[index - 1].GlyphCorners[2].X;

                textGlyph.GlyphCorners[3].Y = glyphs[index - 1].GlyphCorners[2].Y;
            }

            glyphs.InsertGlyph(index, textGlyph);
        }
        /// <summary>
        /// Keeps glyphs with all four corners inside the rectangle, or any corner when partial
        /// matches are allowed, removes the rest and returns the kept glyphs' width pairs.
        /// </summary>
        private double[] FilterGlyphsInRectangle(PdfTextGlyphCollection glyphs, PdfStandardRectangle rectangle, bool includePartialMatches, double[] widths)
        {
            int temp = 0;
            List<double> sevMatrix = new List<double>(widths.Length);
            // Walking backwards lets RemoveGlyphAt run without shifting unvisited glyphs, and
            // inserting kept pairs at the front keeps the original order.
            for (int i = glyphs.Count - 1; i >= 0; i--)
            {
                temp = 0;
                for (int x = 0; x < glyphs[i].GlyphCorners.Length; x++)
                {
                    if (rectangle.IsPointInRectangle(glyphs[i].GlyphCorners[x]))
                    {
                        temp++;
                        if (includePartialMatches)
                        {
                            break;
                        }
                    }
                }

                if (temp == 4 || ((temp > 0) && includePartialMatches))
                {
                    sevMatrix.Insert(0, widths[2 * i]);
                    sevMatrix.Insert(1, widths[2 * i + 1]);
                }
                else
                {
                    glyphs.RemoveGlyphAt(i);
                }
            }
            widths = sevMatrix.ToArray();

            // Starts are rebased so the first kept glyph starts at 0; widths and differences
            // between starts are unchanged: (300, 500), (800, 400) become (0, 500), (500, 400).
            if (widths.Length > 0)
            {
                double offsetWidth = widths[0];
                for (int i = 0; i < widths.Length; i += 2)
                {
                    widths[i] = widths[i] - offsetWidth;
                }
            }
            return widths;
        }

    }
}
