/*
 * Defines two box parsers built on PageService. GroupDictionary reads a count, then that many
 * six-byte entries, each kept as three values keyed by its first. SymbolService reads a method
 * byte, then either a code mapped to a MemoryLoader member or a byte array whose length comes from
 * the box. The static constructors store, in the shared PageService field, the codes
 * SolutionHelper names "ChannelDefinitionBox" and "ColourSpecificationBox".
 */
namespace Mivoza.Pdf.NetStandard
{
	internal sealed class GroupDictionary : PageService
	{
		private int previousManager;
		private readonly System.Collections.Generic.Dictionary<object, object> currentCancel = new System.Collections.Generic.Dictionary<object, object>();
		static GroupDictionary()
		{
			PageService.variableCollection = 0x63646566;
		}
		internal GroupDictionary(EmulatorContext context, int offset) : base(context, offset) { AttachMenu(); }
		internal int OrderStub { get { return previousManager; } private set { previousManager = value; } }
		/// <summary>
		/// Searches the entries in turn and returns the first value of the entry whose third value
		/// equals eventManager. If no entry matches, eventManager itself is returned.
		/// </summary>
		internal int ClearBitmap(int eventManager)
		{

			System.Collections.IEnumerator menu = this.currentCancel.Keys.GetEnumerator();
			while (menu.MoveNext())
			{
				int[] current = (int[])this.currentCancel[menu.Current];
				if (eventManager == EditOptions(current)) return ClearBitmap(current);
			}

			return eventManager;
		}
		/// <summary>
		/// Both lookups index by the first value, and the dictionary indexer throws
		/// KeyNotFoundException for an absent key.
		/// </summary>
		internal int ResolveMethod(int currentCancel) { return ResolveMethod((int[])this.currentCancel[(object)currentCancel]); }
		internal int EditOptions(int currentCancel) { return EditOptions((int[])this.currentCancel[(object)currentCancel]); }
		private void AttachMenu()
		{
			byte[] currentCancel = new byte[8];
			windowID.RemoveIcon(pathPosition);
			windowID.ListPartition(currentCancel, 0, 2);
			OrderStub = ResourceLoader.OpenBuilder(currentCancel, 0) & 0xffff;
			int j = pathPosition + 2;
			windowID.RemoveIcon(j);
			// An entry whose first value repeats overwrites the earlier one, so the dictionary can
			// hold fewer than OrderStub entries.
			for (int i = 0; i < OrderStub; i++)
			{
				windowID.ListPartition(currentCancel, 0, 6);
				int[] entry = new int[3];
				entry[0] = ClearBitmap(currentCancel);
				entry[1] = ResolveMethod(currentCancel);
				entry[2] = EditOptions(currentCancel);
				this.currentCancel[(object)entry[0]] = (object)entry;
			}
		}
		private static int ClearBitmap(byte[] ctx) { return ResourceLoader.OpenBuilder(ctx, 0); }
		private static int ResolveMethod(byte[] ctx) { return ResourceLoader.OpenBuilder(ctx, 2); }
		private static int EditOptions(byte[] ctx) { return ResourceLoader.OpenBuilder(ctx, 4); }
		private static int ClearBitmap(int[] ctx) { return ctx[0]; }
		private static int ResolveMethod(int[] ctx) { return ctx[1]; }
		private static int EditOptions(int[] ctx) { return ctx[2]; }
	}




	internal sealed class SymbolService : PageService
	{
		private AssistantDictionary activeNode;
		private MemoryLoader namesInstance;
		private byte[] outputInstance;
		internal AssistantDictionary SelectToolbar { get { return activeNode; } private set { activeNode = value; } }
		static SymbolService()
		{
			PageService.variableCollection = 0x636F6C72;
		}
		internal SymbolService(EmulatorContext context, int offset) : base(context, offset) { AttachMenu(); }
		
		internal MemoryLoader DisposeActivity { get { return namesInstance; } private set { namesInstance = value; } }
		internal byte[] CheckPlugin { get { return outputInstance; } private set { outputInstance = value; } }
		private void AttachMenu()
		{
			byte[] currentCancel = new byte[256];
			windowID.RemoveIcon(pathPosition);
			windowID.ListPartition(currentCancel, 0, 3 + 8);
			byte keywordsToken = currentCancel[0];
			// Method 1 maps the value at offset 3 as follows: 16, 17, 18 and 20 each go to their
			// own MemoryLoader member, and any other value goes to containerMap. Method 2 reads
			// that value as a length and copies that many bytes, starting three bytes into the
			// content. Any other method leaves both properties unset.
			switch (keywordsToken)
			{
				case 1:
					SelectToolbar = AssistantDictionary.previousManager;
					switch (ResourceLoader.AttachActivity(currentCancel, 3))
					{
						case 16: DisposeActivity = MemoryLoader.currentCancel; break;
						case 17: DisposeActivity = MemoryLoader.previousManager; break;
						case 18: DisposeActivity = MemoryLoader.activeNode; break;
						case 20: DisposeActivity = MemoryLoader.namesInstance; break;
						default: DisposeActivity = MemoryLoader.containerMap; break;
					}
					break;
				case 2:
					SelectToolbar = AssistantDictionary.currentCancel;
					int f = ResourceLoader.AttachActivity(currentCancel, 3);
					CheckPlugin = new byte[f];
					windowID.RemoveIcon(pathPosition + 3);
					windowID.ListPartition(CheckPlugin, 0, f);
					break;
			}
		}
	}
}
