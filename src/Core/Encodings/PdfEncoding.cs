/*
 * Base type for maps between byte codes and Unicode. Its virtual members return neutral results
 * (no-op, -1, null, 0 or true), and subclasses override the ones they support. The CreateEncoding
 * factories choose or build a subclass from one of three inputs: a stream holding a name line and
 * four-byte code records, an encoding name, or a COS object. That object is either such a name or
 * a dictionary whose BaseEncoding picks the start and whose Differences array then overlays codes
 * through Assign.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System.IO;

namespace Mivoza.Pdf.Core.Encodings
{
	public class PdfEncoding
	{
		#region Fields

		private string _encodingName;

		#endregion Fields

		#region Constructors and Destructors

		public PdfEncoding()
		{
		}

		#endregion Constructors and Destructors

		#region Methods

		/// <summary>
		/// Reads a header up to the first newline byte (10) or the end of the stream, with at most
		/// 32 bytes allowed before InvalidDataException. Only the header bytes except the last are
		/// decoded, so for "Std\r" just "Std" is passed. Each following four-byte record holds two
		/// big-endian values: 00 41 00 61 maps code 65 to 'a'. Reading stops at the first read that
		/// returns fewer than four bytes.
		/// </summary>
		public static PdfEncoding CreateEncoding(Stream stream)
		{
			NetworkSet encoding = new NetworkSet();
			byte[] data = new byte[32];
			int index = 0;
			int readByte;
			for (readByte = stream.ReadByte(); readByte != 10 && readByte != -1; readByte = stream.ReadByte())
			{
				if (index >= data.Length)
				{
					throw new InvalidDataException();
				}
				data[index++] = (byte)readByte;
			}
			encoding.EncodingName = PcitureSettings.ReduceAction.DecodeBytes(data, 0, index > 0 ? index - 1 : 0);
			int charCode = 0;
			int uniValue = 0;
			while (stream.Read(data, 0, 4) == 4)
			{
				charCode = data[0] * 256 + data[1];
				uniValue = data[2] * 256 + data[3];
				encoding.Assign(charCode, ((char)uniValue).ToString());
			}
			return encoding;
		}

		/// <summary>
		/// Names are matched with their leading slash. Any unlisted name, null included, falls back
		/// to a new PcitureSettings.
		/// </summary>
		internal static PdfEncoding CreateEncoding(string encodingName)
		{
			PdfEncoding result = new PcitureSettings();
			switch (encodingName)
			{
				case "/MacRomanEncoding":
					result = new XmlFileContext();
					break;
				case "/Identity-H":
				case "/UniJIS-UCS2-H":
				case "/UniJIS-UTF16-H":
				case "/UniKS-UCS2-H":
				case "/UniKS-UTF16-H":
				case "/UniCNS-UCS2-H":
				case "/UniCNS-UTF16-H":
				case "/UniGB-UCS2-H":
				case "/UniGB-UTF16-H":
					result = new ToolbarList();
					break;
			}
			return result;
		}

		/// <summary>
		/// Anything that is neither a name nor a dictionary gives the PcitureSettings default.
		/// </summary>
		internal static PdfEncoding CreateEncoding(PdfCosObject cosEncoding)
		{
			PdfEncoding result = new PcitureSettings();
			PdfCosName pdfCosName = cosEncoding as PdfCosName;
			if (pdfCosName != null)
			{
				result = CreateEncoding(pdfCosName.Value);
			}
			else
			{
				PdfCosDictionary pdfCosDictionary = cosEncoding as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					pdfCosName = (pdfCosDictionary[PdfNames.BaseEncoding] as PdfCosName);
					if (pdfCosName != null)
					{
						result = CreateEncoding(pdfCosName.Value);
					}
					PdfCosArray pdfCosArray = pdfCosDictionary[PdfNames.Differences] as PdfCosArray;
					if (pdfCosArray != null)
					{
						int encodingOffset = 0;
						for (int i = 0; i < pdfCosArray.Length; i++)
						{
							PdfCosNumber pdfCosNumber = pdfCosArray[i] as PdfCosNumber;
							if (pdfCosNumber != null)
							{
								// A number sets the code of the first name after it; later names take the following codes.
								encodingOffset = (int)pdfCosNumber.Value;
							}
							PdfCosName pdfCosName2 = pdfCosArray[i] as PdfCosName;
							// A name that is only the slash is skipped and does not advance the
							// code.
							if (pdfCosName2 != null && pdfCosName2.Value.Length > 1)
							{
								// The result is cast to char, so a name the glyph list cannot
								// resolve assigns '\0'. When the base is ToolbarList, whose
								// inherited Assign does nothing, these differences have no effect.
								char c = (char)PdfAdobeGlyphList.LookupGlyphCode(pdfCosName2.Value.Substring(1));
								result.Assign(encodingOffset++, c.ToString());
							}
						}
					}
				}
			}
			return result;
		}

		internal virtual void Assign(int charCode, string unicodeValue)
		{
		}

		internal virtual int GetCharCode(char c)
		{
			return -1;
		}

		internal virtual char[] GetCharsForCode(int index)
		{
			return null;
		}

		internal virtual byte[] EncodeText(string text)
		{
			return null;
		}

		internal virtual int EncodeText(string text, byte[] dataOut)
		{
			return 0;
		}

		internal string DecodeBytes(byte[] data)
		{
			if (data == null)
			{
				return null;
			}
			return DecodeBytes(data, 0, data.Length);
		}

		internal virtual string DecodeBytes(byte[] data, int dataIndex, int length)
		{
			return null;
		}

		internal virtual bool ContainsAllChars(string text)
		{
			return true;
		}

		/// <summary>
		/// Returns true at the first character for which a fresh PcitureSettings gives -1. Null or
		/// empty text returns false.
		/// </summary>
		internal static bool IsAnyMissingChars(string text)
		{
			if (text == null)
			{
				return false;
			}
			PcitureSettings encoding = new PcitureSettings();
			for (int i = 0; i < text.Length; i++)
			{
				if (encoding.GetCharCode(text[i]) == -1)
				{
					return true;
				}
			}
			return false;
		}

		#endregion Methods

		#region Properties

		internal string EncodingName
		{
			get
			{
				return _encodingName;
			}
			set
			{
				_encodingName = value;
			}
		}

		#endregion Properties
	}
}
