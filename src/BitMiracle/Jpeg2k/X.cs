/*
 * Declares the shared vocabulary of the codec: internal enums, flag sets, constant tables and
 * small structs, interfaces for stream access, tile coding and decoding, block and mode processing
 * and license queries, and the public enums that select codec, color space, output format,
 * precision, progression order, quality mode and tile coding style. It holds only declarations and
 * has no executable logic. Every internal enum member has an explicit value, so reordering those
 * members changes no stored or compared number. Several public enums number their members
 * implicitly by position, so there, inserting or moving a member shifts the values of the members
 * after it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Flag values are single bits and can be combined; no member uses bit 0x40.
/// </summary>
[Flags]
internal enum ComponentFlags
{
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag8 = 8,
    Flag16 = 0x10,
    Flag32 = 0x20,
    Flag128 = 0x80,
    Flag256 = 0x100
}
/// <summary>
/// Values fall into separate bands (0–7, 0x100–0x300, 0x400–0x403, 0x800–0x801, 0x8000), and
/// declaration order does not follow numeric order.
/// </summary>
internal enum OptionCode
{
    Code0 = 0,
    Code1 = 1,
    Code2 = 2,
    Code32768 = 0x8000,
    Code3 = 3,
    Code4 = 4,
    Code5 = 5,
    Code6 = 6,
    Code7 = 7,
    Code256 = 0x100,
    Code512 = 0x200,
    Code768 = 0x300,
    Code1024 = 0x400,
    Code1025 = 0x401,
    Code1026 = 0x402,
    Code1027 = 0x403,
    Code2048 = 0x800,
    Code2049 = 0x801
}
/// <summary>
/// Read and Write take a buffer, a long offset and a uint count, and return a uint. Seek returns a
/// long, while TrySeek reports the outcome as a bool instead. GetLength is unsigned.
/// </summary>
internal interface IStreamAdapter
{
    uint Read(byte[] buffer, long offset, uint count);

    uint Write(byte[] buffer, long offset, uint count);

    long Seek(long position);

    bool TrySeek(long position);

    void Flush();

    ulong GetLength();

    bool CanRead();
}
internal enum ScanMode
{
    Normal = 0,
    Reverse = 1,
    Forward = 2,
    Backward = 3
}
internal enum ResultCode
{
    /// <summary>
    /// Failed is the only negative member.
    /// </summary>
    Failed = -1,
    Ok = 0,
    Partial = 1,
    Warning = 2,
    Skipped = 3,
    Complete = 4
}
internal enum StatusCode
{
    Unknown = -1,
    Success = 0,
    Pending = 1,
    Busy = 2,
    Timeout = 3,
    Aborted = 4,
    Invalid = 5
}
/// <summary>
/// Struct with value semantics: assigning or passing it copies all three fields, and a default
/// instance has every field at zero.
/// </summary>
internal struct TileInfo
{
    public ushort Index;

    public long Offset;

    public int Length;
}
internal enum LevelKind
{
    Undefined = -1,
    Base = 0,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4
}
internal enum CompressionType
{
    None = 0,
    Rle = 3,
    Lzw = 4,
    Custom = 0x8100
}
internal interface IImageWriter
{
    void Write(int index, Stream output);

    ap GetInfo();

    an GetOptions();
}
internal enum OutputFlags
{
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag8 = 8,
    Flag16 = 0x10,
    Flag32 = 0x20
}
internal enum BandMode
{
    Mode0 = 0,
    Mode1 = 1,
    Mode2 = 2
}
internal enum ChannelFlags
{
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4
}
internal enum TileStatus
{
    Empty = 0,
    Loaded = 1,
    Decoded = 2
}
internal enum SampleKind
{
    Kind0 = 0,
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3
}
[Flags]
internal enum TileFlags
{
    /// <summary>
    /// Because None is 0, default(TileFlags) equals None; 0x8000 stands apart from the contiguous
    /// low bits 0x1–0x100.
    /// </summary>
    None = 0,
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag8 = 8,
    Flag16 = 0x10,
    Flag32 = 0x20,
    Flag64 = 0x40,
    Flag128 = 0x80,
    Flag256 = 0x100,
    Flag32768 = 0x8000
}
internal enum ToggleMode
{
    Off = 0,
    On = 1
}
internal enum LimitMode
{
    Unlimited = 0,
    /// <summary>
    /// MaxValue equals int.MaxValue.
    /// </summary>
    MaxValue = 0x7FFFFFFF
}
internal enum ScanLimit
{
    None = 0,
    Limit1 = 1,
    Limit2 = 2,
    Limit4 = 4,
    Limit8 = 8,
    Limit16 = 0x10,
    MaxValue = 0x7FFFFFFF
}
internal enum BufferMode
{
    Unbuffered = 0,
    Buffered256 = 0x100
}
/// <summary>
/// Every member except Close returns bool, so callers must check each result rather than assume
/// success.
/// </summary>
internal interface ITileCoder
{
    bool TryDecode(be stream, ax header, au context);

    bool TryEncode(be stream, au context);

    bool TryWriteBlock(uint index, byte[] data, uint length, be stream, au context);

    bool TryReadBlock(be stream, au context);

    void Close();

    bool TryLoad(ar source, ax header, au context);
}
/// <summary>
/// Every member except Close and SetOptions returns bool.
/// </summary>
internal interface ITileDecoder
{
    bool TryGetHeader(be stream, out ax header, au context);

    bool TrySetHeader(be stream, ax header, au context);

    /// <summary>
    /// Returns ten values through out parameters; left, top, right and bottom come in the same
    /// order that TrySetRegion takes them.
    /// </summary>
    bool TryReadInfo(out uint first, out uint second, out int left, out int top, out int right, out int bottom, out uint count, out bool hasMore, be stream, au context);

    bool TryWriteBlock(uint index, byte[] data, uint length, be stream, au context);

    bool TryFlush(be stream, au context);

    bool TryDisable(uint index);

    void Close();

    void SetOptions(at options);

    bool TryReadTable(uint count, uint[] table, au context);

    bool TrySetRegion(ax header, int left, int top, int right, int bottom, au context);

    bool TryProcess(be stream, ax header, au context, uint index);

    bool TryEnable(uint index, au context);
}
internal struct Point
{
    public int X;

    public int Y;
}
internal enum PacketMode
{
    Mode0 = 0,
    Mode1 = 1,
    Mode2 = 2
}
internal enum Cap
{
    Cap1 = 1,
    Cap2 = 2,
    Cap3 = 3,
    Cap4 = 4,
    Cap5 = 5
}
internal enum TagId
{
    Tag1 = 1,
    Tag2 = 2,
    Tag3 = 3,
    /// <summary>
    /// Tag3Alt and Tag4Alt share values with Tag3 and Tag4, so Enum.ToString on 3 or 4 may yield
    /// either name. Tag8 is declared among the large values but is 8.
    /// </summary>
    Tag3Alt = 3,
    Tag4 = 4,
    Tag4Alt = 4,
    Tag5 = 5,
    Tag6 = 6,
    Tag7 = 7,
    Tag32766 = 0x7FFE,
    Tag32771 = 0x8003,
    Tag32773 = 0x8005,
    Tag32809 = 0x8029,
    Tag32895 = 0x807F,
    Tag32896 = 0x8080,
    Tag32897 = 0x8081,
    Tag32898 = 0x8082,
    Tag32908 = 0x808C,
    Tag32909 = 0x808D,
    Tag32946 = 0x80B2,
    Tag8 = 8,
    Tag32947 = 0x80B3,
    Tag34661 = 0x8765,
    Tag34676 = 0x8774,
    Tag34677 = 0x8775,
    Tag34712 = 0x8798
}
internal enum Layer
{
    Layer0 = 0,
    Layer1 = 1,
    Layer2 = 2
}
[Flags]
internal enum Modes
{
    None = 0,
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag8 = 8,
    /// <summary>
    /// Flag1Alias has the same value as Flag1, so the two are interchangeable in flag tests.
    /// </summary>
    Flag1Alias = 1
}
[Flags]
internal enum Options
{
    Option1 = 1,
    Option2 = 2,
    Option4 = 4
}
internal enum TilePart
{
    Part1 = 1,
    Part2 = 2
}
internal enum Mode
{
    Mode1 = 1,
    Mode2 = 2,
    Mode3 = 3,
    Mode4 = 4,
    Mode5 = 5
}
[Flags]
internal enum Trim
{
    /// <summary>
    /// None is -1, which has every bit set. Unlike a zero None, it therefore passes HasFlag checks
    /// for Low, High and Both.
    /// </summary>
    None = -1,
    Low = 1,
    High = 2,
    Both = 4
}
internal enum Endian
{
    Little = 1,
    Big = 2
}
internal enum Sign
{
    Unsigned = 0,
    Signed = 1
}
internal enum Range
{
    /// <summary>
    /// Only the endpoints 1 and 14 are named; values in between are not members.
    /// </summary>
    Min = 1,
    Max = 14
}
[Flags]
internal enum Progress
{
    None = 0,
    Partial = 1,
    Full = 2
}
internal enum Quality
{
    Low = 1,
    Medium = 2,
    High = 3
}
internal enum Level
{
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5,
    Level6 = 6,
    Level7 = 7,
    Level8 = 8
}
internal enum Compression
{
    None = 0,
    Rle = 1,
    Lzw = 2,
    Deflate = 3,
    Jpeg = 4,
    Jpeg2 = 5,
    Jbig = 6,
    Method8 = 8,
    Method9 = 9,
    Method10 = 10,
    Method32844 = 0x804C,
    Method32845 = 0x804D
}
internal enum Alignment
{
    Zero = 0,
    One = 1,
    Two = 2
}
internal enum Step
{
    Step1 = 1,
    Step2 = 2,
    Step3 = 3
}
internal enum Phase
{
    Phase1 = 1,
    Phase2 = 2,
    Phase3 = 3
}
internal enum Stage
{
    Stage1 = 1,
    Stage2 = 2,
    Stage3 = 3,
    Stage4 = 4,
    Stage5 = 5,
    Stage6 = 6
}
internal enum Pass
{
    Pass1 = 1,
    Pass2 = 2,
    Pass3 = 3
}
[Flags]
internal enum ChunkFlags
{
    None = 0,
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag256 = 0x100,
    Flag512 = 0x200,
    /// <summary>
    /// Flag512Alias equals Flag512.
    /// </summary>
    Flag512Alias = 0x200
}
internal enum Orientation
{
    Normal = 1,
    Flipped = 2
}
/// <summary>
/// Public and internal members behave alike here, because the class itself is internal and that
/// caps their accessibility. Values are short apart from Size, and the numbering leaves gaps.
/// </summary>
internal static class TagConstants
{
    internal const int Size = 4;

    internal const short Value1 = 1;

    internal const short Value2 = 2;

    internal const short Value3 = 3;

    internal const short Value4 = 4;

    internal const short Value5 = 5;

    internal const short Value6 = 6;

    internal const short Value7 = 7;

    internal const short Value8 = 8;

    internal const short Value9 = 9;

    internal const short Value10 = 10;

    internal const short Value15 = 15;

    internal const short Value16 = 16;

    internal const short Value17 = 17;

    internal const short Value18 = 18;

    internal const short Value19 = 19;

    internal const short Value20 = 20;

    internal const short Value22 = 22;

    internal const short Value23 = 23;

    internal const short Value24 = 24;

    internal const short Value25 = 25;

    internal const short Value26 = 26;

    internal const short Value31 = 31;

    internal const short Value32 = 32;

    internal const short Value33 = 33;

    internal const short Value34 = 34;

    internal const short Value35 = 35;

    internal const short Value36 = 36;

    internal const short Value37 = 37;

    internal const short Value39 = 39;

    internal const short Value40 = 40;

    internal const short Value41 = 41;

    internal const short Value44 = 44;

    internal const short Value46 = 46;

    internal const short Value49 = 49;

    public const short Zero = 0;

    public const short ZeroAlt = 0;

    public const short Value65 = 65;

    public const short Value66 = 66;

    public const short Value127 = 127;
}
[Flags]
internal enum SegmentFlags
{
    Flag1 = 1,
    Flag2 = 2,
    /// <summary>
    /// Flag3 is the combination of Flag1 and Flag2, so HasFlag(Flag3) is true only when both bits
    /// are set. The set has no members for 0x4, 0x800 or 0x40000–0x80000.
    /// </summary>
    Flag3 = 3,
    Flag8 = 8,
    Flag16 = 0x10,
    Flag32 = 0x20,
    Flag64 = 0x40,
    Flag128 = 0x80,
    Flag256 = 0x100,
    Flag512 = 0x200,
    Flag1024 = 0x400,
    Flag4096 = 0x1000,
    Flag8192 = 0x2000,
    Flag16384 = 0x4000,
    Flag32768 = 0x8000,
    Flag65536 = 0x10000,
    Flag131072 = 0x20000,
    Flag1048576 = 0x100000,
    Flag2097152 = 0x200000
}
/// <summary>
/// Data is an array reference, so copying the struct shares the same byte array rather than
/// duplicating it.
/// </summary>
internal struct PixelBuffer
{
    public fo Source;

    public int Length;

    public byte[] Data;
}
internal enum Phase2
{
    Idle = 0,
    Active = 1,
    Done = 2
}
internal static class CodecConstants
{
    public const int BlockSize8 = 8;

    public const int Count64 = 64;

    public const int Count4 = 4;

    public const int Count4Alias = 4;

    public const int Count16 = 16;

    public const int Count4Second = 4;

    public const int Count10 = 10;

    public const int Count10Alias = 10;

    public const int Count4Third = 4;

    public const int Count10Second = 10;

    public const int Count8 = 8;

    /// <summary>
    /// ModeZero and ModeOne are typed as Precision and take its Clip and Scale values.
    /// </summary>
    public const Precision ModeZero = Precision.Clip;

    public const Precision ModeOne = Precision.Scale;

    /// <summary>
    /// Several Count and Value constants repeat the same numbers under different names.
    /// </summary>
    public const int MaxLength = 65500;

    public const int MaxByte = 255;

    public const int Half = 128;

    public const int Value0 = 0;

    public const int Value1 = 1;

    public const int Value2 = 2;

    public const int Value3 = 3;

    public const int Value8 = 8;
}
/// <summary>
/// Values are the second byte of the two-byte JPEG markers that start with 0xFF. The SOF run
/// 192–207 skips 196, 200 and 204, which are Dht, Jpg and Dac. Tem is 1 and Reserved is 256,
/// outside the byte range of the other members.
/// </summary>
internal enum JpegMarker
{
    Sof0 = 192,
    Sof1 = 193,
    Sof2 = 194,
    Sof3 = 195,
    Sof5 = 197,
    Sof6 = 198,
    Sof7 = 199,
    Jpg = 200,
    Sof9 = 201,
    Sof10 = 202,
    Sof11 = 203,
    Sof13 = 205,
    Sof14 = 206,
    Sof15 = 207,
    Dht = 196,
    Dac = 204,
    Rst0 = 208,
    Rst1 = 209,
    Rst2 = 210,
    Rst3 = 211,
    Rst4 = 212,
    Rst5 = 213,
    Rst6 = 214,
    Rst7 = 215,
    Soi = 216,
    Eoi = 217,
    Sos = 218,
    Dqt = 219,
    Dnl = 220,
    Dri = 221,
    Dhp = 222,
    Exp = 223,
    App0 = 224,
    App1 = 225,
    App2 = 226,
    App3 = 227,
    App4 = 228,
    App5 = 229,
    App6 = 230,
    App7 = 231,
    App8 = 232,
    App9 = 233,
    App10 = 234,
    App11 = 235,
    App12 = 236,
    App13 = 237,
    App14 = 238,
    App15 = 239,
    Jpg0 = 240,
    Jpg8 = 248,
    Com = 254,
    Jpg13 = 253,
    Tem = 1,
    Reserved = 256
}
internal enum Component
{
    C0 = 0,
    C1 = 1,
    C2 = 2,
    C3 = 3,
    C4 = 4,
    C5 = 5,
    C6 = 6,
    C7 = 7,
    C8 = 8
}
internal enum Toggle
{
    Off = 0,
    On = 1
}
/// <summary>
/// Clip and Scale have the same numbers as J2kPrecisionMode.Clip and Scale, so casting between the
/// two enums keeps the matching names.
/// </summary>
internal enum Precision
{
    Clip = 0,
    Scale = 1,
    Reserved = 2
}
internal enum Direction
{
    Horizontal = 0,
    Vertical = 1,
    Diagonal = 2
}
/// <summary>
/// Contiguous from 0 to 105, and each value equals its numeric suffix.
/// </summary>
internal enum SampleCode
{
    Code0 = 0,
    Code1 = 1,
    Code2 = 2,
    Code3 = 3,
    Code4 = 4,
    Code5 = 5,
    Code6 = 6,
    Code7 = 7,
    Code8 = 8,
    Code9 = 9,
    Code10 = 10,
    Code11 = 11,
    Code12 = 12,
    Code13 = 13,
    Code14 = 14,
    Code15 = 15,
    Code16 = 16,
    Code17 = 17,
    Code18 = 18,
    Code19 = 19,
    Code20 = 20,
    Code21 = 21,
    Code22 = 22,
    Code23 = 23,
    Code24 = 24,
    Code25 = 25,
    Code26 = 26,
    Code27 = 27,
    Code28 = 28,
    Code29 = 29,
    Code30 = 30,
    Code31 = 31,
    Code32 = 32,
    Code33 = 33,
    Code34 = 34,
    Code35 = 35,
    Code36 = 36,
    Code37 = 37,
    Code38 = 38,
    Code39 = 39,
    Code40 = 40,
    Code41 = 41,
    Code42 = 42,
    Code43 = 43,
    Code44 = 44,
    Code45 = 45,
    Code46 = 46,
    Code47 = 47,
    Code48 = 48,
    Code49 = 49,
    Code50 = 50,
    Code51 = 51,
    Code52 = 52,
    Code53 = 53,
    Code54 = 54,
    Code55 = 55,
    Code56 = 56,
    Code57 = 57,
    Code58 = 58,
    Code59 = 59,
    Code60 = 60,
    Code61 = 61,
    Code62 = 62,
    Code63 = 63,
    Code64 = 64,
    Code65 = 65,
    Code66 = 66,
    Code67 = 67,
    Code68 = 68,
    Code69 = 69,
    Code70 = 70,
    Code71 = 71,
    Code72 = 72,
    Code73 = 73,
    Code74 = 74,
    Code75 = 75,
    Code76 = 76,
    Code77 = 77,
    Code78 = 78,
    Code79 = 79,
    Code80 = 80,
    Code81 = 81,
    Code82 = 82,
    Code83 = 83,
    Code84 = 84,
    Code85 = 85,
    Code86 = 86,
    Code87 = 87,
    Code88 = 88,
    Code89 = 89,
    Code90 = 90,
    Code91 = 91,
    Code92 = 92,
    Code93 = 93,
    Code94 = 94,
    Code95 = 95,
    Code96 = 96,
    Code97 = 97,
    Code98 = 98,
    Code99 = 99,
    Code100 = 100,
    Code101 = 101,
    Code102 = 102,
    Code103 = 103,
    Code104 = 104,
    Code105 = 105
}
internal enum Channel
{
    Channel0 = 0,
    Channel1 = 1,
    Channel2 = 2,
    Channel3 = 3,
    Channel4 = 4,
    Channel5 = 5,
    Channel6 = 6
}
internal struct Size
{
    public int Width;

    public int Height;
}
internal struct Bounds
{
    public int X;

    public int Y;

    public hd Origin;
}
internal interface IBlockProcessor
{
    void SetFlag(bool value);

    /// <summary>
    /// Copies count entries between jagged byte arrays, starting at the given index in source and
    /// in target.
    /// </summary>
    void CopyBlocks(byte[][] source, int sourceIndex, byte[][] target, int targetIndex, int count);

    void Reset();

    void Finish();
}
internal interface IModeProcessor
{
    void SetMode(ProcessMode mode);

    bool Process(byte[][][] data);
}
internal enum ProcessMode
{
    Mode0 = 0,
    Mode1 = 1,
    Mode2 = 2,
    Mode3 = 3
}
internal interface ILicenseValidator
{
    /// <summary>
    /// Every query except LicenseText takes the key string. The typed readers (byte, ushort,
    /// DateTime, major and minor) each return one value taken from it.
    /// </summary>
    string LicenseText
    {
        get;
    }

    bool IsValidKey(string key);

    bool IsExpired(string key);

    bool IsWithinMaintenance(string key, string buildDate);

    byte ReadByte(string key);

    ushort ReadUShort(string key);

    DateTime ReadDate(string key);

    byte ReadMajor(string key);

    byte ReadMinor(string key);
}
internal static class LicenseLimits
{
    public const int Limit1 = 1;

    public const int Limit2 = 2;

    public const int Limit7 = 7;

    public const int Limit7Alias = 7;

    public const int Limit16 = 16;

    public const int Limit5 = 5;

    public const int Limit4 = 4;

    public const int Limit7Second = 7;

    public const int Limit16Alias = 16;

    public const int Limit32 = 32;

    public const int Limit8 = 8;

    public const int Limit16Second = 16;

    public const int Limit2Alias = 2;

    public const int Limit64 = 64;
}
internal static class LicenseMessages
{
    /// <summary>
    /// These are composite format strings: MaintenanceMismatchMessage needs two arguments for {0}
    /// and {1}, while the other two contain no placeholders.
    /// </summary>
    public const string MissingKeyMessage = "Please provide a valid license key.\nVisit https://imaging.example/jpeg2000/ for more info.";

    public const string MaintenanceMismatchMessage = "This build of Jpeg2000.Net library requires maintenance through {0}.\nYour license includes maintenance through {1}.\nPlease update your license at https://imaging.example/jpeg2000/";

    public const string TemporaryKeyExpiredMessage = "Your temporary license key is expired.\nPlease replace it with permanent license key.\nСontact support@imaging.example if you have any questions.";
}
namespace BitMiracle.Jpeg2k
{
    /// <summary>
    /// ComVisible(false) hides these public enums from COM clients. J2k is 0 and Jp2 is 1 by
    /// position.
    /// </summary>
    [ComVisible(false)]
    public enum J2kCodec
    {
        J2k,
        Jp2
    }
    [ComVisible(false)]
    public enum J2kColorSpace
    {
        /// <summary>
        /// Unknown is -1 and the remaining members count up from Unspecified = 0 to Cmyk = 5.
        /// </summary>
        Unknown = -1,
        Unspecified,
        Srgb,
        Gray,
        Sycc,
        Eycc,
        Cmyk
    }
    [ComVisible(false)]
    public enum J2kOutputFormat
    {
        Bmp,
        Tiff
    }
    [ComVisible(false)]
    public enum J2kPrecisionMode
    {
        Clip,
        Scale
    }
    [ComVisible(false)]
    public enum J2kProgressionOrder
    {
        /// <summary>
        /// The letters name the JPEG 2000 progression orders over layer, resolution, component and
        /// position. Lrcp is 0 and Cprl is 4, with Unknown at -1.
        /// </summary>
        Unknown = -1,
        Lrcp,
        Rlcp,
        Rpcl,
        Pcrl,
        Cprl
    }
    [ComVisible(false)]
    public enum J2kQualityMode
    {
        /// <summary>
        /// CompressionRatio is 0, which makes it the default value.
        /// </summary>
        CompressionRatio,
        FixedQuality
    }
    [ComVisible(false)]
    [Flags]
    public enum J2kTileCodingStyle
    {
        UseCustomPrecint = 1,
        UseStartOfPacket = 2,
        UseEndOfPacketHeader = 4
    }
}
