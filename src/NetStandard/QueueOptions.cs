/*
 * Static helpers that convert between .NET values and PDF byte and text forms, and hold no state.
 * Text strings are encoded either as UTF-16 big-endian behind an FE FF mark or through
 * PcitureSettings.ReduceAction, and decoded by checking for such a mark. Byte arrays are printed
 * as bracketed hexadecimal. ASCII numerals are parsed from a byte range. Dates are written in XML
 * and "D:" forms and read back from the "D:" form. Both date writers append the local zone offset
 * taken from ViewStream.GetLocalUtcOffset.
 */
namespace Mivoza.Pdf.NetStandard {
    using Core.Encodings;
    using System;
    using System.Globalization;
    using System.Text;

    internal class QueueOptions {
        public QueueOptions() {
        }

        /// <summary>
        /// Returns null for null input. When PdfEncoding.IsAnyMissingChars is true, the result is
        /// the two mark bytes followed by the big-endian UTF-16 code units, so "Ab" becomes FE FF
        /// 00 41 00 62. Otherwise the bytes come from ReduceAction.EncodeText.
        /// </summary>
        internal static byte[] EncodeTextString(string currentCancel) {
            byte[] data = null;

            if (currentCancel != null) {
                if (PdfEncoding.IsAnyMissingChars(currentCancel)) {
                    // Two bytes per UTF-16 code unit plus the two-byte mark, so a 3-character
                    // string needs 8 bytes.
                    data = new byte[currentCancel.Length * 2 + 2];
                    data[0] = 0xfe;
                    data[1] = 0xff;
                    Encoding.BigEndianUnicode.GetBytes(currentCancel, 0, currentCancel.Length, data, 2);
                }
                else {
                    data = PcitureSettings.ReduceAction.EncodeText(currentCancel);
                }
            }

            return data;
        }

        /// <summary>
        /// Decodes activeNode bytes starting at index previousManager, and returns "" for a null
        /// array or a length of zero or less. A leading FE FF selects big-endian UTF-16 and FF FE
        /// selects little-endian; in both cases the two mark bytes are skipped. Any other start
        /// goes to ReduceAction.DecodeBytes, as does a range that runs past the array end.
        /// </summary>
        internal static string DecodeTextString(byte[] currentCancel, int previousManager, int activeNode) {
            if (currentCancel != null) {
                if (activeNode > 0) {
                    if (currentCancel.Length >= previousManager + activeNode) {
                        // Ensures the second mark byte exists before it is compared.
                        if (previousManager + 1 < currentCancel.Length) {
                            if (currentCancel[previousManager] == 0xfe && currentCancel[previousManager + 1] == 0xff) {
                                return Encoding.BigEndianUnicode.GetString(currentCancel, previousManager + 2, activeNode - 2);
                            }

                            if (currentCancel[previousManager] == 0xff && currentCancel[previousManager + 1] == 0xfe) {
                                return Encoding.Unicode.GetString(currentCancel, previousManager + 2, activeNode - 2);
                            }
                        }

                        return PcitureSettings.ReduceAction.DecodeBytes(currentCancel, previousManager, activeNode);
                    }

                    return PcitureSettings.ReduceAction.DecodeBytes(currentCancel, previousManager, activeNode);
                }
            }

            return "";
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits between angle brackets, so {0x0A, 0xFF}
        /// gives "&lt;0AFF&gt;". Null or empty input gives "&lt;&gt;".
        /// </summary>
        internal static string ToHexString(byte[] currentCancel) {
            StringBuilder hexSB = new StringBuilder();
            hexSB.Append("<");

            if (currentCancel != null) {
                for (int i = 0; i < currentCancel.Length; i++) {
                    hexSB.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", currentCancel[i]);
                }
            }

            hexSB.Append(">");
            return hexSB.ToString();
        }

        /// <summary>
        /// Scans the range from its last byte back to its first. Each digit adds its value times
        /// the current place value, which then grows by ten. A '.' divides the total so far by that
        /// place value and resets the place value to 1, so the digits already read become the
        /// fraction. A '-' negates the total. Every other byte, including whitespace, is skipped,
        /// and a range with no digits yields 0. Example "-12.5": '5' gives 5, '.' gives 0.5, '2'
        /// gives 2.5, '1' gives 12.5, and '-' gives -12.5.
        /// </summary>
        internal static double ParseAsciiNumber(byte[] currentCancel, int previousManager, int activeNode) {
            double value = 0;
            double divisor = 1;

            for (int i = previousManager + activeNode - 1; i >= previousManager; i--)
            {
                switch (currentCancel[i]) {
                    case 0x0a:
                        continue;
                    case 0x0d:
                        continue;
                    case 0x20:
                        continue;
                    case 0x2e:
                        value = value / divisor;
                        divisor = 1;
                        continue;
                    case 0x2d:
                        value = -value;
                        continue;
                    case 0x30:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x31:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x32:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x33:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x34:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x35:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x36:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x37:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x38:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    case 0x39:
                        value += (currentCancel[i] - '0') * divisor;
                        divisor = divisor * 10;
                        continue;
                    default:
                        continue;
                }
            }

            return value;
        }

        /// <summary>
        /// A MinValue argument is replaced by the current local time. The output is
        /// "yyyy-MM-ddTHH:mm:ss" followed by the local offset for that instant as ±HH:MM; a zone
        /// two and a half hours ahead appends "+02:30".
        /// </summary>
        internal static string FormatXmlDate(DateTime currentCancel) {
            if (currentCancel == DateTime.MinValue) {
                currentCancel = DateTime.Now;
            }

            string formattedDate = currentCancel.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

            TimeSpan tz = ViewStream.GetLocalUtcOffset(currentCancel);

            // The sign comes from Ticks, so an offset such as minus 30 minutes still gets '-' even
            // though Hours is 0. Hours and minutes are then made non-negative, so the sign is
            // written only once.
            string sign = tz.Ticks < 0 ? "-" : "+";
            int hours = tz.Hours < 0 ? -tz.Hours : tz.Hours;
            int minutes = tz.Minutes < 0 ? -tz.Minutes : tz.Minutes;
            formattedDate = formattedDate + sign + hours.ToString("00", CultureInfo.InvariantCulture) + ":" + minutes.ToString("00", CultureInfo.InvariantCulture);

            return formattedDate;
        }

        /// <summary>
        /// Same offset logic as FormatXmlDate, in PDF form: "D:" plus yyyyMMddHHmmss plus sign,
        /// two-digit hours, an apostrophe, two-digit minutes and an apostrophe. A zone five hours
        /// behind ends in "-05'00'".
        /// </summary>
        internal static string FormatPdfDate(DateTime currentCancel) {
            if (currentCancel == DateTime.MinValue) {
                currentCancel = DateTime.Now;
            }

            string dateTimeString = "D:" + currentCancel.ToString("yyyyMMddHHmmss");

            TimeSpan tz = ViewStream.GetLocalUtcOffset(currentCancel);

            string sign = tz.Ticks < 0 ? "-" : "+";
            int hours = tz.Hours < 0 ? -tz.Hours : tz.Hours;
            int minutes = tz.Minutes < 0 ? -tz.Minutes : tz.Minutes;
            dateTimeString = dateTimeString + sign + hours.ToString("00", CultureInfo.InvariantCulture) + "'" + minutes.ToString("00", CultureInfo.InvariantCulture) + "'";

            return dateTimeString;
        }

        /// <summary>
        /// Returns DateTime.MinValue for null, empty or unparsable input. An optional "D:" prefix
        /// is dropped, and everything from the first '+', '-' or 'Z' is taken as the zone. The
        /// remaining part must be exactly yyyyMMddHHmmss. The zone offset is subtracted to reach
        /// UTC, and the result is converted to local time.
        /// </summary>
        internal static DateTime ParsePdfDate(string currentCancel) {
            DateTime value = DateTime.MinValue;

            if (currentCancel != "") {
                if (currentCancel != null) {
                    if (currentCancel.StartsWith("D:")) {
                        currentCancel = currentCancel.Substring(2);
                    }

                    // Searching for '-' is safe here only because the date digits contain no sign,
                    // so the first match begins the zone.
                    int offsetIndex = currentCancel.IndexOfAny(new char[] { '+', '-', 'Z' });

                    string timeZoneString = "";

                    if (offsetIndex != -1) {
                        timeZoneString = currentCancel.Substring(offsetIndex);
                        currentCancel = currentCancel.Substring(0, offsetIndex);
                    }

                    int sign = 1;

                    if (timeZoneString.Length > 0) {
                        if (!timeZoneString.StartsWith("Z")) {
                            if (timeZoneString.StartsWith("-")) {
                                sign = -1;
                            }
                            // Drops the sign and strips the apostrophes, so "+05'30'" becomes
                            // "0530", giving 5 hours and 30 minutes.
                            timeZoneString = timeZoneString.Substring(1);
                            timeZoneString = timeZoneString.Replace("'", "");
                        }
                        else {
                            // 'Z' and a missing zone are both treated as a zero offset.
                            timeZoneString = "0000";
                        }
                    }
                    else {
                        timeZoneString = "0000";
                    }

                    // If ParseExact throws, MinValue is returned. If only the zone digits fail to
                    // parse, the parsed time is returned without the offset adjustment and without
                    // conversion to local time.
                    try {
                        value = DateTime.ParseExact(currentCancel, "yyyyMMddHHmmss", null);

                        int hours = sign * Int32.Parse(timeZoneString.Substring(0, 2));
                        int minutes = timeZoneString.Length > 2 ? sign * Int32.Parse(timeZoneString.Substring(2, 2)) : 0;

                        // Subtracting the offset turns the clock time into UTC. For "+05'30'",
                        // 12:00 becomes 06:30. ToLocalTime then treats this unspecified-kind value
                        // as UTC.
                        value = value.AddHours(-hours);
                        value = value.AddMinutes(-minutes);

                        value = value.ToLocalTime();
                    }
                    catch {
                    }
                }
            }
            return value;
        }
    }
}
