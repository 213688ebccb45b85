namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// How the destination page is displayed. Member names are the PDF destination names.
    /// </summary>
    public enum PdfDestinationZoomMode
    {
        /// <summary>Left and top position with a zoom factor.</summary>
        XYZ,
        /// <summary>The whole page fits the window.</summary>
        Fit,
        /// <summary>The page width fits the window, at the top position.</summary>
        FitH,
        /// <summary>The page height fits the window, at the left position.</summary>
        FitV,
        /// <summary>The rectangle given by left, bottom, right and top fits the window.</summary>
        FitR,
        /// <summary>The page bounding box fits the window.</summary>
        FitB,
        /// <summary>The bounding box width fits the window, at the top position.</summary>
        FitBH,
        /// <summary>The bounding box height fits the window, at the left position.</summary>
        FitBV
    }
}
