/*
 * Converts between base-36 text, with digits 0 to 9 then A to Z, and jp numbers, and wraps parsing
 * into a jq through jq.gsq. Parsing accepts lowercase by uppercasing with the invariant culture
 * and rejects any other character, while formatting rejects negatives.
 */
using System;

internal static class NumericsExtension
{
    public static string ToBase36String(jp number)
    {
        if (number == null)
        {
            throw new ArgumentNullException("number");
        }

        if (number < 0)
        {
            throw new ArgumentOutOfRangeException("number", "number should be greater than or equal to 0");
        }

        if (number == 0)
        {
            return "0";
        }

        var builder = new System.Text.StringBuilder();
        var chars   = new char[1];
        // Each pass divides by 36 and prepends the digit for the remainder, so 71 gives remainder
        // 35 ('Z') and then 1, producing "1Z".
        while (number != 0)
        {
            var quotient  = number / 36;
            var remainder = number - (quotient * 36);

            number   = quotient;
            chars[0] = ToBase36Digit((byte) remainder.grs());

            builder.Insert(0, chars);
        }

        return builder.ToString();
    }

    public static string ToBase36String(jq number)
    {
        return ToBase36String(number.gsx());
    }

    public static jq ParseBase36BigInt(string base36)
    {
        return jq.gsq(ParseBase36Numeric(base36));
    }

    public static jp ParseBase36Numeric(string base36)
    {
        var upperCaseBase36 = CheckBase36(base36);

        jp currentExponent = new jp(1),
            result         = new jp();

        // Digits are read from right to left against a running power of 36: "1Z" adds 35 × 1 and
        // then 1 × 36, returning 71.
        for (var indexOfChar = upperCaseBase36.Length - 1; indexOfChar >= 0; --indexOfChar)
        {
            var digitValue = ParseBase36Digit(upperCaseBase36[indexOfChar]);

            result          += digitValue * currentExponent;
            currentExponent *= 36;
        }

        return result;
    }

    # region private

    private static char ToBase36Digit(byte value)
    {
        if (value > 35)
        {
            throw new ArgumentOutOfRangeException("value", "value should be within range [0..35]");
        }

        if (value < 10)
        {
            return (char) ('0' + value);
        }

        // Values 10 to 35 map onto 'A' to 'Z', so 35 becomes 'Z'.
        return (char) ('A' + value - 10);
    }

    private static byte ParseBase36Digit(char value)
    {
        if (!IsBase36Digit(value))
        {
            throw new ArgumentOutOfRangeException("value", "value should be within range [0..9] or [A..Z]");
        }

        // IsBase36Digit has just ruled out everything but 0 to 9 and A to Z, so any character
        // below 'A' is a decimal digit.
        if (value < 'A')
        {
            return (byte) (value - '0');
        }

        return (byte) (10 + value - 'A');
    }

    private static string CheckBase36(string base36)
    {
        // An empty string is reported with ArgumentNullException, just as null is.
        if (string.IsNullOrEmpty(base36))
        {
            throw new ArgumentNullException("base36");
        }

        var upperCaseBase36 = base36.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

        var index = 0;
        for (; index < upperCaseBase36.Length; ++index)
        {
            // The message carries the zero-based index of the first character that is not a
            // base-36 digit.
            if (!IsBase36Digit(upperCaseBase36[index]))
            {
                throw new ArgumentException(
                                            string.Format(
                                                          System.Globalization.CultureInfo.InvariantCulture,
                                                          "Invalid digit on {0} position", index));
            }
        }

        return upperCaseBase36;
    }

    private static bool IsBase36Digit(char value)
    {
        if ((value >= '0') && (value <= '9'))
        {
            return true;
        }

        if ((value >= 'A') && (value <= 'Z'))
        {
            return true;
        }

        return false;
    }

    # endregion
}
