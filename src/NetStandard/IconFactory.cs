/*
 * Reads fixed fields from the first 14 bytes of box content: two 4-byte values, a value decoded
 * from byte 8 onward, two single bytes widened to short, and two flags.
 */
namespace Mivoza.Pdf.NetStandard {
	internal sealed class IconFactory : AssemblyInvoker {
		static IconFactory() {
			timer = 0x69686472;
		}

		internal short reasonCollection;
		internal short currentColor;
		internal long previousMessage;
		internal bool optionsList;
		internal int pathID;
		internal bool syncObjectID;
		internal long nextUserData;

		internal IconFactory(TreeNodeFactory stream, int offset) : base(stream, offset) {
			ExtractContext();
		}

		internal void ExtractContext() {
			byte[] buffer = new byte[14];
			optionsHandle.BuildProject(nextGenerator);
			optionsHandle.BuildAssistant(buffer, 0, 14);
			previousMessage = ComponentSettings.ResolveToolbar(buffer, 0);
			nextUserData = ComponentSettings.ResolveToolbar(buffer, 4);
			pathID = ComponentSettings.ClearTextFile(buffer, 8);
			reasonCollection = (short)(buffer[10] & 0xFF);
			currentColor = (short)(buffer[11] & 0xFF);
			// syncObjectID is true only when byte 12 is zero. optionsList is true only when byte
			// 13 is exactly 1, so other non-zero values count as false.
			this.syncObjectID = buffer[12] != 0 ? false : true;
			this.optionsList = buffer[13] == 1 ? true : false;
		}
	}
}
