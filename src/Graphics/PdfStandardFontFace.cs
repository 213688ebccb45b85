namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Specifies a standard PDF font face.
    /// </summary>
    public enum PdfStandardFontFace
    {
        /// <summary>
        /// Arial 
        /// </summary>
        Helvetica,
        
        /// <summary>
        /// Arial Bold
        /// </summary>
        HelveticaBold,
        
        /// <summary>
        /// Arial Italic
        /// </summary>
        HelveticaItalic,
        
        /// <summary>
        /// Arial Bold Italic
        /// </summary>
        HelveticaBoldItalic,
        
        /// <summary>
        /// Times New Roman
        /// </summary>
        TimesRoman,
        
        /// <summary>
        /// Times New Roman Bold
        /// </summary>
        TimesRomanBold,
        
        /// <summary>
        /// Times New Roman Italic
        /// </summary>
        TimesRomanItalic,
        
        /// <summary>
        /// Times New Roman Bold Italic
        /// </summary>
        TimesRomanBoldItalic,
        
        /// <summary>
        /// Courier New
        /// </summary>
        Courier,
        
        /// <summary>
        /// Courier New Bold
        /// </summary>
        CourierBold,
        
        /// <summary>
        /// Courier New Italic
        /// </summary>
        CourierItalic,
        
        /// <summary>
        /// Courier New Bold Italic
        /// </summary>
        CourierBoldItalic,
        
		
		/// <summary>
		/// Symbol
		/// </summary>
		Symbol,

		/// <summary>
		/// ZapfDingbats
		/// </summary>
		ZapfDingbats,
    
    }
}
