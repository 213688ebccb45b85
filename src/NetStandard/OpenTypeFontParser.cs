/*
 * Parses an sfnt font held in a stream into metrics, a character-to-glyph map and kerning pairs,
 * then produces the PDF font dictionaries, an embeddable font program and a ToUnicode CMap.
 * Subclasses supply ReadTableDirectory and GetTableEntry. Only ReadTables sets head, so
 * ReadTableDirectory has to reach it, or EnsureFontRead reports that the data is not a font.
 * Callers mark glyphs through ShowContext and then call BuildFontDictionary. CreateFontProgram,
 * CidSetStream and CreateToUnicodeStream later read the usedGlyphs, glyphText and composite state
 * gathered by those calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Reads the tables of an OpenType/TrueType font program, maps characters to glyphs, measures
	/// glyphs, and writes the font dictionaries, the (subset) font program and the ToUnicode map.
	/// </summary>
	internal abstract class OpenTypeFontParser
	{
		#region Fields

		protected Stream fontFileStream;
		protected BinaryReader binaryReader;
		protected OffsetTable offsetTable;
		/// <summary>
		/// Keyed by four-character tag. ReadTables fills each entry's TableData, and GetTableEntry
		/// implementations look entries up here.
		/// </summary>
		protected Dictionary<string, DirectoryEntry> tableDirectory;

		private HeadTable head;
		private HheaTable hhea;
		private MaxpTable maxp;
		private HmtxTable hmtx;
		private OS2Table os2;
		private PostTable post;
		private CmapTable cmap;
		private EncodingRecord charMap;
		/// <summary>
		/// Byte offsets into 'glyf', with NumGlyphs + 1 entries, so the outline of glyph g spans
		/// glyphOffsets[g] to glyphOffsets[g + 1]. It stays null when the font has no 'loca' table,
		/// which turns off subsetting of outlines.
		/// </summary>
		private uint[] glyphOffsets;
		private Dictionary<int, short> kerning;
		private string fontName;

		private bool subset = true;
		private bool embedded;
		/// <summary>
		/// Set by BuildFontDictionary from its unicode argument. Only a composite font gets a
		/// CidSetStream.
		/// </summary>
		private bool composite;
		/// <summary>
		/// Only the keys matter. A sorted dictionary is used so the subset and the CID set walk
		/// glyphs in ascending order.
		/// </summary>
		private SortedDictionary<int, bool> usedGlyphs = new SortedDictionary<int, bool>();
		/// <summary>
		/// Keeps the first text recorded for each glyph, in glyph order, which becomes the order of
		/// the bfchar entries.
		/// </summary>
		private SortedDictionary<int, string> glyphText = new SortedDictionary<int, string>();

		#endregion Fields

		#region Properties

		/// <summary>
		/// The table directory, by tag name.
		/// </summary>
		internal Dictionary<string, DirectoryEntry> TableDirectory
		{
			get { return this.tableDirectory; }
		}

		/// <summary>
		/// PostScript name of the font; reads the font first if it has not been read.
		/// </summary>
		internal string PostScriptName
		{
			get
			{
				this.EnsureFontRead();
				return this.fontName;
			}
		}

		/// <summary>
		/// Kerning pairs (left glyph &lt;&lt; 16 | right glyph), or null when the font has none.
		/// </summary>
		internal Dictionary<int, short> KerningPairs
		{
			get { return this.kerning; }
		}

		/// <summary>
		/// Whether only the glyphs in use are embedded.
		/// </summary>
		internal bool IsSubset
		{
			get { return this.subset; }
			set { this.subset = value; }
		}

		/// <summary>
		/// Whether the font program is embedded.
		/// </summary>
		internal bool Embedded
		{
			get { return this.embedded; }
		}

		/// <summary>
		/// The CIDSet of a composite font: one bit for each glyph embedded; null for simple fonts.
		/// </summary>
		internal PdfBlockStream CidSetStream
		{
			get
			{
				if (!this.composite)
				{
					return null;
				}
				// Bits are set most significant first. For example, with NumGlyphs 10 there are
				// (10 + 7) / 8 = 2 bytes, and glyph 9 sets 0x80 >> 1 = 0x40 in bits[1].
				byte[] bits = new byte[(this.maxp.NumGlyphs + 7) / 8];
				foreach (int glyph in this.KeptGlyphs().Keys)
				{
					bits[glyph / 8] |= (byte)(0x80 >> (glyph % 8));
				}
				PdfBlockStream stream = new PdfBlockStream();
				stream.Write(bits, 0, bits.Length);
				stream.Position = 0;
				return stream;
			}
		}

		#endregion Properties

		#region Reading

		/// <summary>
		/// Reads the offset table and the table directory.
		/// </summary>
		protected abstract void ReadTableDirectory();

		/// <summary>
		/// Directory entry of a table, or null when the font has no such table.
		/// </summary>
		protected abstract DirectoryEntry GetTableEntry(string tagName);

		/// <summary>
		/// Reads and parses the font.
		/// </summary>
		internal void EnsureFontRead()
		{
			// A null head means the tables have not been parsed yet. It is checked again after
			// ReadTableDirectory because only a successful ReadTables assigns it.
			if (this.head == null)
			{
				this.ReadTableDirectory();
				if (this.head == null)
				{
					throw new InvalidDataException("The stream does not hold a TrueType or OpenType font.");
				}
			}
		}

		protected uint ReadU32(BinaryReader reader)
		{
			// Reads big-endian. At the end of the stream ReadBytes returns fewer bytes, and the
			// indexing then throws.
			byte[] b = reader.ReadBytes(4);
			return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
		}

		protected ushort ReadU16(BinaryReader reader)
		{
			byte[] b = reader.ReadBytes(2);
			return (ushort)(b[0] << 8 | b[1]);
		}

		/// <summary>
		/// The byte-array readers are big-endian, as sfnt data is, and do no range checks, so an
		/// offset past the table throws IndexOutOfRangeException.
		/// </summary>
		private static int U16(byte[] d, int o)
		{
			return d[o] << 8 | d[o + 1];
		}

		private static short S16(byte[] d, int o)
		{
			return (short)(d[o] << 8 | d[o + 1]);
		}

		private static uint U32(byte[] d, int o)
		{
			return (uint)(d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]);
		}

		/// <summary>
		/// Loads the data of every table in the directory and parses the ones the fonts need.
		/// </summary>
		protected void ReadTables()
		{
			// Every table is loaded, including ones not parsed here, because CreateFontProgram
			// copies TableData from all directory entries when not subsetting.
			foreach (DirectoryEntry entry in this.tableDirectory.Values)
			{
				this.binaryReader.BaseStream.Seek(entry.Offset, SeekOrigin.Begin);
				entry.TableData = this.binaryReader.ReadBytes((int)entry.Length);
			}

			byte[] d = this.TableData("head");
			this.head = new HeadTable();
			// These are the head offsets of unitsPerEm, the four bbox values xMin, yMin, xMax and
			// yMax, macStyle, and indexToLocFormat. 'head', 'hhea', 'maxp' and 'hmtx' are read
			// without null checks, so a font lacking any of them throws here.
			this.head.UnitsPerEm = (ushort)U16(d, 18);
			this.head.Bounds = new double[] { S16(d, 36), S16(d, 38), S16(d, 40), S16(d, 42) };
			this.head.MacStyle = (ushort)U16(d, 44);
			this.head.IndexToLocFormat = S16(d, 50);

			d = this.TableData("hhea");
			this.hhea = new HheaTable();
			this.hhea.Ascender = S16(d, 4);
			this.hhea.Descender = S16(d, 6);
			this.hhea.LineGap = S16(d, 8);
			this.hhea.AdvanceWidthMax = U16(d, 10);
			this.hhea.NumberOfHMetrics = U16(d, 34);

			d = this.TableData("maxp");
			this.maxp = new MaxpTable();
			this.maxp.NumGlyphs = (uint)U16(d, 4);

			d = this.TableData("hmtx");
			this.hmtx = new HmtxTable();
			// Each longHorMetric is 4 bytes, an advance followed by a left side bearing, and only
			// the advances are kept.
			this.hmtx.AdvanceWidth = new ushort[this.hhea.NumberOfHMetrics];
			for (int i = 0; i < this.hhea.NumberOfHMetrics; i++)
			{
				this.hmtx.AdvanceWidth[i] = (ushort)U16(d, i * 4);
			}

			d = this.TableData("OS/2");
			if (d != null)
			{
				this.os2 = new OS2Table();
				this.os2.AvgCharWidth = S16(d, 2);
				this.os2.WeightClass = U16(d, 4);
				this.os2.TypoAscender = S16(d, 68);
				this.os2.TypoDescender = S16(d, 70);
				// xHeight and capHeight exist only from OS/2 version 2 on, so they are read only
				// when the version and the table length allow it.
				if (U16(d, 0) >= 2 && d.Length >= 90)
				{
					this.os2.XHeight = S16(d, 86);
					this.os2.CapHeight = S16(d, 88);
				}
			}

			d = this.TableData("post");
			this.post = new PostTable();
			if (d != null)
			{
				// The italic angle is a 16.16 fixed-point number. For example, bytes FFF4 8000
				// give -12 + 32768 / 65536 = -11.5.
				this.post.ItalicAngle = S16(d, 4) + U16(d, 6) / 65536.0;
				this.post.UnderlinePosition = S16(d, 8);
				this.post.UnderlineThickness = S16(d, 10);
				this.post.IsFixedPitch = U32(d, 12);
			}

			// 'loca' is read after these because it needs maxp.NumGlyphs and
			// head.IndexToLocFormat, both already parsed above.
			this.ReadCmap();
			this.ReadNames();
			this.ReadKerning();

			d = this.TableData("loca");
			if (d != null)
			{
				int count = (int)this.maxp.NumGlyphs + 1;
				this.glyphOffsets = new uint[count];
				for (int i = 0; i < count; i++)
				{
					// Short-format offsets are stored halved. For example, 0x0010 means byte 32,
					// while the long format stores the byte offset itself.
					this.glyphOffsets[i] = this.head.IndexToLocFormat == 0 ? (uint)U16(d, i * 2) * 2 : U32(d, i * 4);
				}
			}
		}

		private byte[] TableData(string tag)
		{
			DirectoryEntry entry = this.GetTableEntry(tag);
			return entry != null ? entry.TableData : null;
		}

		/// <summary>
		/// Keeps the Windows Unicode map (full or BMP), else the Windows symbol map, else the Mac
		/// Roman map.
		/// </summary>
		private void ReadCmap()
		{
			byte[] d = this.TableData("cmap");
			this.cmap = new CmapTable();
			this.cmap.NumTables = (ushort)U16(d, 2);
			this.cmap.EncodingRecords = new EncodingRecord[this.cmap.NumTables];
			for (int i = 0; i < this.cmap.NumTables; i++)
			{
				EncodingRecord record = new EncodingRecord();
				record.PlatformID = (ushort)U16(d, 4 + i * 8);
				record.EncodingID = (ushort)U16(d, 6 + i * 8);
				record.Offset = (int)U32(d, 8 + i * 8);
				record.Format = (ushort)U16(d, record.Offset);
				// Platform 3 encoding 0 counts as Symbol, the other platform 3 encodings and
				// platform 0 count as Unicode, and everything else counts as MacRoman.
				record.Encoding = record.PlatformID == 3 ? (record.EncodingID == 0 ? PdfFontEncoding.Symbol : PdfFontEncoding.Unicode) : (record.PlatformID == 0 ? PdfFontEncoding.Unicode : PdfFontEncoding.MacRoman);
				this.cmap.EncodingRecords[i] = record;
			}
			int[] rank = new int[this.cmap.NumTables];
			int best = -1;
			for (int i = 0; i < this.cmap.NumTables; i++)
			{
				EncodingRecord r = this.cmap.EncodingRecords[i];
				if (r.Format != 0 && r.Format != 4 && r.Format != 6 && r.Format != 12)
				{
					continue;
				}
				// Ranks are 5 for Windows full Unicode, 4 for Windows BMP, 3 for any platform 0, 2
				// for Windows symbol and 1 for Mac Roman. Rank 0 is never chosen, and on a tie the
				// earlier record wins because the comparison is strict. Only formats 0, 4, 6 and
				// 12 are considered.
				rank[i] = r.PlatformID == 3 && r.EncodingID == 10 ? 5 : r.PlatformID == 3 && r.EncodingID == 1 ? 4 : r.PlatformID == 0 ? 3 : r.PlatformID == 3 && r.EncodingID == 0 ? 2 : r.PlatformID == 1 && r.EncodingID == 0 ? 1 : 0;
				if (rank[i] > 0 && (best == -1 || rank[i] > rank[best]))
				{
					best = i;
				}
			}
			if (best == -1)
			{
				throw new InvalidDataException("The font has no usable character map.");
			}
			this.charMap = this.cmap.EncodingRecords[best];
			Dictionary<int, int> map = this.charMap.EncodingMap;
			int o = this.charMap.Offset;
			switch (this.charMap.Format)
			{
				case 0:
					for (int c = 0; c < 256; c++)
					{
						// Format 0 is a 6-byte header followed by 256 one-byte glyph ids.
						map[c] = d[o + 6 + c];
					}
					break;
				case 4:
					// The format 4 arrays follow one another: endCode at o + 14, a 2-byte pad,
					// then startCode, idDelta and idRangeOffset, each segCount entries long. For
					// example, a segment 0x41 to 0x5A with delta -29 and no range offset maps 'A'
					// (65) to (65 - 29) & 0xFFFF = 36.
					int segments = U16(d, o + 6) / 2;
					int ends = o + 14;
					int starts = ends + segments * 2 + 2;
					int deltas = starts + segments * 2;
					int rangeOffsets = deltas + segments * 2;
					for (int s = 0; s < segments; s++)
					{
						int end = U16(d, ends + s * 2);
						int start = U16(d, starts + s * 2);
						int delta = S16(d, deltas + s * 2);
						int rangeOffset = U16(d, rangeOffsets + s * 2);
						for (int c = start; c <= end && c != 0xFFFF; c++)
						{
							int glyph;
							if (rangeOffset == 0)
							{
								glyph = (c + delta) & 0xFFFF;
							}
							else
							{
								// idRangeOffset counts from its own position in the table, so the
								// glyph id lies rangeOffset bytes past that entry, plus two bytes
								// per code after the segment start. An address beyond the table
								// reads as glyph 0.
								int at = rangeOffsets + s * 2 + rangeOffset + (c - start) * 2;
								glyph = at + 1 < d.Length ? U16(d, at) : 0;
								if (glyph != 0)
								{
									glyph = (glyph + delta) & 0xFFFF;
								}
							}
							// Glyph 0 is never stored, so such characters end up as -1 in
							// GetGlyphIndex. A later segment overwrites an earlier mapping of the
							// same code.
							if (glyph != 0)
							{
								map[c] = glyph;
							}
						}
					}
					break;
				case 6:
					int first = U16(d, o + 6);
					int count = U16(d, o + 8);
					for (int c = 0; c < count; c++)
					{
						// Format 6 maps count consecutive codes starting at first to the 16-bit
						// glyph ids that follow.
						map[first + c] = U16(d, o + 10 + c * 2);
					}
					break;
				case 12:
					// Each format 12 group is 12 bytes: start code, end code and start glyph.
					// Codes above 0xFFFF are dropped because lookups take a char. For example, a
					// group 0x41 to 0x43 starting at glyph 10 maps 0x42 to 11.
					uint groups = U32(d, o + 12);
					for (int g = 0; g < groups; g++)
					{
						uint startCode = U32(d, o + 16 + g * 12);
						uint endCode = U32(d, o + 20 + g * 12);
						uint startGlyph = U32(d, o + 24 + g * 12);
						for (uint c = startCode; c <= endCode && c <= 0xFFFF; c++)
						{
							map[(int)c] = (int)(startGlyph + c - startCode);
						}
					}
					break;
			}
		}

		/// <summary>
		/// The PostScript name (name 6), else the full name (name 4) without spaces.
		/// </summary>
		private void ReadNames()
		{
			byte[] d = this.TableData("name");
			string full = null;
			if (d != null)
			{
				int count = U16(d, 2);
				int strings = U16(d, 4);
				// Name records are 12 bytes starting at offset 6, holding platform, encoding,
				// language, name id, length and offset, with string offsets relative to storage.
				// The loop ends as soon as a name 6 is found, and only the first name 4 is kept.
				for (int i = 0; i < count && this.fontName == null; i++)
				{
					int r = 6 + i * 12;
					int platform = U16(d, r);
					int nameId = U16(d, r + 6);
					int length = U16(d, r + 8);
					int offset = strings + U16(d, r + 10);
					if (nameId != 6 && nameId != 4)
					{
						continue;
					}
					string value = null;
					if (platform == 3 || platform == 0)
					{
						value = Encoding.BigEndianUnicode.GetString(d, offset, length);
					}
					else if (platform == 1)
					{
						value = Encoding.ASCII.GetString(d, offset, length);
					}
					if (value != null)
					{
						if (nameId == 6)
						{
							this.fontName = value;
						}
						else if (full == null)
						{
							full = value;
						}
					}
				}
			}
			if (this.fontName == null)
			{
				// Without usable names the placeholder is used. Spaces are then removed, so a full
				// name "Foo Bold" becomes "FooBold".
				this.fontName = full != null ? full : "TrueTypeFont";
			}
			this.fontName = this.fontName.Replace(" ", "");
		}

		/// <summary>
		/// Horizontal pairs of the format 0 subtables of the 'kern' table.
		/// </summary>
		private void ReadKerning()
		{
			byte[] d = this.TableData("kern");
			// A table whose first 16 bits are not zero is skipped, and KerningPairs then stays
			// null.
			if (d == null || U16(d, 0) != 0)
			{
				return;
			}
			this.kerning = new Dictionary<int, short>();
			int tables = U16(d, 2);
			int o = 4;
			for (int t = 0; t < tables && o + 6 <= d.Length; t++)
			{
				int length = U16(d, o + 2);
				int coverage = U16(d, o + 4);
				// A subtable is taken only when coverage bit 0 (horizontal) is set and the high
				// byte, its format, is 0. Other subtables are skipped by their length.
				if ((coverage & 1) == 1 && (coverage >> 8) == 0)
				{
					int pairs = U16(d, o + 6);
					for (int p = 0; p < pairs; p++)
					{
						// Pairs start 14 bytes into the subtable, after its 6-byte header and the
						// 8 bytes of nPairs and search fields. Each pair is 6 bytes: left glyph,
						// right glyph and value. A repeated pair overwrites the earlier one.
						int at = o + 14 + p * 6;
						this.kerning[U16(d, at) << 16 | U16(d, at + 2)] = S16(d, at + 4);
					}
				}
				o += length;
			}
		}

		#endregion Reading

		#region Glyphs and metrics

		private double Scale(double value)
		{
			// Converts font units to PDF text space units. For example, with 2048 units per em an
			// advance of 1229 gives 1229 * 1000 / 2048 = 600.1, which GetGlyphWidth rounds to 600.
			return value * 1000.0 / this.head.UnitsPerEm;
		}

		/// <summary>
		/// Glyph of a character, or -1 when the font has none.
		/// </summary>
		internal int GetGlyphIndex(char c)
		{
			// It needs the font read first, because charMap is set only by ReadCmap.
			int glyph;
			if (this.charMap.EncodingMap.TryGetValue(c, out glyph))
			{
				return glyph;
			}
			// Symbol cmaps usually place their characters at 0xF000 to 0xF0FF, so a miss such as
			// 'A' (0x41) is retried as 0xF041.
			if (this.charMap.Encoding == PdfFontEncoding.Symbol && this.charMap.EncodingMap.TryGetValue(0xF000 + c, out glyph))
			{
				return glyph;
			}
			return -1;
		}

		/// <summary>
		/// Advance width of a glyph in font units.
		/// </summary>
		internal ushort GetAdvanceWidth(int glyph)
		{
			// A missing glyph (-1) is measured as glyph 0. Glyphs past numberOfHMetrics share the
			// last advance, as the hmtx layout requires.
			if (glyph < 0)
			{
				glyph = 0;
			}
			ushort[] widths = this.hmtx.AdvanceWidth;
			return glyph < widths.Length ? widths[glyph] : widths[widths.Length - 1];
		}

		/// <summary>
		/// Advance width of a glyph in 1/1000 em.
		/// </summary>
		internal int GetGlyphWidth(int glyph)
		{
			return (int)Math.Round(this.Scale(this.GetAdvanceWidth(glyph)));
		}

		/// <summary>
		/// Kerning between two glyphs in 1/1000 em.
		/// </summary>
		internal short GetKerning(int left, int right)
		{
			short value;
			// The key is built the same way as in ReadKerning. Negative glyphs, meaning unmapped
			// characters, never kern.
			if (this.kerning != null && left >= 0 && right >= 0 && this.kerning.TryGetValue(left << 16 | right, out value))
			{
				return (short)Math.Round(this.Scale(value));
			}
			return 0;
		}

		/// <summary>
		/// Marks glyphs as used.
		/// </summary>
		internal void ShowContext(int[] glyphIds)
		{
			for (int i = 0; i < glyphIds.Length; i++)
			{
				// -1 marks a character without a glyph and is not kept.
				if (glyphIds[i] >= 0)
				{
					this.usedGlyphs[glyphIds[i]] = true;
				}
			}
		}

		/// <summary>
		/// Records the text of the glyphs in use, for the ToUnicode map.
		/// </summary>
		internal void ShowContext(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				int glyph = this.GetGlyphIndex(text[i]);
				if (glyph >= 0 && !this.glyphText.ContainsKey(glyph))
				{
					this.glyphText[glyph] = text[i].ToString();
				}
			}
		}

		#endregion Glyphs and metrics

		#region Writing

		/// <summary>
		/// Builds the font dictionary: a Type0 font with Identity-H encoding and a CIDFontType2
		/// descendant when unicode is set, else a simple TrueType font in WinAnsiEncoding. An
		/// embedded or unicode font carries this parser, so that the font program and the
		/// ToUnicode map are written when the document is saved.
		/// </summary>
		internal PdfCosDictionary BuildFontDictionary(bool embed, bool unicode)
		{
			this.EnsureFontRead();
			// These flags are read later by CidSetStream, Embedded and the code that writes the
			// font.
			this.composite = unicode;
			this.embedded = embed;
			string baseFont = "/" + this.fontName;
			if (embed && this.subset)
			{
				// The subset tag is six random capital letters and a plus, as in "/QWERTY+Name".
				// Seeding from a new Guid makes separate calls differ.
				Random random = new Random(Guid.NewGuid().GetHashCode());
				StringBuilder tag = new StringBuilder("/");
				for (int i = 0; i < 6; i++)
				{
					tag.Append((char)('A' + random.Next(26)));
				}
				baseFont = tag.ToString() + "+" + this.fontName;
			}

			bool fixedPitch = this.post.IsFixedPitch != 0;
			bool italic = this.post.ItalicAngle != 0 || (this.head.MacStyle & 2) != 0;
			double ascent = this.Scale(this.hhea.Ascender);
			double descent = this.Scale(this.hhea.Descender);
			double capHeight = this.os2 != null && this.os2.CapHeight > 0 ? this.Scale(this.os2.CapHeight) : ascent;
			double xHeight = this.os2 != null && this.os2.XHeight > 0 ? this.Scale(this.os2.XHeight) : 0;
			double weight = this.os2 != null ? this.os2.WeightClass : 400;
			double[] box = this.head.Bounds;

			PdfCosDictionaryContainer descriptor = new PdfCosDictionaryContainer();
			descriptor[PdfNames.Type] = PdfNames.FontDescriptor;
			descriptor[PdfNames.FontName] = new PdfCosName(baseFont);
			// Bit 1 is FixedPitch, 4 is Symbolic for the composite font, 32 is Nonsymbolic for
			// WinAnsi, and 64 is Italic. For example, a fixed-pitch italic simple font gets 1 | 32
			// | 64 = 97.
			descriptor[PdfNames.Flags] = new PdfCosNumber((fixedPitch ? 1 : 0) | (unicode ? 4 : 32) | (italic ? 64 : 0));
			descriptor[PdfNames.FontBBox] = new PdfCosArray(new double[] { Math.Round(this.Scale(box[0])), Math.Round(this.Scale(box[1])), Math.Round(this.Scale(box[2])), Math.Round(this.Scale(box[3])) });
			descriptor[PdfNames.ItalicAngle] = new PdfCosNumber(this.post.ItalicAngle);
			descriptor[PdfNames.Ascent] = new PdfCosNumber(Math.Round(ascent));
			descriptor[PdfNames.Descent] = new PdfCosNumber(Math.Round(descent));
			descriptor[PdfNames.CapHeight] = new PdfCosNumber(Math.Round(capHeight));
			descriptor[PdfNames.XHeight] = new PdfCosNumber(Math.Round(xHeight));
			// StemV is estimated from the weight class. Weight 400 gives 50 + (400 / 65)² = 50 +
			// 37.87, rounded to 88, and weight 700 gives 166.
			descriptor[PdfNames.StemV] = new PdfCosNumber(Math.Round(50 + (weight / 65) * (weight / 65)));
			descriptor[PdfNames.AvgWidth] = new PdfCosNumber(this.os2 != null ? Math.Round(this.Scale(this.os2.AvgCharWidth)) : 0);
			descriptor[PdfNames.MaxWidth] = new PdfCosNumber(Math.Round(this.Scale(this.hhea.AdvanceWidthMax)));

			PdfCosDictionaryContainer font = new PdfCosDictionaryContainer();
			font[PdfNames.Type] = PdfNames.Font;
			font[PdfNames.BaseFont] = new PdfCosName(baseFont);
			if (unicode)
			{
				PdfCosDictionary systemInfo = new PdfCosDictionary();
				systemInfo[PdfNames.Registry] = new PdfCosString("Adobe");
				systemInfo[PdfNames.Ordering] = new PdfCosString("Identity");
				systemInfo[PdfNames.Supplement] = new PdfCosNumber(0);

				PdfCosDictionaryContainer cidFont = new PdfCosDictionaryContainer();
				cidFont[PdfNames.Type] = PdfNames.Font;
				cidFont[PdfNames.Subtype] = PdfNames.CIDFontType2;
				cidFont[PdfNames.BaseFont] = new PdfCosName(baseFont);
				cidFont[PdfNames.CIDSystemInfo] = systemInfo;
				cidFont[PdfNames.FontDescriptor] = descriptor;
				// DW is glyph 0's width, and W starts empty here. CIDToGIDMap Identity makes CIDs
				// equal to glyph ids, so text drawn with Identity-H uses 2-byte glyph ids as
				// codes.
				cidFont[PdfNames.DW] = new PdfCosNumber(this.GetGlyphWidth(0));
				cidFont[PdfNames.W] = new PdfCosArray();
				cidFont[PdfNames.CIDToGIDMap] = PdfNames.Identity;

				font[PdfNames.Subtype] = PdfNames.Type0;
				font[PdfNames.Encoding] = new PdfCosName("/Identity-H");
				font[PdfNames.DescendantFonts] = new PdfCosArray(cidFont);
			}
			else
			{
				// There are 224 widths for codes 32 to 255. Each code is turned into its first
				// character, then into a glyph, and a character the font lacks takes glyph 0's
				// width.
				double[] widths = new double[224];
				for (int code = 32; code < 256; code++)
				{
					char[] chars = PcitureSettings.ReduceAction.GetCharsForCode(code);
					widths[code - 32] = this.GetGlyphWidth(this.GetGlyphIndex(chars[0]));
				}
				font[PdfNames.Subtype] = PdfNames.TrueType;
				font[PdfNames.FirstChar] = new PdfCosNumber(32);
				font[PdfNames.LastChar] = new PdfCosNumber(255);
				font[PdfNames.Widths] = new PdfCosArray(widths);
				font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
				font[PdfNames.FontDescriptor] = descriptor;
			}
			if (embed || unicode)
			{
				font[PdfCustomNames.trueTypeParserName] = new OutlineAttribute(this);
			}
			return font;
		}

		/// <summary>
		/// The glyphs to embed: the ones in use, glyph 0, and the components of composite glyphs.
		/// </summary>
		private SortedDictionary<int, bool> KeptGlyphs()
		{
			// Works on a copy so usedGlyphs is untouched. Glyph 0 is always added because it is
			// the missing-glyph outline.
			SortedDictionary<int, bool> kept = new SortedDictionary<int, bool>(this.usedGlyphs);
			kept[0] = true;
			byte[] glyf = this.TableData("glyf");
			if (glyf == null || this.glyphOffsets == null)
			{
				return kept;
			}
			Stack<int> pending = new Stack<int>(kept.Keys);
			while (pending.Count > 0)
			{
				int glyph = pending.Pop();
				// Ids at or beyond NumGlyphs have no 'loca' range and are ignored.
				if (glyph >= this.maxp.NumGlyphs)
				{
					continue;
				}
				int o = (int)this.glyphOffsets[glyph];
				// An empty outline, or a non-negative numberOfContours, marks a simple glyph with
				// no components.
				if (this.glyphOffsets[glyph + 1] == this.glyphOffsets[glyph] || S16(glyf, o) >= 0)
				{
					continue;
				}
				// Component records start after the 10-byte glyph header of numberOfContours and
				// the bounding box.
				o += 10;
				int flags;
				do
				{
					flags = U16(glyf, o);
					int component = U16(glyf, o + 2);
					if (!kept.ContainsKey(component))
					{
						kept[component] = true;
						// New components are pushed so nested composites are followed too.
						// Components already kept are not pushed again, which also stops loops.
						pending.Push(component);
					}
					// Each record holds flags and a glyph index (4 bytes), then arguments of 4
					// bytes when bit 0x01 is set and 2 otherwise. A scale follows: 2 bytes for
					// 0x08, 4 for 0x40 and 8 for 0x80. For example, flags 0x0021 take 8 bytes, and
					// 0x20 means another record follows.
					o += 4 + ((flags & 1) != 0 ? 4 : 2);
					o += (flags & 8) != 0 ? 2 : (flags & 0x40) != 0 ? 4 : (flags & 0x80) != 0 ? 8 : 0;
				}
				while ((flags & 0x20) != 0);
			}
			return kept;
		}

		/// <summary>
		/// The font program to embed. A subset keeps the tables a PDF font needs, with the outlines
		/// of unused glyphs left empty, so glyph numbers stay the same.
		/// </summary>
		internal PdfBlockStream CreateFontProgram()
		{
			// Ordinal sorting writes the directory in ascending byte order of tags, so uppercase
			// tags such as "OS/2" come before "cmap".
			SortedDictionary<string, byte[]> tables = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
			string[] needed = new string[] { "cmap", "cvt ", "fpgm", "glyf", "head", "hhea", "hmtx", "loca", "maxp", "name", "OS/2", "post", "prep" };
			foreach (DirectoryEntry entry in this.tableDirectory.Values)
			{
				if (!this.subset || Array.IndexOf(needed, entry.TagName) >= 0)
				{
					// The tables are cloned because 'head' is edited below and TableData must stay
					// as parsed.
					tables[entry.TagName] = (byte[])entry.TableData.Clone();
				}
			}
			if (this.subset && tables.ContainsKey("glyf") && this.glyphOffsets != null)
			{
				byte[] glyf = tables["glyf"];
				SortedDictionary<int, bool> kept = this.KeptGlyphs();
				MemoryStream newGlyf = new MemoryStream();
				int count = (int)this.maxp.NumGlyphs;
				byte[] loca = new byte[(count + 1) * 4];
				// A dropped glyph gets a zero-length range (loca[g] == loca[g + 1]), so ids keep
				// their numbers. For example, if glyph 0 is 26 bytes, padding makes loca[1] = 28,
				// and a dropped glyph 1 also gives loca[2] = 28.
				for (int glyph = 0; glyph <= count; glyph++)
				{
					PutU32(loca, glyph * 4, (uint)newGlyf.Length);
					if (glyph < count && kept.ContainsKey(glyph))
					{
						int start = (int)this.glyphOffsets[glyph];
						int length = (int)(this.glyphOffsets[glyph + 1] - this.glyphOffsets[glyph]);
						newGlyf.Write(glyf, start, length);
						while (newGlyf.Length % 4 != 0)
						{
							newGlyf.WriteByte(0);
						}
					}
				}
				tables["glyf"] = newGlyf.ToArray();
				tables["loca"] = loca;
				// The new 'loca' always uses 32-bit offsets, so indexToLocFormat in head is set to
				// 1.
				tables["head"][50] = 0;
				tables["head"][51] = 1;
			}
			// checkSumAdjustment must be zero while the checksums are computed. Its final value is
			// written below.
			tables["head"][8] = tables["head"][9] = tables["head"][10] = tables["head"][11] = 0;

			int numTables = tables.Count;
			// entrySelector is floor(log2(numTables)). For example, 11 tables give entrySelector
			// 3, searchRange 8 * 16 = 128 and rangeShift 176 - 128 = 48.
			int entrySelector = 0;
			while ((2 << entrySelector) <= numTables)
			{
				entrySelector++;
			}
			int searchRange = (1 << entrySelector) * 16;
			byte[] header = new byte[12 + numTables * 16];
			PutU32(header, 0, 0x00010000);
			PutU16(header, 4, numTables);
			PutU16(header, 6, searchRange);
			PutU16(header, 8, entrySelector);
			PutU16(header, 10, numTables * 16 - searchRange);
			uint offset = (uint)header.Length;
			int index = 0;
			uint total = 0;
			foreach (KeyValuePair<string, byte[]> table in tables)
			{
				int r = 12 + index * 16;
				for (int i = 0; i < 4; i++)
				{
					header[r + i] = (byte)table.Key[i];
				}
				uint sum = CheckSum(table.Value);
				PutU32(header, r + 4, sum);
				PutU32(header, r + 8, offset);
				PutU32(header, r + 12, (uint)table.Value.Length);
				total += sum;
				// Offsets advance by the length rounded up to 4 bytes, matching the padding
				// written below.
				offset += (uint)((table.Value.Length + 3) & ~3);
				index++;
			}
			// The file checksum is the sum of all table checksums plus the directory's. head's
			// adjustment makes the whole file sum to 0xB1B0AFBA, with uint wraparound.
			total += CheckSum(header);
			PutU32(tables["head"], 8, 0xB1B0AFBA - total);

			PdfBlockStream stream = new PdfBlockStream();
			stream.Write(header, 0, header.Length);
			foreach (byte[] data in tables.Values)
			{
				stream.Write(data, 0, data.Length);
				for (int i = data.Length; i % 4 != 0; i++)
				{
					stream.WriteByte(0);
				}
			}
			stream.Position = 0;
			return stream;
		}

		private static uint CheckSum(byte[] data)
		{
			// Sums the data as big-endian 32-bit words with wraparound, padding a short last word
			// with zeros. For example, bytes 00 00 00 01 02 sum to 1 + 0x02000000.
			uint sum = 0;
			for (int i = 0; i < data.Length; i += 4)
			{
				uint value = 0;
				for (int j = 0; j < 4; j++)
				{
					value = value << 8 | (i + j < data.Length ? data[i + j] : (byte)0);
				}
				sum += value;
			}
			return sum;
		}

		private static void PutU16(byte[] d, int o, int value)
		{
			d[o] = (byte)(value >> 8);
			d[o + 1] = (byte)value;
		}

		private static void PutU32(byte[] d, int o, uint value)
		{
			d[o] = (byte)(value >> 24);
			d[o + 1] = (byte)(value >> 16);
			d[o + 2] = (byte)(value >> 8);
			d[o + 3] = (byte)value;
		}

		/// <summary>
		/// The ToUnicode CMap of the glyphs whose text was recorded.
		/// </summary>
		internal PdfCosStream CreateToUnicodeStream()
		{
			StringBuilder cmap = new StringBuilder();
			cmap.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
			cmap.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
			cmap.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
			// The two-byte codespace matches the Identity-H glyph ids used as codes in the
			// composite font.
			cmap.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
			List<KeyValuePair<int, string>> entries = new List<KeyValuePair<int, string>>(this.glyphText);
			// bfchar blocks are limited to 100 entries, so 250 entries are written as blocks of
			// 100, 100 and 50. Each entry maps a glyph id to its UTF-16 text in hex, such as
			// <0024> <0041>.
			for (int start = 0; start < entries.Count; start += 100)
			{
				int count = Math.Min(100, entries.Count - start);
				cmap.AppendFormat(CultureInfo.InvariantCulture, "{0} beginbfchar\n", count);
				for (int i = start; i < start + count; i++)
				{
					cmap.AppendFormat(CultureInfo.InvariantCulture, "<{0:X4}> <", entries[i].Key);
					foreach (char c in entries[i].Value)
					{
						cmap.AppendFormat(CultureInfo.InvariantCulture, "{0:X4}", (int)c);
					}
					cmap.Append(">\n");
				}
				cmap.Append("endbfchar\n");
			}
			cmap.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");
			// ASCII is enough because the CMap text holds only fixed keywords and hex digits.
			byte[] data = Encoding.ASCII.GetBytes(cmap.ToString());
			PdfCosStream stream = new PdfCosStream();
			stream.InternalStream = new PdfBlockStream();
			stream.InternalStream.Write(data, 0, data.Length);
			return stream;
		}

		#endregion Writing

		#region System fonts

		/// <summary>
		/// Opens an installed font file whose name matches the font name (spaces, a leading slash
		/// and a subset tag ignored), or returns null when none is found.
		/// </summary>
		internal static Stream OpenSystemFont(string name, int index)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			// The slash and any subset tag are removed, spaces are dropped, commas become hyphens
			// and letters are lowercased. For example, "/ABCDEF+My Font,Bold" becomes
			// "myfont-bold".
			name = name.TrimStart('/');
			int plus = name.IndexOf('+');
			if (plus >= 0)
			{
				name = name.Substring(plus + 1);
			}
			name = name.Replace(" ", "").Replace(",", "-").ToLowerInvariant();
			// Folders are searched in this order, and the first file that matches wins. An empty
			// or missing folder is skipped below.
			string[] folders = new string[]
			{
				Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
				"/usr/share/fonts",
				"/usr/local/share/fonts",
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
				"/Library/Fonts",
				"/System/Library/Fonts"
			};
			foreach (string folder in folders)
			{
				if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				{
					continue;
				}
				foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories))
				{
					string extension = Path.GetExtension(file).ToLowerInvariant();
					// File names are compared without their extension, with spaces removed and in
					// lowercase. The caller owns the returned FileStream.
					if ((extension == ".ttf" || extension == ".otf" || extension == ".ttc") && Path.GetFileNameWithoutExtension(file).Replace(" ", "").ToLowerInvariant() == name)
					{
						return new FileStream(file, FileMode.Open, FileAccess.Read);
					}
				}
			}
			return null;
		}

		#endregion System fonts
	}
}
