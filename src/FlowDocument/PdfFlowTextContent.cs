/*
 * Wraps a PdfFormattedContent so that it can flow down pages as a block with outer and inner
 * margins and an optional background. LayoutContent fits the text into a given box and fills three
 * rectangles: r[2] is the whole block including outer margins, r[1] is the background area inside
 * the outer margins, and r[0] is the text area inside the inner margins. It returns 1 when all the
 * text fits, 0 when only part fits and -1 when none does. DrawContent reads that stored result, so
 * it must follow a LayoutContent call. A layout counter makes only the first call since a reset
 * apply the top margins.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents flow text content.
    /// </summary>
    public class PdfFlowTextContent : Mivoza.Pdf.FlowDocument.PdfFlowContent
    {
		#region Protected fields

		protected PdfFormattedContent formattedContent;

		#endregion Protected fields

		#region Private fields

		/// <summary>
		/// Holds the result of the last LayoutContent call, which DrawContent reads.
		/// </summary>
		private int _layoutResult;
		/// <summary>
		/// Counts the LayoutContent calls since the last reset; a value of 1 means the block starts
		/// in this area and gets its top margins, and later calls are placed at y without them.
		/// </summary>
		private int _layoutCount;

		#endregion Private fields

		#region Constructors and destructor

		/// <summary>
		/// Constructs and initializes <c>PdfFlowTextContent</c> object with specified <c>PdfFormattedContent</c> object to display.
		/// </summary>
		/// <param name="formattedContent"></param>
		public PdfFlowTextContent(PdfFormattedContent formattedContent)
			: base()
        {
			if (formattedContent == null)
			{
				throw new ArgumentNullException("formattedContent");
			}

            this.formattedContent = formattedContent;
			if (!formattedContent.DoNotReset)
			{
				formattedContent.ClearWordWrapState();
			}
			_layoutCount = 0;
        }

		#endregion Constructors and destructor

		#region Properties

		internal PdfFormattedContent FormattedContent
		{
			get { return formattedContent; }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns the height of the content for the specified width.
		/// </summary>
		/// <param name="width"></param>
		/// <returns></returns>
		public override double GetContentHeight(double width)
		{
			// The height is cached per width. It is measured by laying out into a height of
			// 999999999 so that everything fits, and r[2].Height then gives the full height
			// including margins. The counter is reset afterward so the measurement does not count
			// as a first layout.
			if (widthForContentHeight != width)
			{
				widthForContentHeight = width;
				double newHeight = 0;
				PdfVisualRectangle[] r = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
				this.ResetLayout();
				this.LayoutContent(0, 0, width, 999999999, r, ref newHeight);
				_layoutCount = 0;
				contentHeight = r[2].Height;
			}
			return contentHeight;
		}

		internal override PdfFlowContent[] SplitContent(Double width, Double height)
		{
			PdfFlowContent[] result = new PdfFlowContent[2];

			double newHeight = 0;
			PdfVisualRectangle[] r = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
			this.ResetLayout();
			int doLayoutResult = this.LayoutContent(0, 0, width, height, r, ref newHeight);
			_layoutCount = 0;
			if (doLayoutResult == 1)
			{
				result[0] = this;
				result[1] = null;
			}
			else if (doLayoutResult == 0)
			{
				// SplitByBox is called on a copy, and that copy is then used as the second part
				// below.
				PdfFormattedContent formattedContent2 = new PdfFormattedContent(this.formattedContent);
				PdfFormattedContent part1 = formattedContent2.SplitByBox(r[0].Width, r[0].Height, true);

				if (part1 != null)
				{
					// make last paragraph of part1 spacingAfter = 0 if needed
					if (part1.Paragraphs[part1.Paragraphs.Count - 1].SpacingAfter != 0)
					{
						part1.Paragraphs[part1.Paragraphs.Count - 1].SpacingAfter = 0;
					}

					result[0] = new PdfFlowTextContent(part1);
					result[0].StructureElement = StructureElement;
					// Like a split table, the parts drop the margins at the join.
					result[0].OuterMargins = new PdfFlowContentMargins(OuterMargins) { Bottom = 0.0 };
					result[0].InnerMargins = new PdfFlowContentMargins(InnerMargins) { Bottom = 0.0 };
					result[0].Background = Background;
					result[1] = new PdfFlowTextContent(formattedContent2);
					result[1].StructureElement = StructureElement;
					result[1].OuterMargins = new PdfFlowContentMargins(OuterMargins) { Top = 0.0 };
					result[1].InnerMargins = new PdfFlowContentMargins(InnerMargins) { Top = 0.0 };
					result[1].Background = Background;
				}
				else
				{
					result[0] = null;
					result[1] = this;
				}
			}
			else
			{
				// A result of -1 means nothing fits, for example because the top margins use up
				// the height.
				result[0] = null;
				result[1] = this;
			}
			return result;
		}

		internal override void ResetLayout()
		{
			_layoutCount = 0;
		}

		internal override int LayoutContent(double x, double y, double width, double height, PdfVisualRectangle[] r, ref double newHeight)
		{
			_layoutCount++;

			newHeight = 0;

			r[2].Left = x;
			r[2].Top = y;
			r[2].Width = width;
			r[2].Height = height;

			r[1].Left = x + OuterMargins.Left;
			r[1].Top = y + OuterMargins.Top;
			r[1].Width = width;
			r[1].Height = height;

			r[0].Left = x + OuterMargins.Left + InnerMargins.Left;
			r[0].Top = y + OuterMargins.Top + InnerMargins.Top;
			r[0].Width = width;
			r[0].Height = height;

			double w1 = width - OuterMargins.Left - OuterMargins.Right;
			r[1].Width = w1;

			double h1 = height;
			// The text is wrapped to the width left after both outer and both inner side margins.
			formattedContent.BreakIntoLines(w1 - InnerMargins.Left - InnerMargins.Right);
			r[0].Width = w1 - InnerMargins.Left - InnerMargins.Right;

			double h2 = h1;

			double topInnerMargin = 0;
			double topOuterMargin = 0;

			// If the top margins leave no positive height, the method returns -1 and clears the
			// counter, so the next attempt counts as a first layout again.
			if (_layoutCount == 1)
			{
				h1 = height - OuterMargins.Top;

				if (h1 <= 0)
				{
					_layoutCount = 0;
					return -1;
				}

				topOuterMargin = OuterMargins.Top;

				r[1].Height = h1;

				h2 = h1 - InnerMargins.Top;

				if (h2 <= 0)
				{
					_layoutCount = 0;
					return -1;
				}

				r[0].Height = h2;

				topInnerMargin = InnerMargins.Top;

				newHeight = OuterMargins.Top;
			}

			double contentHeight = formattedContent.Height;

			// A tolerance of 0.001 absorbs rounding. Example: outer margins 5/5, inner margins
			// 2/2, height 100 and text height 40 give h1 95, h2 93, r[1] 40+2+2 = 44, r[2] 44+5+5
			// = 54 and newHeight 5+5+44 = 54.
			if ((contentHeight <= h2) || (Math.Abs(contentHeight - h2) < 0.001))
			{
				_layoutResult = 1;
				r[0].Height = contentHeight;

				r[1].Height = contentHeight + topInnerMargin + InnerMargins.Bottom;
				if (r[1].Height > h1)
				{
					r[1].Height = h1;
				}

				r[2].Height = r[1].Height + topOuterMargin + OuterMargins.Bottom;
				if (r[2].Height > height)
				{
					r[2].Height = height;
				}

				newHeight += OuterMargins.Bottom;
			}
			else
			{
				double consumedHeight = 0;
				// Layout reports the height used by the lines that fit; a return of zero means no
				// line fits and the result becomes -1.
				if (formattedContent.Layout(h2, out consumedHeight) > 0)
				{
					r[0].Height = consumedHeight;
					r[1].Height = h2 + topInnerMargin;
					_layoutResult = 0;
				}
				else
				{
					_layoutResult = -1;
					_layoutCount = 0;
				}
			}

			// Continuations start right at y with no top margins.
			if (_layoutCount > 1)
			{
				r[0].Top = y;
				r[1].Top = y;
				r[2].Top = y;
			}

			newHeight += r[1].Height;

			return _layoutResult;
		}

		internal override void DrawContent(PdfGraphics graphics, double x, double y, double width, double height, PdfVisualRectangle[] r)
        {
			this.OnBeforeContentDraw((graphics as PdfPageGraphics).Page, r);

			PdfFormattedContent outFormattedContent = null;
			// On 0, SplitByBox takes the part laid out into r[0] from the content itself. On -1
			// nothing is drawn, but both hooks still run.
			if (_layoutResult == 1)
			{
				outFormattedContent = formattedContent;
			}
			else if (_layoutResult == 0)
			{
				outFormattedContent = formattedContent.SplitByBox(r[0].Width, r[0].Height, true);
			}

			if (outFormattedContent != null)
			{
				if (Background != null)
				{
					// The background is drawn as artifact marked content so it stays out of the
					// logical structure.
					graphics.BeginArtifactMarkedContent();
					graphics.DrawRectangle(Background, r[1].Left, r[1].Top, r[1].Width, r[1].Height);
					graphics.EndMarkedContent();
				}

				graphics.DrawFormattedContent(outFormattedContent, r[0].Left, r[0].Top);
			}

			this.OnAfterContentDraw((graphics as PdfPageGraphics).Page, r);
		}

		internal override void AddStructureElements(PdfStructureElement parent)
		{
			// The Div element is created on the first call and reused after that; it is appended
			// to the given parent on every call.
			if (StructureElement == null)
			{
				this.StructureElement = new PdfStructureElement("Div");
			}
			parent.AppendChild(StructureElement);

			for (int i = 0; i < formattedContent.Paragraphs.Count; i++)
			{
				// A paragraph without its own element gets a P element, and its blocks become Span
				// elements, or Link elements when the block has an action. A paragraph that
				// already has an element is appended as it is, and its blocks are left untouched.
				if (formattedContent.Paragraphs[i].StructureElement == null)
				{
					PdfStructureElement e1 = new PdfStructureElement("P");
                    e1.GenerateMarkedContentSequence = false;
					formattedContent.Paragraphs[i].StructureElement = e1;
					PdfFormattedBlockCollection blocks = formattedContent.Paragraphs[i].Blocks;
					for (int j = 0; j < blocks.Count; j++)
					{
						if (blocks[j].StructureElement == null)
						{
							if (blocks[j].Action == null)
							{
								blocks[j].StructureElement = new PdfStructureElement("Span");
							}
							else
							{
								blocks[j].StructureElement = new PdfStructureElement("Link");
							}
						}
						e1.AppendChild(blocks[j].StructureElement);
					}
					StructureElement.AppendChild(e1);
				}
				else
				{
					StructureElement.AppendChild(formattedContent.Paragraphs[i].StructureElement);
				}
			}
		}

		/// <summary>
		/// Returns <c>String</c> object that represents this <c>PdfFlowTextContent</c> object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return formattedContent.ToString();
		}

		#endregion Methods
    }
}
