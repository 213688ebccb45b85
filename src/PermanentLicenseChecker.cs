/// <summary>
/// Handles keys with type byte 2 and version byte 1, checking the supplied owner through gow and
/// expiry through the base test.
/// </summary>
internal class PermanentLicenseChecker : LicenseChecker
{
    public PermanentLicenseChecker(jk a) : base(a)
    {
    }

    protected override bool IsKeyType(byte a)
    {
        return a == 2;
    }

    protected override bool IsVersionSupported(byte a)
    {
        return a == 1;
    }

    protected override bool IsOwnerValid(string a, string b, LicenseInfo c)
    {
        return Validator.gow(a, b);
    }
}
