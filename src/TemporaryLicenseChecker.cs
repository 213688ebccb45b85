/*
 * Handles keys with type byte 3 and version byte 1. The owner passed in is ignored, and expiry is
 * tested against the current date before the base test runs.
 */
using System;

internal class TemporaryLicenseChecker : LicenseChecker
{
    public TemporaryLicenseChecker(jk a) : base(a)
    {
    }

    protected override bool IsKeyType(byte a)
    {
        return a == 3;
    }

    protected override bool IsVersionSupported(byte a)
    {
        return a == 1;
    }

    protected override bool IsOwnerValid(string a, string b, LicenseInfo c)
    {
        // An empty owner is passed instead of b, so the owner given to SetLicenseKey plays no part
        // for this key type.
        return Validator.gow(a, "");
    }

    protected override bool IsExpired(string a, LicenseInfo b, DateTime c)
    {
        DateTime t = Validator.goz(a);
        byte keyType = Validator.gpa(a);
        // A key whose goz date is earlier than the date passed to Check gets the temporary-key
        // message; otherwise the base test still applies.
        if (IsKeyType(keyType) && t < c)
        {
            b.Message = "Your temporary license key is expired.\nPlease replace it with permanent license key.\nСontact support@vendor.example if you have any questions.";
            return true;
        }

        return base.IsExpired(a, b, c);
    }
}
