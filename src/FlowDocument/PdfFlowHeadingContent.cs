using System;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents a PdfFlowHeadingContent that is used in PdfFlowDocument.
	/// </summary>
	public class PdfFlowHeadingContent : PdfFlowTextContent
	{
		int _headingLevel;
		bool _autoNumber;

		int[] _currentHeadingChain;

		string _assignedText;

		PdfFlowHeadingContent _parentRenderForPages;

		PdfPage _handoverPage;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowHeadingContent"/> class by using specified content.
		/// </summary>
		/// <param name="content">The formatted content of this heading.</param>
		public PdfFlowHeadingContent(PdfFormattedContent content) : base(content)
		{
			// A new heading is level 1, not auto-numbered, with an empty number chain.
			_headingLevel = 1;
			_autoNumber = false;
			_currentHeadingChain = new int[0];
		}

		/// <summary>
		/// Copy constructor rebuilding the text from CleanBookmark; the number chain array is
		/// shared with the source, not copied.
		/// </summary>
		internal PdfFlowHeadingContent(PdfFlowHeadingContent source) : base(new PdfFormattedContent(source.FormattedContent))
		{
			_headingLevel = source._headingLevel;
			_autoNumber = source._autoNumber;
			_currentHeadingChain = source._currentHeadingChain;
			DestinationName = source.DestinationName;
			CopyDrawEvents(source);
			_assignedText = source._assignedText;
			_parentRenderForPages = source._parentRenderForPages;
			_handoverPage = source._handoverPage;
		}

		/// <summary>
		/// Gets or sets the level of PdfFlowHeadingContent, this value could be from 1 to 8.
		/// Heading level 1 is main heading, such as page title. Others are sub headings.
		/// </summary>
		/// <value>
		/// The heading level.
		/// </value>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// </exception>
		public int Level
		{
			get
			{
				return _headingLevel;
			}
			set
			{
				// Only levels 1 to 8 are accepted, matching the H1 to H8 structure tags built in
				// AddStructureElements.
				if (value < 1 || value > 8)
				{
					throw new ArgumentOutOfRangeException("Level");
				}
				_headingLevel = value;

			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this heading should be automatically numbered by using Level value.
		/// AutoNumber should not set this true, if headings are numbered manually, these two approaches should not be mixed.
		/// </summary>
		/// <value>
		///   <c>true</c> if this heading should be automatically numbered; otherwise, <c>false</c>.
		/// </value>
		public bool AutoNumber
		{
			get
			{
				return _autoNumber;
			}
			set
			{
				_autoNumber = value;
			}
		}

		internal int[] HeadingNumbers
		{
			get
			{
				return _currentHeadingChain;
			}

			set
			{
				_currentHeadingChain = value;
			}
		}

		internal string NumberingText
		{
			get
			{
				string headingString = "";
				// Empty unless auto-numbered. With level 2 and chain {3, 1, ...} the result is
				// "3.1.". The chain must hold at least Level entries, or indexing throws.
				if (_autoNumber)
				{
					for (int ii = 0; ii < _headingLevel; ii++)
					{
						headingString = headingString + _currentHeadingChain[ii].ToString() + ".";
					}
				}
				return headingString;
			}
		}

		internal string HeadingDestinationName
		{
			get
			{
				return _assignedText;
			}

			set
			{
				_assignedText = value;
			}
		}

		internal PdfFlowHeadingContent ParentHeading
		{
			get
			{
				return _parentRenderForPages;
			}
			set
			{
				_parentRenderForPages = value;
			}
		}

		internal PdfPage HeadingPage
		{
			get
			{
				return _handoverPage;
			}
			set
			{
				_handoverPage = value;
			}
		}

		internal override void AddStructureElements(PdfStructureElement parentElement)
		{
			// An existing structure element is kept; otherwise one is named from the level, e.g.
			// "H2".
			if (structureElement == null)
			{
				structureElement = new PdfStructureElement("H" + _headingLevel.ToString());
			}

			parentElement.AppendChild(structureElement);

			for (int ii = 0; ii < formattedContent.Paragraphs.Count; ii++)
			{
				// Paragraphs without their own element have their blocks attached directly, with
				// linked blocks tagged "Link" and the rest "Span".
				if (formattedContent.Paragraphs[ii].StructureElement == null)
				{
					PdfFormattedBlockCollection blocks = formattedContent.Paragraphs[ii].Blocks;

					for (int jj = 0; jj < blocks.Count; jj++)
					{
						if (blocks[jj].StructureElement == null)
						{
							if (blocks[jj].Action==null)
							{
								blocks[jj].StructureElement = new PdfStructureElement("Span");
							}
							else
							{
								blocks[jj].StructureElement = new PdfStructureElement("Link");
							}
							
						}
						structureElement.AppendChild(blocks[jj].StructureElement);
					}
				}
				else
				{
					structureElement.AppendChild(formattedContent.Paragraphs[ii].StructureElement);
				}
			}
		}
	}
}
