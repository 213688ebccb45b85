using System;
using System.Text;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Type 3 font, whose glyphs are described using PDF operators.
    /// </summary>
    public class PdfType3Font : PdfFont
    {
		private PdfType3GlyphCollection glyphs;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfType3Font"/> class.
		/// </summary>
		public PdfType3Font() : this("Unknown")
		{ }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfType3Font"/> class.
        /// </summary>
        /// <param name="name">Name of the type3 font.</param>
        public PdfType3Font(string name)
		{
            // A null, empty or whitespace-only name falls back to "Unknown".
            if (name == null || String.IsNullOrEmpty(name.Trim()))
                name = "Unknown";

			FontCosDictionary = new PdfCosDictionaryContainer();

            FontCosDictionary[PdfNames.Name] = new PdfCosName("/" + name);
            FontCosDictionary[PdfNames.Type] = PdfNames.Font;
            FontCosDictionary[PdfNames.Subtype] = PdfNames.Type3;

            // Codes 0 to 255 are covered by default, with 256 widths that all start at zero.
            FontCosDictionary[PdfNames.FirstChar] = new PdfCosNumber(0);
            FontCosDictionary[PdfNames.LastChar] = new PdfCosNumber(255);
            FontCosDictionary[PdfNames.Widths] = new PdfCosArray(new double[256]);

            this.FontBBox = new PdfStandardRectangle(0, 0, 0, 0);
            this.FontMatrix = new PdfMatrix(1, 0, 0, 1, 0, 0);
            // The encoding maps every code 0 to 255 to a two-digit hex glyph name, the same name
            // the glyph collection uses as its CharProcs key.
            FontCosDictionary[PdfNames.Encoding] = CreateEncodingDictionary();
            FontCosDictionary[PdfNames.CharProcs] = new PdfCosDictionaryContainer();

            // Created last, because the collection reads the CharProcs dictionary from the font
            // when it is constructed.
            glyphs = new PdfType3GlyphCollection(this);
		}

		/// <summary>
		/// Gets glyph collection.
		/// </summary>
		public PdfType3GlyphCollection Glyphs 
		{
			get { return glyphs; }
		}

		/// <summary>
		/// Gets or set the first character code defined in the fonts Widths array.
		/// </summary>
		public byte FirstChar
        {
            // Falls back to 0 when the entry is missing.
            get { return (byte)FontCosDictionary.GetKeyValueAsInt(PdfNames.FirstChar, 0); }
            set { FontCosDictionary[PdfNames.FirstChar] = new PdfCosNumber(value); }
        }

		/// <summary>
		/// Gets or sets the last character code defined in the font's Widths array.
		/// </summary>
		public byte LastChar
        {
            get { return (byte)FontCosDictionary.GetKeyValueAsInt(PdfNames.LastChar, 0xFF); }
            set { FontCosDictionary[PdfNames.LastChar] = new PdfCosNumber(value); }
        }

		/// <summary>
		/// Gets or sets the font widths.
		/// </summary>
		public double[] Widths
        {
            get
            {
                double[] widths = null;

                PdfCosArray widthsArray = FontCosDictionary[PdfNames.Widths] as PdfCosArray;
                if (widthsArray != null)
                    widths = widthsArray.ToDoubleArray();

                return widths;
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("Widths");

                FontCosDictionary[PdfNames.Widths] = new PdfCosArray(value);
            }
        }

		/// <summary>
		/// Gets or sets the font bbox.
		/// </summary>
		public PdfStandardRectangle FontBBox
        {
            get
            {
                PdfStandardRectangle fontBBox = null;

                PdfCosArray fontBBoxArray = FontCosDictionary[PdfNames.FontBBox] as PdfCosArray;
                if (fontBBoxArray != null)
                {
                    // Arrays with fewer than four numbers give null rather than a partial
                    // rectangle.
                    if (fontBBoxArray.Length >= 4) fontBBox = new PdfStandardRectangle(fontBBoxArray);
                }

                return fontBBox;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("FontBBox");

                FontCosDictionary[PdfNames.FontBBox] = value.CosArray;
            }
        }

		/// <summary>
		/// Gets or sets the font matrix.
		/// </summary>
		public PdfMatrix FontMatrix
        {
            get
            {
                PdfMatrix fontMatrix = null;

                PdfCosArray fontMatrixArray = FontCosDictionary[PdfNames.FontMatrix] as PdfCosArray;
                if (fontMatrixArray != null)
                {
                    // Arrays with fewer than six numbers give null.
                    if (fontMatrixArray.Length >= 6)
                        fontMatrix = new PdfMatrix(fontMatrixArray.ToDoubleArray());
                }

                return fontMatrix;
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("FontMatrix");

                FontCosDictionary[PdfNames.FontMatrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
            }
        }

        private PdfCosDictionaryContainer CreateEncodingDictionary()
        {
            PdfCosDictionaryContainer encodingDictionary = new PdfCosDictionaryContainer();

            encodingDictionary[PdfNames.Type] = PdfNames.Encoding;

            // The Differences array starts at code 0 and then lists 256 names in order, so entry i
            // names code i, e.g. code 65 maps to /41.
            PdfCosArray differences = new PdfCosArray();
            differences.Add(new PdfCosNumber(0));
            for (int i = 0; i < 256; i++)
            {
                string charCode = i.ToString("x02");
                differences.Add(new PdfCosName("/" + charCode));
            }

            encodingDictionary[PdfNames.Differences] = differences;

            return encodingDictionary;
        }

		/// <summary>
		/// Gets value indicating whether this font uses custom encoding without <see cref="PdfEncoding"/> object.
		/// </summary>
		internal override bool IsSimpleFont
        {
            // Always true, because the encoding is the custom Differences table and not a
            // PdfEncoding object.
            get { return true; }
        }

		/// <summary>
		/// Get font size.
		/// </summary>
		internal override double ScaledAscent
        {
            get { return this.Size; }
        }

		/// <summary>
		/// Get font size.
		/// </summary>
		internal override double FontLineHeight
        {
            get { return this.Size; }
        }

		/// <summary>
		/// Gets font specific encoded character code depenting on <see cref="PdfEncoding"/>.
		/// </summary>
		internal override byte[] EncodeStringOperand(string text, bool addWhitespaceBefore)
        {
            // The escaped text is wrapped in parentheses to make a PDF literal string; the second
            // argument is not used.
            text = "(" + EscapeText(text) + ")";

            return PcitureSettings.ReduceAction.EncodeText(text);
        }

		/// <summary>
		/// Gets width of the specified character.
		/// </summary>
		internal override double GetCharWidth(char charCode)
        {
            double width = 0;

            // The character is cut to one byte first, so characters above 255 wrap around to a
            // byte code.
            int charWidthIndex = (byte)charCode - FirstChar;
            // Codes below FirstChar, above LastChar or beyond the end of the Widths array give a
            // width of zero.
            if (charWidthIndex >= 0)
            {
                if ((byte)charCode <= LastChar)
                {
                    double[] charWidths = Widths;

                    if (charWidthIndex < charWidths.Length)
                        width = charWidths[charWidthIndex];
                }
            }

            PdfPoint t = FontMatrix.GetScaleFromMatrix();
            // Widths are in glyph space; the font matrix scale turns them into thousandths of text
            // space, e.g. a width of 500 with a 0.001 scale gives 500.
            return width * t.X * 1000;
        }
	}
}
