/*
 * Turns a PDF content stream into positioned text fragments. HandleOperator runs once per
 * operator, keeps a graphics-state stack and the text matrices current, and decodes glyphs for
 * text-showing operators with a decoder cached in the shared DeviceEventArgs context. It then lays
 * those glyphs out with cached font metrics. Form XObjects are parsed by a child converter sharing
 * the same context, and its fragments are appended to this converter's list. A context must be set
 * before parsing, since every font, resource and cache lookup goes through it.
 */
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.NetStandard
{
	internal class StreamConverter : PdfContentParser
	{
		/// <summary>
		/// Fragments in content order, including those from nested forms.
		/// </summary>
		protected List<PdfTextFragment> firstUserData;
		private PdfContentStreamOperatorType lastOperator;

		public StreamConverter()
		{
			this.firstUserData = new List<PdfTextFragment>();
			this.lastOperator = PdfContentStreamOperatorType.Stroke;
		}

		internal StreamConverter(PdfGraphicsState initialState)
			: base(initialState)
		{
			this.firstUserData = new List<PdfTextFragment>();
			this.lastOperator = PdfContentStreamOperatorType.Stroke;
		}

		internal List<PdfTextFragment> DisconnectPartition
		{
			get { return this.firstUserData; }
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// Operators rejected by the base check are dropped before any state changes.
			if (!IsValidOperator(op, doubleOperands, objectOperands))
			{
				return;
			}

			DeviceEventArgs parseContext = this.context as DeviceEventArgs;

			// Handlers change the top state in place, so q and Q work by copying and popping it.
			PdfGraphicsState state = graphicsState.Peek();

			if (op == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// The copy becomes the new top; later changes go to it, and popping it brings back
				// the state as it was at q.
				PdfGraphicsState savedState = new PdfGraphicsState(state);
				graphicsState.Push(savedState);
			}
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				// The initial state is never popped, so an unbalanced Q is ignored and Peek always
				// finds a state.
				if (graphicsState.Count > 1)
				{
					PdfGraphicsState restoredState = graphicsState.Pop();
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
				HandleInlineImage(new PdfContentStreamContainer(parseContext.CurrentResources as PdfCosDictionaryContainer), null, false);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				parseContext = this.context as DeviceEventArgs;

				PdfCosDictionary resources = parseContext.CurrentResources;

				PdfCosName xobjectName = objectOperands[0] as PdfCosName;

				PdfCosStream xobject = FindXObjectInResources(resources, xobjectName);

				// A null lookup skips the operator. A form already in the set would recurse
				// without end if drawn again, directly or through other forms.
				if (xobject != null && !parseContext.FormsInProgress.Contains(xobject))
				{
					// Only form XObjects carry content; image and other XObjects are ignored here.
					if (xobject.GetKeyValueAsString("/Subtype", "") == "/Form")
					{
						PdfCosArray matrixArray = xobject[PdfNames.Matrix] as PdfCosArray;

						PdfMatrix formMatrix;

						if (matrixArray != null)
						{
							formMatrix = new PdfMatrix(matrixArray.ToDoubleArray());

							// The state is copied before /Matrix is applied, so the form's
							// transform does not alter the caller's state on the stack.
							state = new PdfGraphicsState(state);
							state.CTM.Multiply(formMatrix);
						}

						StreamConverter formParser = new StreamConverter(state);

						// The form becomes the current resources so names inside it are looked up
						// against it; both changes are undone after the parse.
						xobject[PdfNames.Parent] = resources;
						parseContext.CurrentResources = xobject;

						formParser.Context = parseContext;

						parseContext.FormsInProgress.Add(xobject);
						// The finally removes the form from the set even if parsing throws, so a
						// later use of the same form at this level is not skipped.
						try
						{
							formParser.ParseContent(xobject.DecodedStream, true, true);
						}
						finally
						{
							parseContext.FormsInProgress.Remove(xobject);
						}

						xobject[PdfNames.Parent] = null;
						parseContext.CurrentResources = resources;

						// The child's fragments follow those this converter already holds, keeping
						// content order.
						for (int i = 0; i < formParser.DisconnectPartition.Count; i++)
						{
							this.firstUserData.Add(formParser.DisconnectPartition[i]);
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
			{
				parseContext = this.context as DeviceEventArgs;

				// Tf operands: the font resource name is the first object operand, and the size is
				// the second number.
				state.FontSize = doubleOperands[1];

				PdfCosName fontName = objectOperands[0] as PdfCosName;

				state.FontDictionaryID = fontName != null ? fontName.Value : "";

				state.FontDictionary = FindFontInResources(parseContext.CurrentResources, fontName);

				if (state.FontDictionary != null)
				{
					// Decoders and metrics are built once per font dictionary and kept in the
					// shared context, so forms and later Tf operators reuse them.
					if (!parseContext.FontDecoders.ContainsKey(state.FontDictionary))
					{
						parseContext.FontDecoders[state.FontDictionary] = new PdfFontTextDecoder(state.FontDictionary, parseContext.FontEncodings);
					}

					if (!parseContext.FontMetricsCache.ContainsKey(state.FontDictionary))
					{
						// A null result is not cached, so it is retried on each Tf for that font,
						// and text in that font gets no glyph boxes or Text from FreeProject.
						PdfFontMetrics metrics = PdfFontMetrics.FromType1FontDescriptor(state.FontDictionary, parseContext.FontDecoders[state.FontDictionary].Encoding);

						if (metrics != null)
						{
							parseContext.FontMetricsCache[state.FontDictionary] = metrics;
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.ShowText)
			{
				PdfCosString text = objectOperands[0] as PdfCosString;

				TogglePciture(state, this.context as DeviceEventArgs, text, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText3)
			{
				// The ' operator moves to the next line, then shows the string like Tj.
				HandleMoveStartNextTextLine(state);

				PdfCosString text = objectOperands[0] as PdfCosString;

				TogglePciture(state, this.context as DeviceEventArgs, text, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText4)
			{
				// The " operator's first two numbers set word and character spacing before the
				// line move and the show.
				state.WordSpacing = doubleOperands[1];
				state.CharacterSpacing = doubleOperands[2];
				HandleMoveStartNextTextLine(state);

				PdfCosString text = objectOperands[0] as PdfCosString;

				TogglePciture(state, this.context as DeviceEventArgs, text, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText2)
			{
				PdfCosArray textArray = objectOperands[0] as PdfCosArray;

				parseContext = this.context as DeviceEventArgs;

				if (state.FontDictionary != null)
				{
					if (parseContext.FontDecoders.ContainsKey(state.FontDictionary))
					{
						List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();

						PdfFontTextDecoder decoder = parseContext.FontDecoders[state.FontDictionary];

						// offset is the running sum of TJ numbers in thousandths of text space,
						// stored in each glyph's first corner X. FreeProject subtracts it, so
						// positive numbers move later glyphs left. adjustment keeps only the
						// numbers after the last string.
						double offset = 0;

						double adjustment = 0;

						for (int i = 0; i < textArray.Length; i++)
						{
							PdfCosString textItem = textArray[i] as PdfCosString;
							if (textItem != null)
							{
								List<PdfTextGlyph> decodedGlyphs = decoder.DecodeGlyphs(textItem.BinaryValue);

								for (int j = 0; j < decodedGlyphs.Count; j++)
								{
									decodedGlyphs[j].GlyphCorners[0].X = offset;
								}

								adjustment = 0;
								glyphs.AddRange(decodedGlyphs);

								continue;
							}

							PdfCosNumber number = textArray[i] as PdfCosNumber;
							if (number != null)
							{
								offset += number.Value;
								adjustment += number.Value;
							}
						}

						// CTM times Tm gives the scale used to report the font size as it appears
						// on the page.
						PdfMatrix textMatrix = new PdfMatrix(state.CTM);
						textMatrix.Multiply(state.Tm);

						PdfPoint scale = textMatrix.GetExtraScale();

						PdfTextFragment fragment = new PdfTextFragment();

						fragment.FontSize = state.FontSize;

						fragment.TransformedFontSize = state.FontSize * scale.Y;

						fragment.PostScriptFontName = state.GetFontNameWithoutSubset();
						fragment.FontDictionary = state.FontDictionary;
						fragment.Glyphs = new PdfTextGlyphCollection(glyphs);

						this.firstUserData.Add(fragment);

						// Subclasses see the fragment here, before FreeProject has set its Text
						// and glyph boxes.
						JoinNetwork(fragment, state);

						if (parseContext.FontMetricsCache.ContainsKey(state.FontDictionary))
						{
							PdfFontMetrics metrics = parseContext.FontMetricsCache[state.FontDictionary];

							FreeProject(fragment, state, metrics, parseContext.ExtractionOptions);
						}

						// Numbers after the last string have no glyph to move, so they shift the
						// line matrix directly. For [(A) -200 (B) 50] at size 10, the trailing 50
						// moves Tlm by -0.5 times HorizontalScaling.
						if (adjustment != 0)
						{
							state.Tlm.Translate(-(adjustment * state.FontSize / 1000d) * state.HorizontalScaling, 0);
						}
					}
				}
			}

			this.lastOperator = op;
		}

		/// <summary>
		/// Shows one string for Tj, ' and ". It records a fragment sized by the current matrices,
		/// lets JoinNetwork see it, and lays it out when metrics are cached. Text in a font with no
		/// cached decoder is dropped.
		/// </summary>
		protected internal virtual void TogglePciture(PdfGraphicsState state, DeviceEventArgs parseContext, PdfCosString text, PdfContentStreamOperatorType op)
		{
			byte[] textBytes = text.BinaryValue;

			if (state.FontDictionary != null)
			{
				if (parseContext.FontDecoders.ContainsKey(state.FontDictionary))
				{
					List<PdfTextGlyph> glyphs = parseContext.FontDecoders[state.FontDictionary].DecodeGlyphs(textBytes);

					PdfMatrix textMatrix = new PdfMatrix(state.CTM);
					textMatrix.Multiply(state.Tm);

					PdfPoint scale = textMatrix.GetExtraScale();

					PdfTextFragment fragment = new PdfTextFragment();
					fragment.FontSize = state.FontSize;
					fragment.TransformedFontSize = state.FontSize * scale.Y;
					fragment.PostScriptFontName = state.GetFontNameWithoutSubset();
					fragment.FontDictionary = state.FontDictionary;
					fragment.Glyphs = new PdfTextGlyphCollection(glyphs);

					this.firstUserData.Add(fragment);

					JoinNetwork(fragment, state);

					if (parseContext.FontMetricsCache.ContainsKey(state.FontDictionary))
					{
						PdfFontMetrics metrics = parseContext.FontMetricsCache[state.FontDictionary];

						FreeProject(fragment, state, metrics, parseContext.ExtractionOptions);
					}
				}
			}
		}

		/// <summary>
		/// Empty hook for subclasses, called once per fragment right after it is added.
		/// </summary>
		protected virtual void JoinNetwork(PdfTextFragment fragment, PdfGraphicsState state)
		{
		}

		/// <summary>
		/// Lays out a fragment's glyphs and builds its Text, using thousandths of text space. Each
		/// glyph starts at the running position minus its TJ offset, and the position then grows by
		/// glyph width plus character spacing. Boxes are built in text space, mapped through CTM,
		/// Tlm and text rise, and Tlm then advances past the last glyph.
		/// </summary>
		protected void FreeProject(PdfTextFragment fragment, PdfGraphicsState state, PdfFontMetrics metrics, PdfTextExtractionOptions options)
		{
			PdfTextGlyphCollection glyphs = fragment.Glyphs;

			double position = 0;

			double width = 0;

			// An ascent of 1 or below is treated as missing, and 750 is used.
			double ascent = metrics.Ascent > 1 ? metrics.Ascent : 750;

			double scale = state.FontSize / 1000d;

			// One pair per glyph: the start at 2k and the width at 2k+1.
			double[] spacing = new double[(glyphs.Count * 2)];

			PdfMatrix matrix = new PdfMatrix(state.CTM);
			matrix.Multiply(state.Tlm);
			matrix.Translate(0, state.TextRise);

			PdfPoint[] corners = null;

			for (int k = 0; k < glyphs.Count; k++)
			{
				corners = glyphs[k].GlyphCorners;

				width = metrics.GetCharacterWidth(glyphs[k].CharCode);

				// Word spacing applies only to code 32 decoded as a space; Tw 2 at size 10 adds
				// 200.
				if (glyphs[k].CharCode == 32)
				{
					if (glyphs[k].Text == " ")
					{
						width += state.WordSpacing * 1000d / state.FontSize;
					}
				}

				spacing[2 * k] = position - corners[0].x;

				spacing[2 * k + 1] = width;

				// Corners run from bottom left through bottom right and top right to top left,
				// with the baseline at y 0 and the top at the ascent.
				corners[0].x = (position - corners[0].x) * scale * state.HorizontalScaling;
				corners[0].y = 0;

				corners[1].x = corners[0].x + width * scale * state.HorizontalScaling;
				corners[1].y = 0;

				corners[2].x = corners[1].x;
				corners[2].y = ascent * scale;

				corners[3].x = corners[0].x;
				corners[3].y = ascent * scale;

				// Character spacing is converted into the same unit and follows every glyph.
				position = position + width + state.CharacterSpacing * 1000d / state.FontSize;

				matrix.TransformPoints(corners);
			}

			double advance = 0;

			if (glyphs.Count > 0)
			{
				// The advance is the last glyph's start plus its width, without trailing character
				// spacing. It is taken before filtering, so Tlm moves past the whole string even
				// when glyphs are dropped.
				advance = spacing[spacing.Length - 2] + spacing[spacing.Length - 1];
			}

			state.Tlm.Translate(advance * scale * state.HorizontalScaling, 0);

			if (options != null)
			{
				if (options.ExtractionBounds != null)
				{
					spacing = FilterGlyphsByArea(glyphs, options.ExtractionBounds, options.IncludePartialMatches, spacing);
				}
			}

			StringBuilder text = new StringBuilder();

			List<int> spacePositions = new List<int>();

			for (int s = 0; s < spacing.Length; s += 2)
			{
				// A space is inferred where the gap after the previous glyph's end exceeds 170,
				// unless either glyph is a space. For A of width 500 then -200 in TJ with no
				// character spacing, B starts at 700, the gap is 200, and a space goes before B.
				if (s != 0 && (spacing[s] - (spacing[s - 2] + spacing[s - 1])) > 170 && glyphs[s / 2].Text != " ")
				{
					if (glyphs[(s - 2) / 2].Text != " ")
					{
						text.Append(" ");
						spacePositions.Add(s / 2);
					}
				}

				text.Append(glyphs[s / 2].Text);
			}

			for (int u = 0; u < spacePositions.Count; u++)
			{
				// Each earlier insertion shifts later indices by one, hence + u: spaces at 2 and 5
				// are inserted at 2 and 6.
				InsertSpaceGlyph(glyphs, spacePositions[u] + u);
			}

			fragment.Text = text.ToString();
		}

		/// <summary>
		/// Builds a space glyph whose box fills the gap between the previous glyph's right edge and
		/// the next glyph's left edge, in page coordinates. At index 0 the box runs from x 0 to the
		/// first glyph.
		/// </summary>
		private void InsertSpaceGlyph(PdfTextGlyphCollection glyphs, int index)
		{
			PdfTextGlyph space = new PdfTextGlyph();

			space.Text = " ";
			space.CharCode = 0;
			space.BytesCount = 1;
			space.GlyphCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };

			if (index == 0)
			{
				space.GlyphCorners[0].X = 0;
				space.GlyphCorners[0].Y = glyphs[0].GlyphCorners[0].Y;

				space.GlyphCorners[1].X = glyphs[0].GlyphCorners[0].X;
				space.GlyphCorners[1].Y = glyphs[0].GlyphCorners[0].Y;

				space.GlyphCorners[2].X = glyphs[0].GlyphCorners[3].X;
				space.GlyphCorners[2].Y = glyphs[0].GlyphCorners[3].Y;

				space.GlyphCorners[3].X = 0;
				space.GlyphCorners[3].Y = glyphs[0].GlyphCorners[3].Y;
			}
			else
			{
				space.GlyphCorners[0].X = glyphs[index - 1].GlyphCorners[1].X;
				space.GlyphCorners[0].Y = glyphs[index - 1].GlyphCorners[1].Y;

				space.GlyphCorners[1].X = glyphs[index].GlyphCorners[0].X;
				space.GlyphCorners[1].Y = glyphs[index].GlyphCorners[0].Y;

				space.GlyphCorners[2].X = glyphs[index].GlyphCorners[3].X;
				space.GlyphCorners[2].Y = glyphs[index].GlyphCorners[3].Y;

				space.GlyphCorners[3].X = glyphs[index - 1].GlyphCorners[2].X;
				space.GlyphCorners[3].Y = glyphs[index - 1].GlyphCorners[2].Y;
			}

			glyphs.InsertGlyph(index, space);
		}

		/// <summary>
		/// Keeps glyphs fully inside the area, or with any corner inside when includePartialMatches
		/// is set, and returns their spacing pairs with starts shifted so the first is 0. Walking
		/// backwards lets RemoveGlyphAt run without moving unvisited glyphs, and inserting each
		/// kept pair at the front keeps the original order.
		/// </summary>
		private double[] FilterGlyphsByArea(PdfTextGlyphCollection glyphs, PdfStandardRectangle area, bool includePartialMatches, double[] spacing)
		{
			int cornersInside = 0;

			List<double> kept = new List<double>(spacing.Length);

			for (int c = glyphs.Count - 1; c >= 0; c--)
			{
				cornersInside = 0;
				for (int d = 0; d < glyphs[c].GlyphCorners.Length; d++)
				{
					if (area.IsPointInRectangle(glyphs[c].GlyphCorners[d]))
					{
						cornersInside++;

						// In partial mode one corner inside is enough, so counting stops.
						if (includePartialMatches)
						{
							break;
						}
					}
				}

				if (cornersInside == 4 || ((cornersInside > 0) & includePartialMatches))
				{
					kept.Insert(0, spacing[2 * c]);
					kept.Insert(1, spacing[2 * c + 1]);
				}
				else
				{
					glyphs.RemoveGlyphAt(c);
				}
			}

			spacing = kept.ToArray();

			if (spacing.Length != 0)
			{
				double start = spacing[0];

				for (int c = 0; c < spacing.Length; c += 2)
				{
					spacing[c] = spacing[c] - start;
				}
			}

			return spacing;
		}
	}
}
