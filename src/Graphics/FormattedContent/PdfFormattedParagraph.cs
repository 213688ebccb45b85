using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Represents formatted paragraph of plain text. Content of the paragraph is represented as a set of consequitve blocks of formatted text.
	/// </summary>
	public class PdfFormattedParagraph
	{
		/// <summary>
		/// Creates empty instance of paragraph.
		/// </summary>
		public PdfFormattedParagraph()
		{
			// Defaults are left alignment and single spacing; every numeric spacing and indent
			// starts at 0 and bullet, background and structure element start null.
			this.m_content = new PdfFormattedBlockCollection();
			this.m_horizontalAlign = PdfStringHorizontalAlign.Left;
			this.m_lineSpacingMode = PdfFormattedParagraphLineSpacing.Single;
		}

		/// <summary>
		/// Creates instance of paragraph initialized with specified text.
		/// </summary>
		public PdfFormattedParagraph(string text)
			: this()
		{
			this.m_content.Add(new PdfFormattedTextBlock(text));
		}

		/// <summary>Creates instance of paragraph initialized with specified text and font.</summary>
		public PdfFormattedParagraph(string text, PdfFont font)
			: this()
		{
			this.m_content.Add(new PdfFormattedTextBlock(text, font));
		}

		/// <summary>
		/// Creates instance of paragraph initialized with specified content.
		/// </summary>
		public PdfFormattedParagraph(params PdfFormattedBlock[] blocks)
			: this()
		{
			// A null array is rejected, but null entries inside it are skipped so the block
			// collection never holds null.
			if (blocks == null)
				throw new ArgumentNullException("blocks");

			for (int i = 0; i < blocks.Length; i++)
			{
				if (blocks[i] != null)
					this.m_content.Add(blocks[i]);
			}
		}

		/// <summary>
		/// Creates instance of paragraph initialized with specified source paragraph.
		/// </summary>
		public PdfFormattedParagraph(PdfFormattedParagraph source)
			: this()
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// Layout settings are copied by value, but the bullet and each block are shared by
			// reference with the source, so editing a block changes both paragraphs.
			m_horizontalAlign = source.m_horizontalAlign;
			m_lineSpacingMode = source.m_lineSpacingMode;
			m_lineSpacing = source.m_lineSpacing;
			m_spacingBefore = source.m_spacingBefore;
			m_spacingAfter = source.m_spacingAfter;
			m_firstLineIndent = source.m_firstLineIndent;
			m_leftIndent = source.m_leftIndent;
			m_rightIndent = source.m_rightIndent;
			m_bullet = source.m_bullet;
			m_backgroundColor = source.m_backgroundColor;
			m_backgroundBaselineOffset = source.m_backgroundBaselineOffset;

			// Only non-null blocks are carried over; the source's structure element is not copied.
			for (int i = 0; i < source.Blocks.Count; i++)
			{
				if (source.Blocks[i] != null)
					this.m_content.Add(source.Blocks[i]);
			}
		}

		/// <summary>
		/// Gets the collection of the blocks holding the content of the paragraph.
		/// </summary>
		public PdfFormattedBlockCollection Blocks
		{
			get { return this.m_content; }
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of the text in paragraph.
		/// </summary>
		public PdfStringHorizontalAlign HorizontalAlign
		{
			get { return this.m_horizontalAlign; }
			set { this.m_horizontalAlign = value; }
		}

		/// <summary>Gets or sets a value that specifies how much space the layout engine should put between text lines (leading).</summary>
		public PdfFormattedParagraphLineSpacing LineSpacingMode
		{
			get { return this.m_lineSpacingMode; }
			set { this.m_lineSpacingMode = value; }
		}

		/// <summary>
		/// Gets or sets a value for line spacing in paragraph, if LineSpacingMode equals to Single, OneAndHalf or Double, the span size is not absolute and will be based on calculations.
		/// If spacing is expressed as a fixed span its size will be equal to its value.
		/// </summary>
		public double LineSpacing
		{
			get { return this.m_lineSpacing; }
			set { this.m_lineSpacing = value; }
		}

		/// <summary>Gets or sets the distance between this paragraph and its preceding paragraph.</summary>
		public double SpacingBefore
		{
			get { return this.m_spacingBefore; }
			set { this.m_spacingBefore = value; }
		}

		/// <summary>Gets or sets the distance between this paragraph and its subsequent paragraph.</summary>
		public double SpacingAfter
		{
			get { return this.m_spacingAfter; }
			set { this.m_spacingAfter = value; }
		}

		/// <summary>
		/// Gets or sets the additional indent of the first line of a paragraph.
		/// </summary>
		public double FirstLineIndent
		{
			get { return this.m_firstLineIndent; }
			set { this.m_firstLineIndent = value; }
		}

		/// <summary>
		/// Gets or sets the space between the paragraph's left indent edge and text area beginnings.
		/// </summary>
		public double LeftIndentation
		{
			get { return this.m_leftIndent; }
			set { this.m_leftIndent = value; }
		}

		/// <summary>
		/// Gets or sets the space between the paragraph's right indent edge and text area beginnings.
		/// </summary>
		public double RightIndentation
		{
			get { return this.m_rightIndent; }
			set { this.m_rightIndent = value; }
		}

		/// <summary>
		/// Gets or sets formatted block used as bullet of paragraph. Given block cannot be added to text layout, it is only used as bullet.
		/// </summary>
		public PdfFormattedBlock Bullet
		{
			get { return this.m_bullet; }
			// The old bullet has its IsBullet flag cleared before the new one is stored, so only
			// the current bullet carries the flag; assigning the same block again leaves it set.
			set
			{
				if (this.m_bullet != null)
				     this.m_bullet.IsBullet = false;

				this.m_bullet = value;

				if (this.m_bullet != null)
					this.m_bullet.IsBullet = true;
			}
		}

		/// <summary>
		/// Gets or sets structure element representing formated paragraph. Note that this object must be in structure tree.
		/// </summary>
		public Mivoza.Pdf.LogicalStructure.PdfStructureElement StructureElement
		{
			get { return this.m_structureElement; }
			set { this.m_structureElement = value; }
		}

		/// <summary>
		/// Gets or sets brush filling paragraph background rectangle (dimensions adjusted to paragraph). If NULL background won't be filled.
		/// </summary>
		public PdfBrush BackgroundColor
		{
			get { return this.m_backgroundColor; }
			set { this.m_backgroundColor = value; }
		}

		/// <summary>
		/// Gets or sets background baseline offset.
		/// </summary>
		public double BackgroundBaselineOffset
		{
			get { return this.m_backgroundBaselineOffset; }
			set { this.m_backgroundBaselineOffset = value; }
		}

		/// <summary>
		/// Gets string representation of the paragraph.
		/// </summary>
		/// <returns>String representation of the paragraph.</returns>
		public override string ToString()
		{
			StringBuilder res = new StringBuilder();

			for (int i = 0; i < this.m_content.Count; i++)
				res.Append(this.m_content[i].ToString());

			return res.ToString();
		}

		#region Internal members

		/// <summary>
		/// Builds one line per word across all blocks, joining a word onto the previous line when
		/// the two touch with no space or newline between them. For "ab" followed by "cd ef", "ab"
		/// and "cd " share a line and "ef" gets its own.
		/// </summary>
		internal List<TextFileLoader> WordBlocks
		{
			get
			{
				List<TextFileLoader> lines = new List<TextFileLoader> ();

				if (this.m_content.Count > 0)
				{
					for (int i = 0; i < this.m_content.Count; i++)
					{
						// The cast assumes every block is a PdfFormattedTextBlock; any other block
						// type gives null here and the SplitIntoWords call then throws.
						List<PdfFormattedTextBlock> textBlocks = (this.m_content[i] as PdfFormattedTextBlock).SplitIntoWords();
						if (textBlocks.Count > 0)
						{
							int j = 0;

							// Checks the last block of the previous line; a line never has zero
							// blocks because each new line is created with one block added.
							if (lines.Count > 0 &&
								lines[lines.Count - 1].ShowAddin[lines[lines.Count - 1].ShowAddin.Count - 1].Text.EndsWith(" ") == false && lines[lines.Count - 1].ShowAddin[lines[lines.Count - 1].ShowAddin.Count - 1].Text.EndsWith("\n") == false &&
								textBlocks[0].Text.StartsWith(" ") == false && textBlocks[0].Text.StartsWith("\n") == false && textBlocks[0].Text.StartsWith("\r") == false
								)
							{
								lines[lines.Count - 1].ShowAddin.Add(textBlocks[0]);
								j++;
							}

							for (; j < textBlocks.Count; j++)
							{
								TextFileLoader line = new TextFileLoader();
								lines.Add(line);
								line.ShowAddin.Add(textBlocks[j]);
							}
						}
					}
				}

				return lines;
			}
		}

		/// <summary>
		/// True as soon as any block has a non-null Action; an empty paragraph returns false.
		/// </summary>
		internal bool HasActions
		{
			get
			{
				for (int i = 0; i < this.m_content.Count; i++)
				{
					if (this.m_content[i].Action != null)
						return true;
				}
				return false;
			}
		}

		#endregion Internal members

		#region Private fields

		private PdfFormattedBlockCollection m_content;
		private PdfStringHorizontalAlign m_horizontalAlign;
		private PdfFormattedParagraphLineSpacing m_lineSpacingMode;
		private double m_lineSpacing;
		private double m_spacingBefore;
		private double m_spacingAfter;
		private double m_firstLineIndent;
		private double m_leftIndent;
		private double m_rightIndent;
		private PdfFormattedBlock m_bullet;
		private Mivoza.Pdf.LogicalStructure.PdfStructureElement m_structureElement;
		private PdfBrush m_backgroundColor;
		private double m_backgroundBaselineOffset;

		#endregion Private fields
	}

	/// <summary>
	/// Represents collection of paragraphs used to build formatted content.
	/// </summary>
	public class PdfFormattedParagraphCollection : Collection<PdfFormattedParagraph>
	{
		#region Constructors

		internal PdfFormattedParagraphCollection()
		{

		}

		#endregion Constructors

		#region Public methods

		/// <summary>Adds specified plain text to collection as paragraph.</summary>
		public PdfFormattedParagraph Add(string content)
		{
			if (content == null)
				throw new ArgumentNullException("content");
			// The paragraph is built before it is added, so the returned instance is the same
			// object now held by the collection.
			PdfFormattedParagraph paragraph = new PdfFormattedParagraph(content);
			this.Add(paragraph);

			return paragraph;
		}

		/// <summary>Adds paragraph containing specified blocks to collection as paragraph.</summary>
		public PdfFormattedParagraph Add(params PdfFormattedBlock[] blocks)
		{
			if (blocks == null)
				throw new ArgumentNullException("blocks");
			PdfFormattedParagraph paragraph = new PdfFormattedParagraph(blocks);
			this.Add(paragraph);

			return paragraph;
		}
		#endregion Public methods
	}
}
