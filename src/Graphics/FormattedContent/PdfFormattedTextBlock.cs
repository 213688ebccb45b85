using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Fonts;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Represents plain text part of the <see cref="PdfFormattedParagraph"/>.
	/// </summary>
	public class PdfFormattedTextBlock : PdfFormattedBlock
	{
		#region Public Constructors

		/// <summary>
		/// Creates empty instance of text block.
		/// </summary>
		public PdfFormattedTextBlock()
			: this("")
		{
		}

		/// <summary>
		/// Creates instance of text block initialized with specified text.
		/// </summary>
		public PdfFormattedTextBlock(string text)
		{
			this.text = text == null ? "" : text;
			this.m_font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			this.m_textColor = new PdfBrush(PdfRgbColor.Black);
			this.m_superscript = new List<PdfFormattedTextBlock>();
			this.m_subscript = new List<PdfFormattedTextBlock>();
		}

		/// <summary>
		/// Creates instance of text block initialized with specified text and font.
		/// </summary>
		public PdfFormattedTextBlock(string text, PdfFont font)
		{
			this.text = text == null ? "" : text;
			this.m_font = font;
			this.m_textColor = new PdfBrush(PdfRgbColor.Black);
			this.m_superscript = new List<PdfFormattedTextBlock>();
			this.m_subscript = new List<PdfFormattedTextBlock>();
		}
		#endregion Public Constructors

		#region Internal Constructors

		internal PdfFormattedTextBlock(PdfFormattedTextBlock source)
		{
			this.text = source.Text;
			this.m_font = source.Font;
			this.m_textColor = source.TextColor;
			this.m_backgroundColor = source.BackgroundColor;
			this.m_backgroundBaselineOffset = source.m_backgroundBaselineOffset;
			this.action = source.Action;
			this.StructureElement = source.StructureElement;
			this.m_superscript = new List<PdfFormattedTextBlock>();
			this.m_superscript.AddRange(source.Superscript);
			this.m_subscript = new List<PdfFormattedTextBlock>();
			this.m_subscript.AddRange(source.Subscript);
		}

		#endregion Internal Constructors

		#region Internal Properties

		/// <summary>
		/// A block with no font reports 0 here and in BlockAscent rather than throwing.
		/// </summary>
		internal override double BlockLineHeight
		{
			get { return this.m_font == null ? 0 : this.m_font.FontLineHeight; }
		}

		internal override double BlockAscent
		{
			get { return this.m_font == null ? 0 : this.m_font.ScaledAscent; }
		}

		/// <summary>
		/// Superscripts and subscripts occupy the same horizontal space after the text, so only the
		/// wider of the two adds to the width. Text 20 wide with superscripts 6 and subscripts 4
		/// gives 26.
		/// </summary>
		internal override double BlockWidth
		{
			get
			{
				double width = 0;

				if (this.m_font != null && this.text != null)
					width = this.m_font.GetTextWidth(this.text);

				width += Math.Max(this.SuperscriptWidth, this.SubscriptWidth);

				return width;
			}
		}

		internal double SuperscriptWidth
		{
			get
			{
				double width = 0;

				for (int i = 0; i < this.m_superscript.Count; i++)
					width += this.m_superscript[i].BlockWidth;
				return width;
			}
		}

		internal double SuperscriptOffset
		{
			get
			{
				double ascent = 0;

				for (int i = 0; i < this.m_superscript.Count; i++)
					ascent = Math.Max(this.m_superscript[i].BlockAscent, ascent);
				// The result is the block's own BlockAscent minus 0.65 times the largest
				// superscript value; with 10 and 8 that is 10 - 5.2 = 4.8. No superscripts gives
				// the plain value.
				return this.BlockAscent - 0.65 * ascent;
			}
		}

		internal double SubscriptWidth
		{
			get
			{
				double width = 0;

				for (int i = 0; i < this.m_subscript.Count; i++)
					width += this.m_subscript[i].BlockWidth;
				return width;
			}
		}

		internal double SubscriptOffset
		{
			get
			{
				double descent = 0;

				for (int i = 0; i < this.m_subscript.Count; i++)
				{
					descent = Math.Max(this.m_subscript[i].BlockAscent, descent);
				}
				// Negative of 0.3 times the largest subscript BlockAscent; subscripts of 8 and 6
				// give -2.4, and none gives 0.
				return -0.3 * descent;
			}
		}


		internal override bool ContainsSpace
		{
			get
			{
				// True when the text contains at least one plain space; tabs and newlines do not
				// count.
				for (int i = 0; i < this.text.Length; i++)
				{
					if (this.text[i] == ' ')
						return true;
				}
				return false;
			}
		}

		#endregion Internal Properties

		#region Public Properties

		/// <summary>
		/// Gets or sets the text of the block.
		/// </summary>
		public string Text
		{
			get { return this.text; }
			// Null is stored as "", which keeps text non-null for ContainsSpace and SplitIntoWords.
			set { this.text = value == null ? "" : value; }
		}

		/// <summary>
		/// Gets or sets the font of the block.
		/// </summary>
		public PdfFont Font
		{
			get { return this.m_font; }
			set
			{
				// The setter refuses null, although the two-argument constructor may still store a
				// null font.
				if (value == null)
					throw new ArgumentNullException("Font");

				this.m_font = value;
			}
		}

		/// <summary>
		/// Gets or sets the text color of the block.
		/// </summary>
		public PdfBrush TextColor
		{
			get { return this.m_textColor; }
			set
			{
				this.m_textColor = value;
			}
		}

		/// <summary>
		/// Gets or sets brush filling block background rectangle (dimensions adjusted to text). If NULL background won't be filled.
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
		/// Gets collection of blocks to combine superscript text.
		/// If this collection contains at least one block then those blocks will be displayed before original text from this block. Other properties of block will be copied except subscript and superscript.
		/// </summary>
		public List<PdfFormattedTextBlock> Superscript
		{
			get { return this.m_superscript; }
		}

		/// <summary>
		/// Gets collection of blocks to combine subscript text.
		/// If this collection contains at least one block then those blocks will be displayed after original text from this block. Other properties of block will be copied except subscript and superscript.
		/// </summary>
		public List<PdfFormattedTextBlock> Subscript
		{
			get { return this.m_subscript; }
		}
		#endregion Public

		/// <summary>
		/// Gets the representation of the block as string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.text;
		}

		#region Internal Methods

		/// <summary>
		/// The copy keeps font, colours, action and structure element but drops superscripts and
		/// subscripts, so splitting never duplicates them; startIndex and length must lie within
		/// Text.
		/// </summary>
		internal virtual PdfFormattedTextBlock CopyPart(int startIndex, int length)
		{
			PdfFormattedTextBlock block = new PdfFormattedTextBlock(this);
			block.Text = this.Text.Substring(startIndex, length);
			block.Superscript.Clear();
			block.Subscript.Clear();
			return block;
		}

		internal List<PdfFormattedTextBlock> SplitIntoWords()
		{
			List<PdfFormattedTextBlock> textBlocks = new List<PdfFormattedTextBlock>();
			PdfFormattedTextBlock textBlock = null;
			int index = 0;
			int oldIndex = -1;
			// Carriage returns are removed and tabs become spaces before splitting, so only ' '
			// and '\n' end words.
			string text = this.text.Replace("\r", "");
			text = text.Replace("\t", " ");
			// The full text is copied first so later pieces come from the cleaned text while
			// keeping this block's styling without its scripts.
			PdfFormattedTextBlock newBlock = this.CopyPart(0, this.Text.Length);
			newBlock.Text = text;

			char[] delimiters = { ' ', '\n' };

			// The loop ends once a pass leaves index equal to oldIndex, which only the final "rest
			// of text" branch sets.
			while (index != oldIndex)
			{
				oldIndex = text.IndexOfAny(delimiters, index);

				if (oldIndex == -1)
				{
					// rest of text
					textBlock = newBlock.CopyPart(index, text.Length - index);
					oldIndex = index;
				}
				else
				{
					// Trailing spaces stay with the word before them, so "a  b" splits into "a  "
					// and "b".
					while (oldIndex < text.Length && text[oldIndex] == ' ')
						oldIndex++;

					// A newline right after the spaces is also kept in the current piece;
					// otherwise step back to the last space so the next word starts fresh.
					if (oldIndex < text.Length && text[oldIndex] == '\n')
					{
						// poze blokiem wszystkie znaki
					}
					else
						// wracamy o jeden do poprzedniego slowa
						oldIndex--;

					textBlock = newBlock.CopyPart(index, oldIndex - index + 1);
					index = oldIndex + 1;
				}
				// Empty pieces, such as the remainder after text that ends on a delimiter, are
				// dropped.
				if (textBlock.Text.Length > 0)
					textBlocks.Add(textBlock);
			}

			// Scripts attach only to the last piece so they appear after the final word; empty
			// text yields no pieces and the scripts are dropped.
			if (textBlocks.Count > 0)
			{
				textBlocks[textBlocks.Count - 1].m_superscript.AddRange(this.m_superscript);
				textBlocks[textBlocks.Count - 1].m_subscript.AddRange(this.m_subscript);
			}

			return textBlocks;
		}

		/// <summary>
		/// Indicates if this instance can replace another <see cref="PdfFormattedBlock" />
		/// </summary>
		/// <param name="block"><see cref="PdfFormattedBlock" /> to check.</param>
		/// <returns>true if this instance can replace otherBock or false otherwise.</returns>
		internal override bool CanJoinWith(PdfFormattedBlock block)
		{
			bool result = false;
			PdfFormattedTextBlock otherTextBlock = block as PdfFormattedTextBlock;
			if (otherTextBlock != null)
			{
				// Fonts, brushes and actions are compared by reference, so equal but separate
				// brushes do not match.
				result = (this.m_font == otherTextBlock.Font && this.m_textColor == otherTextBlock.TextColor && this.m_backgroundColor == otherTextBlock.BackgroundColor && this.action == otherTextBlock.Action);
				// Blocks carrying superscripts or subscripts are never merged, so their placement
				// after the text is not lost.
				result = result && this.m_superscript.Count == 0 && this.m_subscript.Count == 0 && otherTextBlock.m_superscript.Count == 0 && otherTextBlock.m_subscript.Count == 0;
			}

			// A ReferenceService block is never replaceable, whatever the style comparison found,
			// and a paragraph's bullet is never joined with the text after it.
			if (block is ReferenceService || this.IsBullet)
				result = false;
			return result;
		}

		/// <summary>
		/// When implemented in derived class this method causes combining content of formated blocks.
		/// </summary>
		/// <param name="block">Block with content to concatenate with content of this instance.</param>
		internal override void JoinWith(PdfFormattedBlock block)
		{
			PdfFormattedTextBlock addition = block as PdfFormattedTextBlock;
			if (addition != null)
			{
				// Texts are joined in order and the addition's scripts are appended after this
				// block's own.
				this.text = this.text + addition.Text;
				this.m_superscript.AddRange(addition.Superscript);
				this.m_subscript.AddRange(addition.Subscript);
			}
		}

		#endregion Internal Methods

		#region Private fields

		private double m_backgroundBaselineOffset;
		protected string text;
		private PdfFont m_font;
		private PdfBrush m_textColor;
		private PdfBrush m_backgroundColor;
		List<PdfFormattedTextBlock> m_superscript;
		List<PdfFormattedTextBlock> m_subscript;

		#endregion Private fields
	}
}
