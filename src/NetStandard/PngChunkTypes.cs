/*
 * Chunk type words that PngImageDecoder.Load compares against the 32-bit type read from each chunk
 * header.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class PngChunkTypes
    {
        internal const int ImageHeader = 1229472850; // IHDR
        internal const int Palette = 1347179589; // PLTE
        internal const int ImageData = 1229209940; // IDAT
        internal const int ImageEnd = 1229278788; // IEND
        internal const int Transparency = 1951551059;// tRNS
    }
}
