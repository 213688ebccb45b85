/*
 * Reads font files for PDF use. TrueTypeFontParser builds a table directory from a TrueType or
 * OpenType stream, and can take one font out of a collection by FontIndex. StubProvider joins the
 * three segments of a PFB stream into one block stream and drops their headers. FormToken reads a
 * binary metrics file in this order: header, extended metrics, name string, then widths; it
 * collects the results into a QueueTree. QueueTree holds those metrics with defaults and derives a
 * flag word from them in ViewBuilder.
 */
namespace Mivoza .Pdf .NetStandard 
{using System ; 
using System .IO ; 
using System .Collections .Generic ; 
/// <summary>
/// FontIndex only matters when the stream starts with the collection tag, and it must be set before
/// ReadTableDirectory runs.
/// </summary>
internal class TrueTypeFontParser :OpenTypeFontParser {private int fontIndex ;
internal TrueTypeFontParser (Stream stream ) {
this .fontFileStream =stream ;
} internal int FontIndex {get {return fontIndex ;} set {fontIndex =value ;}}
protected override void ReadTableDirectory () {bool isValid =true ;if (this .fontFileStream !=null ){
// For a collection, the tag is followed by a version, a font count and then one 32-bit offset per
// font. An index outside 0 to count−1 throws before any offset is read.
this .binaryReader =new BinaryReader (this .fontFileStream );uint trueTag =0x74727565 ;uint openTypeTag =0x4F54544F ;uint collectionTag =0x74746366 ;uint sfntVersion =this .ReadU32 (this .binaryReader );if (sfntVersion ==collectionTag ){uint collectionVersion =this .ReadU32 (this .binaryReader );uint fontCount =this .ReadU32 (this .binaryReader );if (this .fontIndex <0 ||this .fontIndex >=fontCount ){throw new ArgumentOutOfRangeException ("fontIndex","Font index cannot be less than zero or greater than number of fonts in the collection.");}
// Reads offsets 0 through fontIndex in turn and keeps the last one, so index 2 reads three entries
// and ends with the third font's offset.
uint fontOffset =0 ;for (int i =0 ;i <=this .fontIndex ;i ++){fontOffset =this .ReadU32 (this .binaryReader );}
// Jumps to the chosen font's own header, whose first value replaces sfntVersion so the checks
// below test that font rather than the collection.
this .binaryReader .BaseStream .Seek (fontOffset ,SeekOrigin .Begin );sfntVersion =this .ReadU32 (this .binaryReader );}
// The version is 16.16 fixed point, so 0x00010000 divides to 1.0. That value, trueTag or
// openTypeTag is accepted; any other value marks the file invalid, and ReadTables is not called.
offsetTable =new Mivoza .Pdf .Graphics .Fonts .TrueType .OffsetTable ();this .offsetTable .SfntVersion =(float )sfntVersion /65536f ;if (this .offsetTable .SfntVersion ==1d ||sfntVersion ==trueTag ||sfntVersion ==openTypeTag ){this .offsetTable .NumTables =this .ReadU16 (this .binaryReader );this .offsetTable .SearchRange =this .ReadU16 (this .binaryReader );this .offsetTable .EntryRange =this .ReadU16 (this .binaryReader );this .offsetTable .RangeShift =this .ReadU16 (this .binaryReader );
// Each entry is four 32-bit values. Entries are keyed by TagName, so a repeated tag keeps the
// later entry.
this .tableDirectory =new Dictionary <string ,Mivoza .Pdf .Graphics .Fonts .TrueType .DirectoryEntry >();for (int k =0 ;k <this .offsetTable .NumTables ;k ++){Mivoza .Pdf .Graphics .Fonts .TrueType .DirectoryEntry entry =new Mivoza .Pdf .Graphics .Fonts .TrueType .DirectoryEntry ();entry .Tag =this .ReadU32 (this .binaryReader );entry .CheckSum =this .ReadU32 (this .binaryReader );entry .Offset =this .ReadU32 (this .binaryReader );entry .Length =this .ReadU32 (this .binaryReader );this .TableDirectory [entry .TagName ]=entry ;}
}else {isValid =false ;}
}if (isValid ){this .ReadTables ();this .binaryReader =null ;}
}protected override Mivoza .Pdf .Graphics .Fonts .TrueType .DirectoryEntry GetTableEntry (string tagName ) {Mivoza .Pdf .Graphics .Fonts .TrueType .DirectoryEntry entry =null ;if (this .TableDirectory .ContainsKey (tagName )){entry =this .TableDirectory [tagName ];}
// Returns null, not an exception, when the font has no table with that tag, so callers must check
// the result.
return entry ;}
}
/// <summary>
/// Holds one font's metrics. The constructor's defaults, such as the box -50, -200, 1000, 900,
/// ascender 800, descender -200 and stdVW 80, remain for any value a reader never sets.
/// </summary>
internal class QueueTree {private string fontName ;private string fullName ;private string familyName ;private string weight ;private double italicAngle ;private bool isFixedPitch ;private string characterSet ;private double [ ]fontBBox ;private double underlinePosition ;private double underlineThickness ;private double capHeight ;private double xHeight ;private double ascender ;private double descender ;private double stdHW ;private double stdVW ;private Dictionary <int ,double >widths ;private double spaceWidth ;private double missingWidth ;private int firstChar ;private int lastChar ;private string encodingScheme ="FontSpecific";internal QueueTree () {
this .fontName ="";this .fullName ="";this .familyName ="";this .weight ="";this .italicAngle =0.0 ;this .isFixedPitch =false ;this .characterSet ="";this .fontBBox =new double [ ]{(-50.0 ),(-200.0 ),1000.0 ,900.0 };this .underlinePosition =(-100.0 );this .underlineThickness =50.0 ;this .encodingScheme ="FontSpecific";this .capHeight =700.0 ;this .xHeight =480.0 ;this .ascender =800.0 ;this .descender =(-200.0 );this .stdHW =0.0 ;this .stdVW =80.0 ;this .widths =new Dictionary <int ,double >();}
internal string OpenPath {get {return this .fontName ;}
set {this .fontName =value ;}
}internal string UnregisterProcess {get {return this .fullName ;}
set {this .fullName =value ;}
}internal string ToggleStore {get {return this .familyName ;}
set {this .familyName =value ;}
}internal string TestAddin {get {return this .weight ;}
set {this .weight =value ;}
}internal double OrderStub {get {return this .italicAngle ;}
set {this .italicAngle =value ;}
}internal bool ClearBitmap {get {return this .isFixedPitch ;}
set {this .isFixedPitch =value ;}
}internal string ResolveMethod {get {return this .characterSet ;}
set {this .characterSet =value ;}
}internal double [ ]EditOptions {get {return this .fontBBox ;}
set {this .fontBBox =value ;}
}internal double AttachMenu {get {return this .underlinePosition ;}
set {this .underlinePosition =value ;}
}internal double SelectToolbar {get {return this .underlineThickness ;}
set {this .underlineThickness =value ;}
}internal string DisposeActivity {get {return this .encodingScheme ;}
set {this .encodingScheme =value ;}
}internal double CheckPlugin {get {return this .capHeight ;}
set {this .capHeight =value ;}
}internal double DisableSolution {get {return this .xHeight ;}
set {this .xHeight =value ;}
}internal double Uncheck {get {return this .ascender ;}
set {this .ascender =value ;}
}internal double GenerateTextFile {get {return this .descender ;}
set {this .descender =value ;}
}internal double RemoveIcon {get {return this .stdHW ;}
set {this .stdHW =value ;}
}internal double BatchBuildDialog {get {return this .stdVW ;}
// OrderImage below has no setter, so readers fill the existing map in place. ViewBuilder ORs these
// bits: 1 for ClearBitmap; 32 for the two standard encoding names, otherwise 4; 64 for a negative
// OrderStub; 131072 when OpenPath contains Caps or ends in SC; 262144 when TestAddin is Bold. For
// example, ClearBitmap with FontSpecific, OrderStub -12 and Bold gives 1+4+64+262144 = 262213.
set {this .stdVW =value ;}
}internal Dictionary <int ,double >OrderImage {get {return this .widths ;}
}internal int ViewBuilder {get {int flags =0 ;if (this .ClearBitmap ){flags |=1 ;}if (this .DisposeActivity =="AdobeStandardEncoding"||this .DisposeActivity =="StandardEncoding"){flags |=32 ;}else {flags |=4 ;}if (this .OrderStub <0d ){flags |=64 ;}if (this .OpenPath .IndexOf ("Caps")>=0 ||this .OpenPath .EndsWith ("SC")){flags |=131072 ;}if (this .TestAddin =="Bold"){flags |=262144 ;}return flags ;}
}internal double ListPartition {get {return this .spaceWidth ;}
set {this .spaceWidth =value ;}
}internal double ExitAspect {get {return this .missingWidth ;}
set {this .missingWidth =value ;}
}internal int RebuildIcon {get {return this .firstChar ;}
set {this .firstChar =value ;}
}internal int SplitWindow {get {return this .lastChar ;}
set {this .lastChar =value ;}
}
}
/// <summary>
/// BatchBuildAddin copies the data of the three PFB segments, in order, into one PdfBlockStream
/// without their six-byte headers. It reports each segment's declared length through
/// sectionLengths.
/// </summary>
internal class StubProvider {public StubProvider () {
}internal static Mivoza .Pdf .Core .PdfBlockStream BatchBuildAddin (Stream stream ,out int [ ]sectionLengths ) {int streamLength =(int )stream .Length ;int sectionLength =0 ;Mivoza .Pdf .Core .PdfBlockStream output =new Mivoza .Pdf .Core .PdfBlockStream ();
// Each segment header is a 128 marker byte, then a type byte that must be 1, 2 and 1 in turn.
// Either mismatch throws with the segment number.
sectionLengths =new int [3 ];byte [ ]sectionTypes =new byte [ ]{1 ,2 ,1 };for (int section =0 ;section <3 ;section ++){if (stream .ReadByte ()!=128 ){throw new Exception ("Section "+section .ToString ()+" identifier is invalid in PDF stream");}if (stream .ReadByte ()!=sectionTypes [section ]){throw new Exception ("Section "+section .ToString ()+" type is invalid in PFB stream");}
// The next four bytes form a little-endian length; for example, bytes 0x10 0x02 0 0 give 16 +
// 2×256 = 528.
sectionLength =stream .ReadByte ();sectionLength +=stream .ReadByte ()<<8 ;sectionLength +=stream .ReadByte ()<<16 ;sectionLength +=stream .ReadByte ()<<24 ;sectionLengths [section ]=sectionLength ;
// The last segment ignores its declared length and copies everything after its header. 18 is three
// six-byte headers, so a 1000-byte stream with lengths 400 and 500 copies 1000 − 18 − 900 = 82
// bytes.
int bytesToCopy =sectionLength ;if (section ==2 ){bytesToCopy =streamLength -18 -sectionLengths [0 ]-sectionLengths [1 ];}
// Rejects a negative count, or one longer than what remains after the current position, before the
// buffer is allocated.
if (bytesToCopy <0 ||(long )bytesToCopy >(long )streamLength -stream .Position ){throw new Exception ("Section "+section .ToString ()+" length is invalid in PFB stream");}
byte [ ]buffer =new byte [bytesToCopy ];stream .Read (buffer ,0 ,buffer .Length );output .Write (buffer ,0 ,bytesToCopy );}
return output ;}
}
/// <summary>
/// Header record that ReadHeader fills field by field in declaration order. The ulong fields hold
/// 32-bit values, and extMetricsOffset, extentTable and driverInfo are absolute stream positions
/// that FreeReference seeks to.
/// </summary>
internal class PluginTree {internal ushort version ;internal ulong size ;internal byte [ ]copyright ;internal ushort type ;internal ushort points ;internal ushort vertRes ;internal ushort horizRes ;internal ushort ascent ;internal ushort internalLeading ;internal ushort externalLeading ;internal byte italic ;internal byte underline ;internal byte strikeOut ;internal ushort weight ;internal byte charSet ;internal ushort pixWidth ;internal ushort pixHeight ;internal byte pitchAndFamily ;internal ushort avgWidth ;internal ushort maxWidth ;internal byte firstChar ;internal byte lastChar ;internal byte defaultChar ;internal byte breakChar ;internal ushort widthBytes ;internal ulong device ;internal ulong face ;internal ulong bitsPointer ;internal ulong bitsOffset ;internal ushort sizeFields ;internal ulong extMetricsOffset ;internal ulong extentTable ;internal ulong originTable ;internal ulong pairKernTable ;internal ulong trackKernTable ;internal ulong driverInfo ;
public PluginTree (){
}}
/// <summary>
/// Extended metrics record read at header.extMetricsOffset. Only capHeight, xHeight,
/// lowerCaseDescent and slant reach the QueueTree.
/// </summary>
internal class ActivityLayout {internal ushort size ;internal byte [ ]reserved ;internal ushort capHeight ;internal ushort xHeight ;internal ushort lowerCaseAscent ;internal ushort lowerCaseDescent ;internal short slant ;internal short superScript ;internal short subScript ;internal short superScriptSize ;internal short subScriptSize ;internal short underlineOffset ;internal short underlineWidth ;
public ActivityLayout (){
}}
/// <summary>
/// The file name serves only as a fallback source for the font name.
/// </summary>
internal class FormToken {protected string currentCancel ;
internal FormToken (string fileName ) {
this .currentCancel =fileName ;
} internal QueueTree FreeReference (Stream stream ) {BitmapManager reader =new BitmapManager (stream );PluginTree header =this .ReadHeader (reader );ActivityLayout metrics =this .ReadExtTextMetrics (reader ,(long )header .extMetricsOffset );
// When the string at driverInfo is empty, the name becomes the file name's text between the last
// backslash and the last dot, so dir\Sample.ext yields Sample. If neither character is present,
// the whole name is used.
string fontName =this .ReadString (reader ,(long )header .driverInfo );int start ,end ;if (fontName ==""){start =this .currentCancel .LastIndexOf ("\\");start =start ==-1 ?0 :start +1 ;end =this .currentCancel .LastIndexOf (".");end =end ==-1 ?this .currentCancel .Length :end ;fontName =this .currentCancel .Substring (start ,end -start );}int [ ]charWidths =this .ReadWidths (reader ,(long )header .extentTable ,header .firstChar ,header .lastChar );
// ClearBitmap is false only when bit 0 of pitchAndFamily is clear and the average and maximum
// widths differ. The box pads the header values: ascent 750, maxWidth 1000 and lowerCaseDescent
// 210 at proportional pitch give -100, -215, 1010, 755. Slant is divided by ten, so -120 becomes
// an OrderStub of -12. GenerateTextFile gets the unsigned lowerCaseDescent, so it is never
// negative.
QueueTree fontInfo =new QueueTree ();fontInfo .OpenPath =fontName ;fontInfo .ClearBitmap =((header .pitchAndFamily &1 )!=1 &&header .avgWidth !=header .maxWidth )?false :true ;fontInfo .Uncheck =header .ascent ;fontInfo .CheckPlugin =metrics .capHeight ;fontInfo .GenerateTextFile =metrics .lowerCaseDescent ;fontInfo .EditOptions =new double [ ]{fontInfo .ClearBitmap ?-20 :-100 ,-(metrics .lowerCaseDescent +5 ),header .maxWidth +10 ,header .ascent +5 };fontInfo .OrderStub =metrics .slant /10f ;fontInfo .BatchBuildDialog =80d ;fontInfo .DisableSolution =metrics .xHeight ;fontInfo .RebuildIcon =header .firstChar ;fontInfo .SplitWindow =header .lastChar ;double spaceWidth =0.0 ;for (int j =header .firstChar ;j <=header .lastChar ;j ++){
// charWidths is indexed from firstChar, so code j reads slot j − firstChar. ListPartition stays 0
// when code 32 lies outside the range.
fontInfo .OrderImage [j ]=charWidths [j -header .firstChar ];if (j ==32 ){spaceWidth =charWidths [j -header .firstChar ];}}
fontInfo .ListPartition =spaceWidth ;
return fontInfo ;}
/// <summary>
/// Reads every field in file order with no seek, so the reader must be at the start of the header.
/// C# evaluates object initializers in order, so reordering these would shift every later field.
/// </summary>
private PluginTree ReadHeader (DatabaseAttribute reader ) {return new PluginTree {version =reader .ReadUInt16 (),size =reader .ReadUInt32 (),copyright =reader .ReadByteArray (60 ),type =reader .ReadUInt16 (),points =reader .ReadUInt16 (),vertRes =reader .ReadUInt16 (),horizRes =reader .ReadUInt16 (),ascent =reader .ReadUInt16 (),internalLeading =reader .ReadUInt16 (),externalLeading =reader .ReadUInt16 (),italic =(byte )reader .ReadNextByte (),underline =(byte )reader .ReadNextByte (),strikeOut =(byte )reader .ReadNextByte (),weight =reader .ReadUInt16 (),charSet =(byte )reader .ReadNextByte (),pixWidth =reader .ReadUInt16 (),pixHeight =reader .ReadUInt16 (),pitchAndFamily =(byte )reader .ReadNextByte (),avgWidth =reader .ReadUInt16 (),maxWidth =reader .ReadUInt16 (),firstChar =(byte )reader .ReadNextByte (),lastChar =(byte )reader .ReadNextByte (),defaultChar =(byte )reader .ReadNextByte (),breakChar =(byte )reader .ReadNextByte (),widthBytes =reader .ReadUInt16 (),device =reader .ReadUInt32 (),face =reader .ReadUInt32 (),bitsPointer =reader .ReadUInt32 (),bitsOffset =reader .ReadUInt32 (),sizeFields =reader .ReadUInt16 (),extMetricsOffset =reader .ReadUInt32 (),extentTable =reader .ReadUInt32 (),originTable =reader .ReadUInt32 (),pairKernTable =reader .ReadUInt32 (),trackKernTable =reader .ReadUInt32 (),driverInfo =reader .ReadUInt32 ()};}
/// <summary>
/// Seeks to the absolute offset and skips the 12 reserved bytes that follow size.
/// </summary>
private ActivityLayout ReadExtTextMetrics (DatabaseAttribute reader ,long offset ){long position =reader .SourceStream .Seek (offset ,SeekOrigin .Begin );return new ActivityLayout {size =reader .ReadUInt16 (),reserved =reader .ReadByteArray (12 ),capHeight =reader .ReadUInt16 (),xHeight =reader .ReadUInt16 (),lowerCaseAscent =reader .ReadUInt16 (),lowerCaseDescent =reader .ReadUInt16 (),slant =reader .ReadInt16 (),superScript =reader .ReadInt16 (),subScript =reader .ReadInt16 (),superScriptSize =reader .ReadInt16 (),subScriptSize =reader .ReadInt16 (),underlineOffset =reader .ReadInt16 (),underlineWidth =reader .ReadInt16 ()};}
/// <summary>
/// Reads a fixed 256-byte window and cuts at the first zero byte. With no zero byte the whole
/// window is decoded, so longer names are truncated.
/// </summary>
private string ReadString (DatabaseAttribute reader ,long offset ) {reader .SourceStream .Seek (offset ,SeekOrigin .Begin );byte [ ]buffer =reader .ReadByteArray (256 );int length =0 ;for (;length <256 ;length ++){if (buffer [length ]==0 ){break ;}}
return PcitureSettings .ReduceAction .DecodeBytes (buffer ,0 ,length );}
/// <summary>
/// Allocates one width per code from firstChar to lastChar inclusive; for example, 32 to 255 gives
/// 224 entries, each read as an unsigned 16-bit value.
/// </summary>
private int [ ]ReadWidths (DatabaseAttribute reader ,long offset ,byte firstChar ,byte lastChar ) {int [ ]widths =new int [lastChar -firstChar +1 ] ;reader .SourceStream .Seek (offset ,SeekOrigin .Begin );for (int i =0 ;i <widths .Length ;i ++){widths [i ]=reader .ReadUInt16 ();}
return widths ;}
}
}
