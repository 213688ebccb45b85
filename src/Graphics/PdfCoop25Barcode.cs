/*
 * Sets up PdfCode25Barcode for a digits-only symbol with its own start and stop characters.
 * Initialize does not call base.Initialize. It assigns startSymbol 'þ', stopSymbol 'ÿ', the ten
 * digits as allowedSymbols and a wide-to-narrow ratio of 2.0. It then writes one symbolTable entry
 * per digit plus one each for the start and stop characters. symbolTable is written to but not
 * created here, so it must already exist when Initialize runs.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCoop25Barcode : PdfCode25Barcode
    {
        public PdfCoop25Barcode()
        {
        }

        public PdfCoop25Barcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            startSymbol = 'þ';
            stopSymbol = 'ÿ';
            allowedSymbols = "0123456789";
            wideToNarrowRatio = 2.0;
            // Each digit entry pairs the character with its numeric value, 0 to 9, and a
            // five-value array. Every digit array holds exactly two 2s and three 1s, and no two
            // digits share the same order.
            symbolTable['0'] = new SelectionQueue('0', 0, new byte[5] {
                    2,
                    2,
                    1,
                    1,
                    1
                });
            symbolTable['1'] = new SelectionQueue('1', 1, new byte[5] {
                    1,
                    1,
                    1,
                    2,
                    2
                });
            symbolTable['2'] = new SelectionQueue('2', 2, new byte[5] {
                    1,
                    1,
                    2,
                    1,
                    2
                });
            symbolTable['3'] = new SelectionQueue('3', 3, new byte[5] {
                    1,
                    1,
                    2,
                    2,
                    1
                });
            symbolTable['4'] = new SelectionQueue('4', 4, new byte[5] {
                    1,
                    2,
                    1,
                    1,
                    2
                });
            symbolTable['5'] = new SelectionQueue('5', 5, new byte[5] {
                    1,
                    2,
                    1,
                    2,
                    1
                });
            symbolTable['6'] = new SelectionQueue('6', 6, new byte[5] {
                    1,
                    2,
                    2,
                    1,
                    1
                });
            symbolTable['7'] = new SelectionQueue('7', 7, new byte[5] {
                    2,
                    1,
                    1,
                    1,
                    2
                });
            symbolTable['8'] = new SelectionQueue('8', 8, new byte[5] {
                    2,
                    1,
                    1,
                    2,
                    1
                });
            symbolTable['9'] = new SelectionQueue('9', 9, new byte[5] {
                    2,
                    1,
                    2,
                    1,
                    1
                });
            // The start and stop entries use three values instead of five, and both pass 0 as
            // their second argument. They differ only in character and array: 2,1,2 for the start
            // and 1,2,2 for the stop.
            symbolTable['þ'] = new SelectionQueue('þ', 0, new byte[3] {
                    2,
                    1,
                    2
                });
            symbolTable['ÿ'] = new SelectionQueue('ÿ', 0, new byte[3] {
                    1,
                    2,
                    2
                });
        }
    }
}
