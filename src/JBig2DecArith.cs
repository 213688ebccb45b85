internal class CodeBlockDecoder
{
    private const uint ChunkDataSize = 8192u;
    public const uint DefaultSegmentCount = 10u;
    public CodeSegment[] Segments;
    public DataChunk[] Chunks;
    public int X0;
    public int Y0;
    public int X1;
    public int Y1;
    public uint BitPlaneCount;
    public uint LengthBitCount;
    public uint SegmentCount;
    public uint RealSegmentCount;
    public uint DecodedPassCount;
    public uint MaxSegmentCount;
    public uint ChunkCount;
    public uint ChunkCapacity;
    public int[] DecodedData;
    /// <summary>
    /// Returns the segment in the given slot, creating and storing it on first access; the index
    /// must lie within Segments, which Reset allocates on its first call.
    /// </summary>
    public CodeSegment GetSegment(int index)
    {
        CodeSegment segment = Segments[index];
        if (segment == null)
        {
            segment = new CodeSegment();
            Segments[index] = segment;
        }
        return segment;
    }

    /// <summary>
    /// The first call only allocates ten segment slots and sets MaxSegmentCount to match; later
    /// calls clear the block state but keep the Segments array, Chunks and ChunkCapacity for reuse.
    /// </summary>
    public void Reset()
    {
        // On this path the coordinates and counters keep their existing values.
        if (Segments == null)
        {
            Segments = new CodeSegment[DefaultSegmentCount];
            MaxSegmentCount = DefaultSegmentCount;
            return;
        }
        X0 = 0;
        Y0 = 0;
        X1 = 0;
        Y1 = 0;
        BitPlaneCount = 0u;
        LengthBitCount = 0u;
        SegmentCount = 0u;
        RealSegmentCount = 0u;
        DecodedPassCount = 0u;
        ChunkCount = 0u;
        DecodedData = null;
        // Slots are filled lazily by GetSegment, so empty ones are skipped, and segment objects
        // are reset in place rather than replaced.
        for (uint i = 0u; i < MaxSegmentCount; i++)
        {
            Segments[(int)i]?.Reset();
        }
    }

}
internal class CodeBlockEncoder
{
    public byte[] Data;
    public uint DataStart;
    public CodingLayer[] Layers;
    public CodingPass[] Passes;
    public int X0;
    public int Y0;
    public int X1;
    public int Y1;
    public uint BitPlaneCount;
    public uint LengthBitCount;
    public uint DataSize;
    public uint PassCount;
    public uint PassesInLayers;
    public uint TotalPassCount;
    /// <summary>
    /// Allocates 100 layers and 100 passes, each slot holding a new object, but only for an array
    /// that is still null, so repeated calls keep existing entries and their contents.
    /// </summary>
    public void AllocateLayersAndPasses()
    {
        if (Layers == null)
        {
            Layers = new CodingLayer[100];
            for (uint i = 0u; i < 100u; i++)
            {
                Layers[(int)i] = new CodingLayer();
            }
        }
        if (Passes == null)
        {
            Passes = new CodingPass[100];
            for (uint i = 0u; i < 100u; i++)
            {
                Passes[(int)i] = new CodingPass();
            }
        }
    }

    /// <summary>
    /// Grows the buffer only when the block needs more than DataSize; a smaller block reuses the
    /// existing buffer unchanged.
    /// </summary>
    public void AllocateData()
    {
        // Four bytes per sample plus two: for a 64 by 64 block, 2 + 4096 * 4 = 16386.
        uint size = (uint)(2 + (X1 - X0) * (Y1 - Y0) * 4);
        if (size > DataSize)
        {
            // The array is one byte longer than size, with a zero at index 0 and DataStart at 1,
            // so data begins after a leading zero byte; DataSize records size, not the array
            // length.
            Data = new byte[(int)size + 1];
            Data[0] = 0;
            DataStart = 1u;
            DataSize = size;
        }
    }

}
internal class ElementHolder
{
    public ec Element;
}
internal class CodingLayer
{
    public uint PassCount;
    public uint Length;
    public double Distortion;
    public byte[] Data;
    public uint DataOffset;
}
internal class CodingPass
{
    public uint Rate;
    public double DistortionDecrease;
    public uint Length;
    public uint Terminated;
}
internal class Precinct
{
    public int X0;
    public int Y0;
    public int X1;
    public int Y1;
    public uint Width;
    public uint Height;
    public CodeBlockEncoder[] EncoderBlocks;
    public CodeBlockDecoder[] DecoderBlocks;
    public uint BlockCount;
    public ef InclusionTree;
    public ef BitPlaneTree;
    /// <summary>
    /// Drops each block's segments, chunks and decoded samples, then the block array; the first
    /// BlockCount entries must be non-null.
    /// </summary>
    public void ReleaseDecoderBlocks()
    {
        if (DecoderBlocks == null)
        {
            return;
        }
        // BlockCount is copied once, so the loop bound does not change while blocks are cleared.
        uint count = BlockCount;
        for (uint i = 0u; i < count; i++)
        {
            CodeBlockDecoder block = DecoderBlocks[(int)i];
            block.Segments = null;
            block.Chunks = null;
            block.DecodedData = null;
        }
        DecoderBlocks = null;
    }

    /// <summary>
    /// Drops each encoder block's data, layers and passes, then the block array, under the same
    /// BlockCount rule as ReleaseDecoderBlocks.
    /// </summary>
    public void ReleaseEncoderBlocks()
    {
        if (EncoderBlocks == null)
        {
            return;
        }
        uint count = BlockCount;
        for (uint i = 0u; i < count; i++)
        {
            CodeBlockEncoder block = EncoderBlocks[(int)i];
            block.Data = null;
            block.Layers = null;
            block.Passes = null;
        }
        EncoderBlocks = null;
    }

}
internal class Resolution
{
    public int X0;
    public int Y0;
    public int X1;
    public int Y1;
    public uint PrecinctWidth;
    public uint PrecinctHeight;
    public uint BandCount;
    public dn[] Bands;
    public uint WindowX0;
    public uint WindowY0;
    public uint WindowX1;
    public uint WindowY1;
    /// <summary>
    /// Every resolution starts with three band objects already created, whatever BandCount later
    /// holds.
    /// </summary>
    public Resolution()
    {
        Bands = new dn[3];
        for (int i = 0; i < Bands.Length; i++)
        {
            Bands[i] = new dn();
        }
    }

}
internal class DataChunk
{
    public byte[] Data;
    public int Offset;
    public uint Length;
}
internal class CodeSegment
{
    public uint Length;
    public uint PassCount;
    public uint RealPassCount;
    public uint MaxPasses;
    public uint NewPassCount;
    public uint NewLength;
    /// <summary>
    /// Zeroes every length and pass counter so a CodeBlockDecoder can reuse this segment object.
    /// </summary>
    public void Reset()
    {
        PassCount = 0u;
        RealPassCount = 0u;
        Length = 0u;
        MaxPasses = 0u;
        NewPassCount = 0u;
        NewLength = 0u;
    }

}
