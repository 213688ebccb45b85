/*
 * Splits bytes read from a PdfStream into PDF tokens. ReduceContext is the entry point: it skips
 * white space and '%' comments, then reads one byte to choose the token kind. It hands off to the
 * readers for numbers, names, literal strings and hex strings, which fill the caller's buffer and
 * return the byte count; bare words are then matched against keywords by ProcessQueue. The
 * instance readers share the one stream position and step back one byte with Seek, so the byte
 * that ended a token is read again by the next call. The token kind comes back as a
 * ToolboxEventArgs value through an out parameter.
 */
using System.IO;

using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    internal class StubInvoker
    {
        /// <summary>
        /// Shared read position for all instance readers; each reader leaves it just past the bytes
        /// it consumed.
        /// </summary>
        PdfStream currentUrl;

        internal StubInvoker(PdfStream currentUrl)
        {
            this.currentUrl = currentUrl;
        }

        /// <summary>
        /// True for the bytes 0-9, A-F and a-f. The argument is an int, so the -1 end marker is
        /// simply not a digit.
        /// </summary>
        internal static bool BatchBuildStream(int currentUrl)
        {
            return (((currentUrl >= '0') && (currentUrl <= '9')) || ((currentUrl >= 'A') && (currentUrl <= 'F')) || ((currentUrl >= 'a') && (currentUrl <= 'f')));
        }

        /// <summary>
        /// Returns the value of one hex digit; for example 'c' gives 12 and 'F' gives 15. Any other
        /// byte gives 0, the same as '0', so callers must accept only hex bytes before calling, as
        /// PrintBitmap does.
        /// </summary>
        internal static int ReduceStream(int currentUrl)
        {
            if ((currentUrl >= '0') && (currentUrl <= '9'))
                return currentUrl - '0';
            if ((currentUrl >= 'A') && (currentUrl <= 'F'))
                return (currentUrl - 'A') + 10;
            if ((currentUrl >= 'a') && (currentUrl <= 'f'))
                return (currentUrl - 'a') + 10;
            return 0;
        }

        /// <summary>
        /// Matches the first dataMap bytes of the buffer against the keywords R, true, trailer,
        /// false, null, obj, endobj, endstream, stream, startxref and xref. It switches on the
        /// first byte and then requires the exact length: 't','r','u','e' with length 4 gives
        /// windowDisposed, while the same bytes with length 5 fall through. A length of 0 or no
        /// match gives nextUserData. The buffer must hold at least dataMap bytes.
        /// </summary>
        internal static ToolboxEventArgs ProcessQueue(byte[] currentUrl, int dataMap)
        {
            if (dataMap > 0)
            {
                int i = (int)currentUrl[0];
                switch (i)
                {
                    case 'R':
                        if ((dataMap == 1) && (currentUrl[0] == 'R'))
                            return ToolboxEventArgs.addressPosition;
                        break;
                    case 't':
                        if ((dataMap == 4) && (currentUrl[0] == 't') && (currentUrl[1] == 'r') && (currentUrl[2] == 'u') && (currentUrl[3] == 'e'))
                            return ToolboxEventArgs.windowDisposed;
                        if ((dataMap == 7) && (currentUrl[0] == 't') && (currentUrl[1] == 'r') && (currentUrl[2] == 'a') && (currentUrl[3] == 'i') && (currentUrl[4] == 'l') && (currentUrl[5] == 'e') && (currentUrl[6] == 'r'))
                            return ToolboxEventArgs.lastCaption;
                        break;
                    case 'f':
                        if ((dataMap == 5) && (currentUrl[0] == 'f') && (currentUrl[1] == 'a') && (currentUrl[2] == 'l') && (currentUrl[3] == 's') && (currentUrl[4] == 'e'))
                            return ToolboxEventArgs.namesInstance;
                        break;
                    case 'n':
                        if ((dataMap == 4) && (currentUrl[0] == 'n') && (currentUrl[1] == 'u') && (currentUrl[2] == 'l') && (currentUrl[3] == 'l'))
                            return ToolboxEventArgs.currentColor;
                        break;
                    case 'o':
                        if ((dataMap == 3) && (currentUrl[0] == 'o') && (currentUrl[1] == 'b') && (currentUrl[2] == 'j'))
                            return ToolboxEventArgs.firstTimer;
                        break;
                    case 'e':
                        if ((dataMap == 6) && (currentUrl[0] == 'e') && (currentUrl[1] == 'n') && (currentUrl[2] == 'd') && (currentUrl[3] == 'o') && (currentUrl[4] == 'b') && (currentUrl[5] == 'j'))
                            return ToolboxEventArgs.reasonCollection;
                        if ((dataMap == 9) && (currentUrl[0] == 'e') && (currentUrl[1] == 'n') && (currentUrl[2] == 'd') && (currentUrl[3] == 's') && (currentUrl[4] == 't') && (currentUrl[5] == 'r') && (currentUrl[6] == 'e') && (currentUrl[7] == 'a') && (currentUrl[8] == 'm'))
                            return ToolboxEventArgs.optionsList;
                        break;
                    case 's':
                        if ((dataMap == 6) && (currentUrl[0] == 's') && (currentUrl[1] == 't') && (currentUrl[2] == 'r') && (currentUrl[3] == 'e') && (currentUrl[4] == 'a') && (currentUrl[5] == 'm'))
                            return ToolboxEventArgs.previousMessage;
                        if ((dataMap == 9) && (currentUrl[0] == 's') && (currentUrl[1] == 't') && (currentUrl[2] == 'a') && (currentUrl[3] == 'r') && (currentUrl[4] == 't') && (currentUrl[5] == 'x') && (currentUrl[6] == 'r') && (currentUrl[7] == 'e') && (currentUrl[8] == 'f'))
                            return ToolboxEventArgs.pathID;
                        break;
                    case 'x':
                        if ((dataMap == 4) && (currentUrl[0] == 'x') && (currentUrl[1] == 'r') && (currentUrl[2] == 'e') && (currentUrl[3] == 'f'))
                            return ToolboxEventArgs.syncObjectID;
                        break;
                }
            }

            return ToolboxEventArgs.nextUserData;
        } 

        // Skip white space
        internal void DeployIcon()
        {
            int i;
            bool isEmptyLine;

            // The byte that stops the loop is pushed back so the next read returns it, except when
            // it is the -1 end marker.
            do
            {
                i = this.currentUrl.ReadByte();
                isEmptyLine = AssemblySerializer.IsPdfWhiteSpace(i);
            } while (isEmptyLine);

            if (i != -1)
                this.currentUrl.Seek(-1, SeekOrigin.Current);
        }

        // Skip comment
        internal void SaveIcon()
        {
            int i;

            // Consumes bytes through the first '\n' or '\r'. For a '\r\n' ending, the '\n' stays
            // in the stream and ReduceContext later skips it as white space.
            do
            {
                i = this.currentUrl.ReadByte();
            } while ((i != '\n') && (i != '\r') && (i != -1));
        }

        /// <summary>
        /// Reads a number token into the buffer and returns its length. dataMap stays
        /// ToolboxEventArgs.currentUrl for an integer and also when no number is found, so callers
        /// tell those apart by the count. It becomes ToolboxEventArgs.dataMap once a '.' is seen.
        /// For '-12.5 ' it stores '-12.5' and returns 5, leaving the space to be read next.
        /// </summary>
        internal int ReduceTemplate(byte[] currentUrl, out ToolboxEventArgs dataMap)
        {
            int bufferPosition = 0;
            dataMap = ToolboxEventArgs.currentUrl;
            bool doProcess = false;
            bool isDouble = false;
            int currentByte;

            currentByte = this.currentUrl.ReadByte();

            // The first byte picks the path: a leading '.' goes straight to the fraction digits,
            // and a sign or digit goes to the integer digits. Any other byte is pushed back, so
            // nothing is consumed and 0 is returned.
            switch (currentByte)
            {
                case '.':
                    currentUrl[bufferPosition++] = (byte)currentByte;
                    dataMap = ToolboxEventArgs.dataMap;
                    doProcess = true;
                    break;

                case '+':
                case '-':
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
                    currentUrl[bufferPosition++] = (byte)currentByte;
                    isDouble = true;
                    break;

                case -1:
                    break;

                default:
                    this.currentUrl.Seek(-1L, SeekOrigin.Current);
                    break;
            } // switch

            if (isDouble)
            {
                bool leaveLoop = false;

                // Reads integer digits until a '.', which switches to the fraction loop below, or
                // until any other byte, which is pushed back. A sign is accepted only as the first
                // byte. A full buffer also ends the loop, leaving the remaining digits in the
                // stream.
                while (bufferPosition < currentUrl.Length)
                {
                    currentByte = this.currentUrl.ReadByte();

                    switch (currentByte)
                    {
                        case '.':
                            currentUrl[bufferPosition++] = (byte)currentByte;
                            dataMap = ToolboxEventArgs.dataMap;
                            doProcess = true;
                            leaveLoop = true;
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
                            currentUrl[bufferPosition++] = (byte)currentByte;
                            break;

                        case -1:
                            leaveLoop = true;
                            break;

                        default:
                            this.currentUrl.Seek(-1L, SeekOrigin.Current);
                            leaveLoop = true;
                            break;
                    }

                    // Leave loop
                    if (leaveLoop)
                        break;
                } // while
            } // if (isDouble)

            if (doProcess)
            {
                bool leaveLoop = false;

                // Fraction digits only: a second '.' ends the number and is pushed back, so
                // '1.2.3' yields '1.2'.
                while (bufferPosition < currentUrl.Length)
                {
                    currentByte = this.currentUrl.ReadByte();

                    switch (currentByte)
                    {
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
                            currentUrl[bufferPosition++] = (byte)currentByte;
                            break;

                        case -1:
                            leaveLoop = true;
                            break;

                        default:
                            this.currentUrl.Seek(-1L, SeekOrigin.Current);
                            leaveLoop = true;
                            break;
                    }

                    // Leave loop
                    if (leaveLoop)
                        break;
                } // while
            } //  if (doProcess)

            return bufferPosition;
        }

        /// <summary>
        /// Reads a name's bytes after the caller has consumed any leading '/', decoding each '#'
        /// followed by two hex digits into one byte. It stops at end of data, or before a
        /// white-space or delimiter byte, which is pushed back. Returns the count written.
        /// </summary>
        internal int UpdateDockingPane(byte[] currentUrl)
        {
            int bufferPosition = 0;
            bool stop = false;

            while (bufferPosition < currentUrl.Length)
            {
                int currentByte = this.currentUrl.ReadByte();

                switch (currentByte)
                {
                    case '#':
                        bool processChar = true;
                        int currentChar1 = -1;
                        int currentChar2 = -1;

                        // The first digit supplies the high four bits: for '#41', '4' gives 4 << 4
                        // = 64 and '1' adds 1, storing 65.
                        int readChar1 = this.currentUrl.ReadByte();

                        if ((readChar1 >= '0') && (readChar1 <= '9'))
                        {
                            currentChar1 = (readChar1 - '0') << 4;
                        }
                        else if ((readChar1 >= 'A') && (readChar1 <= 'F'))
                        {
                            currentChar1 = ((readChar1 - 'A') + 10) << 4;
                        }
                        else if ((readChar1 >= 'a') && (readChar1 <= 'f'))
                        {
                            currentChar1 = ((readChar1 - 'a') + 10) << 4;
                        }
                        else if (readChar1 == -1)
                        {
                            AppendByte(currentUrl, ref bufferPosition, '#');
                            AppendByte(currentUrl, ref bufferPosition, readChar1);
                            stop = true;
                        }
                        else
                        {
                            // A '#' not followed by a hex digit is kept literally together with
                            // the byte after it, and reading continues.
                            AppendByte(currentUrl, ref bufferPosition, '#');
                            AppendByte(currentUrl, ref bufferPosition, readChar1);
                            processChar = false;
                        }

                        // Leave switch
                        if (stop)
                            break;

                        if (processChar)
                        {
                            int readChar2 = this.currentUrl.ReadByte();

                            if ((readChar2 >= '0') && (readChar2 <= '9'))
                            {
                                currentChar2 = readChar2 - '0';
                            }
                            else if ((readChar2 >= 'A') && (readChar2 <= 'F'))
                            {
                                currentChar2 = (readChar2 - 'A') + 10;
                            }
                            else if ((readChar2 >= 'a') && (readChar2 <= 'f'))
                            {
                                currentChar2 = (readChar2 - 'a') + 10;
                            }
                            else if (readChar2 == -1)
                            {
                                // End of data after one hex digit keeps '#' and that digit, then
                                // stops.
                                AppendByte(currentUrl, ref bufferPosition, '#');
                                AppendByte(currentUrl, ref bufferPosition, readChar1);
                                stop = true;
                            }
                            else
                            {
                                // If only the second byte is not hex, all three bytes are kept
                                // literally.
                                AppendByte(currentUrl, ref bufferPosition, '#');
                                AppendByte(currentUrl, ref bufferPosition, readChar1);
                                AppendByte(currentUrl, ref bufferPosition, readChar2);
                            }
                        }

                        // Leave switch
                        if (stop)
                            break;

                        if ((currentChar1 != -1) && (currentChar2 != -1))
                            AppendByte(currentUrl, ref bufferPosition, currentChar1 + currentChar2);
                        break;

                    // White-space and delimiter bytes end the name without becoming part of it;
                    // pushing the byte back lets ReduceContext read it as the start of the next
                    // token.
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                    case '%':
                    case '(':
                    case ')':
                    case '/':
                    case '<':
                    case '>':
                    case '[':
                    case ']':
                    case '{':
                    case '}':
                        this.currentUrl.Seek(-1L, SeekOrigin.Current);
                        stop = true;
                        break;

                    case -1:
                        stop = true;
                        break;

                    default:
                        currentUrl[bufferPosition++] = (byte)currentByte;
                        break;
                } // switch

                if (stop)
                    break;
            } // while

            return bufferPosition;
        }

        /// <summary>
        /// Writes only while there is room. The escape branches can emit up to three bytes in one
        /// pass, so extra bytes are dropped instead of overrunning the buffer.
        /// </summary>
        private static void AppendByte(byte[] buffer, ref int position, int value)
        {
            if (position < buffer.Length)
                buffer[position++] = (byte)value;
        }

        /// <summary>
        /// Reads a literal string body after the caller has consumed the opening '(', so the depth
        /// starts at 1. Nested balanced parentheses are copied, and only the ')' that brings the
        /// depth to 0 ends the string; that ')' is not stored. Backslash escapes are decoded. i
        /// records the length when the string ends or data runs out.
        /// </summary>
        internal int ReplaceDeployment(byte[] currentUrl)
        {
            int bufferPosition = 0;
            int i = -1;
            int parenthesisCount = 1;
            int code = 0;
            int currentByte;

            // Other writes here are not bounds-checked, so a string that fills the buffer stops
            // the loop without recording a length, and the method returns the buffer length.
            while (bufferPosition < currentUrl.Length)
            {
                currentByte = this.currentUrl.ReadByte();

                switch (currentByte)
                {
                    case '(':
                        parenthesisCount++;
                        currentUrl[bufferPosition++] = (byte)currentByte;
                        break;
                    case ')':
                        parenthesisCount--;

                        if (parenthesisCount == 0)
                        {
                            i = bufferPosition;
                            // Setting bufferPosition to the buffer length ends the while loop; the
                            // break below leaves only the switch, and the real length is kept in
                            // i.
                            bufferPosition = currentUrl.Length;
                            break;
                        }

                        currentUrl[bufferPosition++] = (byte)currentByte;
                        break;
                    case '\\':
                        currentByte = this.currentUrl.ReadByte();

                        switch (currentByte)
                        {
                            case -1:                            
                                i = bufferPosition;
                                bufferPosition = currentUrl.Length;
                                break;
                            // A backslash before a line feed, or before a carriage return with an
                            // optional line feed, joins lines and writes nothing.
                            case '\n':
                                break;
                            case '\r':
                                currentByte = this.currentUrl.ReadByte();

                                if ((currentByte != '\n') && (currentByte != -1))
                                    this.currentUrl.Seek(-1L, SeekOrigin.Current);
                                break;
                            case 'n':
                                currentUrl[bufferPosition++] = (byte)'\n';
                                break;
                            case 'r':
                                currentUrl[bufferPosition++] = (byte)'\r';
                                break;
                            case 't':
                                currentUrl[bufferPosition++] = (byte)'\t';
                                break;
                            case 'b':
                                currentUrl[bufferPosition++] = (byte)'\b';
                                break;
                            case 'f':
                                currentUrl[bufferPosition++] = (byte)'\f';
                                break;
                            case '(':
                                currentUrl[bufferPosition++] = (byte)'(';
                                break;
                            case ')':
                                currentUrl[bufferPosition++] = (byte)')';
                                break;
                            case '\\':
                                currentUrl[bufferPosition++] = (byte)'\\';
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
                                // Up to three digits are read as base 8; a non-digit ends the code
                                // early and is pushed back. For a backslash followed by 101: 1*8+0
                                // = 8, then 8*8+1 = 65, storing 'A'. A code above 255 keeps only
                                // its low byte when cast.
                                code = currentByte - '0';

                                currentByte = this.currentUrl.ReadByte();

                                if ((currentByte >= '0') && (currentByte <= '9'))
                                {
                                    code = (code * 8) + (currentByte - '0');

                                    currentByte = this.currentUrl.ReadByte();

                                    if ((currentByte >= '0') && (currentByte <= '9'))
                                    {
                                        code = (code * 8) + (currentByte - '0');
                                    }
                                    else if (currentByte != -1)
                                    {
                                        this.currentUrl.Seek(-1L, SeekOrigin.Current);
                                    }
                                }
                                else if (currentByte != -1)
                                {
                                    this.currentUrl.Seek(-1L, SeekOrigin.Current);
                                }

                                currentUrl[bufferPosition++] = (byte)code;
                                break;
                            // Any other escaped byte is stored without its backslash; for example,
                            // an escaped 'q' stores 'q'.
                            default:
                                {
                                    currentUrl[bufferPosition++] = (byte)currentByte;
                                    break;
                                }
                        } // switch
                        break;

                    case -1:
                        i = bufferPosition;
                        bufferPosition = currentUrl.Length;
                        break;

                    default:
                        currentUrl[bufferPosition++] = (byte)currentByte;
                        break;
                } // switch
            } // while
            return (i < 0) ? bufferPosition : i;
        }

        /// <summary>
        /// Reads a hex string body after the caller has consumed '&lt;', packing each pair of hex
        /// digits into one byte. White space and every other non-hex byte are ignored, and '&gt;'
        /// or end of data ends the string. For '48 65 6C&gt;' it stores 0x48, 0x65 and 0x6C and
        /// returns 3. The odd flag tracks whether a high digit is waiting, and a last unpaired
        /// digit is not stored.
        /// </summary>
        internal int PrintBitmap(byte[] currentUrl)
        {
            int bufferPosition = 0;
            int i = -1;
            bool odd = false;
            int value = 0;
            int currentByte;

            while (bufferPosition < currentUrl.Length)
            {
                currentByte = this.currentUrl.ReadByte();

                switch (currentByte)
                {
                    case -1:
                        i = bufferPosition;
                        bufferPosition = currentUrl.Length;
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
                    case 'A':
                    case 'B':
                    case 'C':
                    case 'D':
                    case 'E':
                    case 'F':
                    case 'a':
                    case 'b':
                    case 'c':
                    case 'd':
                    case 'e':
                    case 'f':
                        {
                            if (odd)
                            {
                                currentUrl[bufferPosition++] = (byte)((value * 16) + StubInvoker.ReduceStream(currentByte));
                            }
                            else
                            {
                                value = StubInvoker.ReduceStream(currentByte);
                            }

                            odd = !odd;
                            break;
                        }

                    case '>':
                        i = bufferPosition;
                        bufferPosition = currentUrl.Length;
                        break;

                    case ' ':
                    case '\t':
                    case '\f':
                    case '\r':
                    case '\n':
                    default:
                        break;
                } // switch
            } // while

            // The buffer filled before '>' was seen, so the length is the full buffer. The rest of
            // the string, up to and including '>', is read and discarded so the stream ends up
            // positioned after it.
            if (i < 0)
            {
                i = bufferPosition;
                do
                {
                    currentByte = this.currentUrl.ReadByte();
                } while ((currentByte != '>') && (currentByte != -1));
            }

            return i;
        }

        /// <summary>
        /// Reads the next token, storing its bytes in the buffer and returning their count, with
        /// the kind in dataMap. '&lt;&lt;', '&gt;&gt;', '[', ']', '{' and '}' return 0 with their
        /// own kind. Names give dataSet, literal and hex strings both give rootGenerator, and end
        /// of data gives addressToken. A ')' or a '&gt;' not followed by '&gt;' gives timer and -1.
        /// </summary>
        internal int ReduceContext(byte[] currentUrl, out ToolboxEventArgs dataMap)
        {
            int bufferPosition = 0;
            int currentByte = 0;
            bool leaveLoop = true;

            // The loop runs while leaveLoop is true and repeats only after white space or a
            // comment. The ')' and single '>' branches set it false to reach the -1 return.
            while (leaveLoop)
            {
                currentByte = this.currentUrl.ReadByte();

                switch (currentByte)
                {
                    case -1:
                        dataMap = ToolboxEventArgs.addressToken;
                        return bufferPosition;

                    // The first white-space byte is already consumed; DeployIcon skips any that
                    // follow.
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                        DeployIcon();
                        break;

                    case '%':
                        SaveIcon();
                        break;

                    case '/':
                        bufferPosition = UpdateDockingPane(currentUrl);
                        dataMap = ToolboxEventArgs.dataSet;
                        return bufferPosition;

                    case '(':
                        bufferPosition = ReplaceDeployment(currentUrl);
                        dataMap = ToolboxEventArgs.rootGenerator;
                        return bufferPosition;

                    case ')':
                        dataMap = ToolboxEventArgs.timer;
                        leaveLoop = false;
                        break;

                    case '<':
                        // A second '<' starts a dictionary. Otherwise the byte is pushed back so
                        // PrintBitmap reads it as the first hex digit.
                        currentByte = this.currentUrl.ReadByte();

                        if (currentByte == '<')
                        {
                            dataMap = ToolboxEventArgs.currentAddress;
                        }
                        else
                        {
                            this.currentUrl.Seek(-1L, SeekOrigin.Current);
                            bufferPosition = PrintBitmap(currentUrl);
                            dataMap = ToolboxEventArgs.rootGenerator;
                        }
                        return bufferPosition;

                    case '>':
                        currentByte = this.currentUrl.ReadByte();

                        if (currentByte == '>')
                        {
                            dataMap = ToolboxEventArgs.previousValues;
                            return bufferPosition;
                        }
                        else
                        {
                            dataMap = ToolboxEventArgs.timer;
                            leaveLoop = false;
                        }
                        break;

                    case '[':
                        dataMap = ToolboxEventArgs.firstSession;
                        return bufferPosition;

                    case ']':
                        dataMap = ToolboxEventArgs.nextGenerator;
                        return bufferPosition;

                    case '{':
                        dataMap = ToolboxEventArgs.optionsHandle;
                        return bufferPosition;

                    case '}':
                        dataMap = ToolboxEventArgs.syncObjectCount;
                        return bufferPosition;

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
                        // The first byte is pushed back so ReduceTemplate sees the sign, point or
                        // digit; ReduceTemplate sets dataMap itself.
                        this.currentUrl.Seek(-1L, SeekOrigin.Current);
                        bufferPosition = ReduceTemplate(currentUrl, out dataMap);
                        return bufferPosition;

                    default:
                        // Any other byte begins a bare word. It is read with the same rules as a
                        // name and then looked up by ProcessQueue, so an unknown word comes back
                        // as nextUserData with its bytes still in the buffer.
                        this.currentUrl.Seek(-1L, SeekOrigin.Current);
                        bufferPosition = UpdateDockingPane(currentUrl);
                        dataMap = ProcessQueue(currentUrl, bufferPosition);
                        return bufferPosition;
                } // switch 
            } // while

            dataMap = ToolboxEventArgs.timer;
            return -1;
        }
    }
}
