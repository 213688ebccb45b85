/*
 * Rebuilds a content stream with redacted parts taken out while the parser walks its operators.
 * HandleOperator receives each operator: most are copied byte for byte from the scanner's input
 * into outputStream, text arrays are rewritten through RedactTextArray and RedactText, and image
 * or form XObjects are edited in place before their Do is written again. RedactText decodes a
 * string into glyphs and tests each glyph against the text areas of the ProcessEditor context. It
 * returns a TJ array whose numbers close the gaps left by removed glyphs. RedactImage clears
 * pixels under image areas, using TraceLine for non-rectangular regions, and re-encodes the
 * stream; RedactForm runs a nested instance over a form's content with the same areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Redaction;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Zpracovává operátory obsahu a sestavuje redigovaný datový proud.
    /// </summary>
    internal class XmlFileQueue : GroupFactory
    {
        /// <summary>
        /// Records the type of the last operator handled; it is set at the end of every
        /// HandleOperator call.
        /// </summary>
        private PdfContentStreamOperatorType lastOperator;
        /// <summary>
        /// Single 16 KiB buffer reused by every verbatim copy in HandleOperator and QuotePackage,
        /// so copying an operator does not allocate.
        /// </summary>
        private byte[] copyBuffer;
        /// <summary>
        /// Receives the rebuilt content; every write in this class goes here, so it must be in
        /// place before parsing starts.
        /// </summary>
        private PdfBlockStream outputStream;

        /// <summary>
        /// Vytvoří instanci zpracování redigovaného obsahu.
        /// </summary>
        internal XmlFileQueue()
        {
            this.outputStream = new PdfBlockStream();
            this.copyBuffer = new byte[16 * 1024];
        }

        /// <summary>
        /// Vytvoří instanci zpracování redigovaného obsahu.
        /// </summary>
        /// <param name="state">Počáteční grafický stav, který použije pro parsování obsahu.</param>
        internal XmlFileQueue(PdfGraphicsState state) : base(state)
        {
            // Same setup as the parameterless constructor; RedactForm passes the state in force at
            // the form's Do, including the form's matrix, so that the form's content is parsed
            // under it.
            this.outputStream = new PdfBlockStream();
            this.copyBuffer = new byte[16 * 1024];
        }

        /// <summary>
        /// Získá nebo nastaví datový proud, do kterého je sestavován výsledný obsah.
        /// </summary>
        internal PdfBlockStream SortActivator
        {
            get { return this.outputStream; }
            // Replacing the stream redirects all later output; RedactForm gives its nested
            // instance a fresh stream before parsing and rewinds it afterwards.
            set { this.outputStream = value; }
        }

        /// <summary>
        /// Zpracuje operátor obsahu
        /// </summary>
        /// <param name="op">Typ operátoru.</param>
        /// <param name="doubleOperands">Pole operandů s reálnou hodnotou.</param>
        /// <param name="objectOperands">Pole operandů s inicializovaným objektem.</param>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, System.Collections.Generic.List<PdfCosObject> objectOperands)
        {
            // Byte length of the current operator and its operands in the scanner's input,
            // measured before any branch so the verbatim copy below can use it.
            long length = this.operatorEndIndex - this.operatorStartIndex;  //délka operátoru v bajtech
            // These single-string text operators go to the base handler and are not copied here;
            // the override QuotePackage below writes either a rebuilt TJ or the original bytes for
            // one string.
            if (op == PdfContentStreamOperatorType.ShowText ||
                op == PdfContentStreamOperatorType.ShowText3 ||
                op == PdfContentStreamOperatorType.ShowText4)
            {
                base.HandleOperator(op, doubleOperands, objectOperands);
            }
            else if (op == PdfContentStreamOperatorType.ShowText2)
            {
                // The array form is never copied verbatim: RedactTextArray always rewrites it,
                // whether or not a glyph was removed. The context is expected to be a
                // ProcessEditor, because the cast result serves as the redaction manager.
                this.RedactTextArray(this.graphicsState.Peek(), this.context as ProcessEditor, objectOperands[0] as PdfCosArray);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                // The XObject is looked up by its operand name in the resources that are current
                // at this point of the content.
                PdfCosDictionary resources = (this.context as ProcessEditor).CurrentResources;
                PdfCosName operand = objectOperands[0] as PdfCosName;
                PdfCosStream xobject = this.FindXObjectInResources(resources, operand);
                // When the name is not found, or the subtype is neither /Image nor /Form, nothing
                // is written, so that Do does not appear in the output.
                if (xobject != null)
                {
                    String xobjectSubtype = xobject.GetKeyValueAsString("/Subtype", "");
                    if (xobjectSubtype == "/Image")
                    {
                        // The image stream is changed in place, so the Do written after it still
                        // names the same resource but now draws the cleared pixels.
                        this.RedactImage(this.graphicsState.Peek(), this.context as ProcessEditor, xobject);
                        //zkopíruji do výsledného streamu originální obsah operátoru
                        FileHelper.BatchBuildStream(this.outputStream, operand.Value + " Do\n");
                    }
                    else if (xobjectSubtype == "/Form")
                    {
                        // The form is rewritten by a nested instance; the Do is then written
                        // unchanged, as only the form's own stream changed.
                        this.RedactForm(this.graphicsState.Peek(), this.context as ProcessEditor, xobject);
                        //zkopíruji do výsledného streamu originální obsah operátoru
                        FileHelper.BatchBuildStream(this.outputStream, operand.Value + " Do\n");
                    }
                }
            }
            else
            {
                //pro ostatní operátory zkopíruji obsah do výsledného streamu
                base.HandleOperator(op, doubleOperands, objectOperands);
                // The input is rewound to the operator's start before copying, so the copy depends
                // on that position and not on where the scanner stands.
                this.scanner.InputStream.Position = this.operatorStartIndex;
                while (length > 0)
                {
                    // The copy runs in chunks of at most the buffer length; for example, a 40000
                    // byte operator is copied as 16384, 16384 and 7232 bytes.
                    int read = (int)Math.Min(length, this.copyBuffer.Length);
                    // The length is lowered by the count Read returns, which may be less than was
                    // asked for.
                    read = this.scanner.InputStream.Read(this.copyBuffer, 0, read);
                    this.outputStream.Write(this.copyBuffer, 0, read);
                    length -= read;
                }
            }
            this.lastOperator = op;
        }

        /// <summary>
        /// Zajistí redigování textu a zapíše editovaný text na správnou pozici do výsledného streamu.
        /// </summary>
        /// <param name="state">Aktuální grafický stav.</param>
        /// <param name="manager">Kontext zajišťující redigování</param>
        /// <param name="text">Řetězec textu.</param>
        /// <param name="_operator">Operátor obsahující daný řetězec.</param>
        protected internal override void QuotePackage(PdfGraphicsState state, ResourceProvider manager, PdfCosString text, PdfContentStreamOperatorType _operator)
        {
            // Indent 0 is passed because a lone string has no preceding TJ number; a null result
            // sends control to the verbatim copy below.
            PdfCosArray editedText = this.RedactText(state, manager, text, 0);
            if (editedText != null)
            {
                // TJ does not move to the next line nor set spacing as ' and " do, so those are
                // written first, on a line of their own.
                if (_operator == PdfContentStreamOperatorType.ShowText4)
                {
                    FileHelper.BatchBuildStream(this.outputStream, "\n");
                    // The spacing values are read from the current state, not from the operator's
                    // operands.
                    FileHelper.WriteDoubles(this.outputStream, state.WordSpacing);
                    FileHelper.BatchBuildStream(this.outputStream, "Tw ");
                    FileHelper.WriteDoubles(this.outputStream, state.CharacterSpacing);
                    FileHelper.BatchBuildStream(this.outputStream, "Tc");
                }
                // Both operators other than ShowText move to the next line first, so T* comes
                // before the rebuilt TJ for ShowText3 and ShowText4.
                if (_operator != PdfContentStreamOperatorType.ShowText)
                {
                    FileHelper.BatchBuildStream(this.outputStream, "\nT*\n");
                }
                // Serializes the edited array into outputStream; TJ is appended after it, so the
                // rebuilt operator takes the original one's place.
                XmlFileResolver writer = new XmlFileResolver(0, this.outputStream, new ContextProvider(), false);
                editedText.Save(writer, 0);
                FileHelper.BatchBuildStream(this.outputStream, "TJ\n");
            }
            else
            {
                //jestliže se neodstranil žádný znak, tak pouze zkopíruji obsah operátoru, aby odpovídal originálnímu obsahu
                this.scanner.InputStream.Position = this.operatorStartIndex;
                // The same chunked verbatim copy as in HandleOperator, starting at the operator's
                // start, so the output keeps the original bytes when no glyph was removed.
                long length = this.operatorEndIndex - this.operatorStartIndex;
                while (length > 0)
                {
                    int read = (int)Math.Min(length, this.copyBuffer.Length);
                    read = this.scanner.InputStream.Read(this.copyBuffer, 0, read);
                    this.outputStream.Write(this.copyBuffer, 0, read);
                    length -= read;
                }
            }
        }

        /// <summary>
        /// Provede kontrolu a případné editování textových elementů textového operátoru ShowText2 - nastavení mezer.
        /// </summary>
        /// <param name="state">Aktuální grafický stav.</param>
        /// <param name="manager">Kontext zajišťující redigování</param>
        /// <param name="text">Pole textu.</param>
        private void RedactTextArray(PdfGraphicsState state, ResourceProvider manager, PdfCosArray text)
        {
            // A newline separates the rebuilt TJ from whatever was written before it.
            FileHelper.BatchBuildStream(this.outputStream, "\n");
            PdfCosArray editedTextArray = new PdfCosArray();
            // Horizontal offset passed to RedactText for the next string. It holds the most recent
            // number seen in the array and is not summed. Example: for [(A) -250 (B)], (A) gets 0
            // and (B) gets -250.
            double indent = 0;
            for (int i = 0; i < text.Length; i++)
            {
                PdfCosString textString = text[i] as PdfCosString;
                if (textString != null)
                {
                    // When RedactText returns an array, its parts, both strings and gap numbers,
                    // are spliced into the new array in order; otherwise the original string is
                    // kept.
                    PdfCosArray editedText = this.RedactText(state, manager, textString, indent);
                    if (editedText != null)
                    {
                        for (int j = 0; j < editedText.Length; j++)
                        {
                            editedTextArray.Add(editedText[j]);
                        }
                    }
                    else
                    {
                        editedTextArray.Add(textString);
                    }
                }
                else
                {
                    // Entries that are not strings are kept as they are, so existing kerning
                    // numbers stay in the output.
                    editedTextArray.Add(text[i]);
                    //pokud se jedná o číselnou hodnotu nastavení mezery
                    PdfCosNumber number = text[i] as PdfCosNumber;
                    if (number != null)
                    {
                        indent = number.Value;
                    }
                }
            }
            // The new array is written even when nothing in it changed, and TJ follows it.
            XmlFileResolver writer = new XmlFileResolver(0, this.outputStream, new ContextProvider(), false);
            editedTextArray.Save(writer, 0);
            FileHelper.BatchBuildStream(this.outputStream, "TJ\n");
        }

        /// <summary>
        /// Provede kontrolu a případné editování textu.
        /// </summary>
        /// <param name="state">Aktuální grafický stav.</param>
        /// <param name="manager">Kontext zajišťující redigování</param>
        /// <param name="text">Řetězec textu.</param>
        /// <param name="indentDx">Referenční souřadnice x.</param>
        /// <returns>Vrací pole editovaného textu pro nahrazení stávajícího textu.</returns>
        private PdfCosArray RedactText(PdfGraphicsState state, ResourceProvider manager, PdfCosString text, double indentDx)
        {
            // Stays null, which means the caller keeps the original string, unless a decoder and
            // metrics exist for the current font and at least one glyph hits a text area.
            PdfCosArray editedText = null;
            byte[] bytesText = text.BinaryValue;
            ProcessEditor streamManager = manager as ProcessEditor;
            //pokud existuje definice fontu pro daný font kreslený v textu
            if (manager.FontDecoders.ContainsKey(state.FontDictionary))
            {
                //operace s textem
                //rozdělí data na jednotlivé znaky a zároveň zjistí jejich rozměry
                System.Collections.Generic.List<PdfTextGlyph> encodedGlyphs = manager.FontDecoders[state.FontDictionary].DecodeGlyphs(bytesText);
                // Every glyph's first corner X starts at indentDx.
                for (int i = 0; i < encodedGlyphs.Count; i++)
                {
                    encodedGlyphs[i].GlyphCorners[0].X = indentDx;
                }
                // Combined transform, CTM times Tm; its scale turns font size and spacing into
                // device units.
                PdfMatrix graphicsStateTransform = new PdfMatrix(state.CTM);
                graphicsStateTransform.Multiply(state.Tm);
                PdfPoint scale = graphicsStateTransform.GetScaleFromMatrix();
                //vlastní text
                PdfTextFragment textFragment = new PdfTextFragment();
                textFragment.FontSize = state.FontSize;
                // Font size after scaling. Example: size 12 with a vertical scale of 2 gives 24;
                // the kern below is divided by this value.
                textFragment.TransformedFontSize = state.FontSize * scale.Y;
                textFragment.Glyphs = new PdfTextGlyphCollection(encodedGlyphs);

                if (manager.FontMetricsByFont.ContainsKey(state.FontDictionary))
                {
                    PdfFontMetrics fontMetrics = manager.FontMetricsByFont[state.FontDictionary];
                    //zjištění pozice glyfů vykreslovaného textu
                    this.DisableEditor(textFragment, state, fontMetrics, null);
                    // Walks backwards so that removing an entry does not shift the indexes still
                    // to be visited. A glyph is dropped from the fragment only when its code is 0
                    // and its text is a single space; the later loops read encodedGlyphs.
                    for (int i = textFragment.Glyphs.Count - 1; i >= 0; i--)
                    {
                        //pokud se jedná o mezeru
                        if (textFragment.Glyphs[i].CharCode == 0)
                        {
                            //pokud je mezera jediný charakter
                            if (textFragment.Glyphs[i].Text == " ")
                            {
                                textFragment.Glyphs.RemoveGlyphAt(i);
                            }
                        }
                    }

                    // Flat list of pairs, a start index and then a run length, for consecutive
                    // glyphs to remove. Example: hits at 2, 3, 4 and 7 give [2, 3, 7, 1].
                    System.Collections.Generic.List<int> removedGlyfsIndexses = new System.Collections.Generic.List<int>();
                    for (int n = 0; n < encodedGlyphs.Count; n++)
                    {
                        //glyf se odstraní, pokud zasahuje do některé z textových redigovaných oblastí
                        for (int i = 0; i < streamManager.PrintBitmap.Count; i++)
                        {
                            // Only areas whose type flags include Text are tested. The matching
                            // AllocateStream entry picks which of the two ServerDictionary tests
                            // is applied to the glyph corners. All three lists are read by the
                            // same index i.
                            if ((streamManager.ReduceContext[i] & PdfContentRedactType.Text) != 0)
                            {
                                if (streamManager.AllocateStream[i] && ServerDictionary.ViewForm(streamManager.PrintBitmap[i], encodedGlyphs[n].GlyphCorners) ||
                                    !streamManager.AllocateStream[i] && ServerDictionary.DeletePage(streamManager.PrintBitmap[i], encodedGlyphs[n].GlyphCorners))
                                {
                                    // A hit extends the last run when it falls where that run
                                    // ends; otherwise it opens a new pair. Example: run (2, 2)
                                    // ends at 4, so a hit at 4 makes it (2, 3).
                                    if (removedGlyfsIndexses.Count == 0)
                                    {
                                        removedGlyfsIndexses.Add(n);
                                        removedGlyfsIndexses.Add(1);
                                    }
                                    else
                                    {
                                        int internalCount = removedGlyfsIndexses.Count;
                                        if (removedGlyfsIndexses[internalCount - 2] + removedGlyfsIndexses[internalCount - 1] == n)
                                        {
                                            removedGlyfsIndexses[internalCount - 1]++;
                                        }
                                        else
                                        {
                                            removedGlyfsIndexses.Add(n);
                                            removedGlyfsIndexses.Add(1);
                                        }
                                    }
                                    // Stops at the first matching area so each glyph is counted
                                    // once; counting a glyph twice would break the run-extension
                                    // check.
                                    break;
                                }
                            }
                        }
                    }

                    if (removedGlyfsIndexses.Count > 0)
                    {
                        editedText = new PdfCosArray();
                        PdfCosString editedPart = null;
                        System.Collections.Generic.List<byte> editedBytes = new System.Collections.Generic.List<byte>();
                        double kern = 0;
                        int editedIndex = 0;
                        // Each pass emits the kept glyphs before a run as one string, then one
                        // negative number for the run's width. Example: glyphs ABCDE with run (1,
                        // 2) give [(A) n (DE)]; the last string is added after the loop.
                        for (int n = 0; n < removedGlyfsIndexses.Count; )
                        {
                            int removedIndex = removedGlyfsIndexses[n];
                            int removedLength = removedGlyfsIndexses[n + 1];
                            editedBytes.Clear();
                            // Character codes are rebuilt from the decoded glyphs rather than
                            // copied from the original bytes.
                            for (int j = editedIndex; j < removedIndex; j++)
                            {
                                // Writes the character code big-endian, using BytesCount bytes.
                                // Example: BytesCount 2 and code 0x0102 give the bytes 01 02.
                                int codeShiftRight = (encodedGlyphs[j].BytesCount - 1) * 8;
                                for (int k = 0; k < encodedGlyphs[j].BytesCount; k++)
                                {
                                    editedBytes.Add((byte)((encodedGlyphs[j].CharCode >> codeShiftRight) & 0xFF));
                                    codeShiftRight -= 8;
                                }
                            }
                            // No string is added when a run starts right at editedIndex, such as a
                            // run that begins at index 0.
                            if (editedBytes.Count > 0)
                            {
                                editedPart = new PdfCosString();
                                editedPart.BinaryValue = editedBytes.ToArray();
                                editedText.Add(editedPart);
                            }

                            // The kern is reset for each run so that each number covers only its
                            // own removed glyphs.
                            kern = 0;
                            for (int j = removedIndex; j < removedIndex + removedLength; j++)
                            {
                                // Character spacing follows every removed glyph but is not part
                                // of its width.
                                kern += encodedGlyphs[j].Width + state.CharacterSpacing * state.HorizontalScaling * scale.X;
                            }
                            // A total that is not positive adds no number.
                            if (kern > 0)
                            {
                                // TJ numbers are in thousandths of text space and are subtracted
                                // from the position, so the negated sum of advances moves the next
                                // glyph to where it originally stood. Example: width 6 at size 12
                                // gives -500.
                                PdfCosNumber editedKern = new PdfCosNumber(-kern * 1000 / textFragment.TransformedFontSize);
                                editedText.Add(editedKern);
                            }

                            editedIndex = removedIndex + removedLength;
                            n += 2;
                        }
                        //zbytek posledního neupraveného
                        kern = 0;
                        // The glyphs after the last run are emitted as a final string, if any
                        // remain.
                        editedBytes.Clear();
                        for (int j = editedIndex; j < encodedGlyphs.Count; j++)
                        {
                            int codeShiftRight = (encodedGlyphs[j].BytesCount - 1) * 8;
                            for (int k = 0; k < encodedGlyphs[j].BytesCount; k++)
                            {
                                editedBytes.Add((byte)((encodedGlyphs[j].CharCode >> codeShiftRight) & 0xFF));
                                codeShiftRight -= 8;
                            }
                        }
                        if (editedBytes.Count > 0)
                        {
                            editedPart = new PdfCosString();
                            editedPart.BinaryValue = editedBytes.ToArray();
                            editedText.Add(editedPart);
                        }
                    }
                }
            }
            return editedText;
        }

        /// <summary>
        /// Provede kontrolu a případné editování daného obrázku.
        /// </summary>
        /// <param name="state">Aktuální grafický stav.</param>
        /// <param name="manager">Kontext zajišťující redigování</param>
        /// <param name="image">Obrázek.</param>
        private void RedactImage(PdfGraphicsState state, ProcessEditor manager, PdfCosStream image)
        {
            //používá se k určení, jestli je potřeba editovat bitmapu obrázku, když se pole ploch nepřekrývají s bitmapou, tak se nemusí editovat
            PdfPoint[] bitmapCorners = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
            // The unit square is image space; the CTM maps it to the image's corners on the page,
            // and those corners are then compared with each area.
            state.CTM.TransformPoints(bitmapCorners);
            PdfVisualImage editingImage = null;
            for (int i = 0; i < manager.PrintBitmap.Count; i++)
            {
                if ((manager.ReduceContext[i] & PdfContentRedactType.Image) != 0)
                {
                    // Only areas with the Image flag are tested. RectFromPoints gives points for
                    // this area against the image outline, and only a non-empty result leads to
                    // editing.
                    PdfPoint[] intersections = manager.PrintBitmap[i].RectFromPoints(bitmapCorners);
                    if (intersections != null && intersections.Length > 0)
                    {
                        // Mapping the points back through the CTM puts them in the unit square of
                        // image space.
                        state.CTM.InverseTransformPoints(intersections);
                        // The image is decoded at its first hit and then reused, so all areas edit
                        // one bitmap, which is encoded once at the end.
                        if (editingImage == null)
                        {
                            //otevření grafiky
                            editingImage = PdfImageDecoder.DecodeImage(image, true);
                            //pro jpeg2000 většinou nelze provádět redigování
                            if (editingImage.ImageFormat == PdfVisualImageFormat.Jpeg2000)
                            {
                                // Returns before any pixel is cleared or the stream is rewritten,
                                // since the decode happens at the first hit; the image stays as it
                                // was.
                                return;
                            }
                        }
                        // The bounds start at opposite extremes so that the first point sets both
                        // ends.
                        int minY = editingImage.Height - 1;
                        int maxY = 0;
                        int minX = editingImage.Width - 1;
                        int maxX = 0;
                        for (int j = 0; j < intersections.Length; j++)
                        {
                            //určení bodů pro editaci
                            intersections[j].X = (int)(intersections[j].X * (editingImage.Width - 1) + 0.5);
                            intersections[j].X = intersections[j].X < 0 ? 0 : intersections[j].X > editingImage.Width - 1 ? editingImage.Width - 1 : intersections[j].X;
                            intersections[j].Y = (int)((1 - intersections[j].Y) * (editingImage.Height - 1) + 0.5);
                            intersections[j].Y = intersections[j].Y < 0 ? 0 : intersections[j].Y > editingImage.Height - 1 ? editingImage.Height - 1 : intersections[j].Y;
                            if (intersections[j].X < minX)
                            {
                                minX = (int)intersections[j].X;
                            }
                            if (intersections[j].X > maxX)
                            {
                                maxX = (int)intersections[j].X;
                            }
                            if (intersections[j].Y < minY)
                            {
                                minY = (int)intersections[j].Y;
                            }
                            if (intersections[j].Y > maxY)
                            {
                                maxY = (int)intersections[j].Y;
                            }
                        }
                        //pokud se jedná o obdélník
                        if (intersections.Length == 4 &&
                            Math.Abs(intersections[0].X - intersections[2].X) == Math.Abs(intersections[1].X - intersections[3].X) &&
                            Math.Abs(intersections[0].Y - intersections[2].Y) == Math.Abs(intersections[1].Y - intersections[3].Y))
                        {
                            // For four points whose diagonals have equal horizontal and vertical
                            // extents, the bounding box is cleared; when that box covers every
                            // pixel, the whole image is cleared at once.
                            if (minX == 0 && maxX == editingImage.Width - 1 && minY == 0 && maxY == editingImage.Height - 1)
                            {
                                editingImage.ClearAllPixels();
                            }
                            else
                            {
                                editingImage.ClearRectangle(minX, minY, maxX, maxY);
                            }
                        }
                        else
                        {
                            // Otherwise the polygon is filled row by row: there is one entry per
                            // row from minY to maxY, and TraceLine fills each with the x values
                            // where edges cross that row.
                            int[][] bits = new int[maxY - minY + 1][];
                            for (int j = 0; j < intersections.Length - 1; j++)
                            {
                                this.TraceLine((int)intersections[j].X, (int)intersections[j].Y, (int)intersections[j + 1].X, (int)intersections[j + 1].Y, bits, minY);
                            }
                            // Closing edge, from the last point back to the first.
                            this.TraceLine((int)intersections[intersections.Length - 1].X, (int)intersections[intersections.Length - 1].Y, (int)intersections[0].X, (int)intersections[0].Y, bits, minY);
                            //úprava bitů obrázku
                            for (int j = 0; j < bits.Length; j++)
                            {
                                if (bits[j] != null)
                                {
                                    // Rows that no edge crossed stay null and are skipped; every
                                    // other row is cleared from its first recorded x to its
                                    // second.
                                    editingImage.ClearRowRun(bits[j][0], bits[j][1], j + minY);
                                }
                            }
                        }
                    }
                }
            }
            //uložení grafiky pokud je to potřeba
            if (editingImage != null)
            {
                //monochromatické grafiky se ukládají kódováním CCITT, pokud jím byly kódovány, jinak flate kódováním
                // A stencil mask has no colour space and one component.
                if (editingImage.BitsPerComponent * (editingImage.ColorSpace != null ? editingImage.ColorSpace.ColorComponentCount : 1) == 1)
                {
                    // A one-bit image keeps CCITT coding when its filter string names CCITT in
                    // full or in short form; otherwise Flate is used.
                    string filters = image.GetKeyValueAsString("/Filter", "");
                    if (filters.IndexOf("CCITT") != -1 || filters.IndexOf("CCF") != -1)
                    {
                        // The whole bitmap is re-encoded. Filter is replaced by a single CCITT
                        // name, BlackIs1 is set to true and Predictor is dropped, while other
                        // DecodeParms entries are kept.
                        CcittEncoder encoder = new CcittEncoder(editingImage.Width, editingImage.Height, editingImage.ImageStream);
                        image.InternalStream = encoder.Encode();
                        image[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
                        PdfCosDictionary decodeParms = image[PdfNames.DecodeParms] as PdfCosDictionary;
                        if (decodeParms == null)
                        {
                            decodeParms = new PdfCosDictionary();
                            image[PdfNames.DecodeParms] = decodeParms;
                        }
                        decodeParms[PdfNames.BlackIs1] = PdfCosBoolean.True;
                        decodeParms[PdfNames.Predictor] = null;
                    }
                    else
                    {
                        // Flate output with DecodeParms removed, since any old parameters
                        // described the previous encoding.
                        image.InternalStream = PluginHelper.DeflateData(editingImage.ImageStream);
                        image[PdfNames.Filter] = PdfNames.FlateDecode;
                        image[PdfNames.DecodeParms] = null;
                    }
                }
                else
                {
                    // Images with more than one bit per pixel are always stored Flate encoded,
                    // whatever their original filter was.
                    image.InternalStream = PluginHelper.DeflateData(editingImage.ImageStream);
                    image[PdfNames.Filter] = PdfNames.FlateDecode;
                    image[PdfNames.DecodeParms] = null;
                }
            }
        }

        /// <summary>
        /// Určuje body obrázku procházené úsečkou.
        /// </summary>
        /// <param name="x1">Souřadnice prvního bodu.</param>
        /// <param name="y1">Souřadnice prvního bodu.</param>
        /// <param name="x2">Souřadnice druhého bodu.</param>
        /// <param name="y2">Souřadnice druhého bodu.</param>
        /// <param name="output">Pole procházených bitů.</param>
        /// <param name="minY">Referenční minimální y souřadnice.</param>
        private void TraceLine(int x1, int y1, int x2, int y2, int[][] output, int minY)
        {
            // The endpoints are swapped so the edge runs downward in rows, from y1 to y2.
            if (y1 > y2)
            {
                int pom = y1;
                y1 = y2;
                y2 = pom;
                pom = x1;
                x1 = x2;
                x2 = pom;
            }
            // stepx is the x direction per row; dx is replaced by its absolute value further down.
            int dx, stepx = (dx = x2 - x1) > 0 ? 1 : -1;
            int dy;
            // A horizontal edge records only x1, at row y2.
            if ((dy = y2 - y1) <= 0) //vodorovná úsečka
            {
                // The first x recorded for a row fills slot 0, with -1 marking the second slot as
                // unset; any later x overwrites slot 1.
                if (output[y2 - minY] == null)
                {
                    output[y2 - minY] = new int[2];
                    output[y2 - minY][0] = x1;
                    output[y2 - minY][1] = -1;
                }
                else
                {
                    output[y2 - minY][1] = x1;
                }
                return;
            }
            int i;
            if ((dx = System.Math.Abs(dx)) == 0) //svislá úsečka
            {
                // Each sloped edge covers rows y1 through y2 - 1, leaving row y2 out; the index y1
                // - minY + dy - i walks those rows in order.
                for (i = dy; i > 0; i--)
                {
                    if (output[y1 - minY + dy - i] == null)
                    {
                        output[y1 - minY + dy - i] = new int[2];
                        output[y1 - minY + dy - i][0] = x1;
                        output[y1 - minY + dy - i][1] = -1;
                    }
                    else
                    {
                        output[y1 - minY + dy - i][1] = x1;
                    }
                }
                return;
            }
            int fraction;
            if (dy == dx)
            {
                // A 45-degree edge moves one pixel in x per row.
                for (i = dy; i > 0; i--)
                {
                    if (output[y1 - minY + dy - i] == null)
                    {
                        output[y1 - minY + dy - i] = new int[2];
                        output[y1 - minY + dy - i][0] = x1;
                        output[y1 - minY + dy - i][1] = -1;
                    }
                    else
                    {
                        output[y1 - minY + dy - i][1] = x1;
                    }
                    x1 += stepx;
                }
                return;
            }
            if (dy > dx)
            {
                // Steep edge: fraction gains dx per row, and x steps once it turns positive; the
                // start value for leftward edges offsets the rounding. Example: dx 1 and dy 3,
                // stepping right, record x, x + 1, x + 1.
                if (stepx >= 0)
                { fraction = 0; }
                else
                { fraction = -dy + 1; }
                for (i = dy; i > 0; i--)
                {
                    if (output[y1 - minY + dy - i] == null)
                    {
                        output[y1 - minY + dy - i] = new int[2];
                        output[y1 - minY + dy - i][0] = x1;
                        output[y1 - minY + dy - i][1] = -1;
                    }
                    else
                    {
                        output[y1 - minY + dy - i][1] = x1;
                    }
                    if ((fraction += dx) > 0)
                    {
                        x1 += stepx;
                        fraction -= dy;
                    }
                }
                return;
            }
            // Shallow edge: x moves dx / dy whole pixels per row, plus one more when the
            // accumulated remainder turns positive. Example: dx 7 and dy 3, stepping right, record
            // x, x + 3, x + 5.
            int min = dx / dy * stepx;
            int mod = dx % dy;
            if (stepx >= 0)
            { fraction = 0; }
            else
            { fraction = -dy + 1; }
            for (i = dy; i > 0; i--)
            {
                if (output[y1 - minY + dy - i] == null)
                {
                    output[y1 - minY + dy - i] = new int[2];
                    output[y1 - minY + dy - i][0] = x1;
                    output[y1 - minY + dy - i][1] = -1;
                }
                else
                {
                    output[y1 - minY + dy - i][1] = x1;
                }
                x1 += min;
                if ((fraction += mod) > 0)
                {
                    x1 += stepx;
                    fraction -= dy;
                }
            }
        }

        /// <summary>
        /// Provede redigování obsahu formulářového XObjectu.
        /// </summary>
        /// <param name="state">Aktuální grafický stav.</param>
        /// <param name="manager">Kontext zajišťující redigování</param>
        /// <param name="applyTo">Formulářový XObject.</param>
        private void RedactForm(PdfGraphicsState state, ProcessEditor manager, PdfCosStream applyTo)
        {
            PdfCosArray matrixArray = applyTo[PdfNames.Matrix] as PdfCosArray;
            if (matrixArray != null)
            {
                // A form's own /Matrix is multiplied into the CTM of a new state built from the
                // caller's, and the nested parse starts from that state.
                PdfMatrix matrix = new PdfMatrix(matrixArray.ToDoubleArray());
                state = new PdfGraphicsState(state);
                state.CTM.Multiply(matrix);
            }

            // A nested instance rebuilds the form's content, so forms inside forms are handled by
            // this same code again.
            XmlFileQueue redactSequenceHandler = new XmlFileQueue(state);
            ProcessEditor streamManager = new ProcessEditor(applyTo);

            // The parent's areas, type flags and test flags are copied in the same order, so they
            // stay aligned by index for the nested hit tests.
            streamManager.PrintBitmap.AddRange(manager.PrintBitmap);
            streamManager.ReduceContext.AddRange(manager.ReduceContext);
            streamManager.AllocateStream.AddRange(manager.AllocateStream);
            redactSequenceHandler.Context = streamManager;
            redactSequenceHandler.SortActivator = new PdfBlockStream();
            redactSequenceHandler.ParseContent(applyTo.DecodedStream, true, true);
            // The output is rewound after parsing so that DeflateData reads it from the start.
            redactSequenceHandler.SortActivator.Position = 0;
            // The rebuilt content is always Flate encoded, whatever the form's original filter
            // was, and the old DecodeParms, which described the previous data, is removed.
            applyTo[PdfNames.Filter] = PdfNames.FlateDecode;
            applyTo[PdfNames.DecodeParms] = null;
            applyTo.InternalStream = PluginHelper.DeflateData(redactSequenceHandler.SortActivator);
        }
    }
}
