/*
 * Keeps one process-wide license state. SetLicenseKey stores a key and an optional owner after a
 * format test, and Refresh recomputes a LicenseInfo through CheckLicense. Info serves that cached
 * result and recomputes it when the calendar day changes. CheckLicense starts from a failing
 * LicenseInfo and lets an applicable checker mark it valid, so a key that no checker claims stays
 * invalid.
 */
using System;

internal class LicenseManager
{
    private readonly LicenseChecker[] checkers;

    private string licenseKey;

    private string owner;

    private LicenseInfo info;

    private DateTime infoDate;

    private readonly jk validator = new LicenseKeyValidator();

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode builds the single instance on the first read of Instance,
    /// only once even under concurrent access.
    /// </summary>
    private static readonly Lazy<LicenseManager> instance = new Lazy<LicenseManager>(() => new LicenseManager());

    private LicenseManager()
    {
        checkers = new LicenseChecker[]
        {
            new TemporaryLicenseChecker(validator),
            new PermanentLicenseChecker(validator)
        };
    }

    public static LicenseManager Instance
    {
        get { return instance.Value; }
    }

    public LicenseInfo Info
    {
        get
        {
            // The result is recomputed when nothing is cached or the day has changed, so a
            // temporary key that expires overnight is reported without a new SetLicenseKey call.
            if (info == null || infoDate.Date != DateTime.Now.Date)
            {
                Refresh();
            }

            return info;
        }
    }

    public void SetLicenseKey(string a, string b)
    {
        // Only this overload requires an owner, and an empty string is rejected just like null.
        if (string.IsNullOrEmpty(b))
        {
            throw new ArgumentNullException("owner");
        }

        ApplyLicenseKey(a, b);
    }

    public void SetLicenseKey(string a)
    {
        ApplyLicenseKey(a, null);
    }

    public void ResetLicenseKey()
    {
        // With no key stored, CheckLicense skips every checker, so Info turns back into a fresh
        // failing result.
        owner = (licenseKey = null);
        Refresh();
    }

    internal LicenseInfo CheckLicense(DateTime a)
    {
        var result = new LicenseInfo();
        // Every checker is tried without stopping, but they accept type bytes 3 and 2
        // respectively, so at most one runs Check on a key.
        if (licenseKey != null && validator.gou(licenseKey))
        {
            LicenseChecker[] array = checkers;
            for (int i = 0; i < array.Length; i++)
            {
                LicenseChecker checker = array[i];
                if (checker.AppliesTo(licenseKey))
                {
                    checker.Check(licenseKey, owner, result, a);
                }
            }
        }

        return result;
    }

    private void ApplyLicenseKey(string a, string b)
    {
        if (string.IsNullOrEmpty(a))
        {
            throw new ArgumentNullException("licenseKey");
        }

        // Keys that gov rejects are refused before any field changes.
        if (!validator.gov(a))
        {
            throw new ArgumentException("Please provide a valid license key.\nVisit https://vendor.example/jpeg2000/ for more info.");
        }

        // Key and owner are stored before the check and stay stored if it fails, so Info keeps
        // returning that failing result and its message.
        licenseKey = a;
        owner = b;
        Refresh();
        if (!Info.IsValid)
        {
            throw new ArgumentException(Info.Message);
        }
    }

    private void Refresh()
    {
        DateTime now = DateTime.Now;
        info = CheckLicense(now);
        infoDate = now;
    }
}
