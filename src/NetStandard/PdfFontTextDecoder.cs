/*
 * Builds a single PdfEncoding from a font dictionary and uses it to split content-stream byte
 * strings into glyphs. The constructor runs LoadEncoding, which picks a named encoding, one from
 * the supplied collection, or a base encoding patched by a Differences array. When a ToUnicode
 * stream is present and the name is not WinAnsiEncoding, it then wraps the result in a MenuToken
 * filled from that CMap. Every loader writes straight into _encoding, so each later step builds on
 * what the earlier ones left there. DecodeGlyphs then chooses one- or two-byte codes from the
 * runtime type of that encoding.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
namespace Mivoza.Pdf.NetStandard
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    class PdfFontTextDecoder
    {
        /// <summary>
        /// Set during construction and read by DecodeGlyphs; the CMap parsers Assign entries into
        /// it while loading.
        /// </summary>
        PdfEncoding _encoding;

        internal PdfFontTextDecoder(PdfCosDictionary font, PdfEncodingCollection encodings)
        {
            _encoding = LoadEncoding(font,encodings);
        }

        internal PdfEncoding Encoding { get { return _encoding; } }

        /// <summary>
        /// Each glyph gets a CharCode, a BytesCount and Text from the encoding; its corners keep
        /// their defaults for the caller to fill.
        /// </summary>
        internal List<PdfTextGlyph> DecodeGlyphs(byte[] bytes)
        {
            List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
            // With a StreamContext, every byte is its own code.
            if (_encoding is StreamContext)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    var g = new PdfTextGlyph();
                    g.CharCode = bytes[i];
                    g.Text = new string(this._encoding.GetCharsForCode(bytes[i]));
                    glyphs.Add(g);
                }
            }
            else if (_encoding is NetworkSet)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    var g = new PdfTextGlyph();
                    // Bytes below 128, and a final byte with nothing after it, are single codes;
                    // any other byte joins the next one. Example: 0x41 0x81 0x40 yields code 0x41,
                    // then code 0x8140 with BytesCount 2.
                    if (bytes[i] < 128 || i + 1 >= bytes.Length)
                    {
                        g.CharCode = bytes[i];
                        g.Text = new string(_encoding.GetCharsForCode(bytes[i]));
                    }
                    else
                    {
                        g.CharCode = bytes[i] * 256 + bytes[i + 1];
                        g.BytesCount = 2;
                        g.Text = new string(_encoding.GetCharsForCode(g.CharCode));
                        i++;
                    }
                    glyphs.Add(g);
                }
            }
            else if (_encoding is MenuToken)
            {
                // Per position, a known single byte is taken first, and a known two-byte pair then
                // overrides it and consumes both bytes.
                MenuToken type0font = this._encoding as MenuToken;
                for (int i = 0; i < bytes.Length; i++)
                {
                    var g = new PdfTextGlyph();
                    // If the single byte is unknown and the pair test below fails, CharCode stays
                    // 0.
                    if (type0font.IsCharInEncoding(bytes[i])) { g.CharCode = bytes[i]; }
                    if (i + 1 < bytes.Length)
                    {
                        int code = (int)bytes[i] * 256 + (int)bytes[i + 1];
                        if (type0font.IsPairInEncoding(code))
                        {
                            i++;
                            g.CharCode = code;
                            g.BytesCount = 2;
                        }
                    }
                    var chars = this._encoding.GetCharsForCode(g.CharCode);
                    // Text stays null when the encoding returns no characters for the code.
                    if (chars != null)
                        g.Text = new string(chars);
                    glyphs.Add(g);
                }
            }
            else if (_encoding is XmlFileTable || _encoding is ToolbarList)
            {
                // Fixed two-byte codes, high byte first; the loop runs Length / 2 times, so an odd
                // trailing byte is dropped and 5 bytes give 2 glyphs.
                for (int i = 0; i < bytes.Length / 2; i++)
                {
                    var g = new PdfTextGlyph();
                    g.BytesCount = 2;
                    g.CharCode = bytes[2 * i] * 256 + bytes[2 * i + 1];
                    g.Text = new string(this._encoding.GetCharsForCode(g.CharCode));
                    glyphs.Add(g);
                }
            }
            else
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    var g = new PdfTextGlyph();
                    g.CharCode = bytes[i];
                    // With no recognized encoding type, each byte maps to the char of the same
                    // numeric value.
                    g.Text = ((char)bytes[i]).ToString();
                    glyphs.Add(g);
                }
            }
            return glyphs;
        }

        /// <summary>
        /// Clears the field first so every branch starts from null. A name that neither
        /// LoadNamedEncoding nor the encodings collection knows, or an Encoding value that is
        /// neither a name nor a dictionary, leaves it null.
        /// </summary>
        PdfEncoding LoadEncoding(PdfCosDictionary font, PdfEncodingCollection encodings)
        {
            _encoding = null;
            bool builtin = false;
            if (font[PdfNames.Encoding] != null)
            {
                PdfCosName encodingName = font[PdfNames.Encoding] as PdfCosName;
                if (encodingName != null)
                {
                    // Only an explicit WinAnsiEncoding name sets builtin, and that later keeps a
                    // ToUnicode stream from replacing the encoding.
                    builtin = encodingName.Value == PdfNames.WinAnsiEncoding.Value;
                    LoadNamedEncoding(encodingName, false);
                    if (_encoding == null && encodings != null)
                    {
                        for (int i = 0; i < encodings.Count; i++)
                        {
                            // Falls back to the caller's encodings, matched on the full name value
                            // including its leading slash; the first match wins.
                            if (encodingName.Value == encodings[i].EncodingName)
                            {
                                this._encoding = encodings[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    PdfCosDictionary encodingDictionary = font[PdfNames.Encoding] as PdfCosDictionary;
                    if (encodingDictionary != null)
                        LoadEncodingDictionary(encodingDictionary);
                }
            }
            else
                LoadNamedEncoding(PdfNames.WinAnsiEncoding, false);

            // When a ToUnicode stream exists, the current encoding is wrapped in a new MenuToken
            // and the CMap is parsed into it. A font with no Encoding entry gets WinAnsi without
            // setting builtin, so it is wrapped too.
            PdfCosStream toUnicode = font[PdfNames.ToUnicode] as PdfCosStream;
            if (!builtin && toUnicode != null)
            {
                // The as cast passes null when the current encoding is not a StreamContext.
                _encoding = new MenuToken(_encoding as StreamContext);
                LoadToUnicode(toUnicode);
            }

            return _encoding;
        }

        /// <summary>
        /// Names are compared including their leading slash. With createNew false, the object from
        /// the ReduceAction member is used; with true, a new instance is made, which
        /// LoadEncodingDictionary relies on because it Assigns Differences into the result. An
        /// unlisted name leaves _encoding unchanged.
        /// </summary>
        void LoadNamedEncoding(PdfCosName encodingName, bool createNew)
        {
            // Standard, AdobeStandard and WinAnsi all resolve to the same encoding type.
            if (encodingName.Value == "/StandardEncoding"
                || encodingName.Value == "/AdobeStandardEncoding"
                || encodingName.Value == "/WinAnsiEncoding")
            {
                _encoding = createNew ? new StoreInvoker() : PcitureSettings.ReduceAction;
            }
            else if (encodingName.Value == "/PdfDocEncoding")
            {
                _encoding = createNew ? new ActivatorContext() : ActivatorContext.ReduceAction;
            }
            else if (encodingName.Value == "/MacRomanEncoding")
            {
                _encoding = createNew ? new XmlFileContext() : XmlFileContext.ReduceAction;
            }
            else if (encodingName.Value == "/UniGB-UCS2-H" ||
                     encodingName.Value == "/UniGB-UCS2-V" ||
                     encodingName.Value == "/UniGB-UTF16-H" ||
                     encodingName.Value == "/UniGB-UTF16-V" ||
                     encodingName.Value == "/UniCNS-UCS2-H" ||
                     encodingName.Value == "/UniCNS-UCS2-V" ||
                     encodingName.Value == "/UniCNS-UTF16-H" ||
                     encodingName.Value == "/UniCNS-UTF16-V" ||
                     encodingName.Value == "/UniJIS-UCS2-H" ||
                     encodingName.Value == "/UniJIS-UCS2-V" ||
                     encodingName.Value == "/UniJIS-UTF16-H" ||
                     encodingName.Value == "/UniJIS-UTF16-V" ||
                     encodingName.Value == "/UniKS-UCS2-H" ||
                     encodingName.Value == "/UniKS-UCS2-V" ||
                     encodingName.Value == "/UniKS-UTF16-H" ||
                     encodingName.Value == "/UniKS-UTF16-V" ||
                     encodingName.Value == "/Identity-H" ||
                     encodingName.Value == "/Identity-V")
            {
                // Every listed Uni CMap name and both Identity names map to ToolbarList.Identity,
                // which DecodeGlyphs reads as fixed two-byte codes; createNew has no effect here.
                _encoding = ToolbarList.Identity;
            }
        }

        /// <summary>
        /// Starts from a fresh base encoding, which is WinAnsi when BaseEncoding is absent or
        /// unknown, and then applies the Differences array.
        /// </summary>
        void LoadEncodingDictionary(PdfCosDictionary encodingDictionary)
        {
            PdfCosName baseEncodingName = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
            if (baseEncodingName == null)
                baseEncodingName = PdfNames.WinAnsiEncoding;
            LoadNamedEncoding(baseEncodingName, true);
            if (_encoding == null)
                LoadNamedEncoding(PdfNames.WinAnsiEncoding, true);
            PdfCosArray arrayDifferences = encodingDictionary[PdfNames.Differences] as PdfCosArray;
            if (arrayDifferences != null)
            {
                // Differences is a flat list: a number sets the next code, and each name after it
                // is assigned to that code and moves it up by one. Example: [32 /space /uni0041]
                // gives code 32 the glyph-list value for space and code 33 the character U+0041.
                int current = 0;
                for (int i = 0; i < arrayDifferences.Length; i++)
                {
                    var glyph = arrayDifferences[i] as PdfCosName;
                    if (glyph != null)
                    {
                        // Drops the leading slash, and strips a .sc suffix so that a name like
                        // a.sc is looked up as a.
                        string glyphName = glyph.Value.Substring(1);
                        if (glyphName.EndsWith(".sc"))
                            glyphName = glyphName.Remove(glyphName.Length - 3);
                        char ch;
                        // The glyph list is tried first, so listed names that begin with u never
                        // reach the uni or u parsing below.
                        if (PdfAdobeGlyphList.GlyphCodes.TryGetValue(glyphName, out ch))
                        {
                            _encoding.Assign(current, ch.ToString());
                        }
                        else if (glyphName.StartsWith("uni"))
                        {
                            glyphName = glyphName.Substring(3);
                            // A uni name is used only with exactly four hex digits; others are
                            // skipped and, because of the else-if, are never retried as u names.
                            if (glyphName.Length == 4)
                            {
                                int c;
                                if (int.TryParse(glyphName, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out c))
                                    _encoding.Assign(current, ((char)c).ToString());
                            }
                        }
                        else if (glyphName.StartsWith("u"))
                        {
                            glyphName = glyphName.Substring(1);
                            if (glyphName.Length > 0)
                            {
                                int c;
                                if (int.TryParse(glyphName, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out c))
                                {
                                    // Values in the surrogate range 0xD800 to 0xDFFF are skipped,
                                    // and values up to 0x10FFFF that need two UTF-16 units are
                                    // stored as a surrogate-pair string.
                                    if (c <= 0xffff)
                                    {
                                        if (c < 0xd800 || c > 0xdfff)
                                            _encoding.Assign(current, ((char)c).ToString());
                                    }
                                    else if (c <= 0x10ffff)
                                    {
                                        _encoding.Assign(current, char.ConvertFromUtf32(c));
                                    }
                                }
                            }
                        }
                        // The code advances for every name, including names that resolved to
                        // nothing.
                        current++;
                    }
                    else
                    {
                        // Entries that are neither names nor numbers are ignored.
                        PdfCosNumber number = arrayDifferences[i] as PdfCosNumber;
                        if (number != null)
                            current = (int)number.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the ToUnicode CMap token by token. Each hex-string token is re-encoded into the
        /// buffer as two table bytes per source byte, between 0x3c and 0x3e markers; that is the
        /// form ParseBfChar and ParseBfRange scan. The bfchar and bfrange operators decide which
        /// parser a finished entry goes to: two strings finish a bfchar entry, three finish a
        /// bfrange entry, and a group opened by a firstSession token is parsed when its
        /// nextGenerator token arrives.
        /// </summary>
        void LoadToUnicode(PdfCosStream toUnicode)
        {
            // Both buffers start at 16384 bytes; bytes grows through EnsureCapacity, and word is
            // filled by the tokenizer.
            byte[] word = new byte[16384];
            byte[] bytes = new byte[16384];
            int count = 0;
            byte[] hex = { 0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46 };

            bool char_range_section = false;
            bool char_section = false;

            PdfBlockStream decoded = toUnicode.DecodedStream as PdfBlockStream;
            ConnectionDictionary lexer = new ConnectionDictionary(decoded);
            bool stop = false;
            int hexStrings = 0;
            while (!stop)
            {
                ToolboxEventArgs token;
                int size = lexer.ObjectTokenizer.ReduceContext(word, out token);
                // A negative size ends parsing, and anything already buffered is discarded.
                if (size < 0)
                {
                    stop = true;
                    return;
                }
                switch (token)
                {
                    // These two token kinds stop the loop.
                    case ToolboxEventArgs.optionsList:
                    case ToolboxEventArgs.addressToken:
                        stop = true;
                        break;
                    case ToolboxEventArgs.firstSession:
                        // Collects the whole group: raw token bytes are copied unchanged and hex
                        // strings are re-encoded as in the rootGenerator case, until the closing
                        // token or a stop token.
                        do
                        {
                            if (token == ToolboxEventArgs.firstSession)
                            {
                                bytes = EnsureCapacity(bytes, count + size);
                                Array.Copy(word, 0, bytes, count, size);
                                count += size;
                            }
                            else if (token == ToolboxEventArgs.rootGenerator)
                            {
                                // Room for the two markers plus two bytes per source byte, so a
                                // two-byte string takes six buffer bytes.
                                bytes = EnsureCapacity(bytes, count + 2 * size + 2);
                                bytes[count++] = 0x3c;
                                for (int i = 0; i < size; i++)
                                {
                                    bytes[count++] = hex[word[i] / 16];
                                    bytes[count++] = hex[word[i] % 16];
                                }
                                bytes[count++] = 0x3e;
                            }

                            size = lexer.ObjectTokenizer.ReduceContext(word, out token);
                        }
                        while (token != ToolboxEventArgs.nextGenerator && token != ToolboxEventArgs.optionsList && token != ToolboxEventArgs.addressToken);

                        // The closing token's bytes are appended before parsing. The group is
                        // parsed only inside a bfrange section, and the buffer is reset either
                        // way; ending on a stop token ends parsing.
                        if (token == ToolboxEventArgs.nextGenerator)
                        {
                            bytes = EnsureCapacity(bytes, count + size);
                            Array.Copy(word, 0, bytes, count, size);
                            count += size;
                            if (char_range_section)
                                ParseBfRange(bytes, count);
                            hexStrings = 0;
                            count = 0;
                        }
                        else
                        {
                            stop = true;
                        }
                        break;
                    case ToolboxEventArgs.rootGenerator:
                        {
                            bytes = EnsureCapacity(bytes, count + 2 * size + 2);
                            bytes[count++] = 0x3c;
                            for (int i = 0; i < size; i++)
                            {
                                bytes[count++] = hex[word[i] / 16];
                                bytes[count++] = hex[word[i] % 16];
                            }
                            bytes[count++] = 0x3e;
                            // Counts the strings of the current entry.
                            hexStrings++;
                            if (hexStrings == 2)
                            {
                                // In a bfchar section, the second string completes a source and
                                // destination pair. Outside any section the pair is discarded. In
                                // a bfrange section nothing happens yet, because a range needs a
                                // third string.
                                if (char_section)
                                {
                                    ParseBfChar(bytes, count);
                                    hexStrings = 0;
                                    count = 0;
                                }
                                else if (!char_range_section)
                                {
                                    hexStrings = 0;
                                    count = 0;
                                }
                            }
                            // A third string completes a range entry; the buffer is reset whether
                            // or not a range section is active.
                            if (hexStrings == 3)
                            {
                                if (char_range_section)
                                    ParseBfRange(bytes, count);
                                hexStrings = 0;
                                count = 0;
                            }
                        }
                        break;
                    case ToolboxEventArgs.nextUserData:
                        {
                            // Operator keywords are decoded to text and toggle the section flags,
                            // and each begin operator also clears any partial entry. Other
                            // operators are ignored.
                            string op = PcitureSettings.ReduceAction.DecodeBytes(word, 0, size);
                            if (op == "beginbfchar")
                            {
                                char_section = true;
                                hexStrings = 0;
                                count = 0;
                            }
                            if (op == "beginbfrange")
                            {
                                char_range_section = true;
                                hexStrings = 0;
                                count = 0;
                            }
                            if (op == "endbfchar")
                            {
                                char_section = false;
                            }
                            if (op == "endbfrange")
                            {
                                char_range_section = false;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Returns the same array when it is big enough; otherwise it grows to the larger of
        /// required and double the length, keeping the existing contents. Example: length 16384 and
        /// required 16390 give 32768.
        /// </summary>
        private static byte[] EnsureCapacity(byte[] buffer, int required)
        {
            if (required <= buffer.Length)
                return buffer;
            Array.Resize(ref buffer, Math.Max(required, buffer.Length * 2));
            return buffer;
        }

        /// <summary>
        /// Reads one bfrange entry from the marker-delimited buffer. The first two strings are the
        /// low and high source codes, and bytes[n] gets half their digit count, which is their byte
        /// length. Every later string, inside brackets or not, becomes a destination: each run of
        /// four digits gives one UTF-16 char, and a shorter leftover at the closing marker gives
        /// one more.
        /// </summary>
        private void ParseBfRange(byte[] word, int length)
        {
            int[] codes = new int[2];
            int[] bytes = new int[2];
            int counter = 0;
            List<List<char>> chars = new List<List<char>>();
            List<char> cc = new List<char>();
            int num = 0;
            int type0font = 0;
            bool char_section = false;
            bool last_element = false;
            for (int i = 0; i < length; i++)
            {
                if (word[i] == 0x3c)
                {
                    char_section = true;
                }
                else if (word[i] == 0x3e)
                {
                    char_section = false;
                    if (last_element)
                    {
                        if (type0font > 0)
                        {
                            cc.Add((char)num);
                            num = 0; type0font = 0;
                        }
                        chars.Add(cc);
                        cc = new List<char>();
                    }
                    else
                    {
                        bytes[counter] = type0font / 2; codes[counter++] = num;
                        if (counter >= 2)
                            last_element = true;
                    }
                    num = 0;
                    type0font = 0;
                }
                else if (word[i] == "[".ToCharArray()[0])
                {
                    last_element = true;
                }
                else if (word[i] == "]".ToCharArray()[0])
                {
                    last_element = false;
                }
                else if (char_section)
                {
                    // Each digit shifts the value left by four bits and adds the value from
                    // StubInvoker.ReduceStream; in a destination, every fourth digit flushes one
                    // char.
                    num = (num << 4) + StubInvoker.ReduceStream(word[i]);
                    type0font++;
                    if (type0font == 4 && last_element)
                    {
                        cc.Add((char)num);
                        num = 0;
                        type0font = 0;
                    }
                }
            }
            // A single destination covers the whole range by incrementing its last char once per
            // code. Example: codes 0x20 to 0x22 with destination U+0041 map to U+0041, U+0042 and
            // U+0043.
            if (chars.Count == 1)
            {
                List<char> initial = chars[chars.Count - 1];
                if (initial.Count > 0)
                {
                    int num1 = initial[initial.Count - 1];
                    for (int i = codes[0]; i <= codes[1]; i++)
                    {
                        string s = new string(initial.ToArray());
                        _encoding.Assign(i, s);
                        (_encoding as MenuToken).AssignCharToCode2Byte(i, bytes[0]);
                        num1++;
                        initial[initial.Count - 1] = (char)num1;
                    }
                }
            }
            else
            {
                // With several destinations, the nth code takes the nth string, and the loop stops
                // at whichever runs out first; with none, nothing is assigned.
                for (int i = codes[0]; i <= codes[1] && i - codes[0] < chars.Count; i++)
                {
                    string s = new string(chars[i - codes[0]].ToArray());
                    _encoding.Assign(i, s);
                    (_encoding as MenuToken).AssignCharToCode2Byte(i, bytes[0]);
                }
            }
        }

        /// <summary>
        /// Reads one bfchar entry: the first string gives the source code and its byte length, and
        /// the second gives the destination chars. Unlike ParseBfRange, a leftover of fewer than
        /// four digits in the destination is dropped, because the closing marker does not flush it.
        /// </summary>
        private void ParseBfChar(byte[] word, int length)
        {
            int[] codes = new int[1];
            int[] bytes = new int[1];
            int counter = 0;
            List<List<char>> chars = new List<List<char>>();
            List<char> cc = new List<char>();
            int num = 0;
            int type0font = 0;
            bool char_section = false;
            bool last_element = false;
            for (int i = 0; i < length; i++)
            {
                if (word[i] == 0x3c)
                {
                    char_section = true;
                }
                else if (word[i] == 0x3e)
                {
                    char_section = false;
                    if (last_element)
                    {
                        chars.Add(cc);
                        cc = new List<char>();
                    }
                    else
                    {
                        bytes[counter] = type0font / 2; codes[counter++] = num;
                        if (counter >= 1)
                            last_element = true;
                    }
                    num = 0;
                    type0font = 0;
                }
                else if (char_section)
                {
                    num = (num << 4) + StubInvoker.ReduceStream(word[i]);
                    type0font++;
                    if (type0font == 4 && last_element)
                    {
                        cc.Add((char)num);
                        num = 0;
                        type0font = 0;
                    }
                }
            }
            // A code is assigned only when exactly one destination string was read, and bytes[0]
            // is passed to AssignCharToCode2Byte as in ParseBfRange.
            if (chars.Count == 1)
            {
                string s = new string(chars[0].ToArray());
                _encoding.Assign(codes[0], s);
                (_encoding as MenuToken).AssignCharToCode2Byte(codes[0], bytes[0]);
            }
        }
    }
}
