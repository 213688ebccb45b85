/*
 * Describes one laid-out line as a list of formatted blocks, together with its paragraph and
 * layout switches, and measures the line from those blocks. GetLeftIndent uses the paragraph's
 * indents, bullet and alignment, plus the measured width, to find where the line starts.
 * UnifyConsecutiveBlocks merges neighbouring blocks that allow it.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using System;
using System.Linq;

namespace Mivoza.Pdf.NetStandard
{
	internal class Partition
	{
		PdfFormattedBlockCollection m_blocks;
		bool m_manual;
		bool m_newLine;
		bool m_newPart;
		PdfFormattedParagraph m_paragraph;
		double m_lineWidth;
		double m_lineLeftIndent;

		internal Partition()
		{
			m_blocks = new PdfFormattedBlockCollection();
		}

		internal PdfFormattedBlockCollection Blocks => m_blocks;

		/// <summary>
		/// The height is the largest BlockLineHeight of any block, not their sum, and 0 when the
		/// line has no blocks.
		/// </summary>
		internal double MaxLineHeight
		{
			get
			{
				double lineHeight = 0;
				for (int blockIndex = 0; blockIndex < m_blocks.Count; blockIndex++)
				{
					lineHeight = Math.Max(lineHeight, m_blocks[blockIndex].BlockLineHeight);
				}
				return lineHeight;
			}
		}

		internal double MaxLineAscent
		{
			get
			{
				double lineAscent = 0;
				for (int blockIndex = 0; blockIndex < m_blocks.Count; blockIndex++)
				{
					lineAscent = Math.Max(lineAscent, m_blocks[blockIndex].BlockAscent);
				}
				return lineAscent;
			}
		}

		/// <summary>
		/// The width is the sum of all block widths, which GetLeftIndent uses to centre or
		/// right-align the line.
		/// </summary>
		internal double Width
		{
			get
			{
				double lineWidth = 0;
				for (int blockIndex = 0; blockIndex < m_blocks.Count; blockIndex++)
				{
					lineWidth += m_blocks[blockIndex].BlockWidth;
				}

				return lineWidth;
			}
		}

		internal bool Manual { get => m_manual; set => m_manual = value; }
		internal bool NewLine { get => m_newLine; set => m_newLine = value; }
		internal bool NewPart { get => m_newPart; set => m_newPart = value; }
		internal PdfFormattedParagraph Paragraph { get => m_paragraph; set => m_paragraph = value; }
		internal double LineWidth { get => m_lineWidth; set => m_lineWidth = value; }
		internal double LineLeftIndent { get => m_lineLeftIndent; set => m_lineLeftIndent = value; }

		/// <summary>
		/// Needs line.Paragraph to be set. Example: lineWidth 500, left indent 20, right indent 10,
		/// bullet 15, NewLine false, FirstLineIndent -10 and Center alignment with a line width of
		/// 245. paragraphWidth is 455, the indent 35 grows to 45, paragraphWidth shrinks to 445,
		/// and centring adds (445-245)/2 = 100, so the method returns 145.
		/// </summary>
		internal static double GetLeftIndent(Partition line, double lineWidth)
		{
			double bulletWidth;
			// The bullet's width is counted only when a bullet exists and NewLine is false;
			// otherwise it adds nothing.
			if (line.Paragraph.Bullet == null || line.NewLine)
				bulletWidth = 0;
			else
				bulletWidth = line.Paragraph.Bullet.BlockWidth;

			double paragraphWidth = lineWidth - line.Paragraph.LeftIndentation - line.Paragraph.RightIndentation - bulletWidth;

			double lineLeftIndent = line.Paragraph.LeftIndentation + bulletWidth;

			// A positive or zero FirstLineIndent shifts lines with NewLine set, while a negative
			// one shifts lines without it to the right by its size.
			if (line.NewLine)
			{
				if (line.Paragraph.FirstLineIndent >= 0)
					lineLeftIndent += line.Paragraph.FirstLineIndent;
			}

			if (!line.NewLine)
			{
				if (line.Paragraph.FirstLineIndent < 0)
					lineLeftIndent -= line.Paragraph.FirstLineIndent;
			}

			// Only the extra first-line shift is taken off here, because the left indent and
			// bullet were already subtracted from paragraphWidth.
			paragraphWidth -= lineLeftIndent - line.Paragraph.LeftIndentation - bulletWidth;

			// Left alignment and any other value keep the indent as it is; Center adds half the
			// free space and Right adds all of it.
			if (line.Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Center)
				lineLeftIndent += ((paragraphWidth - line.Width) / 2);
			else if (line.Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Right)
				lineLeftIndent += paragraphWidth - line.Width;

			return lineLeftIndent;
		}

		//unify consecutive blocks that can be unified (any blocks, not only text)
		internal void UnifyConsecutiveBlocks()
		{
			// After a merge, i is not advanced, because RemoveAt moves the next block into slot i.
			// The grown block is then tested again, so a run such as A+B+C collapses into A. A
			// list with zero or one block is left unchanged.
			int blockIndex = 0;
			int i = 1;
			while (i < m_blocks.Count)
			{
				if (m_blocks[blockIndex].CanJoinWith(m_blocks[i]))
				{
					m_blocks[blockIndex].JoinWith(m_blocks[i]);
					m_blocks.RemoveAt(i);
				}
				else
				{
					blockIndex++;
					i = blockIndex + 1;
				}
			}
		}
	}
}
