/*
 * Provides the shared base for document fonts. It gives each font a random six-letter label, holds
 * size, style and decoration settings, and measures and encodes text, while per-character widths,
 * string operands and metrics come from subclasses. GetTextWidth sums GetCharWidth values, and
 * both GetFittedTextLength and EncodeJustifiedText rely on it, so a subclass's width table drives
 * line fitting and justification. The font dictionary must be assigned before BaseFontName or
 * BaseFontNameWithoutSubset is read. CreateFont picks a concrete subclass from an existing
 * dictionary by its /Subtype, /BaseFont, /FontDescriptor, /Widths and /DescendantFonts entries.
 */
using System;
using System.Text;
using System.Globalization;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Fonts;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents font which could be used in the documents for displaying text.
    /// </summary>
    public abstract class PdfFont
    {
        #region Internal fields
        /// <summary>
        /// Font label in the document.
        /// </summary>
        protected string label;

        /// <summary>
        /// Font encoding.
        /// </summary>
        protected PdfEncoding encoding;

        /// <summary>
        /// Font metrics.
        /// </summary>
        protected PdfFontMetrics fontMetrics;

        /// <summary>
        /// Dictionary that describes the font in the document; BaseFontName reads /BaseFont from
        /// it, so it must be set before that property or BaseFontNameWithoutSubset is used.
        /// </summary>
        private PdfCosDictionary fontCosDictionary;

        private double size;
        private bool bold;
        private bool italic;

        private bool underline;
        private bool strikethrough;

        private double strikethroughOffset;

        PdfTextRenderingMode textRenderingMode = PdfTextRenderingMode.Default;
        #endregion

        /// <summary>
        /// Builds the label as a slash, six uppercase letters and a plus sign, giving the form
        /// /ABCDEF+.
        /// </summary>
        internal PdfFont()
        {
            // Folds the 16 GUID bytes into one integer, weighting byte i by 2 to the power 15
            // minus i, so fonts created within the same tick still get different random seeds.
            Guid uniqueId = Guid.NewGuid();
            byte[] guidBytes = uniqueId.ToByteArray();
            int num = 0;
            for (int i = 0; i < guidBytes.Length; i++)
            {
                num += guidBytes[i] * (1 << (15 - i));
            }

            Random random = new Random(Environment.TickCount + num);
            // Next(26) gives 0 to 25, and adding 65 moves it onto the character codes of A to Z.
            int c1 = random.Next(26) + 65;
            int c2 = random.Next(26) + 65;
            int c3 = random.Next(26) + 65;
            int c4 = random.Next(26) + 65;
            int c5 = random.Next(26) + 65;
            int c6 = random.Next(26) + 65;


            label = string.Format(CultureInfo.InvariantCulture, @"/{0}{1}{2}{3}{4}{5}+", (Char)c1, (Char)c2, (Char)c3, (Char)c4, (Char)c5, (Char)c6);
        }

        public PdfTextRenderingMode TextRenderingMode
        {
            get { return textRenderingMode; }
            set { textRenderingMode = value; }
        }
        internal PdfEncoding FontEncoding
        {
            get { return this.encoding; }
            set { this.encoding = value; }
        }

        /// <summary>
        /// Gets font metrics.
        /// </summary>
        public PdfFontMetrics Metrics
        {
            get { return this.fontMetrics; }
        }

        internal PdfCosDictionary FontCosDictionary
        {
            get { return this.fontCosDictionary; }
            set { this.fontCosDictionary = value; }
        }

        internal virtual bool UseKerning
        {
            get { return false; }
        }

        /// <summary>
        /// Drops everything up to and including the first plus sign and restores the leading slash,
        /// so /ABCDEF+Name becomes /Name; a name without a plus sign comes back unchanged, and a
        /// missing /BaseFont gives an empty string.
        /// </summary>
        internal string BaseFontNameWithoutSubset
        {
            get
            {
                string baseFontName = BaseFontName;

                int index = baseFontName.IndexOf(@"+");
                if (index >= 0)
                    baseFontName = @"/" + baseFontName.Substring(index + 1);

                return baseFontName;
            }
        }

        internal string BaseFontName
        {
            // Returns an empty string when the dictionary has no /BaseFont entry.
            get { return this.fontCosDictionary.GetKeyValueAsString("/BaseFont", ""); }
        }

        internal abstract double ScaledAscent
        {
            get;
        }

        internal abstract double FontLineHeight
        {
            get;
        }

        /// <summary>
        /// Converts unicode string to byte array that may be used in Pdf document to display string.
        /// </summary>
        /// <param name="text">String which should be converted.</param>
        /// <returns>Returns array of bytes which could be used to display string using this font in a document.</returns>
        public virtual byte[] EncodeString(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            // Builds the full operand, then drops its first and last byte, which strips the
            // delimiters when the subclass wraps the operand in one delimiter byte at each end;
            // the result is always two bytes shorter than the operand.
            var b = this.EncodeStringOperand(text, false);
            byte[] buffer = new byte[b.Length - 2];
            Array.Copy(b, 1, buffer, 0, buffer.Length);
            return buffer;
        }

        internal abstract bool IsSimpleFont
        {
            get;
        }

        internal abstract byte[] EncodeStringOperand(string text, bool option);

        /// <summary>
        /// Stretches a line to the given width by inserting the same numeric adjustment at every
        /// space. The adjustment is 1000 times the spare width divided by the space count and the
        /// size: width 100, text width 80, 4 spaces and size 10 give 1000 × 20 / 4 / 10 = 500,
        /// written as -500.
        /// </summary>
        internal virtual byte[] EncodeJustifiedText(string text, double width, bool option)
        {
            string spacing = string.Empty;
            int spaceCount = 0;
            int i = 0;

            // Spaces are counted before escaping; escaping never adds or removes spaces, so the
            // count stays valid.
            while (i < text.Length)
            {
                if (text[i] == ' ')
                    spaceCount++;
                i++;
            }

            text = this.EscapeText(text);
            double offset = 0;

            if (spaceCount > 0)
            {
                offset = 1000 * (width - this.GetTextWidth(text)) / spaceCount / this.Size;
                // Each space becomes a close parenthesis, the negated adjustment, an open
                // parenthesis and the space itself, so a b turns into (a)-500( b) once wrapped,
                // and the space is still drawn.
                spacing = string.Format(CultureInfo.InvariantCulture, "){0:0.######}( ", -offset);
                text = text.Replace(" ", spacing);
            }

            text = "(" + text + ")";
            return NetStandard.PcitureSettings.ReduceAction.EncodeText(text);
        }

        /// <summary>
        /// Backslashes are doubled first, so the backslashes added by the later replacements are
        /// not doubled again. Control characters become backslash escapes, and parentheses are
        /// escaped so they cannot end the string early; for example, a(b becomes a\(b.
        /// </summary>
        internal virtual string EscapeText(string text)
        {
            StringBuilder st = new StringBuilder(text);
            st.Replace(@"\", @"\\");
            st.Replace("\n", @"\n");
            st.Replace("\r", @"\r");
            st.Replace("\t", @"\t");
            st.Replace("\b", @"\b");
            st.Replace("\f", @"\f");
            st.Replace("(", @"\(");
            st.Replace(")", @"\)");

            return st.ToString();
        }

        internal virtual void RegisterUsedGlyphs(string text)
        {
        }

        /// <summary>
        /// Gets number of text characters which could be placed with specified width.
        /// </summary>
        /// <param name="text">Text to place.</param>
        /// <param name="width">Width in which text should be placed.</param>
        /// <param name="slo">Options used for placing text.</param>
        /// <returns>Returns number of characters which could be placed in the specified width.</returns>
        protected internal virtual int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
        {
            // Splits the text into tokens and adds whole tokens while their summed width fits. A
            // token is a run of non-separator characters, a single space or line-break character,
            // or a CR LF pair. A word that would overflow ends the line, except the first word,
            // which is always taken and then checked on its own. Spaces and line breaks are added
            // even when they overflow, and a line-break token is counted and then ends the scan.
            int result = 0;
            int length = 0;
            // Leading spaces removed in justified mode; their count is added back so the result
            // refers to positions in the original text.
            int trimmed = 0;


            double totalWidth = 0;
            char[] trimChars = new char[] { ' ' };
            char[] separators = new char[] { ' ', '\r', '\n' };

            bool isWord = false;

            bool isFirstWord = true;

            string remaining;
            if (slo.HorizontalAlign == PdfStringHorizontalAlign.Justified)
            {
                remaining = text.TrimStart(trimChars);
                trimmed = text.Length - remaining.Length;
            }
            else
            {
                remaining = text;
            }

            do
            {
                int index = remaining.IndexOfAny(separators);
                string currentWord;
                if (index >= 0)
                {
                    if (index == 0)
                    {
                        length = 1;
                        // A CR followed by LF is consumed as one two-character token, so the line
                        // ends after both.
                        if (remaining[0] == '\r')
                        {
                            if (remaining.Length > 1)
                            {
                                if (remaining[1] == '\n')
                                    length = 2;
                            }
                        }

                        isWord = false;
                    }
                    else
                    {
                        length = index;
                        isWord = true;
                    }
                    currentWord = remaining.Substring(0, length);
                    remaining = remaining.Substring(length);
                }
                else
                {
                    currentWord = remaining;
                    length = currentWord.Length;
                    remaining = "";
                    isWord = true;
                }

                double wordWidth = this.GetTextWidth(currentWord);

                // Only a word other than the first can end the line by overflowing; for "ab cd"
                // where "cd" no longer fits, the result is 3.
                if (isWord && totalWidth + wordWidth > width && !isFirstWord)
                    break;

                totalWidth += wordWidth;
                result += length;

                // The first word is checked once against the full width. When it is wider and
                // ForceLongWordsWrap is set, the result becomes the number of its leading
                // characters that fit. Otherwise the consumed count is returned negated, for
                // example -6 for a six-character word with nothing before it.
                if (isWord && isFirstWord)
                {
                    isFirstWord = false;
                    if (wordWidth > width)
                    {
                        if (slo.ForceLongWordsWrap)
                        {
                            double partWidth = 0;
                            double charWidth = 0;
                            // The count restarts at zero and grows one character of this word at a
                            // time until the next character would overflow.
                            result = 0;
                            while (result < currentWord.Length)
                            {
                                charWidth = this.GetTextWidth(currentWord.Substring(result, 1));
                                if (partWidth + charWidth > width)
                                    break;

                                partWidth += charWidth;
                                result++;
                            }

                        }
                        else
                        {
                            result = -result;
                        }

                        break;

                    }
                }

                // After a CR or LF token has been counted, the line ends there.
                if (currentWord != "")
                {
                    if (currentWord[0] == '\r')
                        break;

                    if (currentWord[0] == '\n')
                        break;
                }
            } while (remaining != "");

            // The trimmed leading spaces are added back, to a negated result as well.
            return result + trimmed;
        }

        /// <summary>
        /// Gets or sets font size.
        /// </summary>
        public double Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        /// <summary>
        /// Gets or sets value which determines whether font is bold or not.
        /// </summary>
        public virtual bool Bold
        {
            get { return this.bold; }
            set { this.bold = value; }
        }

        /// <summary>
        /// Gets or sets value which determines whether font is italic or not.
        /// </summary>
        public virtual bool Italic
        {
            get { return this.italic; }
            set { this.italic = value; }
        }

        /// <summary>
        /// Gets or sets value which determines whether text is underlined or not.
        /// </summary>
        public bool Underline
        {
            get { return this.underline; }
            set { this.underline = value; }
        }

        /// <summary>
        /// Gets or sets value which determines whether text is struck or not.
        /// </summary>
        public bool Strikethrough
        {
            get { return this.strikethrough; }
            set { this.strikethrough = value; }
        }

        /// <summary>
        /// Gets or sets value which informs at what level line which is used for striking should be placed below baseline.
        /// This value is relative to Size property. So total strikethough offset from baseline would be Size * StrickethroughOffset.
        /// </summary>
        public double StrikethroughOffset
        {
            get { return this.strikethroughOffset; }
            set { this.strikethroughOffset = value; }
        }


        /// <summary>
        /// Sums GetCharWidth values, which are in thousandths of the size, then scales by Size /
        /// 1000; widths 500 and 1000 at size 10 give 15. A null text adds no glyph width.
        /// </summary>
        internal virtual double GetTextWidth(string text)
        {
            double total = 0;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    total += this.GetCharWidth(text[i]);
                }
            }

            // Only when the font is both bold and italic, Size / 10 × 0.39 is added once per call,
            // not per character; at size 10 that is 0.39.
            double fakebold = 0;
            if (this.Bold)
            {
                if (this.Italic)
                {
                    fakebold = (this.Size / 10) * 0.39;
                }
            }

            return total * this.Size / 1000 + fakebold;
        }

        internal abstract double GetCharWidth(char ch);

        /// <summary>
        /// Chooses the subclass from /Subtype. Returns null for any other subtype, and for a /Type0
        /// font that is not in the ImageDesigner name table and has no /DescendantFonts.
        /// </summary>
        internal static PdfFont CreateFont(PdfCosDictionary fontDictionary)
        {
            PdfFont font = null;

            string fontType = fontDictionary.GetKeyValueAsString(@"/Subtype", "");
            string baseFontName = fontDictionary.GetKeyValueAsString("/BaseFont", "");
            if (fontType == @"/Type1")
            {
                // With a descriptor, a /Type1 font becomes a standard font only when its /BaseFont
                // is in FileSet.baseFontNames and it has no /Widths; in every other case it is
                // loaded as a Type1 font.
                if (fontDictionary[PdfNames.FontDescriptor] is PdfCosDictionary)
                {
                    if (Array.IndexOf(FileSet.baseFontNames, baseFontName) != -1)
                    {
                        if ((fontDictionary[PdfNames.Widths] == null))
                        {
                            font = new PdfStandardFont(fontDictionary);
                        }
                        else
                        {
                            font = new PdfType1Font(fontDictionary);
                        }
                    }
                    else
                    {
                        font = new PdfType1Font(fontDictionary);
                    }
                }
                else
                {
                    // Without a descriptor the font is a standard font, and a missing /Encoding is
                    // written into the given dictionary as WinAnsiEncoding after the font is
                    // constructed.
                    font = new PdfStandardFont(fontDictionary);
                    if (fontDictionary[PdfNames.Encoding] == null)
                    {
                        fontDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    }
                }
            }
            else if (fontType == @"/TrueType")
            {
                font = new PdfTrueTypeFont(fontDictionary, false);
            }
            else if (fontType == @"/Type0")
            {
                // A /Type0 font whose /BaseFont equals one of the names in
                // ImageDesigner.currentUrl goes to DialogService.
                if (Array.IndexOf(ImageDesigner.currentUrl, baseFontName) != -1)
                {
                    font = new DialogService(fontDictionary);
                }
                else
                {
                    PdfCosArray descendants = fontDictionary.GetKeyValueAsArray("/DescendantFonts", null);
                    if (descendants != null)
                    {
                        // Otherwise the first descendant's /Subtype decides: /CIDFontType2 is
                        // loaded as a TrueType font, and every other value goes to DialogService.
                        fontType = (descendants[0] as PdfCosDictionary).GetKeyValueAsString(@"/Subtype", "");
                        if (fontType == @"/CIDFontType2")
                        {
                            font = new PdfTrueTypeFont(fontDictionary, false);
                        }
                        else
                        {
                            font = new DialogService(fontDictionary);
                        }
                    }
                }
            }

            return font;
        }
    }
}
