namespace Mivoza.Pdf
{
    /// <summary>
    /// Tab order of the annotations on a page (/Tabs).
    /// </summary>
    public enum PdfPageTabOrder
    {
        /// <summary>Row order.</summary>
        Row,
        /// <summary>Column order.</summary>
        Column,
        /// <summary>Structure order.</summary>
        Structure,
        /// <summary>Annotations array order.</summary>
        Annotations,
        /// <summary>Widget annotations first, in annotations array order.</summary>
        Widgets
    }
}
