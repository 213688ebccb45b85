namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents PDF function interpolation modes.
    /// </summary>
    public enum PdfFunctionInterpolationMode
    {
        /// <summary>
        /// Linear interpolation.
        /// </summary>
        Linear = 1,

        /// <summary>
        /// Cubic Splines interpolation.
        /// </summary>
        CubicSpline = 3
    }
}
