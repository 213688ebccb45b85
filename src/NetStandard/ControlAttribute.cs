/*
 * Reads a table from box content. A 3-byte header gives the row count (first two bytes) and the
 * column count (third byte). Then comes one descriptor byte per column, then each row's values
 * column by column. Each descriptor sets a column's bit depth, its signedness, and whether its
 * values take one or two bytes. Stored values are masked or sign-extended to that depth.
 * CloseProject returns a stored value and falls back to row 0 for an out-of-range row.
 */
namespace Mivoza.Pdf.NetStandard {
	
	internal sealed class ControlAttribute : AssemblyInvoker {
		private short[] bitDepths;
		private int[][] entries;
		private int entryCount;
		private int columnCount;

		static ControlAttribute() {
			timer = 0x70636C72;
		}

		internal ControlAttribute(TreeNodeFactory stream, int offset) : base(stream, offset) {
			ExtractContext();
		}


		internal int PrintXmlFile {
			get {
				return entryCount;
			}
			private set {
				entryCount = value;
			}
		}


		internal int SelectMenuItem {
			get {
				return columnCount;
			}
			private set {
				columnCount = value;
			}
		}

		internal void ExtractContext() {
			byte[] buffer = new byte[4];
			optionsHandle.BuildProject(nextGenerator);
			optionsHandle.BuildAssistant(buffer, 0, 3);
			PrintXmlFile = ComponentSettings.ClearTextFile(buffer, 0) & 0xFFFF;
			SelectMenuItem = buffer[2] & 0xFFFF;
			bitDepths = new short[SelectMenuItem];
			buffer = new byte[SelectMenuItem];
			optionsHandle.BuildAssistant(buffer, 0, SelectMenuItem);

			for (int i = 0; i < SelectMenuItem; i++) {
				bitDepths[i] = (short)(buffer[i] & 0x0FFF);
			}

			// The array is sized rows times columns, but only the first rows are filled. The
			// remaining slots stay null, which CloseProject treats as an invalid row.
			entries = new int[PrintXmlFile * SelectMenuItem][];
			buffer = new byte[2];

			for (int entry = 0; entry < PrintXmlFile; entry++) {
				entries[entry] = new int[SelectMenuItem];

				for (int column = 0; column < SelectMenuItem; column++) {
					int bitDepth = ChangeEmulator(column);
					bool isSigned = ShowContext(column);
					int byteCount = BytesPerEntry(column);
					int value;

					switch (byteCount) {
						case 1: {
								optionsHandle.BuildAssistant(buffer, 0, 1);
								value = buffer[0];
								break;
							}
						case 2: {
								optionsHandle.BuildAssistant(buffer, 0, 2);
								value = ComponentSettings.ClearTextFile(buffer, 0);
								break;
							}
						default: {
								throw new System.Exception();
							}
					}

					int mask;

					// A signed value whose bit (bitDepth - 1) is set is sign-extended by ORing in
					// ones above the depth. For example, depth 4 and value 0x0C give -16 | 12 =
					// -4, while an unsigned depth 4 and value 0x1C keep 0x0C = 12.
					if (isSigned) {
						if ((value & 1 << bitDepth - 1) == 0) {
							mask = (1 << bitDepth) - 1;
							entries[entry][column] = (mask & value);
						} else {
							mask = -1 << bitDepth;
							entries[entry][column] = mask | value;
						}
					} else {
						mask = (1 << bitDepth) - 1;
						entries[entry][column] = (mask & value);
					}
				}
			}
		}

		internal bool ShowContext(int column) {
			return (bitDepths[column] & 0x80) != 0;
		}

		internal bool BuildAssistant(int column) {
			return !ShowContext(column);
		}

		internal short ChangeEmulator(int column) {
			// The low 7 bits hold the depth minus one. So descriptor 0x87 gives a signed 8-bit
			// column, and 0x0F gives an unsigned 16-bit column that BytesPerEntry reads as two
			// bytes.
			return (short)((bitDepths[column] & 0x7f) + 1);
		}

		internal int CloseProject(int column, int entry) {
			if (entry < 0 || entry >= entries.Length || entries[entry] == null || column >= entries[entry].Length) {
				entry = 0;
			}

			return entries[entry][column];
		}

		private int BytesPerEntry(int column) {
			int bitDepth = ChangeEmulator(column);

			if (bitDepth > 8) {
				return 2;
			} else {
				return 1;
			}
		}
	}
}
