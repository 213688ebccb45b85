namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents PDF point data types.
    /// </summary>
    public enum PdfPointDataType
    {
        /// <summary>
        /// No type. Latitude is assumed.
        /// </summary>
        Latitude = 0,

        /// <summary>
        /// Longitude values.
        /// </summary>
        Longitude = 1,

        /// <summary>
        /// Altitude values.
        /// </summary>
        Altitude = 2
    }
}
