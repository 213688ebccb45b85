namespace Mivoza.Pdf.Graphics
{
    using System.Linq;

    /// <summary>
    /// Implements FedEx SmartPost and FedEx Ground Package Barcode Generator.
    /// </summary>
    public class PdfFedExGround96Barcode : PdfCode128CBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFedExGround96Barcode"/> class.
        /// </summary>
        public PdfFedExGround96Barcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFedExGround96Barcode"/> class.
        /// </summary>
        /// <param name="data">Data to encode in the barcode.</param>
        public PdfFedExGround96Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes internal defaults and storage.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.allowedSymbols = "0123456789";

            // Twenty-one digits are entered; GetDataForChecksum appends a 22nd check digit.
            this.requiredLength = new int[] { 21 };

            // These variables are inherited from the base class. We need to assign new values
            // for the specific barcode type. Setting to false will not display the checksum.
            this.showCheckSum = true;

            // Calculate and display the checksum as required. 
            this.enableCheckSum = true;
        }

        /// <summary>
        /// Gets barcode text to display.
        /// </summary>
        /// <returns>Returns barcode text to display.</returns>
        protected override string GetBarcodeText()
        {
            string checkData = this.GetDataForChecksum();

            // Position the code into 3 parts, then provide a space between them.
            return "(" + checkData.Substring(0, 7) + ") " + checkData.Substring(7, 7)
                                          + " " + checkData.Substring(14);
        }

        /// <summary>
        /// Gets the value used for checksum calculation.
        /// </summary>
        /// <returns>Constructed string.</returns>
        protected internal override string GetDataForChecksum()
        {
            // The first 7 digits are excluded from the check digit calculation.
            string checkData = this.data.Substring(7, 14);

            int add = 0;

            int mul = 0;

            for (int i = 0; i < checkData.Length; i++)
            {
                // Even positions weigh 1 and odd positions 3; for a sum of 47 this gives (10 - 7)
                // % 10 = 3, and a sum of 40 gives 0.
                if (i % 2 == 0)
                {
                    add += checkData[i] - 48;
                }
                else
                {
                    mul += 3 * (checkData[i] - 48);
                }
            }

            int digit = (add + mul) % 10;

            digit = (10 - digit) % 10;

            return (this.data + ((char)(digit + 48)).ToString());
        }

        /// <summary>
        /// Gets the symbols which are required to generate the barcode.
        /// </summary>
        /// <returns>Returns the symbols which are required to generate the barcode.</returns>
        protected override string GetBarcodeSymbols()
        {
            // Determine the start and stop characters
            string beginBar = this.startSymbol != (char)0 && this.showStartStopCharacters ? new string(this.startSymbol, 1) : "";
            string endBar = this.stopSymbol != (char)0 && this.showStartStopCharacters ? new string(this.stopSymbol, 1) : "";

            // As this is code128C we need to pre-pend the start characters
            string startChar = new string((char)240, 1);

            // Both the data and its check digit go through the set C encoding, and a further Code
            // 128 checksum symbol follows them; it counts the leading character too.
            string symbols = startChar + this.GetDataToEncode(this.GetDataForChecksum());
            int sum = this.symbolTable[this.startSymbol].SymbolValue;
            for (int i = 0; i < symbols.Length; i++)
            {
                sum += this.symbolTable[symbols[i]].SymbolValue * (i + 1);
            }

            return beginBar + symbols + this.GetSymbolByValue(sum % 103) + endBar;
        }
    }
}
