/*
 * Two plain field containers with no behavior: one whose type, size, two reserved words and
 * pixel-data offset follow the BMP file header layout, and one with twenty-three unsigned numeric
 * fields plus a byte payload.
 */
using System;

internal class BitmapFileHeader
{
    public ushort Type;

    public uint Size;

    public ushort Reserved1;

    public ushort Reserved2;

    public uint OffBits;
}
internal class CodestreamHeader
{
    public uint Field1;

    public uint Field2;

    public uint Field3;

    public ushort Field4;

    public ushort Field5;

    public uint Field6;

    public uint Field7;

    public uint Field8;

    public uint Field9;

    public uint Field10;

    public uint Field11;

    public uint Field12;

    public uint Field13;

    public uint Field14;

    public uint Field15;

    public uint Field16;

    /// <summary>
    /// Each instance gets its own 36-byte payload array, zero-filled on construction.
    /// </summary>
    public byte[] Payload = new byte[36];

    public uint Field17;

    public uint Field18;

    public uint Field19;

    public uint Field20;

    public uint Field21;

    public uint Field22;

    public uint Field23;
}
