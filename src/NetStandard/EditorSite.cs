/*
 * Parses a segmented stream in steps. DeletePage appends each input chunk to a growable buffer
 * inside a ContextToken built by BatchBuildAddin. It then runs a state machine that reads a file
 * header, then segment headers through StreamSite.HidePane, then segment data through
 * StreamSite.ChangeVector. It returns 0 whenever the buffered bytes run short, and keeps the
 * state, so the next chunk resumes parsing. FreeReference and BatchBuildTextFile read big-endian
 * 32- and 16-bit integers.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal class EditorSite
	{
		internal static ContextToken BatchBuildAddin(DeploymentQueue fontName, ContextToken value)
		{
			ContextToken kApplicationName = new ContextToken();
			kApplicationName.currentCancel = fontName;
			kApplicationName.previousManager = value;

			// The starting state is the PartitionService member with value 1 only when every bit
			// of DeploymentQueue.currentCancel is set in fontName; otherwise it is the member with
			// value 0.
			kApplicationName.keywordsToken = (PartitionService)((fontName & DeploymentQueue.currentCancel) == DeploymentQueue.currentCancel ? 1 : 0);
			kApplicationName.activeNode = null;
			kApplicationName.messageList = 0;
			kApplicationName.captionInitialized = 16;
			kApplicationName.nextId = new System.Collections.Generic.List<StreamSite>(kApplicationName.captionInitialized);
			kApplicationName.nextOptions = 0;
			kApplicationName.propStoreEnabled = 0;
			kApplicationName.previousFilter = 4;
			kApplicationName.variableCollection = new System.Collections.Generic.List<MenuEventArgs>(kApplicationName.previousFilter);
			for (int lineSpacing = 0; lineSpacing < kApplicationName.previousFilter; lineSpacing++)
			{
				kApplicationName.variableCollection.Add(new MenuEventArgs());
				kApplicationName.variableCollection[lineSpacing].currentCancel = BookmarkHelper.currentCancel;
				kApplicationName.variableCollection[lineSpacing].previousManager = 0;
				kApplicationName.variableCollection[lineSpacing].nextId = null;
			}
			return kApplicationName;
		}
		internal static int FreeReference(byte[] currentCancel) { return FreeReference(currentCancel, 0); }
		internal static int FreeReference(byte[] currentCancel, int previousManager)
		{
			// At least five bytes remain, so four full bytes are combined, most significant first.
			if (previousManager + 4 < currentCancel.Length)
			{
				return ((currentCancel[previousManager]) << 24) | ((currentCancel[(previousManager + 1)]) << 16) | ((currentCancel[previousManager + 2]) << 8) | (currentCancel[(previousManager + 3)]);
			}
			else if (previousManager >= currentCancel.Length)
			{
				return 0;
			}
			else
			{
				// Missing low bytes read as zero, so the two bytes 0x12, 0x34 give 0x12340000.
				int gray = 0;
				for (int namesInstance = 0; namesInstance < currentCancel.Length - previousManager; namesInstance++) { gray |= ((currentCancel[(previousManager + namesInstance)]) << (((3 - (namesInstance)) << 3)) /* 8 bits per each byte */); }
				return gray;
			}
		}
		internal static int BatchBuildTextFile(byte[] currentCancel) { return BatchBuildTextFile(currentCancel, 0); }
		/// <summary>
		/// There is no bounds check, so an offset at the last byte throws IndexOutOfRangeException.
		/// </summary>
		internal static int BatchBuildTextFile(byte[] currentCancel, int previousManager) { return ((currentCancel[previousManager]) << 8) | (currentCancel[previousManager + 1]); }
		internal static int DeletePage(ContextToken currentCancel, byte[] embeddedFileIncluder)
		{
			int embeddedFileIncluder1 = embeddedFileIncluder.Length;
			int namesInstance = 1024;

			if (currentCancel.activeNode == null)
			{
				// The do loop doubles at least once, so capacity is never below 2048. For example,
				// 5000 bytes give 2048, 4096, then 8192.
				int containerMap = namesInstance; // allocate 1024 doubled until the data fits

				do { containerMap <<= 1; } while (containerMap < embeddedFileIncluder1);

				currentCancel.activeNode = new byte[containerMap];
				currentCancel.namesInstance = containerMap;
				currentCancel.outputInstance = 0;
				currentCancel.containerMap = 0;
			}
			else if (currentCancel.containerMap + embeddedFileIncluder1 > (uint)currentCancel.namesInstance)
			{
				// The move happens in place when the read position is at most half the capacity
				// and everything fits. Otherwise a new array, doubled from 1024 until it fits,
				// replaces the buffer.
				if (currentCancel.outputInstance <= currentCancel.namesInstance / 2 && (currentCancel.containerMap - currentCancel.outputInstance) + embeddedFileIncluder1 <= currentCancel.namesInstance)
				{
					System.Buffer.BlockCopy(currentCancel.activeNode, (int)currentCancel.outputInstance, currentCancel.activeNode, 0, (int)(currentCancel.containerMap - currentCancel.outputInstance));
				}
				else
				{
					byte[] resized = null;
					int containerMap = namesInstance;

					do { containerMap <<= 1; } while (containerMap < (currentCancel.containerMap - currentCancel.outputInstance) + embeddedFileIncluder1);

					resized = new byte[containerMap];

					System.Buffer.BlockCopy(currentCancel.activeNode, (int)currentCancel.outputInstance, resized, 0, (int)(currentCancel.containerMap - currentCancel.outputInstance));
					currentCancel.activeNode = resized;
					currentCancel.namesInstance = containerMap;
				}

				// Unread bytes now start at index 0, so both positions drop by the old read
				// position.
				currentCancel.containerMap -= currentCancel.outputInstance;
				currentCancel.outputInstance = 0;
			}

			System.Buffer.BlockCopy(embeddedFileIncluder, 0, currentCancel.activeNode, (int)currentCancel.containerMap, embeddedFileIncluder1);
			currentCancel.containerMap += (uint)embeddedFileIncluder1;

			int keywordsToken;
			while (true)
			{
				keywordsToken = 0;
				switch (currentCancel.keywordsToken)
				{
					// Byte 8 holds flags. If bit 0x02 is clear, a four-byte count follows at
					// offset 9. Bit 0x01 picks alternating header-then-data parsing; otherwise all
					// headers are read first.
					case PartitionService.currentCancel:
						if (currentCancel.containerMap - currentCancel.outputInstance < 9) return 0;
						currentCancel.childHandler = currentCancel.activeNode[currentCancel.outputInstance + 8];

						if ((currentCancel.childHandler & 0x02) == 0)
						{
							if (currentCancel.containerMap - currentCancel.outputInstance < 13) return 0;
							currentCancel.nodeCount = FreeReference(currentCancel.activeNode, (int)(currentCancel.outputInstance + 9));
							currentCancel.outputInstance += 13;
						}
						else
						{
							currentCancel.nodeCount = 0;
							currentCancel.outputInstance += 9;
						}

						if ((currentCancel.childHandler & 0x01) != 0) currentCancel.keywordsToken = PartitionService.previousManager;
						else { currentCancel.keywordsToken = PartitionService.namesInstance; continue; }
						break;
					case PartitionService.previousManager:
					case PartitionService.namesInstance:
						// HidePane yields null until a whole header is buffered; otherwise
						// keywordsToken receives the header's length.
						StreamSite option = StreamSite.HidePane(currentCancel, currentCancel.activeNode, (int)currentCancel.outputInstance, (int)(currentCancel.containerMap - currentCancel.outputInstance), ref keywordsToken);
						if (option == null) return 0;
						currentCancel.outputInstance += (uint)keywordsToken;
						currentCancel.nextId.Add(option);
						currentCancel.messageList++;

						// In headers-first mode, a header whose previousManager has low six bits
						// equal to 51 ends the run of headers.
						if (currentCancel.keywordsToken == PartitionService.namesInstance)
						{
							if ((option.previousManager & 0x3F) == 51) currentCancel.keywordsToken = PartitionService.outputInstance;
						}
						else { currentCancel.keywordsToken = PartitionService.activeNode; continue; }
						break;
					case PartitionService.activeNode:
					case PartitionService.outputInstance:
						// Data is consumed in header order, indexed by nextOptions. The segment's
						// namesInstance is its data length, and all of it must be buffered.
						StreamSite option1 = currentCancel.nextId[currentCancel.nextOptions];
						if (option1.namesInstance > currentCancel.containerMap - currentCancel.outputInstance) return 0;

						int arrayInitializer = StreamSite.ChangeVector(currentCancel, option1, currentCancel.activeNode, (int)currentCancel.outputInstance);
						currentCancel.outputInstance += option1.namesInstance;
						currentCancel.nextOptions++;

						if (currentCancel.keywordsToken == PartitionService.outputInstance)
						{
							if (currentCancel.nextOptions == currentCancel.messageList) currentCancel.keywordsToken = PartitionService.containerMap;
						}
						else currentCancel.keywordsToken = PartitionService.previousManager;

						if (arrayInitializer < 0)
						{
							currentCancel.keywordsToken = PartitionService.containerMap;
							return arrayInitializer;
						}
						break;
					// Any bytes left over in the final state are dropped by moving the read
					// position to the write position.
					case PartitionService.containerMap:
						if (currentCancel.outputInstance == currentCancel.containerMap) return 0;
						currentCancel.outputInstance = currentCancel.containerMap;
						return 0;
				}
			}


		}
	}
}
