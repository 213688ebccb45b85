namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator types. 
    /// </summary>
    public enum PdfContentStreamOperatorType
    {
        /// <summary>
        /// Close, fill, and stroke path using non-zero winding number rule.
        /// </summary>
        CloseFillNonZeroStroke = 'b',

        /// <summary>
        /// Fill and stroke path using non-zero winding number rule.
        /// </summary>
        FillNonZeroStroke = 'B',

        /// <summary>
        /// Close, fill, and stroke path using even-odd rule.
        /// </summary>
        CloseFillEvenOddStroke = 'b' << 8 | '*',

        /// <summary>
        /// Fill and stroke path using even-odd rule.
        /// </summary>
        FillEvenOddStroke = 'B' << 8 | '*',

        /// <summary>
        /// Begin marked content sequence with property list.
        /// </summary>
        BeginMarkedContentPropertyList = 'B' << 16 | 'D' << 8 | 'C',

        /// <summary>
        /// Begin inline image object.
        /// </summary>
        BeginImage = 'B' << 8 | 'I',

        /// <summary>
        /// Begin marked content sequence.
        /// </summary>
        BeginMarkedContent = 'B' << 16 | 'M' << 8 | 'C',

        /// <summary>
        /// Begin text object.
        /// </summary>
        BeginText = 'B' << 8 | 'T',

        /// <summary>
        /// Begin compatibility section.
        /// </summary>
        BeginCompatibilitySection = 'B' << 8 | 'X',

        /// <summary>
        /// Append curved segment to path (three control points).
        /// </summary>
        CCurveTo = 'c',

        /// <summary>
        /// Concatenate matrix to current transformation matrix.
        /// </summary>
        ConcatenateMatrix = 'c' << 8 | 'm',

        /// <summary>
        /// Set colour space for fill operations.
        /// </summary>
        SetFillColorSpace = 'c' << 8 | 's',

        /// <summary>
        /// Set colour space for stroking operations.
        /// </summary>
        SetStrokeColorSpace = 'C' << 8 | 'S',

        /// <summary>
        /// Set line dash pattern.
        /// </summary>
        SetLineDashPattern = 'd',

        /// <summary>
        /// Set glyph width in Type 3 font.
        /// </summary>                
        SetType3GlyphWidth = 'd' << 8 | '0',

        /// <summary>
        /// Set glyph width and bounding box in Type 3 font.
        /// </summary>
        SetType3GlyphWidthAndBoundingBox = 'd' << 8 | '1',

        /// <summary>
        /// Display named XObject.
        /// </summary>
        DisplayXObject = 'D' << 8 | 'o',

        /// <summary>
        /// Define marked content point with property list.
        /// </summary>
        DefineMarkedContentPropertyList = 'D' << 8 | 'P',

        /// <summary>
        /// End inline image object.
        /// </summary>
        EndImage = 'E' << 8 | 'I',

        /// <summary>
        /// End marked content sequence.
        /// </summary>
        EndMarkedContent = 'E' << 16 | 'M' << 8 | 'C',

        /// <summary>
        /// End text object.
        /// </summary>
        EndText = 'E' << 8 | 'T',

        /// <summary>
        /// End compatibility section.
        /// </summary>
        EndCompatibilitySection = 'E' << 8 | 'X',

        /// <summary>
        /// Fill path using non-zero winding number rule.
        /// </summary>
        FillNonZero = 'f',

        /// <summary>
        /// Fill path using non-zero winding number rule (obsolete).
        /// </summary>
        FillNonZero2 = 'F',

        /// <summary>
        /// Fill path using even-odd rule.
        /// </summary>
        FillOddEven = 'f' << 8 | '*',

        /// <summary>
        /// Set gray level for fill operations.
        /// </summary>
        SetGrayFill = 'g',

        /// <summary>
        /// Set gray level for stroking operations.
        /// </summary>
        SetGrayStroke = 'G',

        /// <summary>
        /// Set parameters from graphics state parameter dictionary.
        /// </summary>
        SetGraphicsState = 'g' << 8 | 's',

        /// <summary>
        /// Close subpath.
        /// </summary>
        CloseSubpath = 'h',

        /// <summary>
        /// Set flatness tolerance.
        /// </summary>
        SetFlatnessTolerance = 'i',

        /// <summary>
        /// Begin inline image data.
        /// </summary>
        BeginImageData = 'I' << 8 | 'D',

        /// <summary>
        /// Set line join style.
        /// </summary>
        SetLineJoin = 'j',

        /// <summary>
        /// Set line cap style.
        /// </summary>
        SetLineCap = 'J',

        /// <summary>
        /// Set CMYK colour for fill operations.
        /// </summary>
        SetCmykFill = 'k',

        /// <summary>
        /// Set CMYK colour for stroking operations.
        /// </summary>
        SetCmykStroke = 'K',

        /// <summary>
        /// Append straight line segment to path.
        /// </summary>
        LineTo = 'l',

        /// <summary>
        /// Begin new subpath.
        /// </summary>
        MoveTo = 'm',

        /// <summary>
        /// Set miter limit.
        /// </summary>
        SetMiterLimit = 'M',

        /// <summary>
        /// Define marked content point.
        /// </summary>
        DefineMarkedContent = 'M' << 8 | 'P',

        /// <summary>
        /// End path without filling or stroking.
        /// </summary>
        EndPath = 'n',

        /// <summary>
        /// Save graphics state.
        /// </summary>
        SaveGraphicsState = 'q',

        /// <summary>
        /// Restore graphics state.
        /// </summary>
        RestoreGraphicsState = 'Q',

        /// <summary>
        /// Append rectangle to path.
        /// </summary>
        Rectangle = 'r' << 8 | 'e',

        /// <summary>
        /// Set RGB colour for fill operations.
        /// </summary>
        SetRgbFill = 'r' << 8 | 'g',

        /// <summary>
        /// Set RGB colour for stroking operations.
        /// </summary>
        SetRgbStroke = 'R' << 8 | 'G',

        /// <summary>
        /// Set colour rendering intent.
        /// </summary>
        SetRenderingIntent = 'r' << 8 | 'i',

        /// <summary>
        /// Close and stroke path.
        /// </summary>
        CloseStroke = 's',

        /// <summary>
        /// Stroke path.
        /// </summary>
        Stroke = 'S',

        /// <summary>
        /// Set colour for fill operations.
        /// </summary>
        SetFillColor = 's' << 8 | 'c',

        /// <summary>
        /// Set colour for stroking operations.
        /// </summary>
        SetStrokeColor = 'S' << 8 | 'C',

        /// <summary>
        /// Set colour for fill operations (special colour spaces).
        /// </summary>
        SetFillColorN = 's' << 16 | 'c' << 8 | 'n',

        /// <summary>
        /// Set colour for stroking operations (special colour spaces).
        /// </summary>
        SetStrokeColorN = 'S' << 16 | 'C' << 8 | 'N',

        /// <summary>
        /// Paint area defined by shading pattern.
        /// </summary>
        SetShading = 's' << 8 | 'h',

        /// <summary>
        /// Move to start of next text line.
        /// </summary>
        MoveStartNextTextLine = 'T' << 8 | '*',

        /// <summary>
        /// Set character spacing.
        /// </summary>
        SetCharacterSpacing = 'T' << 8 | 'c',

        /// <summary>
        /// Move text position.
        /// </summary>
        MoveTextPosition = 'T' << 8 | 'd',

        /// <summary>
        /// Move text position and set leading.
        /// </summary>
        MoveTextPositionSetLeading = 'T' << 8 | 'D',

        /// <summary>
        /// Set current font and size.
        /// </summary>
        SetTextFontAndSize = 'T' << 8 | 'f',

        /// <summary>
        /// Show text string.
        /// </summary>
        ShowText = 'T' << 8 | 'j',

        /// <summary>
        /// Show text, allowing individual glyph positioning.
        /// </summary>
        ShowText2 = 'T' << 8 | 'J',

        /// <summary>
        /// Set text leading.
        /// </summary>
        SetTextLeading = 'T' << 8 | 'L',

        /// <summary>
        /// Set text matrix and text line matrix.
        /// </summary>
        SetTextMatrix = 'T' << 8 | 'm',

        /// <summary>
        /// Set text rendering mode.
        /// </summary>
        SetTextRendering = 'T' << 8 | 'r',

        /// <summary>
        /// Set text rise.
        /// </summary>
        SetTextRise = 'T' << 8 | 's',

        /// <summary>
        /// Set word spacing.
        /// </summary>
        SetWordSpacing = 'T' << 8 | 'w',

        /// <summary>
        /// Set horizontal scaling.
        /// </summary>
        SetTextHorizontalScaling = 'T' << 8 | 'z',

        /// <summary>
        /// Append curved segment to path (initial point replicated).
        /// </summary>
        VCurveTo = 'v',

        /// <summary>
        /// Set line width.
        /// </summary>
        SetLineWidth = 'w',

        /// <summary>
        /// Set clipping path using non-zero winding number rule.
        /// </summary>
        SetClipNonZero = 'W',

        /// <summary>
        /// Set clipping path using even-odd rule.
        /// </summary>
        SetClipEvenOdd = 'W' << 8 | '*',

        /// <summary>
        /// Append curved segment to path (final point replicated).
        /// </summary>
        YCurveTo = 'y',

        /// <summary>
        /// Move to next line and show text, using the ' character.
        /// </summary>
        ShowText3 = '\'',

        /// <summary>
        /// Set word and character spacing, move to next line and show text, using the " character.
        /// </summary>
        ShowText4 = '"'
    }
}
