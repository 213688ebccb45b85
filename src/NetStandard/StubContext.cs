/*
 * A DomainFactory subclass whose constructor accepts only a queryInitialized of 1 or 3 and
 * otherwise throws. ResolveSolution delegates to InsertGroup, which rescales each value when
 * ReduceReference is 3.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal class StubContext : DomainFactory
	{
		internal static MemoryManager QuoteBitmap(MemoryManager path, ResourceStack name)
		{
			return new StubContext(path, name);
		}
		protected internal StubContext(MemoryManager currentCancel, ResourceStack previousManager)
			: base(currentCancel, previousManager)
		{
			AllocateMenu();
		}
		internal override NetworkHelper InsertGroup(NetworkHelper currentCancel, int previousManager)
		{
			int keywordsToken = currentCancel.ReduceReference;
			// If ExtractFile returns 8, activeNode is 256 and namesInstance is 96. A value of 100
			// then becomes ((100 + 128 − 96) × 2) − 128 = 136.
			double activeNode = System.Math.Pow(2, messageList.ExtractFile(previousManager));
			double namesInstance = activeNode * 0.375;
			if (keywordsToken == 3)
			{
				SymbolHelper outputInstance = (SymbolHelper)messageList.ResolveSolution(currentCancel, previousManager);
				for (int containerMap = 0; containerMap < outputInstance.nextOptions.Length; containerMap += 1)
				{
					int keywordsToken1 = outputInstance.nextOptions[containerMap];
					keywordsToken1 += (int)(activeNode / 2);
					keywordsToken1 -= (int)namesInstance;
					keywordsToken1 *= 2;
					keywordsToken1 -= (int)(activeNode / 2);
					outputInstance.nextOptions[containerMap] = keywordsToken1;
				}
				currentCancel = (NetworkHelper)outputInstance;
			}
			else if (keywordsToken == 4)
			{
				PageStack outputInstance = (PageStack)messageList.ResolveSolution(currentCancel, previousManager);
				currentCancel = (NetworkHelper)outputInstance;
			}
			return currentCancel;
		}
		internal override NetworkHelper ResolveSolution(NetworkHelper currentCancel, int previousManager)
		{
			return InsertGroup(currentCancel, previousManager);
		}
		private void AllocateMenu()
		{
			if (queryInitialized != 1)
			{
				if (queryInitialized != 3) throw new System.Exception();
			}
		}
	}
}
