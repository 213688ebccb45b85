namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Rules of the QR code symbol.
    /// </summary>
    internal static class OptionsCollection
    {
        /// <summary>
        /// True for the eight data mask patterns a QR code defines, 0 to 7.
        /// </summary>
        internal static bool IsValidMaskPattern(int maskPattern)
        {
            return maskPattern >= 0 && maskPattern < 8;
        }
    }
}
