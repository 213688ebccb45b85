using System;
using System.Collections.Generic;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Rich text made of paragraphs, laid out in lines when it is drawn.
	/// </summary>
	public class PdfFormattedContent
	{
		private PdfFormattedParagraphCollection paragraphs;
		private DeviceCollection lines;
		private double layoutWidth;

		/// <summary>
		/// Creates an empty formatted content.
		/// </summary>
		public PdfFormattedContent()
		{
			this.paragraphs = new PdfFormattedParagraphCollection();
		}

		/// <summary>
		/// Creates a formatted content with copies of the paragraphs of the given content.
		/// </summary>
		/// <param name="source">Content to copy.</param>
		public PdfFormattedContent(PdfFormattedContent source)
			: this()
		{
			if (source == null)
				throw new ArgumentNullException("source");

			for (int i = 0; i < source.paragraphs.Count; i++)
				this.paragraphs.Add(new PdfFormattedParagraph(source.paragraphs[i]));
			this.StructureElement = source.StructureElement;
		}

		/// <summary>
		/// Gets the paragraphs of the content.
		/// </summary>
		public PdfFormattedParagraphCollection Paragraphs
		{
			get { return this.paragraphs; }
		}

		/// <summary>
		/// Gets or sets the structure element the content belongs to.
		/// </summary>
		public PdfStructureElement StructureElement { get; set; }

		/// <summary>
		/// Width of the last layout.
		/// </summary>
		internal double LayoutWidth
		{
			get { return this.layoutWidth; }
		}

		/// <summary>
		/// Breaks the paragraphs into lines that fit the width. A width of 0 keeps the width of the
		/// last layout, or, with none, leaves the width unrestricted: lines break only at manual
		/// breaks and the width is that of the widest line.
		/// </summary>
		internal DeviceCollection BreakIntoLines(double width)
		{
			if (width <= 0)
			{
				width = this.layoutWidth;
				if (width <= 0)
				{
					DeviceCollection unrestricted = this.BreakIntoLines(double.MaxValue);
					for (int i = 0; i < unrestricted.Count; i++)
						width = Math.Max(width, unrestricted[i].Width - this.Available(unrestricted[i], 0));
				}
			}
			this.layoutWidth = width;
			this.lines = new DeviceCollection();

			for (int p = 0; p < this.paragraphs.Count; p++)
			{
				PdfFormattedParagraph paragraph = this.paragraphs[p];
				Partition line = this.StartLine(paragraph, true);
				List<TextFileLoader> words = paragraph.WordBlocks;

				for (int w = 0; w < words.Count; w++)
				{
					List<PdfFormattedTextBlock> blocks = words[w].ShowAddin;
					double wordWidth = 0;
					for (int b = 0; b < blocks.Count; b++)
					{
						string text = b == blocks.Count - 1 ? blocks[b].Text.TrimEnd(' ', '\n') : blocks[b].Text;
						wordWidth += blocks[b].Font == null ? 0 : blocks[b].Font.GetTextWidth(text);
					}

					bool hasText = line.Blocks.Count > (line.NewLine && paragraph.Bullet != null ? 1 : 0);
					if (hasText && line.Width + wordWidth > this.Available(line, width) + 0.001)
					{
						this.EndLine(line, width);
						line = this.StartLine(paragraph, false);
					}

					for (int b = 0; b < blocks.Count; b++)
						line.Blocks.Add(blocks[b]);

					PdfFormattedTextBlock last = blocks[blocks.Count - 1];
					if (last.Text.EndsWith("\n"))
					{
						// A manual line break ends the line; the break itself is not drawn.
						last.Text = last.Text.TrimEnd('\n');
						line.Manual = true;
						this.EndLine(line, width);
						line = this.StartLine(paragraph, false);
					}
				}

				line.NewPart = true;
				this.EndLine(line, width);
			}

			return this.lines;
		}

		/// <summary>
		/// Number of lines of the last layout that fit the height.
		/// </summary>
		internal int CountFittingLines(double height)
		{
			double consumedHeight;
			return this.Layout(height, out consumedHeight);
		}

		/// <summary>
		/// Number of lines of the last layout that fit the height, and the height they take.
		/// </summary>
		internal int Layout(double height, out double consumedHeight)
		{
			int count = 0;
			consumedHeight = 0;
			for (int i = 0; i < this.lines.Count; i++)
			{
				Partition line = this.lines[i];
				double step = line.MaxLineHeight;
				if (i > 0 && !this.lines[i - 1].NewPart)
				{
					if (line.Paragraph.LineSpacingMode == PdfFormattedParagraphLineSpacing.Exact)
						step = line.Paragraph.LineSpacing;
					else if (line.Paragraph.LineSpacingMode == PdfFormattedParagraphLineSpacing.Multiple)
						step = line.MaxLineHeight * line.Paragraph.LineSpacing;
				}
				if (line.NewLine)
					step += line.Paragraph.SpacingBefore;
				if (i > 0 && this.lines[i - 1].NewPart)
					step += this.lines[i - 1].Paragraph.SpacingAfter;

				if (consumedHeight + step > height + 0.001)
					break;
				consumedHeight += step;
				count++;
			}
			return count;
		}

		/// <summary>
		/// Height of all the lines of the last layout.
		/// </summary>
		internal double Height
		{
			get
			{
				double height;
				this.Layout(double.MaxValue, out height);
				return height;
			}
		}

		/// <summary>
		/// Whether the layout is kept when the content is handed on (content made by SplitByBox).
		/// </summary>
		internal bool DoNotReset { get; set; }

		/// <summary>
		/// Drops the last layout.
		/// </summary>
		internal void ClearWordWrapState()
		{
			this.lines = null;
			this.layoutWidth = 0;
		}

		/// <summary>
		/// Gets the text of the paragraphs, separated by spaces.
		/// </summary>
		/// <returns>String representation of the content.</returns>
		public override string ToString()
		{
			string[] texts = new string[this.paragraphs.Count];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = this.paragraphs[i].ToString();
			return string.Join(" ", texts);
		}

		/// <summary>
		/// Moves the lines that fit the box into a new content and keeps the rest in this one. A
		/// paragraph cut by the box goes on in this content without its bullet, first line indent
		/// and space before. Returns null when no line fits.
		/// </summary>
		internal PdfFormattedContent SplitByBox(double width, double height, bool wrap)
		{
			if (wrap || this.lines == null)
				this.BreakIntoLines(width);
			int count = this.CountFittingLines(height);
			if (count == 0)
				return null;

			PdfFormattedContent part = new PdfFormattedContent();
			part.StructureElement = this.StructureElement;
			part.layoutWidth = this.layoutWidth;
			PdfFormattedParagraphCollection rest = new PdfFormattedParagraphCollection();
			PdfFormattedParagraph current = null;
			for (int i = 0; i < this.lines.Count; i++)
			{
				Partition line = this.lines[i];
				if (line.NewLine || i == count)
				{
					current = new PdfFormattedParagraph(line.Paragraph);
					current.Blocks.Clear();
					if (!line.NewLine)
					{
						current.Bullet = null;
						current.FirstLineIndent = 0;
						current.SpacingBefore = 0;
					}
					if (i < count)
						part.Paragraphs.Add(current);
					else
						rest.Add(current);
				}
				for (int b = 0; b < line.Blocks.Count; b++)
				{
					if (!line.Blocks[b].IsBullet)
						current.Blocks.Add(line.Blocks[b]);
				}
				// The break the layout took off the end of the line is put back, so the text
				// breaks the same way when it is laid out again.
				PdfFormattedTextBlock last = current.Blocks.Count > 0 ? current.Blocks[current.Blocks.Count - 1] as PdfFormattedTextBlock : null;
				if (last != null && !line.NewPart && i != count - 1)
					last.Text = last.Text + (line.Manual ? "\n" : " ");
			}

			this.paragraphs.Clear();
			for (int i = 0; i < rest.Count; i++)
				this.paragraphs.Add(rest[i]);
			this.lines = null;
			this.DoNotReset = true;
			part.DoNotReset = true;
			return part;
		}

		private Partition StartLine(PdfFormattedParagraph paragraph, bool first)
		{
			Partition line = new Partition();
			line.Paragraph = paragraph;
			line.NewLine = first;
			if (first && paragraph.Bullet != null)
				line.Blocks.Add(paragraph.Bullet);
			return line;
		}

		/// <summary>
		/// Width left for the blocks of a line after indents and bullet.
		/// </summary>
		private double Available(Partition line, double width)
		{
			PdfFormattedParagraph paragraph = line.Paragraph;
			double available = width - paragraph.LeftIndentation - paragraph.RightIndentation;
			if (line.NewLine)
			{
				if (paragraph.FirstLineIndent > 0)
					available -= paragraph.FirstLineIndent;
			}
			else
			{
				if (paragraph.Bullet != null)
					available -= paragraph.Bullet.BlockWidth;
				if (paragraph.FirstLineIndent < 0)
					available += paragraph.FirstLineIndent;
			}
			return available;
		}

		/// <summary>
		/// Drops the trailing spaces of the line, joins blocks of the same style, places the line
		/// and spreads the free width over the spaces of a justified line.
		/// </summary>
		private void EndLine(Partition line, double width)
		{
			if (line.Blocks.Count > 0)
			{
				PdfFormattedTextBlock last = line.Blocks[line.Blocks.Count - 1] as PdfFormattedTextBlock;
				if (last != null && !last.IsBullet)
					last.Text = last.Text.TrimEnd(' ');
			}

			line.UnifyConsecutiveBlocks();
			line.LineWidth = this.Available(line, width);
			line.LineLeftIndent = Partition.GetLeftIndent(line, width);

			int spaces = 0;
			for (int i = 0; i < line.Blocks.Count; i++)
			{
				PdfFormattedTextBlock block = line.Blocks[i] as PdfFormattedTextBlock;
				if (block != null)
					spaces += block.Text.Split(' ').Length - 1;
			}
			double extra = line.LineWidth - line.Width;
			for (int i = 0; i < line.Blocks.Count; i++)
			{
				PdfFormattedBlock block = line.Blocks[i];
				PdfFormattedTextBlock textBlock = block as PdfFormattedTextBlock;
				double blockSpaces = textBlock != null ? textBlock.Text.Split(' ').Length - 1 : 0;
				block.JustifiedWidth = block.BlockWidth + (spaces > 0 ? extra * blockSpaces / spaces : 0);
			}

			this.lines.Add(line);
		}
	}
}
