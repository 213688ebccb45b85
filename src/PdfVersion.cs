namespace Mivoza.Pdf
{
    /// <summary>
    /// Versions of the PDF specification.
    /// </summary>
    public enum PdfVersion
    {
        /// <summary>The version is not known.</summary>
        Unknown,
        /// <summary>PDF 1.0</summary>
        Version10,
        /// <summary>PDF 1.1</summary>
        Version11,
        /// <summary>PDF 1.2</summary>
        Version12,
        /// <summary>PDF 1.3</summary>
        Version13,
        /// <summary>PDF 1.4</summary>
        Version14,
        /// <summary>PDF 1.5</summary>
        Version15,
        /// <summary>PDF 1.6</summary>
        Version16,
        /// <summary>PDF 1.7</summary>
        Version17,
        /// <summary>PDF 2.0</summary>
        Version20
    }
}
