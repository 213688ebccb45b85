/*
 * Drives an incremental parser. BatchBuildGroup builds a ConfigFactory decoder, and ProcessQueue
 * is then called with each new chunk of input. ProcessQueue appends the chunk to the decoder's
 * growable buffer and advances a state machine over the buffered bytes. The states read a leading
 * header, segment headers through SelectionSet.UpdateDockingPane, and segment data through
 * SelectionSet.AllocateStream. When a step lacks enough buffered bytes it returns 0 and keeps its
 * state, so the next call resumes there.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard {
	internal class PageOptions {

		internal static ConfigFactory BatchBuildGroup(PcitureType options, ConfigFactory global) {
			ConfigFactory decoder = new ConfigFactory();
			decoder.currentUrl = options;
			decoder.dataMap = global;
			// With the currentUrl option bit set, the decoder starts at segment headers
			// (FunctionConverter.dataMap) and skips the leading 9- or 13-byte header.
			decoder.firstTimer = (options & PcitureType.currentUrl) == PcitureType.currentUrl ? FunctionConverter.dataMap : FunctionConverter.currentUrl;
			decoder.addressPosition = null;
			decoder.pathID = 0;
			decoder.previousMessage = 16;
			decoder.optionsList = new List<SelectionSet>(decoder.previousMessage);
			decoder.syncObjectID = 0;
			decoder.nextUserData = 0;
			decoder.addressToken = 4;
			decoder.timer = new List<ResourceSet>(decoder.addressToken);

			for (int i = 0; i < decoder.addressToken; i++) {
				decoder.timer.Add(new ResourceSet());
				decoder.timer[i].currentUrl = MethodAttribute.currentUrl;
				decoder.timer[i].dataMap = 0;
				decoder.timer[i].optionsList = null;
			}

			return decoder;
		}

		internal static int BatchBuildStream(byte[] buffer) {
			return BatchBuildStream(buffer, 0);
		}

		internal static int BatchBuildStream(byte[] buffer, int offset) {
			// With more than 4 bytes left, a full big-endian read is done. A shorter tail fills
			// the high-order bytes and leaves the missing low bytes as zero, so the two bytes
			// 0x12, 0x34 give 0x12340000. An offset at or past the end gives 0.
			if ((offset + 4) < buffer.Length) {

				return ((buffer[offset]) << 24) |
					((buffer[offset + 1]) << 16) |
					((buffer[offset + 2]) << 8) |
					((buffer[offset + 3]));

			} else if (offset >= buffer.Length) {
				return 0;
			} else {
				int value = 0;

				for (int i = 0; i < (buffer.Length - offset); i++) {
					value |= (buffer[offset + i] << ((3 - i) << 3));
				}

				return value;
			}
		}

		internal static int ReduceStream(byte[] buffer) {
			return ReduceStream(buffer, 0);
		}

		/// <summary>
		/// There is no bounds check: offset + 1 must lie inside buffer, or the array access throws.
		/// </summary>
		internal static int ReduceStream(byte[] buffer, int offset) {
			return ((buffer[offset] << 8) | (buffer[offset + 1]));
		}

		internal static int ProcessQueue(ConfigFactory decoder, byte[] data) {
			int length = data.Length;
			const int minimumSize = 0x400;

			// The first buffer is a power of two of at least 2048 bytes, because the do-while
			// doubles 1024 once before testing. For example, 3000 bytes of data gives 4096.
			if (decoder.addressPosition == null) {
				int size = minimumSize;

				do {
					size <<= 1;
				} while (size < length);

				decoder.addressPosition = new byte[size];
				decoder.windowDisposed = size;
				decoder.namesInstance = 0;
				decoder.lastCaption = 0;
			} else if ((decoder.lastCaption + length) > decoder.windowDisposed) {
				if ((decoder.namesInstance) <= (decoder.windowDisposed >> 1) && (decoder.lastCaption - decoder.namesInstance) + length <= decoder.windowDisposed) {
					System.Buffer.BlockCopy(decoder.addressPosition, (int)decoder.namesInstance, decoder.addressPosition, 0, (int)(decoder.lastCaption - decoder.namesInstance));
				} else {
					byte[] buffer = null;
					int newSize = minimumSize;

					do {
						newSize <<= 1;
					} while (newSize < ((decoder.lastCaption - decoder.namesInstance) + length));

					buffer = new byte[newSize];
					System.Buffer.BlockCopy(decoder.addressPosition, (int)decoder.namesInstance, buffer, 0, (int)(decoder.lastCaption - decoder.namesInstance));
					decoder.addressPosition = buffer;
					decoder.windowDisposed = newSize;
				}

				// After either path, the read position is 0 and the write position equals the
				// unread byte count.
				decoder.lastCaption = decoder.lastCaption - decoder.namesInstance;
				decoder.namesInstance = 0;
			}

			System.Buffer.BlockCopy(data, 0, decoder.addressPosition, (int)decoder.lastCaption, length);
			decoder.lastCaption += (uint)length;

			while (true) {
				int consumed = 0;
				
				switch (decoder.firstTimer) {
				case FunctionConverter.currentUrl: {
						// The header needs 9 bytes. Its first 8 bytes are skipped without
						// inspection, and byte 8 holds flags.
						if ((decoder.lastCaption - decoder.namesInstance) < 9) {
							return 0;
						}

						decoder.reasonCollection = decoder.addressPosition[(int)decoder.namesInstance + 8];

						// If flag bit 0x2 is clear, a 4-byte value follows at byte 9 and the
						// header is 13 bytes. If bit 0x1 is set, each segment's data is read right
						// after its header; if clear, all headers are read first.
						if ((decoder.reasonCollection & 0x2) == 0) {
							if ((decoder.lastCaption - decoder.namesInstance) < 13) {
								return 0;
							}

							decoder.currentColor = BatchBuildStream(decoder.addressPosition, (int)decoder.namesInstance + 9);
							decoder.namesInstance += 13;
						} else {
							decoder.currentColor = 0;
							decoder.namesInstance += 9;
						}

						if ((decoder.reasonCollection & 0x1) != 0) {
							decoder.firstTimer = FunctionConverter.dataMap;
						} else {
							decoder.firstTimer = FunctionConverter.windowDisposed;
							continue;
						}

						break;
					}
				case FunctionConverter.dataMap:


				case FunctionConverter.windowDisposed: {
						// A null segment means the buffered bytes do not yet hold a whole segment
						// header. consumed reports how many bytes were used.
						SelectionSet segment = SelectionSet.UpdateDockingPane(decoder, decoder.addressPosition, (int)decoder.namesInstance, (int)(decoder.lastCaption - decoder.namesInstance), ref consumed);

						if (segment == null) {
							return 0;
						}

						decoder.namesInstance += (uint)consumed;
						decoder.optionsList.Add(segment);
						decoder.pathID++;

						if (decoder.firstTimer == FunctionConverter.windowDisposed) {
							// In the headers-first state, a segment whose low 6 bits of dataMap
							// equal 51 ends the header run and switches to reading data.
							if ((segment.dataMap & 0x3F) == 51) {
								decoder.firstTimer = FunctionConverter.namesInstance;
							}
						} else {
							decoder.firstTimer = FunctionConverter.addressPosition;
							continue;
						}

						break;
					}
				case FunctionConverter.addressPosition:


				case FunctionConverter.namesInstance: {
						// syncObjectID indexes the next segment whose data is unread, and pathID
						// counts the headers parsed, so data is consumed in header order.
						SelectionSet segment = decoder.optionsList[decoder.syncObjectID];
						
						if (segment.windowDisposed > (decoder.lastCaption - decoder.namesInstance)) {
							return 0;
						}

						int result = SelectionSet.AllocateStream(decoder, segment, decoder.addressPosition, (int)decoder.namesInstance);
						decoder.namesInstance += segment.windowDisposed;
						decoder.syncObjectID++;

						if (decoder.firstTimer == FunctionConverter.namesInstance) {
							if (decoder.syncObjectID == decoder.pathID) {
								decoder.firstTimer = FunctionConverter.lastCaption;
							}
						} else {
							decoder.firstTimer = FunctionConverter.dataMap;
						}

						// A negative result from AllocateStream moves the decoder to the final
						// state, and the result is returned to the caller.
						if (result < 0) {
							decoder.firstTimer = FunctionConverter.lastCaption;
							return result;
						}

						break;
					}
				case FunctionConverter.lastCaption: {
						// The final state discards any further buffered bytes by moving the read
						// position up to the write position.
						if (decoder.namesInstance == decoder.lastCaption) {
							return 0;
						}

						decoder.namesInstance = decoder.lastCaption;
						return 0;
					}
				default: {
						continue;
					}
				}
			}
		}
	}
}
