namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents PDF standard font faces.
    /// </summary>
    public enum PdfStandardFontFace
    {
        /// <summary>
        /// Helvetica font face.
        /// </summary>
        Helvetica,

        /// <summary>
        /// Helvetica bold font face.
        /// </summary>
        HelveticaBold,

        /// <summary>
        /// HelveticaItalic font face.
        /// </summary>
        HelveticaItalic,

        /// <summary>
        /// HelveticaBoldItalic font face.
        /// </summary>
        HelveticaBoldItalic,

        /// <summary>
        /// TimesRoman font face.
        /// </summary>
        TimesRoman,

        /// <summary>
        /// TimesRomanBold font face.
        /// </summary>
        TimesRomanBold,

        /// <summary>
        /// TimesRomanItalic font face.
        /// </summary>
        TimesRomanItalic,

        /// <summary>
        /// TimesRomanBoldItalic font face.
        /// </summary>
        TimesRomanBoldItalic,

        /// <summary>
        /// Courier font face.
        /// </summary>
        Courier,

        /// <summary>
        /// CourierBold font face.
        /// </summary>
        CourierBold,

        /// <summary>
        /// CourierItalic font face.
        /// </summary>
        CourierItalic,

        /// <summary>
        /// CourierBoldItalic font face.
        /// </summary>
        CourierBoldItalic,

        /// <summary>
        /// Symbol font face.
        /// </summary>
        Symbol,

        /// <summary>
        /// ZapfDingbats font face.
        /// </summary>
        ZapfDingbats,

        /// <summary>
        /// HeiseiKakuGothicW5 font face.
        /// </summary>
        HeiseiKakuGothicW5 = 100,

        /// <summary>
        /// HeiseiKakuGothicW5Bold font face.
        /// </summary>
        HeiseiKakuGothicW5Bold,

        /// <summary>
        /// HeiseiKakuGothicW5Italic font face.
        /// </summary>
        HeiseiKakuGothicW5Italic,

        /// <summary>
        /// HeiseiKakuGothicW5BoldItalic font face.
        /// </summary>
        HeiseiKakuGothicW5BoldItalic,

        /// <summary>
        /// HeiseiMinchoW3 font face.
        /// </summary>
        HeiseiMinchoW3,

        /// <summary>
        /// HeiseiMinchoW3Bold font face.
        /// </summary>
        HeiseiMinchoW3Bold,

        /// <summary>
        /// HeiseiMinchoW3Italic font face.
        /// </summary>
        HeiseiMinchoW3Italic,

        /// <summary>
        /// HeiseiMinchoW3BoldItalic font face.
        /// </summary>
        HeiseiMinchoW3BoldItalic,

        /// <summary>
        /// KozMinProVIRegular font face.
        /// </summary>
        KozMinProVIRegular,

        /// <summary>
        /// KozMinProVIRegularBold font face.
        /// </summary>
        KozMinProVIRegularBold,

        /// <summary>
        /// KozMinProVIRegularItalic font face.
        /// </summary>
        KozMinProVIRegularItalic,

        /// <summary>
        /// KozMinProVIRegularBoldItalic font face.
        /// </summary>
        KozMinProVIRegularBoldItalic,

        /// <summary>
        /// HanyangSystemsGothicMedium font face.
        /// </summary>
        HanyangSystemsGothicMedium,

        /// <summary>
        /// HanyangSystemsGothicMediumBold font face.
        /// </summary>
        HanyangSystemsGothicMediumBold,

        /// <summary>
        /// HanyangSystemsGothicMediumItalic font face.
        /// </summary>
        HanyangSystemsGothicMediumItalic,

        /// <summary>
        /// HanyangSystemsGothicMediumBoldItalic font face.
        /// </summary>
        HanyangSystemsGothicMediumBoldItalic,

        /// <summary>
        /// HanyangSystemsShinMyeongJoMedium font face.
        /// </summary>
        HanyangSystemsShinMyeongJoMedium,

        /// <summary>
        /// HanyangSystemsShinMyeongJoMediumBold font face.
        /// </summary>
        HanyangSystemsShinMyeongJoMediumBold,

        /// <summary>
        /// HanyangSystemsShinMyeongJoMediumItalic font face.
        /// </summary>
        HanyangSystemsShinMyeongJoMediumItalic,

        /// <summary>
        /// HanyangSystemsShinMyeongJoMediumBoldItalic font face.
        /// </summary>
        HanyangSystemsShinMyeongJoMediumBoldItalic,

        /// <summary>
        /// MonotypeHeiMedium font face.
        /// </summary>
        MonotypeHeiMedium,

        /// <summary>
        /// MonotypeHeiMediumBold font face.
        /// </summary>
        MonotypeHeiMediumBold,

        /// <summary>
        /// MonotypeHeiMediumItalic font face.
        /// </summary>
        MonotypeHeiMediumItalic,

        /// <summary>
        /// MonotypeHeiMediumBoldItalic font face.
        /// </summary>
        MonotypeHeiMediumBoldItalic,

        /// <summary>
        /// MonotypeSungLight font face.
        /// </summary>
        MonotypeSungLight,

        /// <summary>
        /// MonotypeSungLightBold font face.
        /// </summary>
        MonotypeSungLightBold,

        /// <summary>
        /// MonotypeSungLightItalic font face.
        /// </summary>
        MonotypeSungLightItalic,

        /// <summary>
        /// MonotypeSungLightBoldItalic font face.
        /// </summary>
        MonotypeSungLightBoldItalic,

        /// <summary>
        /// SinoTypeSongLight font face.
        /// </summary>
        SinoTypeSongLight,

        /// <summary>
        /// SinoTypeSongLightBold font face.
        /// </summary>
        SinoTypeSongLightBold,

        /// <summary>
        /// SinoTypeSongLightItalic font face.
        /// </summary>
        SinoTypeSongLightItalic,

        /// <summary>
        /// SinoTypeSongLightBoldItalic font face.
        /// </summary>
        SinoTypeSongLightBoldItalic
    }
}
