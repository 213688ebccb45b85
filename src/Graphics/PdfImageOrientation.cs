namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Orientations of an image, numbered as the TIFF and EXIF orientation tag (row 0 side, column 0 side).
    /// </summary>
    public enum PdfImageOrientation
    {
        /// <summary>
        /// Row 0 at the top, column 0 at the left: no transformation.
        /// </summary>
        TopLeft = 1,

        /// <summary>
        /// Row 0 at the top, column 0 at the right: mirrored horizontally.
        /// </summary>
        TopRight = 2,

        /// <summary>
        /// Row 0 at the bottom, column 0 at the right: turned 180 degrees.
        /// </summary>
        BottomRight = 3,

        /// <summary>
        /// Row 0 at the bottom, column 0 at the left: mirrored vertically.
        /// </summary>
        BottomLeft = 4,

        /// <summary>
        /// Row 0 at the left, column 0 at the top: transposed.
        /// </summary>
        LeftTop = 5,

        /// <summary>
        /// Row 0 at the right, column 0 at the top: turned 90 degrees clockwise.
        /// </summary>
        RightTop = 6,

        /// <summary>
        /// Row 0 at the right, column 0 at the bottom: transversed.
        /// </summary>
        RightBottom = 7,

        /// <summary>
        /// Row 0 at the left, column 0 at the bottom: turned 90 degrees counterclockwise.
        /// </summary>
        LeftBottom = 8
    }
}
