/*
 * Reads a two-row table of StubEventArgs that the base ViewBuilder returns for a pair of integer
 * keys. Row 0 and row 1 are returned as arrays, and the first entry of row 0 supplies a number.
 * SplitWindow compares the two rows entry by entry.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal class AspectContext : ServerStream
	{
		#region Methods.Internal

		internal AspectContext(int currentCancel, int previousManager, byte activeNode)
			: base(currentCancel, previousManager, activeNode)
		{
		}

		internal virtual int ListPartition(int currentCancel, int previousManager)
		{
			// Throws if row 0 is empty, since there is no element [0][0].
			return ((StubEventArgs[][])this.ViewBuilder(currentCancel, previousManager))[0][0].ChangeOutline;
		}

		internal virtual StubEventArgs[] ExitAspect(int currentCancel, int previousManager)
		{
			return ((StubEventArgs[][])this.ViewBuilder(currentCancel, previousManager))[0];
		}

		internal virtual StubEventArgs[] RebuildIcon(int currentCancel, int previousManager)
		{
			return ((StubEventArgs[][])this.ViewBuilder(currentCancel, previousManager))[1];
		}

		internal virtual bool SplitWindow(int currentCancel, int previousManager)
		{
			// Each call runs ViewBuilder again for the same keys.
			StubEventArgs[] imageWizard = this.ExitAspect(currentCancel, previousManager);
			StubEventArgs[] editor = this.RebuildIcon(currentCancel, previousManager);

			// Returns true only if GenerateBookmark is set at every index of both rows. An empty
			// row 0 gives true, and a row 1 shorter than row 0 throws.
			for (int contents = (imageWizard.Length - 1); contents >= 0; contents--)
			{
				if (imageWizard[contents].GenerateBookmark)
				{
					if (editor[contents].GenerateBookmark)
					{
						continue;
					}
				}

				return false;
			}

			return true;
		}

		#endregion Methods.Internal
	}
}
