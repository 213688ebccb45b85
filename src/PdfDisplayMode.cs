namespace Mivoza.Pdf
{
    /// <summary>
    /// How the document is displayed when opened. Member names are the PDF /PageMode names.
    /// </summary>
    public enum PdfDisplayMode
    {
        /// <summary>Neither outline nor thumbnails are visible.</summary>
        UseNone,
        /// <summary>The document outline is visible.</summary>
        UseOutlines,
        /// <summary>Thumbnail images are visible.</summary>
        UseThumbs,
        /// <summary>Full-screen mode.</summary>
        FullScreen,
        /// <summary>The optional content group panel is visible.</summary>
        UseOC,
        /// <summary>The attachments panel is visible.</summary>
        UseAttachments
    }
}
