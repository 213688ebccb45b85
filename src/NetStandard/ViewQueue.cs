/*
 * Reads a specification from box content, where byte 0 selects the method. Method 1 maps a 4-byte
 * value at byte 3 to a StoreTree value. Method 2 reads a byte array whose length is given at byte
 * 3. Any other method value leaves all three properties unset.
 */
namespace Mivoza.Pdf.NetStandard {
	
	internal sealed class ViewQueue : AssemblyInvoker {
		static ViewQueue() {
			timer = 0x636F6C72;
		}

		private MemoryEventArgs method;
		private StoreTree colorSpace;
		private byte[] iccProfile;

		internal ViewQueue(TreeNodeFactory stream, int offset) : base(stream, offset) {
			ReadSpecification();
		}

		internal MemoryEventArgs RemoveDisk {
			get {
				return method;
			}
			private set {
				method = value;
			}
		}

		internal StoreTree FindProject {
			get {
				return colorSpace;
			}
			private set {
				colorSpace = value;
			}
		}

		internal byte[] ChangeReference {
			get {
				return iccProfile;
			}
			private set {
				iccProfile = value;
			}
		}

		private void ReadSpecification() {
			byte[] buffer = new byte[256];
			optionsHandle.BuildProject(nextGenerator);
			optionsHandle.BuildAssistant(buffer, 0, 11);
			byte methodCode = buffer[0];

			switch (methodCode) {
				case 1: {
						RemoveDisk = MemoryEventArgs.dataMap;

						// Codes 16, 17, 18 and 20 map to distinct StoreTree values; every other
						// code maps to StoreTree.lastCaption.
						switch (ComponentSettings.ResolveToolbar(buffer, 3)) {
							case 16: {
									FindProject = StoreTree.currentUrl;
									break;
								}
							case 17: {
									FindProject = StoreTree.dataMap;
									break;
								}
							case 18: {
									FindProject = StoreTree.addressPosition;
									break;
								}
							case 20: {
									FindProject = StoreTree.windowDisposed;
									break;
								}
							default: {
									FindProject = StoreTree.lastCaption;
									break;
								}
						}

						break;
					}
				case 2: {
						RemoveDisk = MemoryEventArgs.currentUrl;
						int length = ComponentSettings.ResolveToolbar(buffer, 3);
						long available = (long)previousValues - ((long)nextGenerator + 3);

						// The length must not be negative. It must also fit between content offset
						// 3 and the box end, unless the header value was 0, in which case that
						// upper check is skipped.
						if (length < 0 || (currentAddress != 0 && length > available)) {
							throw new System.Exception();
						}

						ChangeReference = new byte[length];
						// BuildProject is called again with content offset 3, so the array is read
						// starting there rather than after the 11 bytes already read.
						optionsHandle.BuildProject(nextGenerator + 3);
						optionsHandle.BuildAssistant(ChangeReference, 0, length);
						break;
					}
				default: {
						break;
					}
			}
		}
	}
}
