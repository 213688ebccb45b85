/*
 * Reads a box's content as a run of 4-byte records, kept as raw byte arrays. Accessors return a
 * value decoded from the start of a record, or its byte 2 or byte 3.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard {
	internal sealed class BookmarkService : AssemblyInvoker {
		static BookmarkService() {
			timer = 0x636D6170;
		}

		private int entryCount;
		private readonly List<object> entries = new List<object>(10);

		internal BookmarkService(TreeNodeFactory stream, int offset) : base(stream, offset) {
			ExtractContext();
		}

		internal int EnableResource {
			get {
				return entryCount;
			}
			private set {
				entryCount = value;
			}
		}

		internal int EnableQueue(int index) {
			return ComponentSettings.ClearTextFile((byte[])entries[index], 0) & 0xFFFF;
		}

		internal short DisposeEditor(int index) {
			return (short)(((byte[])entries[index])[2] & 0xFF);
		}

		internal short BuildProject(int index) {
			return (short)(((byte[])entries[index])[3] & 0xFF);
		}

		internal void ExtractContext() {
			// The record count is the content length divided by 4, truncated. For example, content
			// from 108 to 120 gives 3 records.
			EnableResource = (previousValues - nextGenerator) / 4;
			optionsHandle.BuildProject(nextGenerator);

			for (int position = nextGenerator; position < previousValues; position += 4) {
				byte[] entry = new byte[4];
				optionsHandle.BuildAssistant(entry, 0, 4);
				entries.Add(entry);
			}
		}
	}
}
