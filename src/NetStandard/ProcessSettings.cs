/*
 * Splits a PDF-style byte stream into tokens. ReadNextToken skips whitespace and '%' comments,
 * then picks a reader by the first byte: ReadName, ReadLiteralString, ReadHexString or ReadNumber.
 * Each reader fills a buffer the caller supplies and returns how many bytes it stored, while the
 * token kind comes back as a ToolboxEventArgs value. Bare words are read as names and then sorted
 * by ParseKeyword. Every reader shares the one PdfStream position and uses Seek(-1, Current) to
 * push back the byte that ended a token, so the next read starts on that byte. A token longer than
 * the buffer is cut at the buffer's length.
 */
using System.IO;

using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    internal class ProcessSettings
    {
        /// <summary>
        /// The only state kept between calls is this stream's position, which every reader moves
        /// forward. Calls must run one after another on the same stream.
        /// </summary>
        private PdfStream stream;

        internal ProcessSettings(PdfStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Takes an int so that -1 from ReadByte at end of stream simply gives false. Only ASCII
        /// 0-9, A-F and a-f pass, so 'g' or '#' gives false.
        /// </summary>
        internal static bool IsHexChar(int value)
        {
            return (value >= '0' && value <= '9') ||
                (value >= 'A' && value <= 'F') ||
                (value >= 'a' && value <= 'f');
        }

        /// <summary>
        /// Hex digit value, for example 'c' gives 12. Any non-hex input gives 0, so callers test
        /// with IsHexChar first.
        /// </summary>
        internal static int HexValue(int value)
        {
            if (value >= '0' && value <= '9')
            {
                return (value - '0');
            }
            else if (value >= 'A' && value <= 'F')
            {
                // For example 'B' gives 66 - 65 + 10 = 11.
                return (value - 'A' + 10);
            }
            else if (value >= 'a' && value <= 'f')
            {
                return (value - 'a' + 10);
            }

            return 0;
        }

        /// <summary>
        /// Compares the first length bytes of buffer with a fixed set of keywords. The switch on
        /// the first byte means only keywords with that initial are tested, and each test checks
        /// length before indexing, so no byte past length is read. For example "trailer" with
        /// length 7 gives lastCaption, "tru" with length 3 gives nextUserData, and length 0 skips
        /// the switch and also gives nextUserData.
        /// </summary>
        internal static ToolboxEventArgs ParseKeyword(
            byte[] buffer, int length)
        {
            if (length > 0)
            {
                switch (buffer[0])
                {
                    case (byte)'R':
                    {
                        if (((length == 1) &&
                            (buffer[0] == (byte)'R')))
                        {
                            return ToolboxEventArgs.addressPosition;
                        }
                    }
                    break;
                    // Both keywords starting with 't' have different lengths (4 and 7), so at most
                    // one test can match. The 'e' and 's' cases below work the same way with
                    // lengths 6 and 9.
                    case (byte)'t':
                    {
                        if (((length == 4) &&
                            ((buffer[0] == (byte)'t') &&
                            (buffer[1] == (byte)'r') &&
                            (buffer[2] == (byte)'u') &&
                            (buffer[3] == (byte)'e'))))
                        {
                            return ToolboxEventArgs.windowDisposed;
                        }
                        if (((length == 7) &&
                            ((buffer[0] == (byte)'t') &&
                            (buffer[1] == (byte)'r') &&
                            (buffer[2] == (byte)'a') &&
                            (buffer[3] == (byte)'i') &&
                            (buffer[4] == (byte)'l') &&
                            (buffer[5] == (byte)'e') &&
                            (buffer[6] == (byte)'r'))))
                        {
                            return ToolboxEventArgs.lastCaption;
                        }
                    }
                    break;
                    case (byte)'f':
                    {
                        if (((length == 5) &&
                            ((buffer[0] == (byte)'f') &&
                            (buffer[1] == (byte)'a') &&
                            (buffer[2] == (byte)'l') &&
                            (buffer[3] == (byte)'s') &&
                            (buffer[4] == (byte)'e'))))
                        {
                            return ToolboxEventArgs.namesInstance;
                        }
                    }
                    break;
                    case (byte)'n':
                    {
                        if (((length == 4) &&
                            ((buffer[0] == (byte)'n') &&
                            (buffer[1] == (byte)'u') &&
                            (buffer[2] == (byte)'l') &&
                            (buffer[3] == (byte)'l'))))
                        {
                            return ToolboxEventArgs.currentColor;
                        }
                    }
                    break;
                    case (byte)'o':
                    {
                        if (((length == 3) &&
                            ((buffer[0] == (byte)'o') &&
                            (buffer[1] == (byte)'b') &&
                            (buffer[2] == (byte)'j'))))
                        {
                            return ToolboxEventArgs.firstTimer;
                        }
                    }
                    break;
                    case (byte)'e':
                    {
                        if (((length == 6) &&
                            ((buffer[0] == (byte)'e') &&
                            (buffer[1] == (byte)'n') &&
                            (buffer[2] == (byte)'d') &&
                            (buffer[3] == (byte)'o') &&
                            (buffer[4] == (byte)'b') &&
                            (buffer[5] == (byte)'j'))))
                        {
                            return ToolboxEventArgs.reasonCollection;
                        }
                        if (((length == 9) &&
                            ((buffer[0] == (byte)'e') &&
                            (buffer[1] == (byte)'n') &&
                            (buffer[2] == (byte)'d') &&
                            (buffer[3] == (byte)'s') &&
                            (buffer[4] == (byte)'t') &&
                            (buffer[5] == (byte)'r') &&
                            (buffer[6] == (byte)'e') &&
                            (buffer[7] == (byte)'a') &&
                            (buffer[8] == (byte)'m'))))
                        {
                            return ToolboxEventArgs.optionsList;
                        }
                    }
                    break;
                    case (byte)'s':
                    {
                        if (((length == 6) &&
                            ((buffer[0] == (byte)'s') &&
                            (buffer[1] == (byte)'t') &&
                            (buffer[2] == (byte)'r') &&
                            (buffer[3] == (byte)'e') &&
                            (buffer[4] == (byte)'a') &&
                            (buffer[5] == (byte)'m'))))
                        {
                            return ToolboxEventArgs.previousMessage;
                        }
                        if (((length == 9) &&
                            ((buffer[0] == (byte)'s') &&
                            (buffer[1] == (byte)'t') &&
                            (buffer[2] == (byte)'a') &&
                            (buffer[3] == (byte)'r') &&
                            (buffer[4] == (byte)'t') &&
                            (buffer[5] == (byte)'x') &&
                            (buffer[6] == (byte)'r') &&
                            (buffer[7] == (byte)'e') &&
                            (buffer[8] == (byte)'f'))))
                        {
                            return ToolboxEventArgs.pathID;
                        }
                    }
                    break;
                    case (byte)'x':
                    {
                        if (((length == 4) &&
                            ((buffer[0] == (byte)'x') &&
                            (buffer[1] == (byte)'r') &&
                            (buffer[2] == (byte)'e') &&
                            (buffer[3] == (byte)'f'))))
                        {
                            return ToolboxEventArgs.syncObjectID;
                        }
                    }
                    break;
                }
            }

            // Reached for an empty buffer, an unmatched initial, or an initial that matches but a
            // word that does not, such as "xre".
            return ToolboxEventArgs.nextUserData;
        }

        /// <summary>
        /// Reads until a byte fails AssemblySerializer.IsPdfWhiteSpace, then steps back one byte so that
        /// byte is left for the next read. The step is skipped at end of stream.
        /// </summary>
        internal void SkipWhiteSpace()
        {
            int c;

            while (true)
            {
                c = stream.ReadByte();

                if (!AssemblySerializer.IsPdfWhiteSpace(c))
                    break;
            }

            if (c != -1)
                stream.Seek(-1, System.IO.SeekOrigin.Current);
        }

        /// <summary>
        /// Skip comment.
        /// </summary>
        internal void SkipComment()
        {
            int c;

            // The caller has already consumed the '%'. Bytes are consumed through the first LF or
            // CR, including that byte. For CR LF only the CR is consumed, and the LF is left for
            // the caller's next whitespace skip. End of stream also stops the loop.
            do
            {
                c = stream.ReadByte();

                if (c == 10)
                    break;

            } while (c != 13 && c != -1);
        }

        /// <summary>
        /// Reads an optional sign or leading '.', then integer digits, then an optional '.' and
        /// fraction digits. tokenType starts as currentUrl and becomes dataMap once a '.' is
        /// stored. The byte that ends the number is pushed back. For example "-12.5 " stores
        /// "-12.5", returns 5 with dataMap and leaves the space. "42]" stores "42" with currentUrl
        /// and leaves ']'. The buffer must hold at least one byte, because the first byte is stored
        /// without a length check.
        /// </summary>
        internal int ReadNumber(byte[] buffer,
            out ToolboxEventArgs tokenType)
        {
            int count = 0;
            int c;

            tokenType = ToolboxEventArgs.currentUrl;

            // proc_fract selects the integer-digit loop and proc_decimal the fraction-digit loop.
            // A leading '.' skips straight to the fraction loop, so ".5" stores ".5" with dataMap.
            bool proc_decimal = false;
            bool proc_fract = false;

            c = stream.ReadByte();
            if (c != -1)
            {
                if (c == '.')
                {
                    buffer[count++] = (byte)c;
                    tokenType = ToolboxEventArgs.dataMap;
                    proc_decimal = true;
                }
                else if (c == '+' || c == '-' ||
                    (c >= '0' && c <= '9'))
                {
                    buffer[count++] = (byte)c;
                    proc_fract = true;
                }
                else
                    stream.Seek(-1, System.IO.SeekOrigin.Current);
            }

            if (proc_fract)
            {
                bool fraction = false;

                while (count < buffer.Length)
                {
                    c = stream.ReadByte();
                    if (c != -1)
                    {
                        // A '.' ends the integer loop and hands over to the fraction loop. A
                        // second '.' is then pushed back there, so "1.2.3" stores "1.2" and leaves
                        // ".3" in the stream.
                        if (c == '.')
                        {
                            buffer[count++] = (byte)c;
                            tokenType =
                                ToolboxEventArgs.dataMap;
                            proc_decimal = true;
                            fraction = true;
                        }
                        else if (c >= '0' && c <= '9')
                        {
                            buffer[count++] = (byte)c;
                        }
                        else
                        {
                            stream.Seek(-1, System.IO.SeekOrigin.Current);
                            fraction = true;
                        }
                    }
                    else
                    {
                        // At end of stream nothing is pushed back, because ReadByte did not
                        // advance.
                        fraction = true;
                    }

                    if (fraction)
                        break;
                }
            }

            if (proc_decimal)
            {
                bool decimals = false;

                // When the buffer fills, these loops stop and any further digits stay in the
                // stream for the next read.
                while (count < buffer.Length)
                {
                    c = stream.ReadByte();
                    if (c != -1)
                    {
                        if (c >= '0' && c <= '9')
                        {
                            buffer[count++] = (byte)c;
                        }
                        else
                        {
                            stream.Seek(-1, System.IO.SeekOrigin.Current);

                            decimals = true;
                        }
                    }
                    else
                    {
                        decimals = true;
                    }

                    if (decimals)
                        break;
                }
            }

            return count;
        }

        /// <summary>
        /// Copies name bytes into buffer until whitespace or a delimiter, which is pushed back, or
        /// until end of stream or a full buffer. The leading '/' has already been consumed by
        /// ReadNextToken. For a bare word the first byte has been pushed back, so it is read here.
        /// "#41" decodes to the single byte 0x41, so "/A#42" stores "AB" and returns 2.
        /// </summary>
        internal int ReadName(byte[] buffer)
        {
            int count = 0;
            bool escape = false;

            while (count < buffer.Length)
            {
                int c = stream.ReadByte();

                switch (c)
                {
                    // End of stream ends the name with nothing pushed back.
                    case -1:
                        escape = true;
                        break;

                    case 0x00: // null
                    case 0x20: // space
                    case 0x0d: // CR
                    case 0x0a: // LF
                    case 0x09: // HTAB
                    case 0x0c: // FF
                    case 0x3c: // <
                    case 0x3e: // >
                    case 0x5b: // [
                    case 0x5d: // ]
                    case 0x7b: // {
                    case 0x7d: // }
                    case 0x2f: // /
                    case 0x28: // (
                    case 0x29: // )
                    case 0x25: // %
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        escape = true;
                        break;

                    // Only '#' with two hex digits adds a byte and lets the name go on. Traced
                    // cases: "#4x" consumes '#' and '4', stores nothing, pushes back 'x' and ends
                    // the name. "#4" at end of stream stores 0x40 and ends it. "#x" pushes back
                    // 'x' and ends it.
                    case '#':
                        int initial = 0;
                        c = stream.ReadByte();
                        if (c != -1)
                        {
                            if (IsHexChar(c))
                            {
                                // The first digit is the high nibble. For "#4F" this gives 0x40,
                                // and adding 0xF gives 0x4F.
                                initial = HexValue(c) << 4;
                                c = stream.ReadByte();
                                if (c != -1)
                                {
                                    if (IsHexChar(c))
                                    {
                                        buffer[count++] = (byte)
                                            (initial + HexValue(c));

                                        // This break leaves only the switch, so escape stays false
                                        // and reading continues with the next byte of the name.
                                        break;
                                    }

                                    stream.Seek(-1, System.IO.SeekOrigin.Current);
                                }
                                else
                                {
                                    buffer[count++] = (byte)initial;
                                }
                            }
                            else
                            {
                                stream.Seek(-1, System.IO.SeekOrigin.Current);
                            }
                        }

                        escape = true;
                        break;

                    default:
                        buffer[count++] = (byte)c;
                        break;
                }

                if (escape)
                    break;
            }

            return count;
        }

        /// <summary>
        /// The opening '(' has already been consumed, which is why level starts at 1. Balanced
        /// inner parentheses are stored as they are, and the ')' that brings level to 0 ends the
        /// string without being stored. The return value is the number of bytes stored. It equals
        /// buffer.Length when the buffer filled first. At end of stream the bytes read so far are
        /// returned, with no error raised.
        /// </summary>
        internal int ReadLiteralString(byte[] buffer)
        {
            int start = 0, limit = buffer.Length;
            int level = 1;
            int octal = 0;
            int c = 0;

            while (start < buffer.Length)
            {
                c = stream.ReadByte();

                switch (c)
                {
                    // Setting start to buffer.Length ends the while loop. limit keeps the count of
                    // bytes actually stored.
                    case -1:
                        limit = start;
                        start = buffer.Length;
                        // Signals EOF
                        break;

                    case '(':
                        ++level;
                        buffer[start++] = (byte)c;
                        break;

                    case ')':
                        --level;
                        if (level == 0)
                        {
                            limit = start;
                            start = buffer.Length;
                            // Signals completion
                        }
                        else
                        {
                            buffer[start++] = (byte)c;
                        }
                        break;

                    case '\\':
                        // The byte after a backslash picks the escape. An unknown one, such as
                        // "\q", stores just 'q', and the backslash is dropped.
                        c = stream.ReadByte();
                        switch (c)
                        {
                            case '\n':
                                // A backslash before LF joins the lines: nothing is stored, and
                                // continue goes straight to the next byte of the string.
                                continue;
                            case 'n':
                                buffer[start++] = (byte)'\n';
                                break;
                            case 't':
                                buffer[start++] = (byte)'\t';
                                break;
                            case 'r':
                                buffer[start++] = (byte)'\r';
                                break;
                            case 'b':
                                buffer[start++] = (byte)'\b';
                                break;
                            case 'f':
                                buffer[start++] = (byte)'\f';
                                break;
                            case '(':
                                buffer[start++] = (byte)'(';
                                break;
                            case ')':
                                buffer[start++] = (byte)')';
                                break;
                            case '\\':
                                buffer[start++] = (byte)'\\';
                                break;
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                // Up to three digits are combined base 8. For example "\101" gives
                                // (1*8+0)*8+1 = 65, and "\53" gives 43. The byte that stops the
                                // run is pushed back. The cast to byte keeps the low 8 bits, so
                                // "\777" (511) stores 0xFF.
                                octal = c - '0';
                                c = stream.ReadByte();
                                if (c >= '0' && c <= '9')
                                {
                                    octal = ((octal << 3) + (c - '0'));
                                    c = stream.ReadByte();
                                    if (c >= '0' && c <= '9')
                                    {
                                        octal = ((octal << 3) + (c - '0'));
                                    }
                                    else if (c != -1)
                                    {
                                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                                    }
                                }
                                else if (c != -1)
                                {
                                    stream.Seek(-1, System.IO.SeekOrigin.Current);
                                }
                                buffer[start++] = (byte)octal;
                                break;
                            // A backslash before CR, or before CR LF, is also a line join. A byte
                            // after the CR that is not LF is pushed back.
                            case '\r':
                                c = stream.ReadByte();
                                if (c != '\n' && c != -1)
                                {
                                    stream.Seek(-1, System.IO.SeekOrigin.Current);
                                }
                                break;
                            case -1:
                                limit = start;
                                start = buffer.Length;
                                // Signals EOF
                                break;
                            default:
                                buffer[start++] = (byte)c;
                                break;
                        }
                        break;
                    default:
                        buffer[start++] = (byte)c;
                        break;
                }
            }

            // A string longer than the buffer is cut there; its rest, up to the matching ')', is
            // skipped so it is not read as tokens.
            while (level > 0 && c != -1)
            {
                c = stream.ReadByte();
                // A backslash consumes the byte after it, so an escaped parenthesis does not
                // change the level during the skip.
                if (c == '\\')
                    c = stream.ReadByte();
                else if (c == '(')
                    ++level;
                else if (c == ')')
                    --level;
            }

            return limit;
        }

        /// <summary>
        /// The '&lt;' has already been consumed. Whitespace is skipped, and hex digits are paired
        /// high then low. For example "48 65 6C&gt;" stores 0x48 0x65 0x6C and returns 3. Bytes not
        /// listed in the switch are passed over with no effect. With an odd count the last digit is
        /// dropped: "4142 4&gt;" returns 2.
        /// </summary>
        internal int ReadHexString(byte[] buffer)
        {
            // limit stays -1 only while neither '>' nor end of stream has been seen. The check
            // after the loop uses that to tell a string cut by a full buffer.
            int start = 0, limit = -1;
            bool cur = false;
            int tmp = 0;

            while (start < buffer.Length)
            {
                int c = stream.ReadByte();

                switch (c)
                {
                    case -1:
                        limit = start;
                        start = buffer.Length;
                        // Signals EOF
                        break;

                    case 0x00: // null
                    case 0x0d: // CR
                    case 0x0a: // LF
                    case 0x09: // HTAB
                    case 0x0c: // FF
                    case 0x20: // space
                        // Whitespace does not flip cur, so a digit pair split by spaces, as in "4
                        // 1", still gives 0x41.
                        continue;

                    case 0x30:
                    case 0x31:
                    case 0x32:
                    case 0x33:
                    case 0x34:
                    case 0x35:
                    case 0x36:
                    case 0x37:
                    case 0x38:
                    case 0x39:
                    case 0x41:
                    case 0x42:
                    case 0x43:
                    case 0x44:
                    case 0x45:
                    case 0x46:
                    case 0x61:
                    case 0x62:
                    case 0x63:
                    case 0x64:
                    case 0x65:
                    case 0x66:
                        // cur is false for the high digit and true for the low digit, and it flips
                        // after each hex digit.
                        if (cur)
                        {
                            buffer[start] = (byte)
                                ((tmp * 16) + HexValue(c));
                            start++;
                        }
                        else
                        {
                            tmp = HexValue(c);
                        }

                        cur = !cur;

                        break;

                    case 0x3e:
                        limit = start;
                        start = buffer.Length;
                        // Signals completion
                        break;
                }
            }

            // A string longer than the buffer is cut there; its rest, up to '>', is skipped.
            if (limit < 0)
            {
                // A cut string reports the full buffer length.
                limit = buffer.Length;
                int c;
                do
                {
                    c = stream.ReadByte();
                } while ((c != '>') && (c != -1));
            }

            return limit;
        }

        /// <summary>
        /// Returns the number of bytes stored in buffer together with the token kind. Delimiter
        /// tokens such as '[', '&lt;&lt;' or '&gt;&gt;' store nothing and return 0. End of stream
        /// returns 0 with addressToken. A stray ')' or a single '&gt;' returns -1 with timer.
        /// </summary>
        internal int ReadNextToken(byte[] buffer,
            out ToolboxEventArgs tokenType)
        {
            int startPosition = 0;
            int c = 0;
            // c2 is cleared only by a stray ')' or a lone '>', which ends the loop and reaches the
            // -1 return below.
            bool c2 = true;

            while (c2)
            {
                c = stream.ReadByte();
                switch (c)
                {
                    case -1:
                        tokenType = ToolboxEventArgs.addressToken;
                        return startPosition;

                    case 0x00: // null
                    case 0x0d: // CR
                    case 0x0a: // LF
                    case 0x09: // HTAB
                    case 0x0c: // FF
                    case 0x20: // space
                        // SkipWhiteSpace also skips the rest of the whitespace run, so one pass of this
                        // loop handles the whole run.
                        SkipWhiteSpace();
                        continue;

                    // After the comment is skipped, the loop reads the next byte, so comments and
                    // whitespace may alternate any number of times before a token.
                    case '%':
                        SkipComment();
                        continue;

                    case '/':
                        startPosition = ReadName(buffer);
                        tokenType =
                            ToolboxEventArgs.dataSet;
                        return startPosition;

                    case '(':
                        startPosition = ReadLiteralString(buffer);
                        tokenType =
                            ToolboxEventArgs.rootGenerator;
                        return startPosition;

                    case ')':
                        tokenType =
                            ToolboxEventArgs.timer;
                        c2 = false;
                        continue;

                    case '<':
                        // "<<" returns currentAddress with 0 bytes. Otherwise the byte after '<'
                        // is pushed back, and the hex string is read from it.
                        c = stream.ReadByte();
                        if (c == '<')
                        {
                            tokenType =
                                ToolboxEventArgs.currentAddress;
                        }
                        else
                        {
                            stream.Seek(-1, System.IO.SeekOrigin.Current);
                            startPosition = ReadHexString(buffer);
                            tokenType =
                                ToolboxEventArgs.rootGenerator;
                        }
                        return startPosition;

                    case '>':
                        // The byte after '>' is consumed in both branches. For a lone '>' it is
                        // not pushed back, so ">a" also consumes the 'a'.
                        c = stream.ReadByte();
                        if (c == '>')
                        {
                            tokenType =
                                ToolboxEventArgs.previousValues;
                            return startPosition;
                        }
                        else
                        {
                            tokenType =
                                ToolboxEventArgs.timer;
                            c2 = false;
                            continue;
                        }

                    case '[':
                        tokenType =
                            ToolboxEventArgs.firstSession;
                        return startPosition;

                    case ']':
                        tokenType =
                            ToolboxEventArgs.nextGenerator;
                        return startPosition;

                    case '{':
                        tokenType =
                            ToolboxEventArgs.optionsHandle;
                        return startPosition;

                    case '}':
                        tokenType =
                            ToolboxEventArgs.syncObjectCount;
                        return startPosition;

                    case '+':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        // The first byte is pushed back so ReadNumber sees the sign, digit or '.'
                        // itself.
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        // Since '+', '-' and '.' start numbers, a lone "-" returns 1 byte with
                        // currentUrl.
                        startPosition = ReadNumber(buffer,
                            out tokenType);
                        return startPosition;

                    default:
                        // Any other byte starts a bare word. It is read as a name, and ParseKeyword
                        // then sorts it as a keyword or an unknown token.
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        // For example "obj" gives firstTimer, "R" gives addressPosition, and "foo"
                        // gives nextUserData.
                        startPosition = ReadName(buffer);
                        tokenType =
                            ParseKeyword(buffer, startPosition);
                        return startPosition;
                }
            }

            // Only the ')' and lone '>' cases reach here.
            tokenType = ToolboxEventArgs.timer;
            return -1;
        }
    }
}
