/*
 * Represents a font taken from PdfStandardFontFace and keeps its face, font dictionary, encoding
 * and metrics in step. Each face change goes through CreateFontDictionary. That method builds a
 * Type1 dictionary for enum values below 100 or otherwise hands the work to a DialogService, then
 * sets the encoding and refreshes the metrics. The Bold and Italic setters only choose a sibling
 * face and assign FontFace, which rebuilds only when the face actually changes. While
 * cidStandardFont is null, widths, ascent, line height and string encoding come from FileSet
 * tables indexed by the face's enum value; otherwise each of these is delegated.
 */
using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Fonts;
using Mivoza.Pdf.NetStandard;



namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF standard font.
    /// </summary>
    public class PdfStandardFont : PdfFont
    {
        /// <summary>
        /// Null on the simple Type1 path. It is set only by CreateFontDictionary, and every width,
        /// metric and encoding member below branches on it.
        /// </summary>
        private DialogService cidStandardFont;

        /// <summary>
        /// Its integer value is the index into each FileSet table used in this class.
        /// </summary>
        PdfStandardFontFace standardFontFace;

        /// <summary>
        /// Wraps an existing dictionary without calling CreateFontDictionary. The given dictionary
        /// is kept, cidStandardFont stays null and Size is not set here.
        /// </summary>
        internal PdfStandardFont(PdfCosDictionary dict)
        {
            FontCosDictionary = dict;

            string baseFont = dict.GetKeyValueAsString("/BaseFont", null);

            // A missing or unmatched /BaseFont leaves the face at its default, Helvetica (enum
            // value 0), because comparing null with these names is false.
            if (baseFont == "/Helvetica")
            {
                standardFontFace = PdfStandardFontFace.Helvetica;
            }
            else if (baseFont == "/Helvetica-Bold")
            {
                standardFontFace = PdfStandardFontFace.HelveticaBold;
            }
            else if (baseFont == "/Helvetica-Oblique")
            {
                standardFontFace = PdfStandardFontFace.HelveticaItalic;
            }
            else if (baseFont == "/Helvetica-BoldOblique")
            {
                standardFontFace = PdfStandardFontFace.HelveticaBoldItalic;
            }
            else if(baseFont == "/Times-Roman")
            {
                standardFontFace = PdfStandardFontFace.TimesRoman;
            }
            else if (baseFont == "/Times-Bold")
            {
                standardFontFace = PdfStandardFontFace.TimesRomanBold;
            }
            else if (baseFont == "/Times-Italic")
            {
                standardFontFace = PdfStandardFontFace.TimesRomanItalic;
            }
            else if (baseFont == "/Times-BoldItalic")
            {
                standardFontFace = PdfStandardFontFace.TimesRomanBoldItalic;
            }
            else if (baseFont == "/Courier")
            {
                standardFontFace = PdfStandardFontFace.Courier;
            }
            else if (baseFont == "/Courier-Bold")
            {
                standardFontFace = PdfStandardFontFace.CourierBold;
            }
            else if (baseFont == "/Courier-Oblique")
            {
                standardFontFace = PdfStandardFontFace.CourierItalic;
            }
            else if (baseFont == "/Courier-BoldOblique")
            {
                standardFontFace = PdfStandardFontFace.CourierBoldItalic;
            }
            else if (baseFont == "/Symbol")
            {
                standardFontFace = PdfStandardFontFace.Symbol;
            }
            else if (baseFont == "/ZapfDingbats")
            {
                standardFontFace = PdfStandardFontFace.ZapfDingbats;
            }
			
			 // Needed because CreateFontDictionary, which normally refreshes the metrics, is not
			 // run by this constructor.
			 UpdateFontMetrics();
        }
        

        /// <summary>
        /// Creates a new instance of PdfStandardFont class in Helvetica (Arial) font face.
        /// </summary>
        public PdfStandardFont() : this(PdfStandardFontFace.Helvetica, 10)
        {
            
        }
        
        /// <summary>
        /// Creates a new instance of PdfStandardFont class.
        /// </summary>
        /// <param name="fontFace">Font face.</param>
        /// <param name="size">Font size.</param>
        public PdfStandardFont(PdfStandardFontFace fontFace, double size)
        {
            // Size must be set before CreateFontDictionary, because the DialogService path is
            // built from the current Size.
            Size = size;
            standardFontFace = fontFace;
            Underline = false;
            Strikethrough = false;

            

            // Besides returning the dictionary, this call also sets cidStandardFont, encoding and
            // the metrics.
            FontCosDictionary = CreateFontDictionary();
            
        }
        
        /// <summary>
        /// Creates a new instance of PdfStandardFont class based on existing instance of PdfStandardFont class.
        /// </summary>
        /// <param name="font">Source PdfStandardFont instance.</param>
        public PdfStandardFont(PdfStandardFont font)
        {
            Size = font.Size;
            standardFontFace = font.FontFace;
            // These run after the face has been copied, so each setter finds the face already
            // matching and only updates base state. The explicit CreateFontDictionary below then
            // builds a dictionary separate from the source's.
            Italic = font.Italic;
            Bold = font.Bold;
            Underline = font.Underline;
            Strikethrough = font.Strikethrough;

            FontCosDictionary = CreateFontDictionary();
        }
          
        /// <summary>
        /// Gets or sets PdfStandardFontFace.
        /// </summary>
        public PdfStandardFontFace FontFace
        {
            get { return standardFontFace; }
            set
            { 
                // Assigning the current face does nothing, so the existing dictionary and metrics
                // are kept.
                if(standardFontFace != value)
                {
                    standardFontFace = value;

                    
                    FontCosDictionary = CreateFontDictionary();
                    
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a indication whether the font has a bold style.
        /// </summary>
        public override bool Bold
        {
            // Derived from the face alone, not from base state. True only for the four bold faces.
            get
            {
                bool bold = true;
                switch(standardFontFace)
                {
                    case PdfStandardFontFace.Helvetica:
                    case PdfStandardFontFace.HelveticaItalic:
                    case PdfStandardFontFace.TimesRoman:
                    case PdfStandardFontFace.TimesRomanItalic:
                    case PdfStandardFontFace.Courier:
                    case PdfStandardFontFace.CourierItalic:
                    case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
                        
                        bold = false;
                        break;
                 }
                
                
                return bold;
            }
            set
            {
                
                // Base state is updated first, even for Symbol and ZapfDingbats, whose face never
                // changes.
                base.Bold = value;


                PdfStandardFontFace newStandardFontFace = standardFontFace;
                
                // Picks the face in the same family with the same italic state. For example,
                // HelveticaItalic with value true becomes HelveticaBoldItalic. Setting true on a
                // face that is already bold leaves it unchanged.
                switch(standardFontFace)
                {
                    case PdfStandardFontFace.Helvetica:
                        if (value)
                        {
                            newStandardFontFace = PdfStandardFontFace.HelveticaBold;
                        }
                        break;
                        
                    case PdfStandardFontFace.HelveticaBold:

                        if (!value)
                        {
                            newStandardFontFace = PdfStandardFontFace.Helvetica;
                        }
                        break;
                    case PdfStandardFontFace.HelveticaItalic:
                        if (value)
                        {
                            newStandardFontFace = PdfStandardFontFace.HelveticaBoldItalic;
                        }
                        break;
                    
                    case PdfStandardFontFace.HelveticaBoldItalic:


                        if (!value)
                        {
                            newStandardFontFace = PdfStandardFontFace.HelveticaItalic;
                        }
                        break;
                    case PdfStandardFontFace.Courier:
                        if (value)
                        {

                            newStandardFontFace = PdfStandardFontFace.CourierBold;
                        }
                        break;
                        
                    case PdfStandardFontFace.CourierBold:

                        if (!value)
                        {

                            newStandardFontFace = PdfStandardFontFace.Courier;

                        }
                        break;
                    case PdfStandardFontFace.CourierItalic:
                        if (value)
                        {

                            newStandardFontFace = PdfStandardFontFace.CourierBoldItalic;
                        }
                        break;
                        
                    case PdfStandardFontFace.CourierBoldItalic:

                        if (!value)
                        {

                            newStandardFontFace = PdfStandardFontFace.CourierItalic;

                        }
                        break;
                    case PdfStandardFontFace.TimesRoman:
                        if (value)
                        {

                            newStandardFontFace = PdfStandardFontFace.TimesRomanBold;
                        }
                        break;
                        
                    case PdfStandardFontFace.TimesRomanBold:

                        if (!value)
                        {

                            newStandardFontFace = PdfStandardFontFace.TimesRoman;

                        }
                        break;
                    case PdfStandardFontFace.TimesRomanItalic:
                        if (value)
                        {

                            newStandardFontFace = PdfStandardFontFace.TimesRomanBoldItalic;
                        }
                        break;
                        
                    case PdfStandardFontFace.TimesRomanBoldItalic:
                       if (!value)
                        {

                            newStandardFontFace = PdfStandardFontFace.TimesRomanItalic;

                        }
                       break;

					   case PdfStandardFontFace.Symbol:
					   case PdfStandardFontFace.ZapfDingbats:
						   newStandardFontFace = standardFontFace;
						   break;
				}
				

                if (newStandardFontFace != standardFontFace)
                {
                    // Goes through the FontFace property, so the dictionary, encoding and metrics
                    // are rebuilt for the new face.
                    FontFace = newStandardFontFace;
                }
            }
        }
        

        /// <summary>
        /// Gets or sets a indication whether the font has an italic style.
        /// </summary>
        public override bool Italic
        {
            // True only for the four italic faces.
            get
            {
                bool italic = true;
                switch (standardFontFace)
                {
                    case PdfStandardFontFace.Helvetica:
                    case PdfStandardFontFace.HelveticaBold:
                    case PdfStandardFontFace.TimesRoman:
                    case PdfStandardFontFace.TimesRomanBold:
                    case PdfStandardFontFace.Courier:
                    case PdfStandardFontFace.CourierBold:
                    case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
                        
                        italic = false;
                        break;
                }
                
                return italic;
            }
            set
            {

                base.Italic = value;

                PdfStandardFontFace newStandardFontFace = standardFontFace;
                
                // Keeps the family and bold state. For example, TimesRomanBold with value true
                // becomes TimesRomanBoldItalic, and CourierItalic with value false becomes
                // Courier.
                switch (standardFontFace)
                {
                    case PdfStandardFontFace.Helvetica:
                        if (value)
                        {
                            newStandardFontFace = PdfStandardFontFace.HelveticaItalic;
                        }
                        break;
                        
                    case PdfStandardFontFace.HelveticaBold:

                        if (value)
                        {
                            newStandardFontFace = PdfStandardFontFace.HelveticaBoldItalic;
                        }
                        break;
                    case PdfStandardFontFace.HelveticaItalic:
                        if (!value)
                        {
                            newStandardFontFace = PdfStandardFontFace.Helvetica;
                        }
                        break;
                    
                    case PdfStandardFontFace.HelveticaBoldItalic:

                        if (!value)
                        {
                            newStandardFontFace = PdfStandardFontFace.HelveticaBold;
                        }
                        break;
                    case PdfStandardFontFace.Courier:
                        if (value)
                        {

                            newStandardFontFace = PdfStandardFontFace.CourierItalic;
                        }
                        break;
                        
                    case PdfStandardFontFace.CourierBold:
                        if (value)
                        {

                            newStandardFontFace = PdfStandardFontFace.CourierBoldItalic;
                        }
                        break;
                    case PdfStandardFontFace.CourierItalic:
                        if (!value)
                        {

                            newStandardFontFace = PdfStandardFontFace.Courier;

                        }
                        break;
                        
                    case PdfStandardFontFace.CourierBoldItalic:

                        if (!value)
                        {

                            newStandardFontFace = PdfStandardFontFace.CourierBold;

                        }
                        break;
                    case PdfStandardFontFace.TimesRoman:
                        if (value)
                        {

                            newStandardFontFace = PdfStandardFontFace.TimesRomanItalic;
                        }
                        break;
                        
                    case PdfStandardFontFace.TimesRomanBold:

                        if (value)
                        {

                            newStandardFontFace = PdfStandardFontFace.TimesRomanBoldItalic;

                        }
                        break;
                    case PdfStandardFontFace.TimesRomanItalic:
                        if (!value)
                        {

                            newStandardFontFace = PdfStandardFontFace.TimesRoman;
                        }
                        break;
                        
                    case PdfStandardFontFace.TimesRomanBoldItalic:

                        if (!value)
                        {

                            newStandardFontFace = PdfStandardFontFace.TimesRomanBold;

                        }
                        break;


					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
						newStandardFontFace = standardFontFace;
						break;
				}

                if (newStandardFontFace != standardFontFace)
                {
                    FontFace = newStandardFontFace;
                }
            }
        }

        /// <summary>
        /// On the simple path, returns the table width for the character's encoded code, not scaled
        /// by Size.
        /// </summary>
        internal override double GetCharWidth(char c)
        {
            if (cidStandardFont == null)
            {
               
                // Only the first encoded byte is used as the code into the face's width table.
                byte[] data = PcitureSettings.ReduceAction.EncodeText(c.ToString());

                return FileSet.charCodeWidths[(int)standardFontFace][data[0]];

            }

            return cidStandardFont.GetCidCharWidth(c);
        }

        internal override double ScaledAscent
        {
            get
            {
                if (cidStandardFont == null)
                {
                    // Uses the cap height scaled to the font size. For example, Size 12 with a cap
                    // height of 700 gives 12 * 700 / 1000 = 8.4.
                    return Size * FileSet.capHeights[(int)standardFontFace] / 1000;
                }

                return cidStandardFont.ScaledAscent;
            }
        }

        internal override double FontLineHeight
        {
            get 
            {

                if (cidStandardFont == null)
                { 
                    // On the simple path the line height is simply the font size.
                    return Size;
                }

                return cidStandardFont.FontLineHeight; 
            }
        }

        internal override bool IsSimpleFont
        {
            get 
            {

                if (cidStandardFont == null)
                { 
                    return true; 
                }

                return cidStandardFont.IsSimpleFont;
            }
        }

        /// <summary>
        /// Sets cidStandardFont, encoding and the metrics as side effects. The caller stores the
        /// returned dictionary in FontCosDictionary.
        /// </summary>
        private PdfCosDictionaryContainer CreateFontDictionary()
        {

            PdfCosDictionaryContainer dict = null;

            int fontFaceIndex = (int)standardFontFace;

            // Enum values below 100 build a Type1 dictionary here. Any other value delegates to a
            // DialogService created with the current face and Size.
            if (fontFaceIndex < 100)
            {
                cidStandardFont = null;
                dict = new PdfCosDictionaryContainer();
                dict[PdfNames.Type] = PdfNames.Font;
                dict[PdfNames.Subtype] = PdfNames.Type1;
                
                // The first twelve enum members are the Helvetica, Times and Courier faces. Symbol
                // and ZapfDingbats get no Encoding entry.
                if (fontFaceIndex < 12)
                {
                   dict[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                }

                dict[PdfNames.BaseFont] = new PdfCosName(FileSet.baseFontNames[fontFaceIndex]);

                // Replaced on every rebuild, so the encoding always matches the chosen path.
                encoding = new PcitureSettings();
            }
            else
            {

                cidStandardFont = new DialogService(standardFontFace, Size);

                // The dictionary comes from the DialogService. If it is not a
                // PdfCosDictionaryContainer, dict is null.
                dict = cidStandardFont.FontCosDictionary as PdfCosDictionaryContainer;

                encoding = new ToolbarList();
            }

            // Must run after cidStandardFont has been set, because UpdateFontMetrics branches on
            // it.
            UpdateFontMetrics();

            return dict;
        }

        private void UpdateFontMetrics()
        {
            if (cidStandardFont == null)
            {
                int fontFaceIndex = (int)standardFontFace;


                // Drops the first character of the stored base-font name to form the metrics name.
                string baseFont = FileSet.baseFontNames[fontFaceIndex].Substring(1);
                // Despite its name, this local holds the face's bounding box, which is passed as
                // the bbox argument.
                double[] widths = FileSet.boundingBoxes[fontFaceIndex];
                double ascent = FileSet.ascents[fontFaceIndex];
                double descent = FileSet.descents[fontFaceIndex];
                // The leading, stem and maximum-width values are not in the tables used here, so
                // they are 0.
                double leading = 0;
                double capHeight = FileSet.capHeights[fontFaceIndex];
                double xHeight = FileSet.xHeights[fontFaceIndex];
                double stemV = 0;
                double stemH = 0;
                double averageWidth = FileSet.averageWidths[fontFaceIndex];
                double maxWidth = 0;

                fontMetrics = new PdfFontMetrics(baseFont, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, widths);
            }
            else
            {
                // Reuses the DialogService's metrics object instead of building a new one.
                fontMetrics = cidStandardFont.Metrics;
            }
        }

        internal override byte[] EncodeStringOperand(string text, bool replacePair)
        {
            if (cidStandardFont == null)
            {
              
                // Wraps the result of EscapeText in parentheses to form a PDF literal string
                // operand.
                text = "(" + EscapeText(text) + ")";

                return PcitureSettings.ReduceAction.EncodeText(text);

            }
            
            // replacePair is only passed on here. The simple path above does not use it.
            return cidStandardFont.EncodeStringOperand(text, replacePair);
           
        }
    }
}
