/*
 * Base class for readers of box-structured data. Each subclass constructor passes a
 * TreeNodeFactory and a box offset to this base. The base reads an 8-byte header and records where
 * the box's content starts and ends. The subclass then reads its own fields from that content
 * range. MethodConverter maps 32-bit box type codes to display names, and the static timer field
 * holds the type code that a subclass sets in its static constructor.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard {
	internal abstract class AssemblyInvoker {
		/// <summary>
		/// This is one static field shared by every subclass. Each subclass static constructor
		/// overwrites it with its own type code, and the instance DisableQueue reads it.
		/// </summary>
		internal static int timer;
		internal static readonly string addressToken = Environment.NewLine;

		internal int currentAddress;
		internal int previousValues;
		internal int firstSession;
		internal int nextGenerator;
		internal TreeNodeFactory optionsHandle;

		/// <summary>
		/// Sets nextGenerator to the content start (offset + 8) and previousValues to the box end
		/// (offset plus the value read from header byte 0 onward). For example, offset 100 with a
		/// header value of 24 gives content from 108 to 124. A header value of 1 throws.
		/// </summary>
		protected AssemblyInvoker(TreeNodeFactory stream, int offset) {
			byte[] header = new byte[16];
			optionsHandle = stream;
			firstSession = offset;
			optionsHandle.BuildProject(firstSession);
			optionsHandle.BuildAssistant(header, 0, 8);
			nextGenerator = offset + 8;
			currentAddress = ComponentSettings.ResolveToolbar(header, 0);
			previousValues = offset + currentAddress;

			if (currentAddress == 1) {
				throw new Exception();
			}
		}

		/// <summary>
		/// An unregistered type code makes the dictionary indexer throw KeyNotFoundException.
		/// </summary>
		internal static string DisableQueue(int boxType) {
			return MethodConverter.BatchBuildStream(boxType);
		}

		internal virtual string DisableQueue() {
			return MethodConverter.BatchBuildStream(timer);
		}

		protected internal class MethodConverter : Dictionary<object, object> {
			/// <summary>
			/// Keys are boxed ints, so a lookup with an int type code matches by value. A code
			/// registered twice keeps the later name.
			/// </summary>
			private static readonly Dictionary<object, object> boxNames;

			static MethodConverter() {
				boxNames = new Dictionary<object, object>();
				Register(0x62706363, "BitsPerComponentBox");
				Register(0x72657363, "CaptureResolutionBox");
				Register(0x63646566, "ChannelDefinitionBox");
				Register(0x636f6c72, "ColourSpecificationBox");
				Register(0x636D6170, "ComponentMappingBox");
				Register(0x6A703263, "ContiguousCodestreamBox");
				Register(0x72657364, "DefaultDisplayResolutionBox");
				Register(0x66747970, "FileTypeBox");
				Register(0x69686472, "ImageHeaderBox");
				Register(0x6A703269, "IntellectualPropertyBox");
				Register(0x6A703268, "Jp2HeaderBox");
				Register(0x6A502020, "Jp2SignatureBox");
				Register(0x70636c72, "PaletteBox");
				Register(0x72657320, "ResolutionBox");
				Register(0x75726C20, "UrlBox");
				Register(0x75756964, "UuidBox");
				Register(0x75696E66, "UuidInfoBox");
				Register(0x756C7374, "UuidListBox");
				Register(0x786D6C20, "XmlBox");
			}

			internal static string BatchBuildStream(int boxType) {
				return (string)boxNames[boxType];
			}

			private static void Register(int boxType, string name) {
				boxNames[boxType] = name;
			}
		}
	}
}
