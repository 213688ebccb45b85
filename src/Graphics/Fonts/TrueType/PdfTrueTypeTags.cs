/*
 * Each member packs four ASCII characters into one int, with the first character in the high byte.
 * The value therefore equals the four tag bytes of a font file read as a big-endian 32-bit
 * integer, so a tag read that way can be compared or switched on directly against these members.
 */
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public enum PdfTrueTypeTags
    {
        /// <summary>
        /// Worked example: 't' 0x74, 't' 0x74, 'c' 0x63 and 'f' 0x66 give 0x74746366; every
        /// character used here is below 0x80, so no value is negative.
        /// </summary>
        Ttcf = (int)'t' << 24 | (int)'t' << 16 | (int)'c' << 8 | (int)'f',
        //true type tags		
        Otto = (int)'O' << 24 | (int)'T' << 16 | (int)'T' << 8 | (int)'O',
        True = (int)'t' << 24 | (int)'r' << 16 | (int)'u' << 8 | (int)'e',
        Typ1 = (int)'t' << 24 | (int)'y' << 16 | (int)'p' << 8 | (int)'1',
        Head = (int)'h' << 24 | (int)'e' << 16 | (int)'a' << 8 | (int)'d',
        Maxp = (int)'m' << 24 | (int)'a' << 16 | (int)'x' << 8 | (int)'p',
        Cmap = (int)'c' << 24 | (int)'m' << 16 | (int)'a' << 8 | (int)'p',
        Name = (int)'n' << 24 | (int)'a' << 16 | (int)'m' << 8 | (int)'e',
        Post = (int)'p' << 24 | (int)'o' << 16 | (int)'s' << 8 | (int)'t',
        Hhea = (int)'h' << 24 | (int)'h' << 16 | (int)'e' << 8 | (int)'a',
        Hmtx = (int)'h' << 24 | (int)'m' << 16 | (int)'t' << 8 | (int)'x',
        Os2 = (int)'O' << 24 | (int)'S' << 16 | (int)'/' << 8 | (int)'2',
        Loca = (int)'l' << 24 | (int)'o' << 16 | (int)'c' << 8 | (int)'a',
        Glyf = (int)'g' << 24 | (int)'l' << 16 | (int)'y' << 8 | (int)'f',
        Kern = (int)'k' << 24 | (int)'e' << 16 | (int)'r' << 8 | (int)'n',
        Gsub = (int)'G' << 24 | (int)'S' << 16 | (int)'U' << 8 | (int)'B',
        Gpos = (int)'G' << 24 | (int)'P' << 16 | (int)'O' << 8 | (int)'S',
        /// <summary>
        /// The fourth character is a space that fills the tag out to four bytes, so this equals
        /// 0x43464620.
        /// </summary>
        Cff = (int)'C' << 24 | (int)'F' << 16 | (int)'F' << 8 | (int)' '
    }
}
