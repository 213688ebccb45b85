namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Kind of a destination.
    /// </summary>
    public enum PdfDestinationType
    {
        /// <summary>A page of this document, given by the page object.</summary>
        PageDirectDestination,
        /// <summary>A page given by its index.</summary>
        PageNumberDestination,
        /// <summary>A destination given by name.</summary>
        NamedDestination
    }
}
