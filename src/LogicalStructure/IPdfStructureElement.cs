namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents the root of a structure tree: a single <see cref="PdfStructureElement"/> or a
    /// <see cref="PdfStructureElementCollection"/>.
    /// </summary>
    public interface IPdfStructureElement
    {
    }
}
