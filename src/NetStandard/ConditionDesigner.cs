/*
 * A plain holder of seven fields with no behaviour of its own; callers assign and read them.
 */
namespace Mivoza.Pdf.NetStandard {
	internal class ConditionDesigner {
		internal uint currentUrl;
		internal int dataMap;
		internal int addressPosition;
		internal uint windowDisposed;
		internal int namesInstance;
		internal byte[] lastCaption;
		internal int firstTimer;
	}
}
