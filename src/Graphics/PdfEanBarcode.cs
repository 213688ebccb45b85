/*
 * Builds and draws the bars, human-readable text and optional 2- or 5-digit supplement for
 * EAN-style barcodes. Initialize fills symbolTable and the parity tables, and subclasses override
 * it after calling the base to set separateCheckDigit, splitData, requiredLength and the group
 * counts. GetBarcodeText joins GetDataPrefix, the data and a computed check digit, and
 * GetBarcodeSymbols wraps the GetDataToEncode output of that text in start and stop symbols. When
 * the text position is not embedded, Render draws the bars through the base class; otherwise it
 * draws them itself, then the embedded labels. The supplement is measured by GetSupplementWidth,
 * which GetActualWidth includes, and RenderSupplement places it at the right edge.
 */
namespace Mivoza.Pdf.Graphics
{
    using System;
    using System.Linq;
    using System.Text;
    using Mivoza.Pdf.NetStandard;

    /// <summary>
    /// Implements core EAN barcode.
    /// </summary>
    public abstract class PdfEanBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// When true, Render draws the leading digit label from bottomPosition over the full label
        /// height; when false, it starts half a text height further in and is one text height
        /// shorter.
        /// </summary>
        private bool displayFirstDigitOnSameBaseline;

        /// <summary>
        /// Null or empty means no supplement; GetSupplementWidth and RenderSupplement then
        /// contribute nothing. The setter only lets through 2 or 5 allowed characters.
        /// </summary>
        protected string supplement;

        protected PdfBarcodeTextPosition supplementTextPosition;

        /// <summary>
        /// Bar height RenderSupplement uses for supplement bars; the text height is added on top of
        /// it when supplement text is shown.
        /// </summary>
        protected double supplementYDimension;

        /// <summary>
        /// Scaled by barDimension in RenderSymbol to narrow bars and shift the following elements
        /// for a fixed set of symbol codes; both constructors set it to 0.
        /// </summary>
        private double barWidthAdjustment;

        /// <summary>
        /// Number of digits per half, used with digitModuleCount to size the label box of each text
        /// group (7 × 4 = 28 modules for a four-digit group).
        /// </summary>
        protected int groupEncodeCount;

        /// <summary>
        /// Number of text characters taken from the barcode text for the first label when splitData
        /// is set.
        /// </summary>
        protected int groupDisplayCount;

        private int digitModuleCount;

        /// <summary>
        /// When true, the check digit is removed from the group labels, drawn as its own
        /// right-aligned label after the bars, and its width is reserved in GetActualWidth.
        /// </summary>
        protected bool separateCheckDigit;

        /// <summary>
        /// When true, the text is drawn as two groups and the symbol at index symbols.Length / 2 is
        /// treated as a full-height guard.
        /// </summary>
        protected bool splitData;

        /// <summary>
        /// Placed by GetDataToEncode between the two halves; it is a symbolTable key, not a digit.
        /// </summary>
        protected char middleSymbol;

        /// <summary>
        /// One row per leading digit (0-9); each of the six entries is an offset of 0 or 16 added
        /// to a left-half digit to pick its symbolTable key.
        /// </summary>
        private byte[][] leftSymbols;

        /// <summary>
        /// Indexed by a 2-digit supplement value mod 4, so it needs exactly four rows.
        /// </summary>
        private byte[][] parityPattern20;

        /// <summary>
        /// Indexed by the 5-digit supplement check value, which is always 0-9.
        /// </summary>
        private byte[][] parityPattern50;

        /// <summary>
        /// Gap, in modules, between the main bars and the supplement; GetSupplementWidth adds it
        /// and RenderSupplement subtracts it again to find where the supplement starts.
        /// </summary>
        private double supplementMinMargin;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfEanBarcode"/> class.
        /// </summary>
        public PdfEanBarcode()
        {
            // Both constructors set the same defaults, so a barcode made with or without data
            // starts with no width adjustment and the leading digit offset from the data baseline.
            this.barWidthAdjustment = 0;
            this.displayFirstDigitOnSameBaseline = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfEanBarcode"/> class.
        /// </summary>
        /// <param name="data">Data to encode in the barcode.</param>
        public PdfEanBarcode(string data)
            : base(data)
        {
            this.barWidthAdjustment = 0;
            this.displayFirstDigitOnSameBaseline = false;
        }

        #region Public Members

        /// <summary>
        /// Gets or sets a Boolean value specifying whether to display the leading digit on the same baseline as the data.
        /// </summary>
        public bool FirstDigitOnSameBaseline
        {
            get
            {
                return this.displayFirstDigitOnSameBaseline;
            }
            set
            {
                this.displayFirstDigitOnSameBaseline = value;
            }
        }

        /// <summary>
        /// Gets or sets supplement data.
        /// </summary>
        public string Supplement
        {
            get
            {
                return this.supplement;
            }
            set
            {
                // Null and empty values skip all checks and are stored, switching the supplement
                // off.
                if (value != null)
                {
                    if (value.Length > 0)
                    {
                        for (int i = 0; i < value.Length; i++)
                        {
                            // Each character must appear in allowedSymbols, which Initialize sets
                            // to the ten digits; this runs before the length check, so "1a3"
                            // reports invalid characters rather than a bad length.
                            if (this.allowedSymbols.IndexOf(value[i]) == -1)
                            {
                                throw new System.ArgumentOutOfRangeException("Supplement", "Invalid characters in data supplement");
                            }
                        }

                        // Only 2 or 5 characters are accepted because GetSupplementParity and the
                        // parity tables handle just those lengths; "123" throws here.
                        if (value.Length != 2 && value.Length != 5)
                        {
                            throw new System.ArgumentOutOfRangeException("Supplement", "Supplement allows only 2 or 5 digits.");
                        }
                    }
                }

                this.supplement = value;
            }
        }

        /// <summary>
        /// Gets or sets a value specifying position of the barcode supplement text.
        /// </summary>
        public PdfBarcodeTextPosition SupplementTextPosition
        {
            get
            {
                return this.supplementTextPosition;
            }
            set
            {
                this.supplementTextPosition = value;
            }
        }

        /// <summary>
        /// Gets or sets the value specifying supplement bar height.
        /// </summary>
        public double SupplementYDimension
        {
            get
            {
                return this.supplementYDimension;
            }

            set
            {
                // Zero is rejected as well, since a zero-height supplement would draw nothing.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("SupplementYDimension", "SupplementYDimension can not be less than or equal to zero.");
                }

                this.supplementYDimension = value;
            }
        }

        #endregion

        /// <summary>
        /// Initializes internal defaults and storage.
        /// </summary>
        protected override void Initialize()
        {
            // Seven modules per digit; Render multiplies this by the group counts to size the text
            // boxes.
            this.digitModuleCount = 7;
            this.supplementMinMargin = 10;

            this.font.Size = 8;     // font size is 8 points. 

            // These three codes are keys into symbolTable, defined near the end of this method,
            // and are never digit values.
            this.startSymbol = (char)253;
            this.middleSymbol = (char)254;
            this.stopSymbol = (char)255;

            this.allowedSymbols = "0123456789";
            // No gap between symbols, so symbols are laid out back to back.
            this.intercharacterGapSize = 0;

            // The check digit is computed and shown by default, so GetBarcodeText always appends
            // one digit unless a subclass turns this off.
            this.enableCheckSum = true;
            this.showCheckSum = true;

            this.barcodeTextPosition = PdfBarcodeTextPosition.BottomEmbedded;
            // Main text sits inside the bar area at the bottom, while supplement text goes above
            // the supplement bars.
            this.supplementTextPosition = PdfBarcodeTextPosition.Top;

            // Parity patterns of the left half, selected by the first digit.
            this.leftSymbols = new byte[10][];
            // Row 0 adds nothing, so all left digits use keys 0-9; for leading digit 1 the third,
            // fifth and sixth left digits move to keys 16-25 instead.
            this.leftSymbols[0] = new byte[] { 0, 0, 0, 0, 0, 0 };
            this.leftSymbols[1] = new byte[] { 0, 0, 16, 0, 16, 16 };
            this.leftSymbols[2] = new byte[] { 0, 0, 16, 16, 0, 16 };
            this.leftSymbols[3] = new byte[] { 0, 0, 16, 16, 16, 0 };
            this.leftSymbols[4] = new byte[] { 0, 16, 0, 0, 16, 16 };
            this.leftSymbols[5] = new byte[] { 0, 16, 16, 0, 0, 16 };
            this.leftSymbols[6] = new byte[] { 0, 16, 16, 16, 0, 0 };
            this.leftSymbols[7] = new byte[] { 0, 16, 0, 16, 0, 16 };
            this.leftSymbols[8] = new byte[] { 0, 16, 0, 16, 16, 0 };
            this.leftSymbols[9] = new byte[] { 0, 16, 16, 0, 16, 0 };

            //Parity patterns for supplements. 
            this.parityPattern20 = new byte[4][];
            // A 2-digit supplement "34" gives 34 % 4 = 2, selecting row { 16, 0 }: the first digit
            // is shifted to keys 16-25, the second is not.
            this.parityPattern20[0] = new byte[] { 0, 0 };
            this.parityPattern20[1] = new byte[] { 0, 16 };
            this.parityPattern20[2] = new byte[] { 16, 0 };
            this.parityPattern20[3] = new byte[] { 16, 16 };
    
            //Parity patterns for supplements.  
            this.parityPattern50 = new byte[10][];
            // Rows are chosen by the value from GetSupplementParity; an offset of 16 moves a
            // supplement digit into keys 16-25.
            this.parityPattern50[0] = new byte[] { 16, 16, 0, 0, 0 };
            this.parityPattern50[1] = new byte[] { 16, 0, 16, 0, 0 };
            this.parityPattern50[2] = new byte[] { 16, 0, 0, 16, 0 };
            this.parityPattern50[3] = new byte[] { 16, 0, 0, 0, 16 };
            this.parityPattern50[4] = new byte[] { 0, 16, 16, 0, 0 };
            this.parityPattern50[5] = new byte[] { 0, 0, 16, 16, 0 };
            this.parityPattern50[6] = new byte[] { 0, 0, 0, 16, 16 };
            this.parityPattern50[7] = new byte[] { 0, 16, 0, 16, 0 };
            this.parityPattern50[8] = new byte[] { 0, 16, 0, 0, 16 };
            this.parityPattern50[9] = new byte[] { 0, 0, 16, 0, 16 };

            // Keys 0-9 hold left-half digits at offset 0. The leading 0 fills the even slot that
            // RenderSymbol would paint, so the first real width at index 1 is left as a space.
            this.symbolTable[(char)0] = new SelectionQueue((char)0, 0, new byte[] { 0, 3, 2, 1, 1 });
            this.symbolTable[(char)1] = new SelectionQueue((char)1, 1, new byte[] { 0, 2, 2, 2, 1 });
            this.symbolTable[(char)2] = new SelectionQueue((char)2, 2, new byte[] { 0, 2, 1, 2, 2 });
            this.symbolTable[(char)3] = new SelectionQueue((char)3, 3, new byte[] { 0, 1, 4, 1, 1 });
            this.symbolTable[(char)4] = new SelectionQueue((char)4, 4, new byte[] { 0, 1, 1, 3, 2 });
            this.symbolTable[(char)5] = new SelectionQueue((char)5, 5, new byte[] { 0, 1, 2, 3, 1 });
            this.symbolTable[(char)6] = new SelectionQueue((char)6, 6, new byte[] { 0, 1, 1, 1, 4 });
            this.symbolTable[(char)7] = new SelectionQueue((char)7, 7, new byte[] { 0, 1, 3, 1, 2 });
            this.symbolTable[(char)8] = new SelectionQueue((char)8, 8, new byte[] { 0, 1, 2, 1, 3 });
            this.symbolTable[(char)9] = new SelectionQueue((char)9, 9, new byte[] { 0, 3, 1, 1, 2 });

            // Keys 16-25 are reached by adding 16 to a digit; the second argument still carries
            // the digit value 0-9.
            this.symbolTable[(char)16] = new SelectionQueue((char)16, 0, new byte[] { 0, 1, 1, 2, 3 });
            this.symbolTable[(char)17] = new SelectionQueue((char)17, 1, new byte[] { 0, 1, 2, 2, 2 });
            this.symbolTable[(char)18] = new SelectionQueue((char)18, 2, new byte[] { 0, 2, 2, 1, 2 });
            this.symbolTable[(char)19] = new SelectionQueue((char)19, 3, new byte[] { 0, 1, 1, 4, 1 });
            this.symbolTable[(char)20] = new SelectionQueue((char)20, 4, new byte[] { 0, 2, 3, 1, 1 });
            this.symbolTable[(char)21] = new SelectionQueue((char)21, 5, new byte[] { 0, 1, 3, 2, 1 });
            this.symbolTable[(char)22] = new SelectionQueue((char)22, 6, new byte[] { 0, 4, 1, 1, 1 });
            this.symbolTable[(char)23] = new SelectionQueue((char)23, 7, new byte[] { 0, 2, 1, 3, 1 });
            this.symbolTable[(char)24] = new SelectionQueue((char)24, 8, new byte[] { 0, 3, 1, 2, 1 });
            this.symbolTable[(char)25] = new SelectionQueue((char)25, 9, new byte[] { 0, 2, 1, 1, 3 });

            // Keys 48-57 are the characters '0'-'9'; GetDataToEncode copies right-half digits
            // unchanged, so these patterns serve the right half and, with no leading 0, begin with
            // a bar.
            this.symbolTable[(char)48] = new SelectionQueue((char)48, 0, new byte[] { 3, 2, 1, 1 });
            this.symbolTable[(char)49] = new SelectionQueue((char)49, 1, new byte[] { 2, 2, 2, 1 });
            this.symbolTable[(char)50] = new SelectionQueue((char)50, 2, new byte[] { 2, 1, 2, 2 });
            this.symbolTable[(char)51] = new SelectionQueue((char)51, 3, new byte[] { 1, 4, 1, 1 });
            this.symbolTable[(char)52] = new SelectionQueue((char)52, 4, new byte[] { 1, 1, 3, 2 });
            this.symbolTable[(char)53] = new SelectionQueue((char)53, 5, new byte[] { 1, 2, 3, 1 });
            this.symbolTable[(char)54] = new SelectionQueue((char)54, 6, new byte[] { 1, 1, 1, 4 });
            this.symbolTable[(char)55] = new SelectionQueue((char)55, 7, new byte[] { 1, 3, 1, 2 });
            this.symbolTable[(char)56] = new SelectionQueue((char)56, 8, new byte[] { 1, 2, 1, 3 });
            this.symbolTable[(char)57] = new SelectionQueue((char)57, 9, new byte[] { 3, 1, 1, 2 });

            this.symbolTable[(char)240] = new SelectionQueue((char)240, 0, new byte[] { 1, 1, 2 });   // Supplement start
            // Placed between supplement digits only, never after the last one.
            this.symbolTable[(char)241] = new SelectionQueue((char)241, 1, new byte[] { 0, 1, 1 });   // Supplement separator
            this.symbolTable[(char)253] = new SelectionQueue((char)253, 0, new byte[] { 1, 1, 1 });   // Start for EAN13, EAN8, UPC-A, UPC-E
            // The leading 0 makes the middle pattern begin with a space, as for keys 0-9.
            this.symbolTable[(char)254] = new SelectionQueue((char)254, 0, new byte[] { 0, 1, 1, 1, 1, 1 }); // Middle for EAN13, EAN8, UPC-A, UPC-E
            this.symbolTable[(char)255] = new SelectionQueue((char)255, 0, new byte[] { 1, 1, 1 });   // Stop for EAN13, EAN8, UPC-A, UPC-E
        }


        /// <summary>
        /// Gets the first digit of the barcode.
        /// </summary>
        /// <returns>Returns the first digit of the barcode.</returns>
        protected virtual string GetFirstDigit()
        {
            // First character of the full barcode text; subclasses may override it to return an
            // empty string, which Render and GetActualWidth treat as having no leading digit
            // label.
            return this.GetBarcodeText().Substring(0, 1);
        }

        /// <summary>
        /// Gets the actual width of the barcode.
        /// </summary>
        /// <returns>Returns the actual width of the barcode.</returns>
        protected override double GetActualWidth()
        {
            double actualWidth = base.GetActualWidth();

            // Embedded text sits beside the bars rather than above or below them, so only these
            // positions widen the barcode.
            if (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ||
                this.barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
            {
                string firstDigit = this.GetFirstDigit();

                if (firstDigit.Length > 0)
                {
                    // With a leading digit present, its width is added here and, when
                    // separateCheckDigit is false, added a second time in the else branch below.
                    actualWidth += this.font.GetTextWidth(firstDigit);
                }

                if (this.separateCheckDigit)
                {
                    // Reserves room for the separate check digit label that Render draws after the
                    // last bar.
                    char[] checkDigits = this.GetCheckSumSymbols();
                    actualWidth += this.font.GetTextWidth(new string(checkDigits));
                }
                else if (firstDigit.Length > 0)
                {
                    actualWidth += this.font.GetTextWidth(firstDigit);
                }
            }


            // Added for every text position; it is 0 when there is no supplement.
            actualWidth += this.GetSupplementWidth();

            return actualWidth;
        }

        /// <summary>
        /// Gets the barcode actual height. 
        /// </summary>
        /// <returns>Returns the actual size of the barcode.</returns>
        protected override double GetActualHeight()
        {
            // Bar height plus both quiet zones in modules; yDimension 50, quiet zones 10 and 10,
            // xDimension 1 gives 70.
            double height = this.yDimension + ((this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension);

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                double textHeight = this.font.Size;

                if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top ||
                    this.barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    // Text outside the bars needs a full font height, so 8-point text adds 8.
                    height += textHeight;
                }

                if (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ||
                    this.barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
                {
                    // Embedded text overlaps the shortened bars, so only half the font height is
                    // added, 4 for 8-point text.
                    height += textHeight / 2;
                }

            }

            return height;
        }

        /// <summary>
        /// Gets checksum symbols. 
        /// </summary>
        /// <returns>Returns generated checksum.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // Uses the raw data, without the prefix or check digit; the overload adds
            // GetDataPrefix itself.
            return this.GetCheckSumSymbols(this.data);
        }

        /// <summary>
        /// Gets checksum output symbols.
        /// </summary>
        /// <param name="data">The data to generate the barcode.</param>
        /// <returns>Returns the check sum output symbols.</returns>
        protected char[] GetCheckSumSymbols(string data)
        {
            char[] results = new char[1];

            // The Algorithm :Step 1 - Set Total to 0  

            int sum = 0;

            // Step 2 - Start with the FIRST digit (the right most digit that is not the check sum digit (i.e. EAN number starts before the check digit)
            bool multiply3 = true;
            // The prefix is weighted together with the data. Digits are walked from the right, the
            // rightmost getting weight 3, then 1, then 3, and so on.
            string checkData = GetDataPrefix() + data;
            for (int i = checkData.Length - 1; i >= 0; i--)
            {
                // Alternate between 3 and 1
                int multiplier = multiply3 ? 3 : 1;

                // Get the digit from the value string and convert into a number
                int num = checkData[i] - 48;

                // Multiple digit by the multiplier and sum up the results
                sum = sum + (num * multiplier);

                // Flips the weight for the next digit to the left.
                multiply3 = !multiply3;

                // Step 3 = multiple the digit by 3 and add on to the Total,
                // Add the next digit to the Total without multiplying
                // Continue until all digits have been processed
                // Step 4 - Look at the Total value and find the next MULTIPLE of 10
                // that is >= to the Total value, Subtract the Total value from
                // the next multiple of 10 and that value is the check sum

                // Step 5 - If the Total = MULTIPLE of 10, CheckSum is Zero
            }

            // A separate branch is needed because 10 - 0 would yield 10 and give a non-digit
            // character.
            if (sum % 10 == 0)
            {
                results[0] = (char)0x30;
            }
            else
            {
                // For "9638507": 7×3 + 0 + 5×3 + 8 + 3×3 + 6 + 9×3 = 86, and 10 − 6 = 4 gives '4'.
                results[0] = (char)(0x30 + (10 - (sum % 10)));
            }

            return results;
        }

        /// <summary>
        /// Gets barcode text to display.
        /// </summary>
        /// <returns>Returns barcode text to display.</returns>
        protected override string GetBarcodeText()
        {
            char[] checkSum = null;

            string result = "";

            // If checksum is enabled.
            if (this.enableCheckSum)
            {
                // Only when checksums are enabled; otherwise the text ends with the data.
                checkSum = this.GetCheckSumSymbols();
            
                for (int index = 0; index < checkSum.Length; index++)
                {
                    result += checkSum[index];
                }
            }

            // For EAN-8 data "9638507" with no prefix this yields "96385074". This full text, not
            // the raw data, is what GetDataToEncode receives.
            return this.GetDataPrefix() + this.data + result;
        }

        /// <summary>
        /// Gets optional data prefix.
        /// </summary>
        /// <returns>Returns data prefix.</returns>
        protected virtual string GetDataPrefix()
        {
            return "";
        }

        /// <summary>
        /// Gets the symbols which are required to generate the barcode.
        /// </summary>
        /// <returns>Returns string composed of the barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            // If start symbol is not specified or not shown, use the empty string.
            string beginBar = this.startSymbol != (char)0 && this.showStartStopCharacters ? new string(this.startSymbol, 1) : "";

            // If stop symbol is not specified or not shown, use the empty string.
            string endBar = this.stopSymbol != (char)0 && this.showStartStopCharacters ? new string(this.stopSymbol, 1) : "";

            // The check digit is part of the encoded text, so the symbol count follows the text
            // length: start, middle, stop and all digits except a leading digit chosen by
            // GetDataToEncode.
            string barcodeText = this.GetBarcodeText();
            return beginBar + this.GetDataToEncode(barcodeText) + endBar;
        }

        /// <summary>
        /// Gets encoded data.
        /// </summary>
        /// <param name="originalData">The original data to encode.</param>
        /// <returns>Returns the encoded data.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder result = new StringBuilder();

            // First symbol is mapped to one of the ten left hand patterns. 
            int firstDigit = originalData[0] - 48;

            // The first character must be a digit; it selects the parity row and is not itself
            // drawn as bars.
            byte[] leftPattern = this.leftSymbols[firstDigit];

            // Integer division splits the remaining digits; for 13 characters, (13 − 1) / 2 = 6
            // left digits. For "4006381333931", row 4 { 0, 16, 0, 0, 16, 16 } turns "006381" into
            // keys 0, 16, 6, 3, 24, 17.
            int totalRecord = (originalData.Length - 1) / 2;

            for (int recordIndex = 1; recordIndex <= totalRecord; recordIndex++)
            {
                // Get the numeric value of the current character
                int current = originalData[recordIndex] - 48;

                // If encoding the left side of the symbol, use seven patterns from set A or, if the first digit dictates it, from set B. 
                int code = current + leftPattern[recordIndex - 1];

                result = result.Append((char)code);
            }

            // The middle guard follows the left half; the remaining characters, "333931" in the
            // example, are appended unchanged as keys 48-57.
            result = result.Append(this.middleSymbol);

            // Encode the part on the right (first symbol is character skipped). 
            result = result.Append(originalData.Substring(totalRecord + 1));

            return result.ToString();
        }

        /// <summary>
        /// Searches parity pattern. 
        /// </summary>
        /// <returns>Returns parity pattern.</returns>
        private int GetSupplementParity()
        {
            int value = 0;

            // Requires a non-null supplement of length 2 or 5; any other length returns 0. The
            // Supplement setter lets no other non-empty length through.
            if (this.supplement.Length == 2)
            {
                // "34" gives 34 % 4 = 2.
                value = int.Parse(this.supplement) % 4;
            }
            else if (this.supplement.Length == 5)
            {
                // Find the check code by adding digits 1,3 and 5, and multiplying by 3, then adding to the sum of digits 2 and 4 multiplied by 9, and take mod 10
                int digit1 = this.supplement[0] - 48;
                int digit2 = this.supplement[1] - 48;
                int digit3 = this.supplement[2] - 48;
                int digit4 = this.supplement[3] - 48;
                int digit5 = this.supplement[4] - 48;

                // For "52495": (5 + 4 + 5) × 3 = 42 and (2 + 9) × 9 = 99, so (42 + 99) % 10 = 1
                // selects parityPattern50[1].
                int sum1 = (digit1 + digit3 + digit5) * 3;
                int sum2 = (digit2 + digit4) * 9;

                value = (sum1 + sum2) % 10;
            }

            return value;
        }

        /// <summary>
        /// Converts supplement to barcode symbols. 
        /// </summary>
        /// <returns>Returns barcode symbols.</returns>
        private string GetSupplementSymbols()
        {
            StringBuilder result = new StringBuilder();

            // Concat delineator.
            result = result.Append((char)240);

            // The parity row is chosen by supplement length and value; every row has one offset
            // per digit, so parity[k] stays in range.
            int parityCheck = this.GetSupplementParity();

            byte[] parity = this.supplement.Length == 2 ? this.parityPattern20[parityCheck] : this.parityPattern50[parityCheck];

            for (int k = 0; k < this.supplement.Length; k++)
            {
                int digit = this.supplement[k] - 48;

                int code = digit + parity[k];

                // Each digit becomes key d or d + 16; "34" with row { 16, 0 } yields 240, 19, 241,
                // 4.
                result = result.Append((char)code);

                // Concat delineator if needed.
                if (k != this.supplement.Length - 1)
                {
                    // A 2-digit supplement yields 4 symbols and a 5-digit one yields 10.
                    result = result.Append((char)241);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Render supplement test and gets required offset width. 
        /// </summary>
        /// <returns>Returns required offset width.</returns>
        private double GetSupplementWidth()
        {
            double supplementXOffset = 0;

            if (this.supplement != null && this.supplement.Length > 0)
            {
                // Each supplement symbol's GetModuleWidth(1) is scaled by xDimension, so the width
                // follows the symbol table and needs no fixed count.
                string symbols = this.GetSupplementSymbols();

                for (int index = 0; index < symbols.Length; index++)
                {
                    SelectionQueue subelement = this.symbolTable[symbols[index]];
                    supplementXOffset += subelement.GetModuleWidth(1) * this.xDimension;
                }

                // The leading gap and the right quiet zone are included here, so RenderSupplement
                // can subtract the gap to place the bars flush against the right quiet zone.
                supplementXOffset += (this.supplementMinMargin * this.xDimension) + (this.QuietZoneRight * this.xDimension);
            }

            return supplementXOffset;
        }

        /// <summary>
        /// Render barcode.
        /// </summary>
        protected internal override void Render()
        {
            double barDimension = this.xDimension;
            double barHeight = this.yDimension;
            // Starts as the full height from GetActualHeight and, once both quiet zones are
            // removed below, becomes the height of the label boxes.
            double currentPosition = this.GetActualHeight();
            double totalWidth = this.Width;
            double currentCheckWidth = 0;
            double textHeight = 0;

            string barcodeText = this.GetBarcodeText();
            currentCheckWidth = this.font.GetTextWidth(barcodeText);
            textHeight = this.font.Size;

            // For text outside the bars, the base class draws bars and text; only the supplement
            // is added here.
            if (this.barcodeTextPosition != PdfBarcodeTextPosition.TopEmbedded &&
                this.barcodeTextPosition != PdfBarcodeTextPosition.BottomEmbedded)
            {
                base.Render();
                // The main bar area height, without quiet zones, lets RenderSupplement centre the
                // supplement against the main bars.
                this.RenderSupplement(currentPosition - ((this.QuietZoneTop + this.QuietZoneBottom) * barDimension), textHeight);
                return;
            }

            string symbols = this.GetBarcodeSymbols();

            // With no width nothing is drawn, not even the background or the supplement.
            if (this.GetBarcodeWidth() == 0)
            {
                return;
            }

            // Vertical origin for bars and labels, inside the top quiet zone.
            double bottomPosition = this.barcodeTop + (this.QuietZoneTop * barDimension);

            if (this.backgroundColor != null)
            {
                // Background covers the whole width and the height from GetActualHeight, including
                // quiet zones.
                this.barcodeRenderer.FillBar(this.left, this.barcodeTop, totalWidth, currentPosition, this.backgroundColor);
            }

            // currentPosition now equals yDimension plus the embedded text allowance.
            currentPosition -= (this.QuietZoneTop + this.QuietZoneBottom) * barDimension;

            // Zero when GetFirstDigit returns an empty string, so the bars start right after the
            // left quiet zone.
            double currentFirstDigit = this.font.GetTextWidth(this.GetFirstDigit());

            double checkDigitWidth = 0;

            char[] checkSum;

            if (this.separateCheckDigit)
            {
                checkSum = this.GetCheckSumSymbols();
                checkDigitWidth = this.font.GetTextWidth(new string(checkSum));
            }

            // Relative to this.left; RenderSymbol adds this.left itself.
            double startPosition = currentFirstDigit + (this.QuietZoneLeft * barDimension);

            double symbolWidth;
            double markerWidth = 0;
            double advanceValue = 0;

            for (int i = 0; i < symbols.Length; i++)
            {
                // Index 0, the last index and, with splitData, index symbols.Length / 2 are
                // guards; EAN-8 has 11 symbols with the middle at 5, and 15 symbols put it at 7.
                // These indexes assume the start and stop symbols are included.
                if (i == 0 ||
                    i == symbols.Length - 1 ||
                    (this.splitData && i == symbols.Length / 2))
                {
                    // start,stop,and middle takes the whole height.
                    markerWidth = 0;
                }
                else
                {
                    // Data bars are shortened by half the text height, leaving room for the
                    // embedded digits.
                    markerWidth = (textHeight / 2);
                }

                if (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                {
                    // Only for TopEmbedded; it is set on every pass, so data bars move by
                    // markerWidth plus half the text height, and guards by half the text height.
                    // For other positions it stays 0.
                    advanceValue = markerWidth + ((textHeight / 2));
                }

                // RenderSymbol returns the symbol's width, which moves the next symbol along with
                // no extra gap.
                symbolWidth = this.RenderSymbol(symbols[i], startPosition, bottomPosition + advanceValue, barHeight - markerWidth, barDimension);

                startPosition += symbolWidth;
            }

            PdfStringVerticalAlign embeddedTextVerticalAlign = this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ?
                                                          PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

            double embeddedTextTop;
            double embeddedTextHeight;

            // Render first digit.
            if (currentFirstDigit > 0)
            {
                // With 8-point text and the flag off, the label box starts 4 further in than the
                // bars and is 8 shorter.
                embeddedTextTop = this.displayFirstDigitOnSameBaseline ? bottomPosition : bottomPosition + textHeight / 2;
                embeddedTextHeight = this.displayFirstDigitOnSameBaseline ? currentPosition : currentPosition - textHeight;

                this.barcodeRenderer.DrawLabel(
                    this.GetFirstDigit(),
                    this.font,
                    this.left + (this.QuietZoneLeft * barDimension),
                    embeddedTextTop,
                    currentFirstDigit,
                    embeddedTextHeight,
                    currentFirstDigit,
                    PdfStringHorizontalAlign.Left,
                    embeddedTextVerticalAlign,
                    this.textColor,
                    null);
            }

            // Three modules, matching the three-element start guard, so the first text group
            // starts just after it.
            double separatorWidth = 3 * barDimension;

            if (this.splitData)
            {
                // Skips the leading character in the text when it is drawn separately.
                int firstDigitSize = currentFirstDigit > 0 ? 1 : 0;

                double g1 = this.digitModuleCount * barDimension * this.groupEncodeCount;
                // For "96385074" (no leading digit) the first group is "9638" and the second
                // "5074".
                string g1Text = barcodeText.Substring(firstDigitSize, this.groupDisplayCount);

                currentCheckWidth = this.font.GetTextWidth(g1Text);

                this.barcodeRenderer.DrawLabel(
                    g1Text,
                    this.font,
                    this.left + (this.QuietZoneLeft * barDimension) + currentFirstDigit + separatorWidth,
                    bottomPosition,
                    g1,
                    currentPosition,
                    currentCheckWidth,
                    embeddedTextVerticalAlign,
                    this.textColor,
                    null);

                // Everything after the first group; with separateCheckDigit the last character is
                // removed because it gets its own label.
                string g2Text = barcodeText.Substring(this.groupDisplayCount + firstDigitSize);

                if (this.separateCheckDigit)
                {
                    // Remove the checksum digit                       
                    g2Text = g2Text.Substring(0, g2Text.Length - 1);
                }

                currentCheckWidth = this.font.GetTextWidth(g2Text);

                this.barcodeRenderer.DrawLabel(
                    g2Text,
                    this.font,
                    this.left + (this.QuietZoneLeft * barDimension) + currentFirstDigit + separatorWidth + g1 + separatorWidth + barDimension,
                    bottomPosition,
                    g1,
                    currentPosition,
                    currentCheckWidth,
                    embeddedTextVerticalAlign,
                    this.textColor,
                    null);
            }
            else
            {
                // Without splitting, one box covers requiredLength[0] digits of 7 modules plus one
                // separator.
                currentCheckWidth = this.digitModuleCount * barDimension * this.requiredLength[0] + separatorWidth;

                string textValue = barcodeText;

                // If present, remove the first digit from the left.
                if (currentFirstDigit > 0)
                {
                    textValue = textValue.Substring(1);
                }

                if (this.separateCheckDigit)
                {
                    // Remove the checksum digit
                    textValue = textValue.Substring(0, textValue.Length - 1);
                }

                this.barcodeRenderer.DrawLabel(textValue,
                                     this.font,
                                     this.left + (this.QuietZoneLeft * barDimension) + currentFirstDigit + 1 + separatorWidth,
                                     bottomPosition,
                                     currentCheckWidth,
                                     currentPosition,
                                     currentCheckWidth,
                                     embeddedTextVerticalAlign,
                                     this.textColor,
                                     null);
            }

            // If we need to display check digit separately show it.
            if (this.separateCheckDigit)
            {
                PdfStringVerticalAlign embeddedCheckDigitTextVerticalAlign = this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ?
                                                                      PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

                // base.GetActualWidth without the quiet zones places the check digit label just
                // after the last bar, offset by the leading digit width.
                double embeddedCheckDigitTextLeft = base.GetActualWidth() - ((this.QuietZoneLeft + this.QuietZoneRight) * barDimension);

                // The check digit is always the last character of the barcode text.
                string checkDigitValue = barcodeText.Substring(barcodeText.Length - 1);

                this.barcodeRenderer.DrawLabel(
                    checkDigitValue,
                    this.font,
                    this.left + (this.QuietZoneLeft * barDimension) + currentFirstDigit + embeddedCheckDigitTextLeft,
                    bottomPosition + (textHeight / 2),
                    checkDigitWidth,
                    currentPosition - textHeight,
                    checkDigitWidth,
                    PdfStringHorizontalAlign.Right,
                    embeddedCheckDigitTextVerticalAlign,
                    this.textColor,
                    null);
            }

            // Receives the full embedded text height so the supplement is centred against the bar
            // area.
            this.RenderSupplement(currentPosition - ((this.QuietZoneTop + this.QuietZoneBottom) * barDimension), textHeight);
        }

        /// <summary>
        /// Renders the reference symbol for barcode.
        /// </summary>
        /// <param name="symbol">Symbol to render.</param>
        /// <param name="left">Left position of the bar.</param>
        /// <param name="bottom">Top position of the bar.</param>
        /// <param name="height">Height of the bar.</param>
        /// <param name="barDimension">Width in point (each bar thickness).</param>
        /// <returns>Returns total width of the symbol of the current barcode.</returns>
        internal override double RenderSymbol(char symbol, double left, double bottom, double height, double barDimension)
        {
            // The switch sets how far this symbol's elements are shifted: total is
            // ±barWidthAdjustment in modules and dir is the sign of the first advance; with
            // barWidthAdjustment at 0 the shift is 0.
            int dir = 1;

            double total = 0;

            switch (symbol)
            {
                case (char)1:
                    total = this.barWidthAdjustment;
                    dir = -1;
                    break;
                case (char)2:
                    total = this.barWidthAdjustment;
                    dir = -1;
                    break;
                case (char)7:
                    total = -this.barWidthAdjustment;
                    dir = 1;
                    break;
                case (char)8:
                    total = -this.barWidthAdjustment;
                    dir = 1;
                    break;
                case (char)17:
                    total = -this.barWidthAdjustment;
                    dir = 1;
                    break;
                case (char)18:
                    total = -this.barWidthAdjustment;
                    dir = 1;
                    break;
                case (char)23:
                    total = this.barWidthAdjustment;
                    dir = -1;
                    break;
                case (char)24:
                    total = this.barWidthAdjustment;
                    dir = -1;
                    break;
                case (char)49:
                    total = -this.barWidthAdjustment;
                    dir = 1;         
                    break;
                case '2':
                    total = -this.barWidthAdjustment;
                    dir = 1;         
                    break;
                case (char)55:
                    total = this.barWidthAdjustment;
                    dir = -1;  
                    break;
                case (char)56:
                    total = this.barWidthAdjustment;
                    dir = -1;  
                    break;
            }

            // The actual 1D barcode symbols are actually drawn.  

            SelectionQueue subelement = this.symbolTable[symbol];

            double original = left;

            // Converted to an absolute position for drawing; original is kept so the return value
            // is relative again.
            left = this.left + left;

            if (subelement != null)
            {
                double shift = barDimension * total;

                for (int k = 0; k < subelement.BarWidths.Length; k++)
                {
                    // Even indexes are bars and odd indexes are spaces.
                    if (k % 2 == 0)
                    {
                        // Bars no wider than barWidthReduction are skipped; others are narrowed by
                        // it and centred by half of it.
                        if ((subelement.BarWidths[k] * barDimension) - this.barWidthReduction > 0)
                        {
                            this.barcodeRenderer.FillBar(left + (this.barWidthReduction / 2), bottom, (subelement.BarWidths[k] * barDimension) - this.barWidthReduction - shift, height, this.barColor);
                        }
                    }

                    // Zero-width elements neither advance nor flip the sign, so a leading 0 keeps
                    // the shift sequence aligned with the real elements.
                    if (subelement.BarWidths[k] > 0)
                    {
                        // Add Module width.
                        left += (subelement.BarWidths[k] * barDimension) + (dir * shift);

                        dir = -dir;
                    }
                }
            }

            // Width of the symbol measured from its starting offset, used by callers to place the
            // next symbol.
            return left - this.left-original;
        }

        /// <summary>
        /// Render supplement.
        /// </summary>
        /// <param name="barHeight">Bar height.</param>
        /// <param name="embeddedTextHeight">Text height.</param>
        private void RenderSupplement(double barHeight, double embeddedTextHeight)
        {
            if (this.supplement != null && this.supplement.Length > 0)
            {
                double barDimension = this.xDimension;
                // currentBarTop first holds the bar height and, with text shown, the text height
                // too; it is the total block centred against the main bars.
                double currentBarHeigth = this.supplementYDimension;
                double currentBarTop = currentBarHeigth;

                // Adjust supplement bar height and bar top position.
                if (this.supplementTextPosition != PdfBarcodeTextPosition.None)
                {
                    currentBarTop += embeddedTextHeight;
                }

                // Supplement symbols plus the right quiet zone; subtracting this from Width puts
                // the supplement against the right quiet zone.
                double startPosition = this.GetSupplementWidth() - (this.supplementMinMargin * barDimension);
                double currentPosition = this.Width - startPosition;
                double vstart = 0;
                // Centres the block against barHeight; barHeight 54, supplement 40 and text 8 give
                // (54 − 48) / 2 = 3.
                double topStart = this.barcodeTop + (this.QuietZoneTop * barDimension) + (barHeight - currentBarTop) / 2;
                double currentTop = topStart;
                if (this.supplementTextPosition == PdfBarcodeTextPosition.Top ||
                    this.supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                {
                    // With text above, the bars move down by the text height, and the label uses
                    // topStart.
                    currentTop += embeddedTextHeight;
                }

                string symbols = this.GetSupplementSymbols();
               
                for (int k = 0; k < symbols.Length; k++)
                {
                    // Supplement symbols are placed back to back with no intercharacter gap.
                    vstart = this.RenderSymbol(symbols[k], currentPosition, currentTop, currentBarHeigth, barDimension);
                    currentPosition += vstart;
                }

                if (this.supplementTextPosition != PdfBarcodeTextPosition.None)
                {
                    PdfStringVerticalAlign embeddedSupplementTextVerticalAlign = (this.supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded
                                                                                || this.supplementTextPosition == PdfBarcodeTextPosition.Top)
                                                                                ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

                    double currentSupplementCheckWidth = this.font.GetTextWidth(this.supplement);
                    // The supplement text box spans from the supplement start to the right edge,
                    // including the right quiet zone.
                    this.barcodeRenderer.DrawLabel(
                        this.supplement,
                        this.font,
                        this.left + this.Width - startPosition,
                        topStart,
                        startPosition,
                        currentBarTop,
                        currentSupplementCheckWidth,
                        embeddedSupplementTextVerticalAlign,
                        this.textColor,
                        null);
                }
            }
        }
    }
}
