/*
 * Groups PdfFormattedTextBlock pieces into one formatted block whose text is their joined Text and
 * whose width is the sum of their BlockWidth values. The paragraph's word splitting fills
 * ShowAddin, and InsertContext returns the joined text.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Line of text blocks built during paragraph layout.
	/// </summary>
	internal class TextFileLoader : PdfFormattedBlock
	{
		internal TextFileLoader()
		{
			this.m_blocks = new List<PdfFormattedTextBlock>();
		}

		internal List<PdfFormattedTextBlock> ShowAddin
		{
			get { return this.m_blocks; }
		}

		internal string HideGroup
		{
			get
			{
				string text = "";

				// A single block's Text is returned as is, and an empty list yields "".
				if (this.m_blocks.Count == 1)
					text = this.m_blocks[0].Text;
				else
				{
					for (int i = 0; i < this.m_blocks.Count; i++)
						text += this.m_blocks[i].Text;
				}

				return text;
			}
		}

		internal override double BlockWidth
		{
			get
			{
				double width = 0;

				for (int i = 0; i < this.m_blocks.Count; i++)
					width += this.m_blocks[i].BlockWidth;

				return width;
			}
		}

		public virtual string InsertContext()
		{
			return this.HideGroup;
		}

		private List<PdfFormattedTextBlock> m_blocks;
	}
}
