/*
 * Holds parallel static tables for the composite fonts that DialogService builds. currentUrl has
 * 32 base font names, four per family in the order plain, Bold, Italic and BoldItalic, and is
 * indexed by face. Every other table has eight rows indexed by face divided by 4, so a new family
 * needs a row in each table and four names at the matching position. PdfFont.CreateFont also looks
 * up a /Type0 font's /BaseFont in currentUrl.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

using Mivoza.Pdf.Graphics.Text;



namespace Mivoza.Pdf.NetStandard
{
    internal class ImageDesigner
    {
        internal static string[] currentUrl = new string[]
	{
		@"/HeiseiKakuGo-W5",
		@"/HeiseiKakuGo-W5,Bold",
		@"/HeiseiKakuGo-W5,Italic",
		@"/HeiseiKakuGo-W5,BoldItalic",
		@"/HeiseiMin-W3",
		@"/HeiseiMin-W3,Bold",
		@"/HeiseiMin-W3,Italic",
		@"/HeiseiMin-W3,BoldItalic",
		@"/KozMinPr6N-Regular",
		@"/KozMinPr6N-Regular,Bold",
		@"/KozMinPr6N-Regular,Italic",
		@"/KozMinPr6N-Regular,BoldItalic",
		@"/HYGoThic-Medium",
		@"/HYGoThic-Medium,Bold",
		@"/HYGoThic-Medium,Italic",
		@"/HYGoThic-Medium,BoldItalic",
		@"/HYSMyeongJo-Medium",
		@"/HYSMyeongJo-Medium,Bold",
		@"/HYSMyeongJo-Medium,Italic",
		@"/HYSMyeongJo-Medium,BoldItalic",
		@"/MHei-Medium",
		@"/MHei-Medium,Bold",
		@"/MHei-Medium,Italic",
		@"/MHei-Medium,BoldItalic",
		@"/MSung-Light",
		@"/MSung-Light,Bold",
		@"/MSung-Light,Italic",
		@"/MSung-Light,BoldItalic",
		@"/STSong-Light",
		@"/STSong-Light,Bold",
		@"/STSong-Light,Italic",
		@"/STSong-Light,BoldItalic"
	};

        /// <summary>
        /// Each row holds the /Registry, /Ordering and /Supplement values, then the /Panose string,
        /// at positions 0 to 3.
        /// </summary>
        internal static string[][] dataMap = new string[][]{
		new string[]{ @"Adobe",@"Japan1",@"2",@""},
		new string[]{@"Adobe",@"Japan1",@"2",@""},
		new string[]{@"Adobe",@"Japan1",@"5",@""},
		new string[]{@"Adobe",@"Korea1",@"1",@""},
		new string[]{@"Adobe",@"Korea1",@"1",@""},
		new string[]{@"Adobe",@"CNS1",@"0",@""},
		new string[]{@"Adobe",@"CNS1",@"0",@""},
		new string[]{@"Adobe",@"GB1",@"2",@""}
	};
        /// <summary>
        /// Names written into the top-level font's /Encoding.
        /// </summary>
        internal static string[] addressPosition = new string[]
	{
		@"/UniJIS-UCS2-H",
		@"/UniJIS-UCS2-H",
		@"/UniJIS-UTF16-H",
		@"/UniKS-UCS2-H",
		@"/UniKS-UCS2-H",
		@"/UniCNS-UCS2-H",
		@"/UniCNS-UCS2-H",
		@"/UniGB-UCS2-H"
	};
        /// <summary>
        /// Width lists copied verbatim as the descendant's PdfNames.W value.
        /// </summary>
        internal static string[] windowDisposed = new string[]{
		@"[ 1 95 500 231 632 500 ]",
		@"[ 1 95 500 231 632 500 ]",
		@"[ 1 95 500 231 632 500 ]",
		@"[ 1 95 500 8094 8190 500 ]",
		@"[ 1 95 500 8094 8190 500 ]",
		@"[ 1 95 500 13648 13742 500 ]",
		@"[ 1 95 500 13648 13742 500 ]",
		@"[ 1 95 500 814 939 500 7712 [ 500 ] 7716 [ 500 ] ]"
	};
        /// <summary>
        /// Values written as the descriptor's /Flags.
        /// </summary>
        internal static int[] namesInstance = new int[]{
		4,
		6,
		0x22,
		4,
		6,
		4,
		6,
		6
	};
        /// <summary>
        /// Font boxes written as raw strings; LoadCidFontMetrics accepts them only when they hold
        /// exactly four numbers.
        /// </summary>
        internal static string[] lastCaption = new string[]
	{
		@"[-92 -250 1010 922]",
		@"[-123 -257 1001 910]",
		@"[-437 -340 1144 1317]",
		@"[-6 -145 1003 880]",
		@"[0 -148 1001 880]",
		@"[-45 -250 1015 887]",
		@"[-160 -249 1015 888]",
		@"[-25 -254 1000 880]"
	};
        /// <summary>
        /// Eleven numbers per row, read by position into the descriptor fields set in
        /// CreateCidFontDictionary; entry 4 is also used by ScaledAscent.
        /// </summary>
        internal static double[][] firstTimer = new double[8][]
        {
            new double[]{ 0, 875, -125, 250, 718, 500, 93, 93, 689, 1000, 500 },
            new double[]{ 0, 857, -143, 250, 718, 500, 93, 93, 702, 1000, 500 },
            new double[]{ 0, 1317, -340, 250, 742, 501, 80, 0, 500, 1000, 500 },
            new double[]{ 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
            new double[]{ 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
            new double[]{ 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
            new double[]{ 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
            new double[]{ 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
        };
    }

}
