using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents the settings to create Table of contents (TOC) in the flow document
	/// </summary>
	public class PdfFlowDocumentTOCSettings
	{
		/// <summary>
		/// Level limits of 0 and the null page-number map are the starting state; no range check is
		/// made on the levels here.
		/// </summary>
		bool _generateDocumentOutline;
		uint _maxHeadingLevelForDocumentOutline;
		bool _generateContentsPage;
		uint _maxHeadingLevelForContentsPage;
		/// <summary>
		/// Starts at 0; the setter stores any int unchecked.
		/// </summary>
		int _contentsPagePosition;
		/// <summary>
		/// Starts null; nothing here creates the dictionary, so readers must handle null.
		/// </summary>
		Dictionary<PdfPage, String> _contentsPageNumbers;
		PdfFont _contentsTextFont;
		PdfBrush _contentsTextColor;
		double _contentsHeadingIndent;
		char _contentsEntryFiller;
		PdfFlowContent _contentsTitle;

		PdfStructureElement _parentStructureElementforTOC;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowDocumentTOCSettings"/> class.
		/// </summary>
		public PdfFlowDocumentTOCSettings()
		{
			// Outline is on and the contents page off by default, so a plain document gets
			// bookmarks but no contents page.
			_generateDocumentOutline = true;
			_maxHeadingLevelForDocumentOutline = 0;
			_generateContentsPage = false;
			_maxHeadingLevelForContentsPage = 0;
			// Contents entries default to 10-point Helvetica in black.
			_contentsTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			_contentsTextColor = new PdfBrush(PdfRgbColor.Black);
			_contentsHeadingIndent = 0;
			// The null character is the initial filler value.
			_contentsEntryFiller = '\0';
		}

		/// <summary>
		/// Gets or sets value indicating whether document outline should be generated.
		/// </summary>
		/// <value>
		///   <c>true</c> if generate document outline; otherwise, <c>false</c>.
		/// </value>
		public bool GenerateDocumentOutline
		{
			get
			{
				return _generateDocumentOutline;
			}
			set
			{
				_generateDocumentOutline = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum heading level for document outline.
		/// </summary>
		/// <value>
		/// The maximum heading level for document outline.
		/// </value>
		public uint MaxHeadingLevelForDocumentOutline
		{
			get
			{
				return _maxHeadingLevelForDocumentOutline;
			}
			set
			{
				_maxHeadingLevelForDocumentOutline = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether contents page should be generated.
		/// </summary>
		/// <value>
		///   <c>true</c> if generate contents page; otherwise, <c>false</c>.
		/// </value>
		public bool GenerateContentsPage
		{
			get
			{
				return _generateContentsPage;
			}
			set
			{
				_generateContentsPage = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum heading level for contents page.
		/// </summary>
		/// <value>
		/// The maximum heading level for contents page.
		/// </value>
		public uint MaxHeadingLevelForContentsPage
		{
			get
			{
				return _maxHeadingLevelForContentsPage;
			}
			set
			{
				_maxHeadingLevelForContentsPage = value;
			}
		}

		/// <summary>
		/// Gets or sets the contents page position.
		/// </summary>
		/// <value>
		/// The contents page position.
		/// </value>
		public int ContentsPagePosition
		{
			get
			{
				return _contentsPagePosition;
			}
			set
			{
				_contentsPagePosition = value;
			}
		}

		/// <summary>
		///  Gets or sets the destination page numbers for heading pages that are rendered in contents page.
		/// </summary>
		/// <value>
		/// The destination page numbers for heading pages that are rendered in contents page.
		/// </value>
		public Dictionary<PdfPage, String> ContentsPageNumbers
		{
			get
			{
				return _contentsPageNumbers;
			}
			set
			{
				_contentsPageNumbers = value;
			}
		}

		/// <summary>
		///Gets or sets the contents page content text font.
		/// </summary>
		/// <value>
		/// The contents page content text font.
		/// </value>
		public PdfFont ContentsTextFont
		{
			get
			{
				return _contentsTextFont;
			}

			set
			{
				_contentsTextFont = value;
			}
		}

		/// <summary>
		/// Gets or sets the contents page content text color.
		/// </summary>
		/// <value>
		/// The contents page content text color.
		/// </value>
		public PdfBrush ContentsTextColor
		{
			get
			{
				return _contentsTextColor;
			}
			set
			{
				_contentsTextColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the contents page content heading indent.
		/// </summary>
		/// <value>
		/// The heading indent is applied for each preceding heading level.
		/// </value>
		public double ContentsHeadingIndent
		{
			get
			{
				return _contentsHeadingIndent;
			}
			set
			{
				// Zero is allowed; only negative indents are rejected. Each heading level adds one
				// indent, e.g. 12 at level 3 gives 24.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("HeadingIndent");
				}
				_contentsHeadingIndent = value;
			}
		}

		/// <summary>
		/// Gets or sets the contents page content entry filler.
		/// Filler is appended to each table of contents entry, before page number.
		/// </summary>
		/// <value>
		/// The contents entry filler.
		/// </value>
		public char ContentsEntryFiller
		{
			get
			{
				return _contentsEntryFiller;
			}
			set
			{
				_contentsEntryFiller = value;
			}
		}

		/// <summary>
		/// Gets or sets the contents page content Title, this content is rendered before table of contents entries.
		/// </summary>
		/// <value>
		/// The contents title.
		/// </value>
		public PdfFlowContent ContentsTitle
		{
			get
			{
				return _contentsTitle;
			}
			set
			{
				_contentsTitle = value;
			}
		}

		/// <summary>
		/// Gets or sets the tagged PDF parent structure element for contents page.
		/// </summary>
		/// <value>
		/// The tagged PDF parent structure element for contents page.
		/// </value>
		public PdfStructureElement ParentStructureElementForTableOfContents
		{
			get
			{
				return _parentStructureElementforTOC;
			}
			set
			{
				_parentStructureElementforTOC = value;
			}
		}
	}
}
