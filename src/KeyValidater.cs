/*
 * Checks and decodes keys written as five dash-separated groups of five base-36 characters. Each
 * public method turns the key text into a jq through GetBitStream, disposes it after use, and
 * reads fields by setting hxw and calling gss with a fixed width. The pairs used are 0/2, 2/16,
 * 18/7, 25/7, then 32 with four reads of 8, and 64 with widths 5, 4 and 7. Validate(key, userData)
 * and ValidateChecksum are separate checks, and neither calls the other. Derived classes supply
 * Validate(key).
 */
using System;

internal abstract class KeyValidater : IKeyValidater
{
    #region IKeyValidater Members

    public abstract bool Validate(string key);

    public string UserData
    {
        get { return string.Empty; }
    }

    public bool ValidateChecksum(string key)
    {
        using (var bitStream = GetBitStream(key))
        {
            return IsChecksumIsValid(bitStream);
        }
    }

    public bool Validate(string key, string userData)
    {
        if (userData == null)
        {
            throw new ArgumentNullException("userData");
        }

        using (var bitStream = GetBitStream(key))
        {
            // The object initializer runs KeyInfo's default constructor, so its random value is
            // overwritten here; TrialExpireDate stays at its default, and ComputeKeyMD5 does not
            // hash it.
            var expectedMD5Hash = ProtectionHelper.ComputeKeyMD5(
                                                                 new KeyInfo
                                                                 {
                                                                     UserData         = userData,
                                                                     AdditionalData   = GetAdditionalData(bitStream),
                                                                     QualityOfService = GetQualityOfService(bitStream),
                                                                     TrialDaysLeft    = GetTrialDaysLeft(bitStream)
                                                                 });
            // Only four bytes read from the key at hxw 32 are compared, against the first four of
            // the 16-byte MD5, and the first mismatch returns false.
            bitStream.hxw = 32;

            var currentMD5Hash = new System.Collections.Generic.List<byte>();

            for (var index = 0; index < 4; ++index)
            {
                currentMD5Hash.Add((byte) bitStream.gss(8));
            }

            for (var index = 0; index < currentMD5Hash.Count; ++index)
            {
                if (currentMD5Hash[index] != expectedMD5Hash[index])
                {
                    return false;
                }
            }

            return true;
        }
    }

    public byte GetKeyType(string key)
    {
        using (var stream = GetBitStream(key))
        {
            stream.hxw = 0;

            return (byte) stream.gss(2);
        }
    }

    public ushort GetAdditionalData(string key)
    {
        using (var stream = GetBitStream(key))
        {
            return GetAdditionalData(stream);
        }
    }

    public DateTime GetTrialExpireDate(string key)
    {
        using (var stream = GetBitStream(key))
        {
            return GetTrialExpireDate(stream);
        }
    }

    public byte GetQualityOfService(string key)
    {
        using (var stream = GetBitStream(key))
        {
            return GetQualityOfService(stream);
        }
    }

    public byte GetTrialDaysLeft(string key)
    {
        using (var stream = GetBitStream(key))
        {
            return GetTrialDaysLeft(stream);
        }
    }

    #endregion

    #region protected

    protected static jq GetBitStream(string base36Key)
    {
        // UnPrettifyKey first demands 29 characters with dashes in fixed places, leaving 25
        // base-36 digits to parse; a null or empty key fails there with ArgumentNullException.
        var bitStream = NumericsExtension.ParseBase36BigInt(ProtectionHelper.UnPrettifyKey(base36Key));
        const int defaultBitStreamLength = 128;

        if (bitStream.hxv < defaultBitStreamLength)
        {
            jq tempBitStream = null;
            try
            {
                tempBitStream = new jq();
                // When hxv is below 128, a new jq is built from gst(0, 128 - hxv) followed by gsu
                // of the parsed value, so hxv 120 gives gst(0, 8). The parsed object is then
                // disposed and replaced. Nulling tempBitStream after the swap keeps the finally
                // block from disposing the returned object, while a failure before the swap
                // disposes the new one.
                var rightShiftValue = (int) (defaultBitStreamLength - bitStream.hxv);
                tempBitStream.gst(0, rightShiftValue);
                tempBitStream.gsu(bitStream);

                bitStream.Dispose();
                bitStream = tempBitStream;

                tempBitStream = null;
            }
            finally
            {
                if (tempBitStream != null)
                {
                    tempBitStream.Dispose();
                }
            }
        }
        else if (bitStream.hxv > defaultBitStreamLength)
        {
            bitStream.Dispose();
            throw new ArgumentException("Invalid key format");
        }

        return bitStream;
    }

    protected static bool IsChecksumIsValid(jq bitStream)
    {
        const int checkSumLength      = 16;
        // When hxv is 128, the first 112 are summed and the 16 read at hxw 112 are the stored
        // checksum; both sides are shorts, so values above 0x7FFF compare as negatives on both
        // sides.
        var       analyzedBitsCount   = (int) bitStream.hxv - checkSumLength;
        var       computedCheckSum    = ProtectionHelper.ComputeKeyCheckSum(bitStream, analyzedBitsCount);

        bitStream.hxw = analyzedBitsCount;
        var keyCheckSum = (short) bitStream.gss(checkSumLength);

        return keyCheckSum == computedCheckSum;
    }

    protected KeyValidater()
    {
    }

    # endregion

    #region private

    private static ushort GetAdditionalData(jq stream)
    {
        stream.hxw = 2;

        return (ushort) stream.gss(16);
    }

    private static DateTime GetTrialExpireDate(jq stream)
    {
        stream.hxw = 64;

        var day    = (byte) stream.gss(5);
        var month  = (byte) stream.gss(4);
        var year   = stream.gss(7) + 2009;

        // A stored year value of 0 comes back as DateTime.MinValue; otherwise the year is 2009
        // plus the value, and a day or month read as 0 makes the DateTime constructor throw
        // ArgumentOutOfRangeException.
        if (year == 2009)
        {
            return DateTime.MinValue;
        }

        return new DateTime(year, month, day);
    }

    private static byte GetQualityOfService(jq bitStream)
    {
        bitStream.hxw = 18;

        return (byte) bitStream.gss(7);
    }

    private static byte GetTrialDaysLeft(jq bitStream)
    {
        bitStream.hxw = 25;

        return (byte) bitStream.gss(7);
    }

    # endregion
}
