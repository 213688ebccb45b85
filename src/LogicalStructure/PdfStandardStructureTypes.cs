namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Contains standard structure types.
    /// </summary>
    public class PdfStandardStructureTypes
    {
        #region Document Grouping

        /// <summary>
        /// Complete document.
        /// </summary>
        public const string Document = "Document";

        /// <summary>
        /// Document fragment.
        /// </summary>
        public const string DocumentFragment = "DocumentFragment";

        /// <summary>
        /// Large division of a document.
        /// </summary>
        public const string Part = "Part";

        /// <summary>
        /// Relatively self-contained body of text.
        /// </summary>
        public const string Article = "Art";

        /// <summary>
        /// Container for grouping related content.
        /// </summary>
        public const string Section = "Sect";

        /// <summary>
        /// Block quotation.
        /// </summary>
        public const string BlockQuote = "BlockQuote";

        /// <summary>
        /// Inline quotation.
        /// </summary>
        public const string Quote = "Quote";

        /// <summary>
        /// Table of contents.
        /// </summary>
        public const string TableOfContents = "TOC";

        /// <summary>
        /// Table of contents item.
        /// </summary>
        public const string TableOfContentsItem = "TOCI";

        /// <summary>
        /// Citation to content elsewhere in the document.
        /// </summary>
        public const string Reference = "Reference";

        /// <summary>
        /// Index section.
        /// </summary>
        public const string Index = "Index";

        /// <summary>
        /// Non-structural grouping element.
        /// </summary>
        public const string NonStructuralElement = "NonStruct";

        /// <summary>
        /// Generic block-level element.
        /// </summary>
        public const string Div = "Div";

        /// <summary>
        /// Content that is distinct from other content within its parent structure element.
        /// </summary>
        public const string Aside = "Aside";
        #endregion

        #region Block Level Structure

        /// <summary>
        /// Ordinary paragraph.
        /// This tag generally organizes blocks of text that constitute the fundamental content elements of a document.
        /// </summary>
        public const string Paragraph = "P";
        /// <summary>
        /// First-level heading.
        /// </summary>
        public const string Heading1 = "H1";
        /// <summary>
        /// Second-level heading.
        /// </summary>
        public const string Heading2 = "H2";
        /// <summary>
        /// Third-level heading.
        /// </summary>
        public const string Heading3 = "H3";
        /// <summary>
        /// Fourth-level heading.
        /// </summary>
        public const string Heading4 = "H4";
        /// <summary>
        /// Fifth-level heading.
        /// </summary>
        public const string Heading5 = "H5";
        /// <summary>
        /// Sixth-level heading.
        /// </summary>
        public const string Heading6 = "H6";
        /// <summary>
        /// Heading of any level.
        /// </summary>
        public const string Heading = "H";


        /// <summary>
        /// Title item. 
        /// </summary>
        public const string Title = "Title";

        /// <summary>
        /// Footnote or endnote.
        /// </summary>
        public const string FENote = "FENote";

        /// <summary>
        /// A subdivision within a large or complicated section or article.
        /// </summary>
        public const string Subdivision = "Sub";
        #endregion

        #region Inline-Level Structures

        /// <summary>
        /// Text that is part of a graphical symbol, but serves as a label describing the symbol. For example, the name of a link.
        /// </summary>
        public const string Label = "Lbl";
        /// <summary>
        /// Emphasized text.
        /// </summary>
        public const string Emphasis = "Em";
        /// <summary>
        /// Strongly emphasized text.
        /// </summary>
        public const string Strong = "Strong";
        /// <summary>
        /// Generic inline element.
        /// </summary>
        public const string Span = "Span";
        /// <summary>
        /// Footnote or endnote that is tied to some other marking and for which a note should be generated at a later time.
        /// </summary>
        public const string Note = "Note";
        /// <summary>
        /// Computer code.
        /// </summary>
        public const string Code = "Code";
        /// <summary>
        /// Link.
        /// </summary>
        public const string Link = "Link";

        /// <summary>
        /// Annotation.
        /// </summary>
        public const string Annotation = "Annot";
        /// <summary>
        /// Form widget.
        /// </summary>
        public const string Form = "Form";

        #endregion

        #region Ruby and Warichu Elements

        /// <summary>
        /// Pronunciation guide (such as furigana), for Asian language text. Pronunciation guide text is associated with its preceding RB element (or sequence of RB elements), as described below. If pronunciation guide text is used, it is recommended that each base text element (RB) be tagged with RT in a Ruby element.
        /// </summary>
        public const string Ruby = "Ruby";

        /// <summary>
        /// Text that is annotated with pronunciation guide text, for example, kanji, which is followed by either RT or RP elements
        /// </summary>
        public const string RubyBaseText = "RB";

        /// <summary>
        /// Annotation text, for example, typically hiragana, katakana, or bopomofo, that serves as a pronunciation guide, placed to the right or over RB elements.
        /// </summary>
        public const string RubyAnnotationText = "RT";

        /// <summary>
        /// Punctuation that surrounds RT elements.
        /// </summary>
        public const string RubyPunctuation = "RP";

        /// <summary>
        /// Text span containing WT (warichu text) elements and WP (warichu punctuation) elements.
        /// Warichu is a Japanese term that literally means split lines, used in Asian documents to indicate a text comment that is inset and wrapped.
        /// Warichu are commonly presented as inline comments, delimited by parentheses and having a smaller text size than the primary text.
        /// </summary>
        public const string Warichu = "Warichu";

        /// <summary>
        /// Warichu comment text.
        /// </summary>
        public const string WarichuText = "WT";

        /// <summary>
        /// Warichu punctuation.
        /// </summary>
        public const string WarichuPunctuation = "WP";
        #endregion

        #region List Elements

        /// <summary>
        /// List. Its immediate children can only be LI elements, or LI elements interspersed with Caption elements.
        /// </summary>
        public const string List = "L";

        /// <summary>
        /// List item. A list item may contain one or more labels and/or list item bodies.
        /// </summary>
        public const string ListItem = "LI";

        /// <summary>
        /// Text describing the items in the list. It could contain any structure element.
        /// </summary>
        public const string ListItemBody = "LBody";
        #endregion

        #region Table Elements

        /// <summary>
        /// Table.
        /// </summary>
        public const string Table = "Table";


        /// <summary>
        /// Table row.
        /// </summary>
        public const string TableRow = "TR";


        /// <summary>
        /// Table header cell.
        /// </summary>
        public const string TableHeaderCell = "TH";


        /// <summary>
        /// Table data cell.
        /// </summary>
        public const string TableDataCell = "TD";


        /// <summary>
        /// Table header row group.
        /// </summary>
        public const string TableHeader = "THead";


        /// <summary>
        /// Table body row group.
        /// </summary>
        public const string TableBody = "TBody";


        /// <summary>
        /// Table footer row group.
        /// </summary>
        public const string TableFooter = "TFoot";


        /// <summary>
        /// Table or figure caption.
        /// </summary>
        public const string Caption = "Caption";
        #endregion

        #region Illustration Elements

        /// <summary>
        /// Figure.
        /// </summary>
        public const string Figure = "Figure";


        /// <summary>
        /// Formula.
        /// </summary>
        public const string Formula = "Formula";
        #endregion

        #region Artifacts
        /// <summary>
        /// Artifact.
        /// </summary>
        public const string Artifact = "Artifact";
        #endregion
    }
}
