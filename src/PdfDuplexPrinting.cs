namespace Mivoza.Pdf
{
    /// <summary>
    /// Paper handling option for printing.
    /// </summary>
    public enum PdfDuplexPrinting
    {
        /// <summary>Not specified.</summary>
        None,
        /// <summary>Print single-sided.</summary>
        Simplex,
        /// <summary>Duplex, flip on the short edge of the sheet.</summary>
        DuplexFlipShortEdge,
        /// <summary>Duplex, flip on the long edge of the sheet.</summary>
        DuplexFlipLongEdge
    }
}
