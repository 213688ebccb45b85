using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PDF object model structure element content.
    /// </summary>
    public interface IPdfStructureElementContent
    {
        /// <summary>
        /// Gets CosObject representing the structure element content.
        /// </summary>
        PdfCosObject CosContent { get; }
    }
}
