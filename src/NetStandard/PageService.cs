/*
 * Provides the base for parsers of length-prefixed boxes. The constructor reads the 8-byte header
 * at a given position and records the box's start, content start and end; each subclass
 * constructor then parses the content through the shared EmulatorContext. SolutionHelper maps
 * four-byte box codes to the names that TestAddin returns. LineSite parses a table whose columns
 * each carry their own bit depth and signedness.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
	internal abstract class PageService : object
	{
		/// <summary>
		/// This field is shared by all subclasses, and each subclass's static constructor
		/// overwrites it. It therefore holds the code from the constructor that ran most recently,
		/// and the parameterless TestAddin reports that code's name.
		/// </summary>
		internal static int variableCollection;
		internal int rootHandler;
		internal int previousOutput;
		internal int versionLength;
		internal int pathPosition;
		internal EmulatorContext windowID;
		protected PageService(EmulatorContext context, int startPosition)
		{
			byte[] currentCancel = new byte[8 + 8];
			windowID = context;
			versionLength = startPosition;
			windowID.RemoveIcon(versionLength);
			windowID.ListPartition(currentCancel, 0, 8);
			// For a box starting at 100 whose first header field gives 20, content starts at 108
			// and previousOutput, the end, is 120. A header length of 1 throws.
			pathPosition = startPosition + 8;
			rootHandler = ResourceLoader.AttachActivity(currentCancel, 0);
			previousOutput = startPosition + rootHandler;
			if (rootHandler == 1) throw new Exception();
		}
		internal static readonly string previousFilter = Environment.NewLine;
		internal static string TestAddin(int Index) { return PageService.SolutionHelper.FreeReference(Index); }
		internal virtual string TestAddin() { return PageService.SolutionHelper.FreeReference(variableCollection); }
		protected internal class SolutionHelper : System.Collections.Generic.Dictionary<object, object>
		{
			private static readonly System.Collections.Generic.Dictionary<object, object> currentCancel;
			static SolutionHelper()
			{
				SolutionHelper.currentCancel = new System.Collections.Generic.Dictionary<object, object>();
				BatchBuildTextFile(0x62706363, "BitsPerComponentBox");
				BatchBuildTextFile(0x72657363, "CaptureResolutionBox");
				BatchBuildTextFile(0x63646566, "ChannelDefinitionBox");
				BatchBuildTextFile(0x636F6C72, "ColourSpecificationBox");
				BatchBuildTextFile(0x636D6170, "ComponentMappingBox");
				BatchBuildTextFile(0x6A703263, "ContiguousCodestreamBox");
				BatchBuildTextFile(0x72657364, "DefaultDisplayResolutionBox");
				BatchBuildTextFile(0x66747970, "FileTypeBox");
				BatchBuildTextFile(0x69686472, "ImageHeaderBox");
				BatchBuildTextFile(0x6A703269, "IntellectualPropertyBox");
				BatchBuildTextFile(0x6A703268, "Jp2HeaderBox");
				BatchBuildTextFile(0x6A502020, "Jp2SignatureBox");
				BatchBuildTextFile(0x70636C72, "PaletteBox");
				BatchBuildTextFile(0x72657320, "ResolutionBox");
				BatchBuildTextFile(0x75726C20, "UrlBox");
				BatchBuildTextFile(0x75756964, "UuidBox");
				BatchBuildTextFile(0x75696E66, "UuidInfoBox");
				BatchBuildTextFile(0x756C7374, "UuidListBox");
				BatchBuildTextFile(0x786D6C20, "XmlBox");
			}
			/// <summary>
			/// An unregistered code makes the dictionary indexer throw KeyNotFoundException.
			/// </summary>
			internal static string FreeReference(int index) { return (System.String)PageService.SolutionHelper.currentCancel[index]; }
			private static void BatchBuildTextFile(int index, string value) { PageService.SolutionHelper.currentCancel[index] = value; }
		}
	}

	internal sealed class LineSite : PageService
	{
		private short[] captionInstance;
		private int[][] parentName;
		private int childOutput;
		private int activeUserData;
		static LineSite()
		{
			PageService.variableCollection = 0x70636C72;
		}
		internal LineSite(EmulatorContext context, int offset) : base(context, offset) { AttachMenu(); }
		internal int BatchBuildDialog { get { return childOutput; } private set { childOutput = value; } }
		internal int OrderImage { get { return activeUserData; } private set { activeUserData = value; } }
		internal void AttachMenu()
		{
			byte[] currentCancel = new byte[4];
			windowID.RemoveIcon(pathPosition);
			// The entry count comes from bytes 0–1 and the column count from byte 2, followed by
			// one descriptor byte per column.
			windowID.ListPartition(currentCancel, 0, 2 + 1);
			BatchBuildDialog = ResourceLoader.OpenBuilder(currentCancel, 0) & 0xffff;
			OrderImage = currentCancel[2] & 0xffff;
			captionInstance = new short[OrderImage];
			currentCancel = new byte[OrderImage];
			windowID.ListPartition(currentCancel, 0, OrderImage);
			for (int i = 0; i < OrderImage; i++) { captionInstance[i] = (short)((currentCancel[i]) & 0x0FFF); }
			parentName = new int[BatchBuildDialog][];
			currentCancel = new byte[2];
			for (int i = 0; i < BatchBuildDialog; i++)
			{
				parentName[i] = new int[OrderImage];
				for (int j = 0; j < OrderImage; j++)
				{
					int bitDepth = ExitAspect(j);
					bool isSigned = ViewBuilder(j);
					// Each value takes ceil(depth/8) bytes, and only 1 or 2 are accepted: depth 12
					// reads 2 bytes, while depth 17 throws.
					int byteCount = SplitWindow(j);
					int pixelValue;
					switch (byteCount)
					{
						case 1: windowID.ListPartition(currentCancel, 0, 1);
							pixelValue = currentCancel[0]; break;
						case 2: windowID.ListPartition(currentCancel, 0, 2);
							pixelValue = ResourceLoader.OpenBuilder(currentCancel, 0); break;
						default: throw new Exception();
					}
					int mask;
					// For example, a signed depth of 5 with value 0x1A has bit 4 set, so it is
					// ORed with -1<<5 and becomes -6.
					if (isSigned)
					{
						if (((pixelValue & (1 << (bitDepth - 1)))) == 0) // sign bit clear: keep the value bits
						{
							mask = ((1 << (bitDepth)) - 1);
							parentName[i][j] = (mask & pixelValue);
						}
						else // sign bit set: extend the sign
						{
							mask = (((-1) << (bitDepth)));
							parentName[i][j] = (mask | pixelValue);
						}
					}
					else
					{
						mask = ((1 << (bitDepth)) - 1);
						parentName[i][j] = (mask & pixelValue);
					}
				}
			}
		}
		/// <summary>
		/// Bit 7 of the descriptor marks a signed column, and the low seven bits plus one give the
		/// depth, so 0x87 is signed with depth 8.
		/// </summary>
		internal bool ViewBuilder(int id) { return (captionInstance[id] & 0x80) != 0; }
		internal bool ListPartition(int index) { return !ViewBuilder(index); }
		internal short ExitAspect(int currentCancel) { return (Int16)(((captionInstance[currentCancel]) & ((1 << 7) - 1)) + 1); }
		internal int RebuildIcon(int l8BitIndex, int l16BitIndex)
		{
			// A row outside the table, or a column at or past the row's length, falls back to row
			// 0.
			if (l16BitIndex < 0 || l16BitIndex >= parentName.Length || parentName[l16BitIndex] == null || l8BitIndex >= (parentName[l16BitIndex]).Length) { l16BitIndex = 0; }
			return parentName[l16BitIndex][l8BitIndex];
		}
		private int SplitWindow(int index)
		{
			int bitDepth = ExitAspect(index);
			return bitDepth / 8 + (bitDepth % 8 != 0 ? 1 : 0);
		}
	}
}
