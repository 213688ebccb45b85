/*
 * Provides the arithmetic behind key checks: a 16-bit checksum over the leading bits of a jq, an
 * MD5 over key fields rendered as text, a byte-unmasking formula, and conversion between
 * 25-character keys and their 29-character dash-grouped form.
 */
using System;

internal static class ProtectionHelper
{
    public static short ComputeKeyCheckSum(jq bitStream)
    {
        return ComputeKeyCheckSum(bitStream, (int) bitStream.hxv);
    }

    public static short ComputeKeyCheckSum(jq bitStream, int numberOfAnalyzedBits)
    {
        if (bitStream == null)
        {
            throw new ArgumentNullException("bitStream");
        }

        if (bitStream.hxv == 0)
        {
            throw new ArgumentException("bitStream can't be empty");
        }

        if ((numberOfAnalyzedBits == 0) || (numberOfAnalyzedBits > bitStream.hxv))
        {
            throw new ArgumentOutOfRangeException("numberOfAnalyzedBits");
        }

        // The method sets hxw to 0 itself, so callers need not reset it before calling.
        bitStream.hxw = 0;

        ushort a = 0x56; // 86
        ushort b = 0xAF; // 175

        var index = 0;

        // Both sums start from fixed seeds and subtract 0xFF once they pass 0xFF, so they stay
        // within 1 to 255. For example, b = 0xAF + 0x60 = 0x10F becomes 0x10, then a = 0x56 + 0x10
        // = 0x66, and the result puts a in the high byte and b in the low byte.
        while (index < numberOfAnalyzedBits)
        {
            var bitsCount = Math.Min(8, numberOfAnalyzedBits - (int) bitStream.hxw);

            b += (byte) bitStream.gss(bitsCount);

            if (b > 0xFF)
            {
                b -= 0xFF;
            }

            a += b;

            if (a > 0xFF)
            {
                a -= 0xFF;
            }

            ++index;
        }

        return (short) ((a << 8) + b);
    }

    public static byte[] ComputeKeyMD5(KeyInfo keyInfo)
    {
        return ComputeKeyMD5(keyInfo, System.Text.Encoding.UTF8);
    }

    public static byte[] ComputeKeyMD5(KeyInfo keyInfo, System.Text.Encoding encoding)
    {
        const string emptyString = "";

        // UserData, with null treated as empty, and the three numbers are joined as decimal text,
        // so "abc", 513, 5 and 30 give "abc513530", which is encoded (UTF-8 by default) and hashed
        // to 16 bytes.
        var builder = new System.Text.StringBuilder().Append(keyInfo.UserData ?? emptyString)
                                                     .Append(keyInfo.AdditionalData)
                                                     .Append(keyInfo.QualityOfService)
                                                     .Append(keyInfo.TrialDaysLeft);

        var bytes = encoding.GetBytes(builder.ToString());

        return System.Security.Cryptography.MD5.Create().ComputeHash(bytes);
    }

    public static byte UnmaskKeyByte(long key, byte ksr1, byte ksr2, byte xor)
    {
        // An even shift, such as 27 % 25 = 2, ORs xor into the second term, while an odd one ANDs
        // it; the final cast keeps only the low 8 bits.
        var shiftRight1 = (byte) (ksr1 % 25);

        ksr2 %= 3;

        if ((shiftRight1 % 2) == 0)
        {
            return (byte) (((key >> shiftRight1) & 0xFF) ^ ((key >> ksr2) | xor));
        }

        return (byte) (((key >> shiftRight1) & 0xFF) ^ ((key >> ksr2) & xor));
    }

    public static string PrettifyKey(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException("key");
        }

        var builder = new System.Text.StringBuilder();

        // Input shorter than five characters makes Substring throw; a 25-character key comes out
        // as five groups of five joined by dashes, 29 characters in all.
        builder.Append(key.Substring(0, 5));

        const int defaultChunkSize = 5;
        var       startIndex       = 5;

        while (startIndex < key.Length)
        {
            builder.Append('-');

            var chunkSize = Math.Min(defaultChunkSize, key.Length - startIndex);

            builder.Append(key.Substring(startIndex, chunkSize));
            startIndex += chunkSize;
        }

        return builder.ToString();
    }

    public static string UnPrettifyKey(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException("key");
        }

        var keyLength = key.Length;

        if (keyLength != 29)
        {
            throw new ArgumentException("Invalid key format");
        }

        // checking for '-' characters on 6, 12, 18 and 24 positions
        int[] indexes = {5, 11, 17, 23};
        // Indexes 5, 11, 17 and 23 separate five groups of five; other characters are not checked
        // here, and removing the dashes leaves 25.
        for (var index = 0; index < indexes.Length; ++index)
        {
            if (key[indexes[index]] != '-')
            {
                throw new ArgumentException("Invalid key format");
            }
        }

        var builder = new System.Text.StringBuilder(key);
        builder.Replace("-", string.Empty);

        return builder.ToString();
    }
}
