using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Class which represents text with line wrap mode applied.
	/// </summary>
	internal class MethodDesigner : PdfFormattedTextBlock
	{
		/// <summary>
		/// Defaults to '\0' unless set; the copy constructor carries it over to sub-blocks.
		/// </summary>
		char m_lineWrapHyphenationCharacter;

		/// <summary>
		/// Initializes new instance of the MethodDesigner class.
		/// </summary>
		internal MethodDesigner() : base("")
		{
		}

		/// <summary>
		/// Initializes new instance of the MethodDesigner class.
		/// </summary>
		internal MethodDesigner(string pText) : base(pText)
		{
		}


		/// <summary>
		/// Initializes new instance of the MethodDesigner class.
		/// </summary>
		internal MethodDesigner(string pText, PdfFont pFont) : base(pText, pFont)
		{
		}

		/// <summary>
		/// Initializes new instance of the MethodDesigner class.
		/// </summary>
		internal MethodDesigner(MethodDesigner pText) : base((PdfFormattedTextBlock)pText)
		{
			m_lineWrapHyphenationCharacter = pText.m_lineWrapHyphenationCharacter;
		}

		internal char LineWrapHyphenationCharacter
		{
			get { return m_lineWrapHyphenationCharacter; }
			set { m_lineWrapHyphenationCharacter = value; }
		}

		/// <summary>
		/// Each piece split off keeps this block's formatting and hyphenation character; only the
		/// text is cut. Substring throws if the range falls outside Text.
		/// </summary>
		internal override PdfFormattedTextBlock CopyPart(int pStartIndex, int pLength)
		{
			MethodDesigner subText = new MethodDesigner(this);
			subText.Text = Text.Substring(pStartIndex, pLength);
			return subText;
		}
	}
}
