/*
 * Holds four fixed-size arrays, three of 17 entries and one of 256, with no methods.
 */
namespace Mivoza.Pdf.NetStandard {
	internal class TreeNodeQueue {
		internal int[] currentCancel = new int[17];
		internal short[] previousManager = new short[17];
		internal short[] activeNode = new short[17];
		internal int[] namesInstance = new int[256];
	}
}
