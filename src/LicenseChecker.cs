/*
 * Runs the shared checking sequence for one kind of license key. Subclasses decide which key-type
 * and version bytes they accept and how the owner is verified. Check runs the owner test and then
 * the expiry test, and marks the LicenseInfo valid only when both pass. Every key field is read
 * through the validator given to the constructor.
 */
using System;
using System.Globalization;

internal abstract class LicenseChecker
{
    private readonly jk validator;

    protected jk Validator
    {
        get { return validator; }
    }

    protected LicenseChecker(jk a)
    {
        validator = a;
    }

    protected abstract bool IsKeyType(byte a);

    protected abstract bool IsVersionSupported(byte a);

    protected abstract bool IsOwnerValid(string a, string b, LicenseInfo c);

    /// <summary>
    /// Both bytes are read first, but the version test runs only when the key type matches, so a
    /// key of another type is rejected whatever its version.
    /// </summary>
    public bool AppliesTo(string a)
    {
        byte keyType = Validator.gpa(a);
        byte version = Validator.gpb(a);
        if (IsKeyType(keyType))
        {
            return IsVersionSupported(version);
        }

        return false;
    }

    /// <summary>
    /// On either failure the method returns without touching IsValid, so c stays false and keeps
    /// its default message or the one the failing step wrote.
    /// </summary>
    public void Check(string a, string b, LicenseInfo c, DateTime d)
    {
        if (!IsOwnerValid(a, b, c))
        {
            return;
        }

        if (IsExpired(a, c, d))
        {
            return;
        }

        c.IsValid = true;
        c.Message = string.Empty;
    }

    /// <summary>
    /// The base version does not use c; it compares the date from goz with jr.gte, and formats both
    /// dates with en-US so the month names do not depend on the thread culture.
    /// </summary>
    protected virtual bool IsExpired(string a, LicenseInfo b, DateTime c)
    {
        DateTime t = Validator.goz(a);
        DateTime gte = jr.gte;
        if (t < gte)
        {
            var cultureInfo = new CultureInfo("en-US");
            string arg = gte.ToString("dd MMMM yyyy", cultureInfo);
            string arg2 = t.ToString("dd MMMM yyyy", cultureInfo);
            b.Message = string.Format(cultureInfo, "This build of Jpeg2000.Net library requires maintenance through {0}.\nYour license includes maintenance through {1}.\nPlease update your license at https://vendor.example/jpeg2000/", arg, arg2);
            return true;
        }

        return false;
    }
}
