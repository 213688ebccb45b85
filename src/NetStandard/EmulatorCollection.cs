/*
 * Builds a PdfEncoding from a PDF font dictionary and uses it to split content-stream bytes into
 * glyphs, each with a character code and Unicode text. The encoding comes from a named /Encoding,
 * an /Encoding dictionary with /BaseEncoding and /Differences, or a matching custom encoding, and
 * is wrapped in a MenuToken filled from a /ToUnicode CMap when one is present. The constructor
 * builds the encoding once and BatchBuildTextFile reads it on every call. StoreList carries two
 * boolean flags beside its dictionary, and PageList is a rendition action that writes its /R, /AN
 * and /OP entries into the action dictionary.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
  internal class EmulatorCollection
  {
    /// <summary>
    /// Set by CreateEncoding during construction; SetNamedEncoding, SetDictionaryEncoding and the
    /// CMap parsers all write to or through this field while it is being built.
    /// </summary>
    private PdfEncoding encoding;
    internal EmulatorCollection(PdfCosDictionary fontDictionary, PdfEncodingCollection customEncodings)
    {
    this.encoding = CreateEncoding(fontDictionary, customEncodings);
    }
    internal PdfEncoding FreeReference
    {
    get { return encoding; }
    }
    /// <summary>
    /// Picks the byte-splitting rule from the runtime type of the encoding; a null encoding matches
    /// no `is` test and falls to the final branch.
    /// </summary>
    internal List<PdfTextGlyph> BatchBuildTextFile(byte[] data)
  {
  List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
    // Single-byte encoding: every byte is one glyph.
    if (encoding is StreamContext)
    {
      for (int x = 0; x < data.Length; ++x)
      {
        PdfTextGlyph glyph = new PdfTextGlyph();
        glyph.CharCode = data[x];
        glyph.Text = new string(encoding.GetCharsForCode(data[x]));
      glyphs.Add(glyph);
      }
    }
    else if (encoding is NetworkSet)
    {
      for (int x = 0; x < data.Length; ++x)
      {
        PdfTextGlyph glyph = new PdfTextGlyph();
        // Bytes below 128 are single codes; a higher byte pairs with the next one, and a high byte
        // at the end stays single. Example: 41 82 A0 gives 0x41, then 0x82*256+0xA0 = 33440 with
        // BytesCount 2.
        if (data[x] < 128 || x + 1 >= data.Length)
        {
        glyph.CharCode = data[x];
        glyph.Text = new string(encoding.GetCharsForCode(data[x]));
        }
        else
        {
        glyph.CharCode = data[x] * 256 + data[x + 1];
        glyph.BytesCount = 2;
        glyph.Text = new string(encoding.GetCharsForCode(glyph.CharCode));
        ++x;
        }
      glyphs.Add(glyph);
      }
    }
    else if (encoding is MenuToken)
    {
      MenuToken unicodeEncoding = (MenuToken)encoding;
      for (int x = 0; x < data.Length; ++x)
      {
        PdfTextGlyph glyph = new PdfTextGlyph();
        // A one-byte code is taken first, but a known two-byte pair starting here overrides it and
        // consumes the next byte too. If neither is known, CharCode keeps the glyph's default.
        if (unicodeEncoding.IsCharInEncoding(data[x]))
        {
        glyph.CharCode = data[x];
        }
      int twoByteCode;
        if (x + 1 < data.Length)
        {
        twoByteCode = data[x] * 256 + data[x + 1];
        if (unicodeEncoding.IsPairInEncoding(twoByteCode))
        {
            ++x;
            glyph.CharCode = twoByteCode;
            glyph.BytesCount = 2;
        }
        }
      char[] text = encoding.GetCharsForCode(glyph.CharCode);
      // Codes with no mapped text leave Text unset instead of failing.
      if (text != null)
      {
        glyph.Text = new string(text);
      }
      glyphs.Add(glyph);
      }
    }
    else if (encoding is XmlFileTable || encoding is ToolbarList)
    {
      // Fixed two-byte codes; integer division drops an odd trailing byte, so 5 bytes give 2
      // glyphs.
      for (int x = 0; x < data.Length / 2; ++x)
      {
        PdfTextGlyph glyph = new PdfTextGlyph();
        glyph.BytesCount = 2;
        glyph.CharCode = data[2 * x] * 256 + data[2 * x + 1];
        glyph.Text = new string(encoding.GetCharsForCode(glyph.CharCode));
      glyphs.Add(glyph);
      }
    }
    else
    {
      // Fallback: each byte value is used directly as the character.
      for (int x = 0; x < data.Length; ++x)
      {
        PdfTextGlyph glyph = new PdfTextGlyph();
        glyph.CharCode = data[x];
        glyph.Text = ((char)data[x]).ToString();
      glyphs.Add(glyph);
      }
    }
  return glyphs;
  }
private PdfEncoding CreateEncoding(PdfCosDictionary fontDictionary, PdfEncodingCollection customEncodings)
  {
  // Reset so that an unrecognized or unsupported /Encoding leaves the result null.
  this.encoding = null;
    bool isWinAnsi = false;
  // Null when /Encoding is missing or is a dictionary or another object type.
  PdfCosName encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;
  if (fontDictionary[PdfNames.Encoding] != null)
  {
      if (encodingName != null)
    {
      // Remembered so that a ToUnicode stream is ignored for an explicit WinAnsiEncoding.
      isWinAnsi = encodingName.Value == PdfNames.WinAnsiEncoding.Value;
      // Passing false selects the ReduceAction members rather than new instances; unknown names
      // leave the encoding null.
      SetNamedEncoding(encodingName, false);
    // Unknown names are looked up among custom encodings by name; the first match wins.
    if (this.encoding == null && customEncodings != null)
    {
    for (int i = 0; i < customEncodings.Count; ++i)
    {
      if (encodingName.Value == customEncodings[i].EncodingName)
      {
        this.encoding = customEncodings[i];
      break;
      }
    }
    }
    }
    else
    {
    PdfCosDictionary encodingDictionary = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;
    if (encodingDictionary != null)
    {
    SetDictionaryEncoding(encodingDictionary);
    }
    }
  }
    else
    {
      // Missing /Encoding defaults to WinAnsi, but isWinAnsi stays false, so a ToUnicode CMap
      // still applies.
      SetNamedEncoding(PdfNames.WinAnsiEncoding, false);
    }
  PdfCosStream toUnicode = fontDictionary[PdfNames.ToUnicode] as PdfCosStream;
    if (!isWinAnsi && toUnicode != null)
    {
    // The wrapper must exist before LoadToUnicode, because the CMap parsers cast the encoding to
    // MenuToken; a base encoding of any other type is passed as null.
    this.encoding = new MenuToken(this.encoding as StreamContext);
    LoadToUnicode(toUnicode);
    }
  return this.encoding;
  }

/// <summary>
/// Names not listed here leave the encoding as it was.
/// </summary>
private void SetNamedEncoding(PdfCosName name, bool createInstance)
{
if (name.Value == "/StandardEncoding" || name.Value == "/AdobeStandardEncoding" || name.Value == "/WinAnsiEncoding")
{
this.encoding = createInstance ? (PdfEncoding)new StoreInvoker() : (PdfEncoding)PcitureSettings.ReduceAction;
}
else if (name.Value == "/PdfDocEncoding")
{
this.encoding = createInstance ? (PdfEncoding)new ActivatorContext() : (PdfEncoding)ActivatorContext.ReduceAction;
}
else if (name.Value == "/MacRomanEncoding")
{
this.encoding = createInstance ? (PdfEncoding)new XmlFileContext() : (PdfEncoding)XmlFileContext.ReduceAction;
}
else if (name.Value == "/UniGB-UCS2-H" || name.Value == "/UniGB-UCS2-V" || name.Value == "/UniGB-UTF16-H" || name.Value == "/UniGB-UTF16-V" ||
name.Value == "/UniCNS-UCS2-H" || name.Value == "/UniCNS-UCS2-V" || name.Value == "/UniCNS-UTF16-H" || name.Value == "/UniCNS-UTF16-V" ||
name.Value == "/UniJIS-UCS2-H" || name.Value == "/UniJIS-UCS2-V" || name.Value == "/UniJIS-UTF16-H" || name.Value == "/UniJIS-UTF16-V" ||
name.Value == "/UniKS-UCS2-H" || name.Value == "/UniKS-UCS2-V" || name.Value == "/UniKS-UTF16-H" || name.Value == "/UniKS-UTF16-V" ||
name.Value == "/Identity-H" || name.Value == "/Identity-V")
{
// CJK UCS2/UTF16 and Identity CMap names all map to ToolbarList.Identity whatever createInstance
// says, which BatchBuildTextFile decodes as fixed two-byte codes.
this.encoding = ToolbarList.Identity;
}
}

private void SetDictionaryEncoding(PdfCosDictionary encodingDictionary)
{
PdfCosName baseEncoding = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
if (baseEncoding == null)
{
// A dictionary without /BaseEncoding starts from WinAnsi.
baseEncoding = PdfNames.WinAnsiEncoding;
}
// True requests a new instance, so the Differences assignments below go to an object built for
// this font.
SetNamedEncoding(baseEncoding, true);
// A number sets the current code and each following name fills the next code. Example: [32 /space
// /A] maps 32 to space and 33 to A.
PdfCosArray differences = encodingDictionary[PdfNames.Differences] as PdfCosArray;
if (differences != null)
{
int code = 0;
for (int i = 0; i < differences.Length; ++i)
{
PdfCosName glyphName = differences[i] as PdfCosName;
if (glyphName != null)
{
// Drops the leading slash of the name value.
string name = glyphName.Value.Substring(1);
if (name.EndsWith(".sc"))
{
  // Small-cap variants resolve like the base glyph, so "a.sc" is looked up as "a".
  name = name.Remove(name.Length - 3);
}
char unicode;
if (PdfAdobeGlyphList.GlyphCodes.TryGetValue(name, out unicode))
{
this.encoding.Assign(code, unicode.ToString());
}
else if (name.StartsWith("uni"))
{
  name = name.Substring(3);
  if (name.Length == 4)
  {
  int uniValue = 0;
  if (int.TryParse(name, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out uniValue))
  {
  this.encoding.Assign(code, ((char)uniValue).ToString());
  }
  }
}
else if (name.StartsWith("u"))
{
  name = name.Substring(1);
  if (name.Length > 0)
  {
  int codePoint = 0;
  if (int.TryParse(name, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out codePoint))
  {
  if (codePoint <= 65535)
  {
  if ((codePoint < 55296 || codePoint > 57343))
  {
  this.encoding.Assign(code, ((char)codePoint).ToString());
  }
  }
  else if (codePoint <= 1114111)
  {
  this.encoding.Assign(code, char.ConvertFromUtf32(codePoint));
  }
  }
  }
}
  // Advances even when the name resolved to nothing, so later names keep their positions.
  ++code;
}
else
{
PdfCosNumber startCode = differences[i] as PdfCosNumber;
if (startCode != null)
{
// A fractional start code is truncated by the cast.
code = (int)startCode.Value;
}
}
}
}
}
/// <summary>
/// Tokenizes the decoded CMap stream, rewrites hex-string tokens as hex digit text in entryBuffer
/// and hands complete bfchar pairs or bfrange triples to the parsers; a negative token length or
/// either stop token type ends reading.
/// </summary>
private void LoadToUnicode(PdfCosStream toUnicode)
{
// tokenBuffer has a fixed size; entryBuffer grows through EnsureCapacity.
byte[] tokenBuffer = new byte[1024 * 16];
byte[] entryBuffer = new byte[1024 * 16];
int entryLength = 0;
// Indexed by nibble value to write each byte of a hex-string token as two hex digit characters.
byte[] hexDigits = new byte[] { 0x30,0x31,0x32,0x33,0x34,0x35,0x36,0x37,0x38,0x39,0x41,0x42,0x43,0x44,0x45,0x46 };
bool inRange = false;
bool inChar = false;
PdfBlockStream stream = toUnicode.DecodedStream as PdfBlockStream;
bool done = false;
int length = 0;
int tokenCount = 0;
PcitureFactory reader = new PcitureFactory(stream);
while (!done)
{
ToolboxEventArgs tokenType;
length = reader.TokenizerInternal.ReadNextToken(tokenBuffer, out tokenType);
if (length < 0)
{
done = true;
return;
}
switch (tokenType)
{
case ToolboxEventArgs.optionsList:
case ToolboxEventArgs.addressToken:
done = true;
break;
// A firstSession token opens a run collected until nextGenerator: firstSession tokens are copied
// raw and rootGenerator tokens as hex text.
case ToolboxEventArgs.firstSession:
while (tokenType != ToolboxEventArgs.nextGenerator && tokenType != ToolboxEventArgs.optionsList && tokenType != ToolboxEventArgs.addressToken)
{
  if (tokenType == ToolboxEventArgs.firstSession)
  {
  EnsureCapacity(ref entryBuffer, entryLength + length);
  System.Array.Copy(tokenBuffer, 0, entryBuffer, entryLength, length);
  entryLength += length;
  }
  else if (tokenType == ToolboxEventArgs.rootGenerator)
  {
  EnsureCapacity(ref entryBuffer, entryLength + 2 * length + 2);
  entryBuffer[entryLength++] = 0x3c;
  for (int a = 0; a < length; ++a)
  {
  entryBuffer[entryLength++] = hexDigits[tokenBuffer[a] / 16];
  entryBuffer[entryLength++] = hexDigits[tokenBuffer[a] % 16];
  }
  entryBuffer[entryLength++] = 0x3e;
  }
  length = reader.TokenizerInternal.ReadNextToken(tokenBuffer, out tokenType);
  if (length < 0)
  {
  break;
  }
}
// A closed run inside a bfrange completes the entry and is parsed at once; a run ended any other
// way stops all parsing.
if (tokenType == ToolboxEventArgs.nextGenerator && length >= 0)
  {
  EnsureCapacity(ref entryBuffer, entryLength + length);
  System.Array.Copy(tokenBuffer, 0, entryBuffer, entryLength, length);
  entryLength += length;
    if (inRange)
    {
      ParseBfRange(entryBuffer, entryLength);
    }
  tokenCount = 0;
  entryLength = 0;
  }
else
  {
  done = true;
  }
break;
case ToolboxEventArgs.rootGenerator:
EnsureCapacity(ref entryBuffer, entryLength + 2 * length + 2);
entryBuffer[entryLength++] = 0x3c;
for (int a = 0; a < length; ++a)
{
entryBuffer[entryLength++] = hexDigits[tokenBuffer[a] / 16];
entryBuffer[entryLength++] = hexDigits[tokenBuffer[a] % 16];
}
entryBuffer[entryLength++] = 0x3e;
  // Counts hex tokens in the current entry: two finish a bfchar mapping, e.g. <0003> <0020> maps
  // code 3 to a space; outside any section the pair is discarded.
  ++tokenCount;
if (tokenCount == 2)
{
if (inChar)
{
  ParseBfChar(entryBuffer, entryLength);
  tokenCount = 0;
  entryLength = 0;
}
else if (!inRange)
{
  tokenCount = 0;
  entryLength = 0;
}
}
// The third token completes a bfrange entry.
if (tokenCount == 3)
{
if (inRange)
{
  ParseBfRange(entryBuffer, entryLength);
}
tokenCount = 0;
entryLength = 0;
}
break;
case ToolboxEventArgs.nextUserData:
// Begin keywords reset the counters so that stray tokens before them are not joined to the first
// entry.
string keyword = PcitureSettings.ReduceAction.DecodeBytes(tokenBuffer, 0, length);
if (keyword == "beginbfchar")
{
  inChar = true;
  tokenCount = 0;
  entryLength = 0;
}
if (keyword == "beginbfrange")
{
  inRange = true;
  tokenCount = 0;
  entryLength = 0;
}
if (keyword == "endbfchar")
{
  inChar = false;
}
if (keyword == "endbfrange")
{
  inRange = false;
}
break;
}
}
}
/// <summary>
/// Grows to at least the required size, doubling when that is larger, so repeated appends stay
/// linear.
/// </summary>
private static void EnsureCapacity(ref byte[] buffer, int required)
{
if (required > buffer.Length)
{
Array.Resize(ref buffer, Math.Max(required, buffer.Length * 2));
}
}
/// <summary>
/// Reads the low bound, the high bound, then one destination or a bracketed list; destination
/// digits are grouped four at a time into UTF-16 units.
/// </summary>
private void ParseBfRange(byte[] data, int length)
{
int[] rangeBounds = new int[2];
int[] boundLengths = new int[2];
int boundCount = 0;
List<List<char>> destinations = new List<List<char>>();
List<char> destination = new List<char>();
 int value = 0;
 int digitCount = 0;
bool inHex = false;
bool inDestination = false;
for (int i = 0; i < length; ++i)
{
if (data[i] == '<')
{
inHex = true;
}
else if (data[i] == '>')
{
inHex = false;
if (inDestination)
{
if (digitCount > 0)
{
  // A destination with fewer than four leftover digits is still flushed as one character.
  destination.Add((char)value);
  value = 0;
  digitCount = 0;
}
destinations.Add(destination);
destination = new List<char>();
}
else if (boundCount < 2)
{
// Source byte length from digit count, e.g. <00FF> has 4 digits and gives 2.
boundLengths[boundCount] = digitCount / 2;
rangeBounds[boundCount++] = value;
if (boundCount >= 2)
{
  inDestination = true;
}
}
value = 0;
digitCount = 0;
}
else if (data[i] == '[')
{
inDestination = true;
}
else if (data[i] == ']')
{
inDestination = false;
}
else if (inHex)
{
value = (value << 4) + ProcessSettings.HexValue(data[i]);
++digitCount;
if (digitCount == 4 && inDestination)
{
destination.Add((char)value);
value = 0;
digitCount = 0;
}
}
}
// A single destination, bare or in a one-element list, increments its last character per code:
// <0010><0012><0041> maps 0x10, 0x11 and 0x12 to A, B and C.
if (destinations.Count == 1)
{
List<char> first = destinations[0];
if (first.Count > 0)
{
int lastChar = first[first.Count - 1];
for (int code = rangeBounds[0]; code <= rangeBounds[1]; ++code)
{
// Text is built before the increment, so the first code gets the destination unchanged.
string text = new string(first.ToArray());
this.encoding.Assign(code, text);
(this.encoding as MenuToken).AssignCharToCode2Byte(code, boundLengths[0]);
++lastChar;
first[first.Count - 1] = (char)lastChar;
}
}
}
else
{
// List destinations map in order and stop at the shorter of the range or the list.
for (int code = rangeBounds[0]; code <= rangeBounds[1] && code - rangeBounds[0] < destinations.Count; ++code)
{
string text = new string(destinations[code - rangeBounds[0]].ToArray());
this.encoding.Assign(code, text);
(this.encoding as MenuToken).AssignCharToCode2Byte(code, boundLengths[0]);
}
}
}

/// <summary>
/// The first hex group is the source code and every later one is destination text; a mapping is
/// stored only when exactly one destination was read, e.g. &lt;01&gt;&lt;0041&gt; maps one-byte
/// code 1 to A.
/// </summary>
private void ParseBfChar(byte[] data, int length)
{
int[] sourceCodes = new int[1];
int[] sourceLengths = new int[1];
int sourceCount = 0;
List<List<char>> destinations = new List<List<char>>();
List<char> destination = new List<char>();
int value = 0;
int digitCount = 0;
bool inHex = false;
bool inDestination = false;
for (int i = 0; i < length; ++i)
{
if (data[i] == '<')
{
inHex = true;
}
else if (data[i] == '>')
{
inHex = false;
if (inDestination)
{
destinations.Add(destination);
destination = new List<char>();
}
else
{
sourceLengths[sourceCount] = digitCount / 2;
sourceCodes[sourceCount++] = value;
if (sourceCount >= 1)
{
  inDestination = true;
}
}
value = 0;
digitCount = 0;
}
else if (inHex)
{
value = (value << 4) + ProcessSettings.HexValue(data[i]);
++digitCount;
if (digitCount == 4 && inDestination)
{
destination.Add((char)value);
value = 0;
digitCount = 0;
}
}
}
if (destinations.Count == 1)
{
string text = new string(destinations[0].ToArray());
this.encoding.Assign(sourceCodes[0], text);
(this.encoding as MenuToken).AssignCharToCode2Byte(sourceCodes[0], sourceLengths[0]);
}
}
}
/// <summary>
/// Both flags are kept only in fields and are not written to the dictionary.
/// </summary>
internal class StoreList : DeviceEventArgs
{
private bool nodeCount;
private bool captionInitialized;
internal StoreList(PdfCosDictionary dictionary) : base(dictionary)
{
}
internal bool AllocateDomain
{
get {return nodeCount;}
set {nodeCount = value;}
}
internal bool AllocateConnection
{
get {return captionInitialized;}
set {captionInitialized = value;}
}
}
internal class PageList : PdfAction
{
protected XmlFileScope keywordsToken;
  /// <summary>
  /// Starts a fresh rendition action dictionary with an empty rendition, /OP 0 and /Next set to
  /// null.
  /// </summary>
  internal PageList() : this(new PdfCosDictionaryContainer())
  {
    CosAction[PdfNames.Type] = (PdfCosObject)PdfNames.Action;
    CosAction[PdfNames.S] = (PdfCosObject)PdfNames.Rendition;
  SortOutline = new XmlFileScope();
  ResolveProcess = 0;
  CosAction[PdfNames.Next] = null;
  }
  /// <summary>
  /// /R is wrapped only when it is a PdfCosDictionaryContainer; otherwise SortOutline stays null.
  /// </summary>
  internal PageList(PdfCosDictionary dictionary) : base(dictionary)
  {
  PdfCosDictionaryContainer rendition = dictionary[PdfNames.R] as PdfCosDictionaryContainer;
  if (rendition != null)
  {
  keywordsToken = new XmlFileScope(rendition);
  }
  }
  internal XmlFileScope SortOutline
  {
  get
  {
  return keywordsToken;
  }
  // Keeps the field and the /R entry in step; null sets /R to null.
  set
  {
  keywordsToken = value;
  if (keywordsToken != null)
  {
  CosAction[PdfNames.R] = keywordsToken.DeletePage;
  }
  else
  {
  CosAction[PdfNames.R] = null;
  }
  }
  }
/// <summary>
/// Write-only; a null annotation throws NullReferenceException when its dictionary is read.
/// </summary>
internal PdfScreenAnnotation ConnectDirectory
{
  set
  {
    CosAction[PdfNames.AN] = value.AnnotationDictionary;
  }
}
internal int ResolveProcess
{
  get
  {
    // Reads 0 when /OP is absent.
    return CosAction.GetKeyValueAsInt("/OP", 0);
  }
  set
  {
    CosAction[PdfNames.OP] = new PdfCosNumber(value);
  }
}
}
}
