using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// Provides text-related utilities.
    /// </summary>
    public class PdfTextEngine
    {
        internal PdfTextEngine() { }

        /// <summary>
        /// Measures the size of the specified string when it is drawn with font.
        /// </summary>
        /// <param name="s">The string to measure.</param>
        /// <param name="font"><see cref="PdfFont"/> that defines the text format.</param>
        /// <exception cref="ArgumentNullException">Argument <paramref name="s"/> or <paramref name="font"/> is null.</exception>
        public static PdfSize MeasureString(string s, PdfFont font)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }
            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            // Height is a single line height whatever the string holds; line breaks inside s are
            // not counted.
            return new PdfSize() { Width = font.GetTextWidth(s), Height = font.FontLineHeight };
        }

        /// <summary>
        /// Wraps specified string into the specified width.
        /// </summary>
        /// <param name="s">The string to wrap.</param>
        /// <param name="font"><see cref="PdfFont"/> that defines the text format.</param>
        /// <param name="width">The width of rectangle.</param>
        /// <returns>Collection of the <see cref="PdfTextLine"/> objects.</returns>
        /// <exception cref="ArgumentNullException">Argument <paramref name="s"/> or <paramref name="font"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="width"/> is less than or equal to 0.</exception>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width)
        {
            return PdfTextEngine.WrapString(s, font, width, false);
        }

        /// <summary>
        /// Wraps specified string into the specified width.
        /// </summary>
        /// <param name="s">The string to wrap.</param>
        /// <param name="font"><see cref="PdfFont"/> that defines the text format.</param>
        /// <param name="width">The width of rectangle.</param>
        /// <param name="forceLongWordsWrap">If true then long words wrap is forced.</param>
        /// <returns>Collection of the <see cref="PdfTextLine"/> objects.</returns>
        /// <exception cref="ArgumentNullException">Argument <paramref name="s"/> or <paramref name="font"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="width"/> is less than or equal to 0.</exception>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }
            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }
            // Zero and negative widths are rejected here because the layout step has no usable
            // width to wrap into.
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
            }

            List<PdfTextLine> lines = new List<PdfTextLine>();

            PdfStringLayoutOptions options = new PdfStringLayoutOptions();
            options.Width = width;
            options.ForceLongWordsWrap = forceLongWordsWrap;

            // The layout step does the actual breaking; this method only trims each piece and
            // measures it.
            List<string> layoutStringLines = Mivoza.Pdf.NetStandard.SolutionEventArgs.DeployIcon(s, font, options);

            for (int i = 0; i < layoutStringLines.Count; i++)
            {
                // Trailing spaces, tabs and line breaks are dropped so the measured width covers
                // only visible text; leading whitespace is kept.
                string line = layoutStringLines[i].TrimEnd(new char[] { ' ', '\r', '\n', '\t' });

                // Each rectangle sits at the origin; placing lines one below another is left to
                // the caller.
                PdfTextLine textLine = new PdfTextLine(line, new PdfVisualRectangle(0, 0, font.GetTextWidth(line), font.FontLineHeight));
                lines.Add(textLine);
            }
            // The result is read-only for callers.
            return new PdfTextLineCollection(lines);
        }

        /// <summary>
        /// Gets height of the specified string wrapped into the specified rectangle.
        /// </summary>
        /// <param name="s">The string to wrap.</param>
        /// <param name="font"><see cref="PdfFont"/> that defines the text format.</param>
        /// <param name="width">The width of rectangle.</param>
        /// <returns>The height of the wrapped text string.</returns>
        /// <exception cref="ArgumentNullException">Argument <paramref name="s"/> or <paramref name="font"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="width"/> is less than or equal to 0.</exception>
        public static double GetStringHeight(string s, PdfFont font, double width)
        {
            return PdfTextEngine.GetStringHeight(s, font, width, false);
        }

        /// <summary>
        /// Gets height of the specified string wrapped into the specified rectangle.
        /// </summary>
        /// <param name="s">The string to wrap.</param>
        /// <param name="font"><see cref="PdfFont"/> that defines the text format.</param>
        /// <param name="width">The width of rectangle.</param>
        /// <param name="forceLongWordsWrap">If true then long words wrap is forced.</param>
        /// <returns>The height of the wrapped text string.</returns>
        /// <exception cref="ArgumentNullException">Argument <paramref name="s"/> or <paramref name="font"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="width"/> is less than or equal to 0.</exception>
        public static double GetStringHeight(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            // Height is line count times line height, so three wrapped lines at a line height of
            // 12 give 36; no extra gap is added between lines.
            return PdfTextEngine.WrapString(s, font, width, forceLongWordsWrap).Count * font.FontLineHeight;
        }

        /// <summary>
        /// Gets sub string of a specified string which is fit to the specified rectangle size.
        /// </summary>
        /// <param name="s">The string which sub string with appropriate size should be get.</param>
        /// <param name="font"><see cref="PdfFont"/> that defines the text format.</param>
        /// <param name="width">The width of rectangle.</param>
        /// <param name="height">The height of rectangle.</param>
        /// <returns>A sub-string of the specified string or string.Empty.</returns>
        /// <exception cref="ArgumentNullException">Argument <paramref name="s"/> or <paramref name="font"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="width"/> is less than or equal to 0.</exception>
        public static string GetStringInBox(string s, PdfFont font, double width, double height)
        {
            return PdfTextEngine.GetStringInBox(s, font, width, height, false);
        }

        /// <summary>
        /// Gets sub string of a specified string which is fit to the specified rectangle size.
        /// </summary>
        /// <param name="s">The string which sub-string with appropriate size should be get.</param>
        /// <param name="font"><see cref="PdfFont"/> that defines the text format.</param>
        /// <param name="width">The width of rectangle.</param>
        /// <param name="height">The height of rectangle.</param>
        /// <param name="forceLongWordsWrap">If true then long words wrap is forced.</param>
        /// <returns>A sub-string of the specified string or string.Empty.</returns>
        /// <exception cref="ArgumentNullException">Argument <paramref name="s"/> or <paramref name="font"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="width"/> is less than or equal to 0.</exception>
        public static string GetStringInBox(string s, PdfFont font, double width, double height, bool forceLongWordsWrap)
        {
            // Height is not validated; zero or negative height yields an empty string through the
            // line count below.
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }
            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
            }

            PdfStringLayoutOptions options = new PdfStringLayoutOptions();
            options.Width = width;
            options.ForceLongWordsWrap = forceLongWordsWrap;

            // Unlike WrapString, the lines are not trimmed, so the returned text keeps any
            // trailing separators the layout left on them.
            List<string> wrappedStringLines = Mivoza.Pdf.NetStandard.SolutionEventArgs.DeployIcon(s, font, options);
            // Only whole lines count: with height 30 and line height 12, 30 / 12 = 2.5 truncates
            // to 2 lines. The Math.Min guard keeps the loop inside the list when the box is taller
            // than the text.
            int linesToDisplayCount = Math.Min((int)(height / font.FontLineHeight), wrappedStringLines.Count);

            StringBuilder subString = new StringBuilder();
            for (int i = 0; i < linesToDisplayCount; i++)
            {
                // Lines are joined with no separator added, so any spacing between them comes from
                // the layout output itself.
                subString.Append(wrappedStringLines[i]);
            }
            return subString.ToString();
        }
    }

    /// <summary>
    /// Representst text line which is a part of text.
    /// </summary>
    public class PdfTextLine
    {
        private string textImpl;
        private PdfVisualRectangle rectImpl;

        /// <summary>
        /// Text and rectangle are stored as given; WrapString passes the trimmed text and its
        /// measured width.
        /// </summary>
        internal PdfTextLine(string text, PdfVisualRectangle rectangle)
        {
            textImpl = text;
            rectImpl = rectangle;
        }

        /// <summary>
        /// Gets the string value of text line.
        /// </summary>
        public string Text
        {
            get
            {
                return textImpl;
            }
            internal set
            {
                textImpl = value;
            }
        }

        /// <summary>
        /// Gets rectangle which represents location and size of text line.
        /// </summary>
        public PdfVisualRectangle Rectangle
        {
            get
            {
                return rectImpl;
            }
            internal set
            {
                rectImpl = value;
            }
        }
    }

    /// <summary>
    /// Represents collection of text lines.
    /// </summary>
    public class PdfTextLineCollection : ReadOnlyCollection<PdfTextLine>
    {
        /// <summary>
        /// Wraps the given list without copying it, so later changes to that list would show
        /// through.
        /// </summary>
        internal PdfTextLineCollection(IList<PdfTextLine> list)
            : base(list)
        { }
    }
}
