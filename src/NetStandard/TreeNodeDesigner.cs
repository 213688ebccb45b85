/*
 * Prepares a password string in one call to SaslPrepare. The private helpers scan or edit a
 * StringBuilder against character tables from AssistantInvoker. A table is either a flat char
 * array or an array of entries, where a one-char entry is a single character and a two-char entry
 * is an inclusive range. Any check that fails throws ArgumentException, and otherwise the prepared
 * string is returned. The class holds no state.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    internal class TreeNodeDesigner
    {
        public TreeNodeDesigner()
        {
        }

        /// <summary>
        /// Throws on null input, then rejects unassigned code points, removes listed characters,
        /// maps listed characters to a space, applies NFKC normalization, and rejects
        /// prohibited or mixed-direction results. Returns the prepared string.
        /// </summary>
        internal static string SaslPrepare(string password)
        {
            if (password == null)
                throw new NullReferenceException();

            // A StringBuilder lets the removal and space-mapping steps edit the text in place
            // before normalization.
            StringBuilder passwordSb = new StringBuilder(password);

            // ContainsAny() checks if passwordSb contains any
            // unassigned code points.
            if (ContainsAny(passwordSb, AssistantInvoker.currentUrl))
                throw new ArgumentException(
                    "Password contains unassigned codepoints.");

            // Removal runs before the space mapping and before normalization, so removed
            // characters never reach the prohibited-character check below.
            RemoveAll(
                passwordSb, AssistantInvoker.dataMap);

            // Each character found in reasonCollection becomes U+0020. The length is unchanged, so
            // index i stays valid through the loop.
            for (int i = 0; i < passwordSb.Length; i++)
            {
                if (Array.IndexOf(
                    AssistantInvoker.reasonCollection, passwordSb[i]) != -1)
                {
                    passwordSb[i] = (char)0x0020;
                }
            }

            // NFKC can change the length, for example U+FB01 becomes "fi", so the later checks run
            // on the normalized text. The builder is rebuilt because Normalize works on strings.
            passwordSb =
                new StringBuilder(
                    passwordSb.ToString().Normalize(NormalizationForm.FormKC));

            // Checks to see whether our string passwordSb contains
            // Prohibited_Characters after its stored characters have been
            // mapped.
            if ((ContainsAny(
                passwordSb, AssistantInvoker.reasonCollection) ||
                ContainsAny(
                    passwordSb, AssistantInvoker.currentColor) ||
                ContainsAny(
                    passwordSb, AssistantInvoker.previousMessage) ||
                ContainsAny(
                    passwordSb, AssistantInvoker.optionsList) ||
                ContainsAny(
                    passwordSb, AssistantInvoker.pathID) ||
                ContainsAny(
                    passwordSb, AssistantInvoker.syncObjectID) ||
                ContainsAny(
                    passwordSb, AssistantInvoker.nextUserData) ||
                ContainsAny(
                    passwordSb, AssistantInvoker.addressToken) ||
                ContainsAny(
                    passwordSb, AssistantInvoker.timer)))
                throw new ArgumentException(
                    "Password contains prohibited characters.");

            // rtlFound comes from the currentAddress table and ltrFound from previousValues. Text
            // holding characters from both tables is rejected at once.
            bool rtlFound = ContainsAny(
                passwordSb, AssistantInvoker.currentAddress);
            bool ltrFound = ContainsAny(
                passwordSb, AssistantInvoker.previousValues);

            if (rtlFound && ltrFound)
                throw new ArgumentException(
                    "Password contains an invalid combination or LTR and " +
                    "RTL characters.");

            // The Bidi Rule works by disallowing certain
            // character sequences to be in a text sitatuatilsn.
            // This allows us to use a fairly simple IsInTable() call
            // to check for said sequences.
            // This is what occurs below:
            if (rtlFound)
            {
                // rtlFound is true only if some character matched, so the text is not empty and
                // both indexes are valid. Both the first and the last character must be in
                // currentAddress. A matching character in the middle alone is not enough.
                if (!IsInTable(
                        passwordSb[0], AssistantInvoker.currentAddress) ||
                    !IsInTable(
                        passwordSb[passwordSb.Length - 1],
                        AssistantInvoker.currentAddress))
                    throw new ArgumentException(
                        "Password contains an invalid combination or LTR " +
                        "and RTL characters.");
            }

            return passwordSb.ToString();
        }

        /// <summary>
        /// Returns true at the first character of chars found anywhere in text. An empty chars or
        /// an empty text gives false.
        /// </summary>
        private static bool ContainsAny(StringBuilder text,
            char[] chars)
        {
            for (int i = 0; i < chars.Length; ++i)
            {
                char c = chars[i];

                for (int j = 0; j < text.Length; j++)
                {
                    if (c == text[j])
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A one-char entry must match exactly, and a two-char entry matches any character from
        /// c[0] to c[1] inclusive. For example the entry {'0','9'} matches "a5". Entries of any
        /// other length are skipped.
        /// </summary>
        private static bool ContainsAny(StringBuilder text,
            char[][] table)
        {
            for (int i = 0; i < table.Length; ++i)
            {
                char[] c = table[i];

                if (1 == c.Length)
                {
                    char c1 = c[0];

                    for (int j = 0; j < text.Length; j++)
                    {
                        if (c1 == text[j])
                        {
                            return true;
                        }
                    }
                }
                else if (2 == c.Length)
                {
                    char c1 = c[0];
                    char c2 = c[1];

                    for (int j = 0; j < text.Length; j++)
                    {
                        if (c1 <= text[j] &&
                            c2 >= text[j])
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same entry rules as the table overload of ContainsAny, but tests one character.
        /// </summary>
        private static bool IsInTable(char value,
            char[][] table)
        {
            for (int i = 0; i < table.Length; ++i)
            {
                char[] c = table[i];

                if (1 == c.Length)
                {
                    if (value == c[0])
                    {
                        return true;
                    }
                }
                else if (2 == c.Length)
                {
                    char c1 = c[0];
                    char c2 = c[1];

                    if (c1 <= value && c2 >= value)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static void RemoveAll(StringBuilder text,
            char[] chars)
        {
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];

                // j is not advanced after a Remove, because the next character shifts into
                // position j. Removing 'a' from "aab" gives "b".
                for (int j = 0; j < text.Length; )
                {
                    if (c == text[j])
                    {
                        text.Remove(j, 1);
                    }
                    else
                    {
                        j++;
                    }
                }
            }
        }

        private static void RemoveAll(StringBuilder text,
            char[][] table)
        {
            for (int i = 0; i < table.Length; i++)
            {
                char[] c = table[i];

                if (1 == c.Length)
                {
                    char c1 = c[0];
                    for (int j = 0; j < text.Length; )
                    {
                        if (c1 == text[j])
                        {
                            text.Remove(j, 1);
                        }
                        else
                        {
                            j++;
                        }
                    }
                }
                else if (2 == c.Length)
                {
                    char c1 = c[0];
                    char c2 = c[1];

                    // The same in-place scan as above, but removing every character that falls in
                    // the range c[0]..c[1].
                    for (int j = 0; j < text.Length; )
                    {
                        if (c1 <= text[j] && c2 >= text[j])
                        {
                            text.Remove(j, 1);
                        }
                        else
                        {
                            j++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each occurrence of chars[i] with replacements[i], or deletes it when that entry
        /// is null. replacements must have at least as many entries as chars.
        /// </summary>
        private static void ReplaceAll(StringBuilder text,
            char[] chars, string[] replacements)
        {
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];

                for (int j = 0; j < text.Length; )
                {
                    if (c == text[j])
                    {
                        text.Remove(j, 1);

                        if (replacements[i] != null)
                        {
                            text.Insert(j, replacements[i]);
                            // j lands on the last inserted character, which is compared with c on
                            // the next pass. For "xy" with 'x' mapped to "ab", the text becomes
                            // "aby" and j becomes 0 + 2 - 1 = 1.
                            j += replacements[i].Length - 1;
                        }
                    }
                    else
                    {
                        j++;
                    }
                }
            }
        }
    }
}
