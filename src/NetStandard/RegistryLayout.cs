using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Pomocná třída uchovávající slovník s položkami /S, /P, /N, /CT a /D.
    /// </summary>
    internal class RegistryLayout
    {
        PdfCosDictionaryContainer container;
        FileSpecification data;

        #region Metody

        internal RegistryLayout()
        {
            // Every new instance starts with /S set to /MCD and /P set to a dictionary whose /TF
            // is the string "TEMPACCESS".
            this.container = new PdfCosDictionaryContainer();
            this.container[PdfNames.S] = PdfNames.MCD;
            PdfCosDictionary pDict = new PdfCosDictionary();
            pDict[PdfNames.TF] = new PdfCosString("TEMPACCESS");
            this.container[PdfNames.P] = pDict;
        }
        #endregion //Metody

        #region Vlastnosti

        /// <summary>
        /// Get or set `PdfCosDictionaryContainer` object that holds the dictionary. Return `PdfCosDictionaryContainer` object.
        /// </summary>
        internal PdfCosDictionaryContainer DeletePage
        {
            get { return this.container; }
            set { this.container = value; }
        }

        /// <summary>
        /// Get or set the name stored in /N entry. Return `String` value.
        /// </summary>
        internal string ViewForm
        {
            // A missing /N or /CT entry reads as an empty string.
            get { return this.container.GetKeyValueAsString("/N", ""); }
            set { this.container[PdfNames.N] = new PdfCosString(value); }
        }

        /// <summary>
        /// Get or set the value stored in /CT entry. Return `String` value.
        /// </summary>
        public string SplitControl
        {
            get { return this.container.GetKeyValueAsString("/CT", ""); }
            set { this.container[PdfNames.CT] = new PdfCosString(value); }
        }

        /// <summary>
        /// Get or set the object stored in /D entry. Set null to remove the entry.
        /// </summary>
        internal FileSpecification ExitForm
        {
            get
            {
                return this.data;
            }
            set
            {
                // The field and the /D entry are always set together; null removes /D from the
                // container.
                this.data = value;
                if (this.data != null)
                {
                    this.container[PdfNames.D] = this.data.Dictionary;
                }
                else
                {
                    this.container[PdfNames.D] = null;
                }
            }
        }

        #endregion //Vlastnosti
    }
}
