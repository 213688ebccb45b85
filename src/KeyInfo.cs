/*
 * Holds the five values that describe a key: user text, a 16-bit value, an expiry date and two
 * byte values, each behind a plain get/set property over a private field. The default constructor
 * fills the 16-bit value randomly, and the copy constructor duplicates another instance field by
 * field.
 */
using System;

internal class KeyInfo
{
    public KeyInfo()
    {
        using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            var bytes = new byte[2];

            // The two random bytes combine with the first as the high byte, so bytes 0x12 and 0x34
            // give 0x1234 and any value from 0 to 65535 can occur.
            random.GetBytes(bytes);

            additionalData = (ushort) ((bytes[0] << 8) + bytes[1]);
        }
    }

    public KeyInfo(KeyInfo other)
    {
        if (other == null)
        {
            throw new ArgumentNullException("keyInfo");
        }

        userData         = other.userData;
        additionalData   = other.additionalData;
        trialExprireDate = other.trialExprireDate;
        qualityOfService = other.qualityOfService;
        trialDaysLeft    = other.trialDaysLeft;
    }

    #region properties

    public string UserData
    {
        get { return userData; }

        set { userData = value; }
    }

    public ushort AdditionalData
    {
        get { return additionalData; }

        set { additionalData = value; }
    }

    public DateTime TrialExpireDate
    {
        get { return trialExprireDate; }

        set { trialExprireDate = value; }
    }

    public byte QualityOfService
    {
        get { return qualityOfService; }

        set { qualityOfService = value; }
    }

    public byte TrialDaysLeft
    {
        get { return trialDaysLeft; }

        set { trialDaysLeft = value; }
    }

    #endregion

    #region private

    private string userData = string.Empty;

    private ushort additionalData;

    private DateTime trialExprireDate;

    private byte qualityOfService;

    private byte trialDaysLeft;

    #endregion
}
