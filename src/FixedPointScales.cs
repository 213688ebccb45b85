/// <summary>
/// Four unsigned scale constants; Scale2 is half of Scale1 rounded down, and Scale4 is exactly half
/// of Scale3.
/// </summary>
internal static class FixedPointScales
{
    public const uint Scale1 = 1302083u;

    public const uint Scale2 = 651041u;

    public const uint Scale3 = 1041666u;

    public const uint Scale4 = 520833u;
}
