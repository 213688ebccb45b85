using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents structure element attribute.
    /// </summary>
    public class PdfStructureElementAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStructureElementAttribute"/> class.
        /// </summary>
        public PdfStructureElementAttribute()
        {
            // A fresh attribute starts with an empty dictionary; subclasses add their own owner
            // entry.
            dictionary = new PdfCosDictionaryContainer();
        }

        internal PdfStructureElementAttribute(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        /// <summary>
        /// Gets the underlying <see cref="PdfCosDictionary"/> associated with <see cref="PdfStructureElementAttribute"/>.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        PdfCosDictionary dictionary;
    }
}
