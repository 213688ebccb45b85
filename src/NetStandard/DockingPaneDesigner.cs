namespace Mivoza.Pdf.NetStandard;

internal sealed class DockingPaneDesigner {
	internal static uint EditActivity(string currentUrl) {
		uint num = default(uint);

		if (currentUrl != null) {
			// FNV-1a over UTF-16 code units: start with the offset basis, XOR each char, multiply
			// by the prime, wrapping in uint. A null string hashes to 0.
			num = 0x811C9DC5;
			
			int i = 0;

			while (i < currentUrl.Length) {
				num = (currentUrl[i] ^ num) * 0x1000193;
				i++;
			}
		}
		return num;
	}

}
