/*
 * Chunk type codes that the PNG reader compares with each four-byte chunk type it reads as an
 * integer.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class GroupSet
    {
        internal const int ImageHeaderChunk = 0x49484452;
        internal const int PaletteChunk = 0x504C5445;
        internal const int ImageDataChunk = 0x49444154;
        internal const int ImageEndChunk = 0x49454E44;
        internal const int TransparencyChunk = 0x74524E53;
    }
}
