/*
 * Wraps a rich media parameters dictionary and exposes its /FlashVars string as Variables. A new
 * instance gets the RichMediaParams type, the Background binding and an empty /FlashVars. A loaded
 * one uses the dictionary as it is.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaParameters
    {
        private PdfCosDictionary cosDictionary;

        public PdfRichMediaParameters()
        {
            this.cosDictionary = new PdfCosDictionaryContainer();
            this.cosDictionary[PdfNames.Type] = PdfNames.RichMediaParams;
            this.cosDictionary[PdfNames.Binding] = PdfNames.Background;
            this.cosDictionary[PdfNames.FlashVars] = new PdfCosString("");
        }

        internal PdfRichMediaParameters(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }

        internal PdfCosDictionary ParametersCosDictionary
        {
            get { return cosDictionary; }
            set { cosDictionary = value; }
        }

        /// <summary>
        /// Gets or sets variables for this rich media instance.
        /// </summary>
        public string Variables
        {
            get { return this.cosDictionary.GetKeyValueAsString("/FlashVars", ""); }
            // Null is stored as "", so after any set /FlashVars holds a string.
            set { this.cosDictionary[PdfNames.FlashVars] = new PdfCosString(value ?? ""); }
        }
    }
}
