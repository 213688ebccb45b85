using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents marked content sequence identifier.
    /// </summary>
    public class PdfMarkedContentSequenceIdentifier : IPdfStructureElementContent
    {
        #region Fields

        PdfCosNumber _cosNumber;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMarkedContentSequenceIdentifier"/> class.
        /// </summary>
        public PdfMarkedContentSequenceIdentifier()
        {
            // The default constructor creates a number with no value given.
            _cosNumber = new PdfCosNumber();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMarkedContentSequenceIdentifier"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public PdfMarkedContentSequenceIdentifier(int id)
        {
            _cosNumber = new PdfCosNumber(id);
        }

        internal PdfMarkedContentSequenceIdentifier(PdfCosNumber cosNumber)
        {
            _cosNumber = cosNumber;
        }
               
        #endregion

        #region Methods

        #endregion

        #region Properties

        /// <summary>
        /// Gets PDF object associated with this instance.
        /// </summary>
        public PdfCosObject CosContent
        {
            get { return _cosNumber; }
        }

        /// <summary>
        /// Gets/sets identifier value.
        /// </summary>
        public int Identifier
        {
            // The stored number is cast to int, so any fraction is cut off.
            get { return (int)_cosNumber.Value; }
            set { _cosNumber.Value = value; }
        }

        #endregion
    }
}
