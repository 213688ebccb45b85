/*
 * Reads box content as consecutive four-byte entries. Uncheck gives the 16-bit value from bytes
 * 0–1, GenerateTextFile gives byte 2 and RemoveIcon gives byte 3. The static constructor stores
 * the code SolutionHelper names "ComponentMappingBox".
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	internal sealed class ServerTree : PageService
	{
		private int keywordsToken;
		static ServerTree()
		{
			PageService.variableCollection = 0x636D6170;
		}
		private readonly List<object> containerMap = new List<object>(10);
		internal ServerTree(EmulatorContext context, int offset) : base(context, offset) { AttachMenu(); }
		internal int DisableSolution { get { return keywordsToken; } private set { keywordsToken = value; } }
		internal int Uncheck(int index) { return ResourceLoader.OpenBuilder((byte[])containerMap[index], 0) & 0xffff; }
		internal short GenerateTextFile(int index) { return (short)((((byte[])containerMap[index])[2]) & 0x00ff); }
		internal short RemoveIcon(int index) { return (short)((((byte[])containerMap[index])[3]) & 0x00ff); }
		internal void AttachMenu()
		{
			// The entry count is the content length divided by four, so 12 content bytes give 3
			// entries.
			DisableSolution = (previousOutput - pathPosition) / 4;
			windowID.RemoveIcon(pathPosition);
			for (int i = pathPosition; i < previousOutput; i += 4)
			{
				byte[] currentCancel = new byte[4];
				windowID.ListPartition(currentCancel, 0, 4);
				containerMap.Add(currentCancel);
			}
		}
	}
}
