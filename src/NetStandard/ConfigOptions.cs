/*
 * Parses a fixed 14-byte record after the 8-byte box header into typed fields. Its static
 * constructor stores, in the shared PageService field, the code that SolutionHelper names
 * "ImageHeaderBox".
 */
namespace Mivoza.Pdf.NetStandard
{
	internal sealed class ConfigOptions : PageService
	{
		internal short childHandler;
		internal short nodeCount;
		internal long captionInitialized;
		internal bool nextId;
		internal int messageList;
		internal bool nextOptions;
		internal long propStoreEnabled;
		static ConfigOptions()
		{
			PageService.variableCollection = 0x69686472;
		}
		internal ConfigOptions(EmulatorContext context, int offset) : base(context, offset) { AttachMenu(); }
		internal void AttachMenu()
		{
			byte[] currentCancel = new byte[14];
			windowID.RemoveIcon(pathPosition);
			windowID.ListPartition(currentCancel, 0, 8 + 2 + 2 + 2);
			captionInitialized = ResourceLoader.AttachActivity(currentCancel, 0);
			propStoreEnabled = ResourceLoader.AttachActivity(currentCancel, 0 + 4);
			messageList = ResourceLoader.OpenBuilder(currentCancel, 0 + 4 + 4);
			// Bytes 10 and 11 become childHandler and nodeCount. nextOptions is set only when byte
			// 12 is zero, and nextId only when byte 13 is exactly one.
			childHandler = (short)(((currentCancel[0 + 4 + 4 + 2]) & 0xff));
			nodeCount = (short)(((currentCancel[0 + 4 + 4 + 2 + 1]) & 0xff));

			nextOptions = (currentCancel[0 + 4 + 4 + 2 + 1 + 1] == 0x00);
			nextId = ((currentCancel[0 + 4 + 4 + 2 + 1 + 1 + 1] == 0x01) ? true : false);
		}
	}
}
