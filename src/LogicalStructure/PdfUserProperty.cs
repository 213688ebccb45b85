using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    using System;

    /// <summary>
    /// Represents user property.
    /// </summary>
    public class PdfUserProperty
    {
        private PdfCosDictionary dictionary;

        /// <summary>
        /// Initializes a new instance of the PdfUserProperty class.
        /// </summary>
        public PdfUserProperty()
        {
            // N and V are filled with placeholders so a new property already has both entries.
            this.dictionary = new PdfCosDictionary();
            this.dictionary[PdfNames.N] = new PdfCosString("NoName");
            this.dictionary[PdfNames.V] = new PdfCosString("No Value");
        }

        internal PdfUserProperty(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.dictionary;
            }
        }

        /// <summary>
        /// Gets or sets name of the property.
        /// </summary>
        public string Name
        {
            get
            {
                // Returns null when the N entry is missing, even though the setter never writes an
                // empty name.
                return this.dictionary.GetKeyValueAsString(PdfNames.N, null);
            }

            set
            {
                // Both null and empty strings are rejected, with an ArgumentNullException in each
                // case.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Name cannot be null.");
                }

                this.dictionary[PdfNames.N] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets value of the property.
        /// </summary>
        public PdfCosObject Value
        {
            get
            {
                return this.dictionary[PdfNames.V];
            }

            set
            {
                // Null is refused so the V entry is always present once set.
                if (value == null)
                {
                    throw new ArgumentNullException("Value cannot be null.");
                }

                this.dictionary[PdfNames.V] = value;
            }
        }

        /// <summary>
        /// Gets or sets representation of the value ready for viewing or printing.
        /// </summary>
        public string FormattedValue
        {
            get
            {
                return this.dictionary.GetKeyValueAsString(PdfNames.F, null);
            }

            set
            {
                // Assigning null removes the F entry.
                this.dictionary[PdfNames.F] = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether property should be hidden by a viewer application.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return this.dictionary.GetKeyValueAsBool(PdfNames.H, false);
            }

            set
            {
                // False is written as an explicit entry instead of removing H; the getter reads a
                // missing H as false.
                this.dictionary[PdfNames.H] = new PdfCosBoolean(value);
            }
        }
    }
}
