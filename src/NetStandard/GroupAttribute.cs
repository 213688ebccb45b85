/*
 * Builds a ControlProvider of Afm-named font metrics from a binary stream. BatchBuildStream reads
 * a fixed header from the stream's current position. It then uses offsets stored in that header to
 * seek to an extended-metrics block, a zero-terminated name and a table of 16-bit character
 * widths, and copies selected values into the result. The stored URL is used only when the name
 * read is empty.
 */
using System;
using System.IO;


namespace Mivoza.Pdf.NetStandard
{
	internal class GroupAttribute
	{
		protected string currentUrl;

		internal GroupAttribute(string currentUrl)
		{
			this.currentUrl = currentUrl;
		}

		internal ControlProvider BatchBuildStream(Stream stream)
		{
			BitmapManager reader = new BitmapManager(stream);
			ProjectInfo header = ReadHeader(reader);
			VectorLayout extMetrics = ReadExtendedMetrics(reader, (long)header.generatorCount);
			string fullname = ReadFontName(reader, (long)header.nameToken);

			int startIndex;
			int endIndex;

			// With an empty name, the text between the last backslash and the last dot of
			// currentUrl is used; for example fonts\serif.fnt gives serif, and a path with neither
			// character is used whole.
			if (fullname == "")
			{
				startIndex = this.currentUrl.LastIndexOf("\\");
				startIndex = startIndex == -1 ? 0 : startIndex + 1;

				endIndex = this.currentUrl.LastIndexOf(".");
				endIndex = endIndex == -1 ? this.currentUrl.Length : endIndex;

				fullname = this.currentUrl.Substring(startIndex, endIndex - startIndex);
			}

			int[] widths = ReadCharWidths(reader, (long)header.optionsCache, header.optionsHandle, header.syncObjectCount);

			// Fixed pitch holds when the low bit of previousValues is set or firstSession equals
			// nextGenerator. The same test picks a bbox left edge of -20 or -100, and the other
			// edges add fixed margins to the descender, nextGenerator and ascender. Italic angle
			// is firstTimer in tenths, so -120 gives -12.
			ControlProvider fontMetrics = new ControlProvider
			{
				AfmFontName = fullname,
				AfmIsFixedPitch = (header.previousValues & 0x1) == 1 || header.firstSession == header.nextGenerator,
				AfmAscender = header.reasonCollection,
				AfmCapHeight = extMetrics.addressPosition,
				AfmDescender = extMetrics.lastCaption,
				AfmFontBBox = new double[] { 
					((header.previousValues & 0x1) == 1 || header.firstSession == header.nextGenerator) ? -20 : -100,
					-(extMetrics.lastCaption + 5),
                    header.nextGenerator + 10,
                    header.reasonCollection + 5 
				},
				AfmItalicAngle = extMetrics.firstTimer / 10.0f,
				AfmStdVW = 80,
				AfmXHeight = extMetrics.windowDisposed,
				AfmFirstChar = header.optionsHandle,
				AfmLastChar = header.syncObjectCount
			};

			double spaceWidth = 0;
			// Copies widths by character code; the space width is taken only when code 32 lies
			// between the first and last codes, otherwise it stays 0.
			for (int i = header.optionsHandle; i <= header.syncObjectCount; i++)
			{
				fontMetrics.AfmCharWidths[i] = widths[i - header.optionsHandle];
				if (i == 32)
				{
					spaceWidth = widths[i - header.optionsHandle];
				}
			}

			fontMetrics.AfmSpaceWidth = spaceWidth;

			return fontMetrics;
		}

		/// <summary>
		/// Fields are read in strict stream order and each read advances the stream, so every
		/// field, used or not, must stay to keep later ones aligned. No seek happens first.
		/// </summary>
		private ProjectInfo ReadHeader(DatabaseAttribute reader)
		{
			return new ProjectInfo
			{
				currentUrl = reader.ReadUInt16(),
				dataMap = reader.ReadUInt32(),
				addressPosition = reader.ReadByteArray(60),
				windowDisposed = reader.ReadUInt16(),
				namesInstance = reader.ReadUInt16(),
				lastCaption = reader.ReadUInt16(),
				firstTimer = reader.ReadUInt16(),
				reasonCollection = reader.ReadUInt16(),
				currentColor = reader.ReadUInt16(),
				previousMessage = reader.ReadUInt16(),
				optionsList = (byte)reader.ReadNextByte(),
				pathID = (byte)reader.ReadNextByte(),
				syncObjectID = (byte)reader.ReadNextByte(),
				nextUserData = reader.ReadUInt16(),
				addressToken = (byte)reader.ReadNextByte(),
				timer = reader.ReadUInt16(),
				currentAddress = reader.ReadUInt16(),
				previousValues = (byte)reader.ReadNextByte(),
				firstSession = reader.ReadUInt16(),
				nextGenerator = reader.ReadUInt16(),
				optionsHandle = (byte)reader.ReadNextByte(),
				syncObjectCount = (byte)reader.ReadNextByte(),
				dataSet = (byte)reader.ReadNextByte(),
				rootGenerator = (byte)reader.ReadNextByte(),
				rootWindow = reader.ReadUInt16(),
				userDataCollection = reader.ReadUInt32(),
				versionInitialized = reader.ReadUInt32(),
				filterEnabled = reader.ReadUInt32(),
				versionLength = reader.ReadUInt32(),
				cancelCollection = reader.ReadUInt16(),
				generatorCount = reader.ReadUInt32(),
				optionsCache = reader.ReadUInt32(),
				rootUserData = reader.ReadUInt32(),
				currentFilter = reader.ReadUInt32(),
				manager = reader.ReadUInt32(),
				nameToken = reader.ReadUInt32()
			};
		}

		private VectorLayout ReadExtendedMetrics(DatabaseAttribute reader, long offset)
		{
			reader.SourceStream.Seek(offset, SeekOrigin.Begin);
			return new VectorLayout
			{
				currentUrl = reader.ReadUInt16(),
				dataMap = reader.ReadByteArray(12),
				addressPosition = reader.ReadUInt16(),
				windowDisposed = reader.ReadUInt16(),
				namesInstance = reader.ReadUInt16(),
				lastCaption = reader.ReadUInt16(),
				firstTimer = reader.ReadInt16(),
				reasonCollection = reader.ReadInt16(),
				currentColor = reader.ReadInt16(),
				previousMessage = reader.ReadInt16(),
				optionsList = reader.ReadInt16(),
				pathID = reader.ReadInt16(),
				syncObjectID = reader.ReadInt16()
			};
		}

		private string ReadFontName(DatabaseAttribute reader, long offset)
		{
			reader.SourceStream.Seek(offset, SeekOrigin.Begin);
			byte[] buffer = reader.ReadByteArray(256);
			int length = 0;
			// Stops at the first zero byte; with none, all 256 bytes form the name.
			for (; length < 256; length++)
			{
				if (buffer[length] == (byte)'\0')
					break;
			}

			return PcitureSettings.ReduceAction.DecodeBytes(buffer, 0, length);
		}

		private int[] ReadCharWidths(DatabaseAttribute reader, long offset, byte firstChar, byte lastChar)
		{
			// Holds one entry per code from first to last inclusive, each read as an unsigned
			// 16-bit value; first 32 and last 255 give 224 widths.
			int[] numbers = new int[lastChar - firstChar + 1];
			reader.SourceStream.Seek(offset, SeekOrigin.Begin);
			for (int i = 0; i < numbers.Length; i++)
			{
				numbers[i] = reader.ReadUInt16();
			}

			return numbers;
		}
	}
}
