/*
 * Reads a 2-byte count, then that many 6-byte records from box content. Each record is split into
 * three values (index, type, association) and stored keyed by its index. Lookups by channel return
 * a record's type or association. HideGroup goes the other way, from an association back to an
 * index.
 */
using System.Collections.Generic;
using System.Collections;

namespace Mivoza.Pdf.NetStandard {
	
	internal sealed class DeviceStream : AssemblyInvoker {
		static DeviceStream() {
			timer = 0x63646566;
		}

		private int channelCount;
		private readonly Dictionary<object, object> channels = new Dictionary<object, object>();

		internal DeviceStream(TreeNodeFactory stream, int offset) : base(stream, offset) {
			ReadChannels();
		}

		internal int ShowAddin {
			get {
				return channelCount;
			}
			private set {
				this.channelCount = value;
			}
		}

		internal int HideGroup(int association) {
			IEnumerator keys = this.channels.Keys.GetEnumerator();

			while (keys.MoveNext()) {
				int[] entry = (int[])this.channels[keys.Current];

				// Returns the index of the first record with this association, in dictionary
				// enumeration order. With no match, the association itself is returned unchanged.
				if (association == EntryAssociation(entry)) {
					return EntryIndex(entry);
				}
			}

			return association;
		}

		internal int DisconnectContext(int channel) {
			// An index that no record carries makes the dictionary indexer throw
			// KeyNotFoundException.
			return EntryType((int[])this.channels[channel]);
		}

		internal int EnableIcon(int channel) {
			return EntryAssociation((int[])this.channels[channel]);
		}

		private void ReadChannels() {
			byte[] buffer = new byte[8];
			optionsHandle.BuildProject(nextGenerator);
			optionsHandle.BuildAssistant(buffer, 0, 2);
			ShowAddin = ComponentSettings.ClearTextFile(buffer, 0) & 0xFFFF;
			int position = nextGenerator + 2;
			optionsHandle.BuildProject(position);

			for (int i = 0; i < ShowAddin; i++) {
				optionsHandle.BuildAssistant(buffer, 0, 6);
				int[] entry = new int[3];
				entry[0] = ReadIndex(buffer);
				entry[1] = ReadType(buffer);
				entry[2] = ReadAssociation(buffer);
				// A repeated index replaces the earlier record, so ShowAddin can exceed the number
				// of stored records.
				this.channels[entry[0]] = entry;
			}
		}

		private static int ReadIndex(byte[] buffer) {
			return ComponentSettings.ClearTextFile(buffer, 0);
		}

		private static int ReadType(byte[] buffer) {
			return ComponentSettings.ClearTextFile(buffer, 2);
		}

		private static int ReadAssociation(byte[] buffer) {
			return ComponentSettings.ClearTextFile(buffer, 4);
		}

		private static int EntryIndex(int[] entry) {
			return entry[0];
		}

		private static int EntryType(int[] entry) {
			return entry[1];
		}

		private static int EntryAssociation(int[] entry) {
			return entry[2];
		}
	}
}
