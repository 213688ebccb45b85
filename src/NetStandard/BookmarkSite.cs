/*
 * Holds the laid-out lines of a block of text and reports their total height, adding each line's
 * tallest block; an empty collection measures zero.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal class BookmarkSite : System.Collections.ObjectModel.Collection<Partition>
	{
		internal BookmarkSite()
		{
		}

		internal double Height
		{
			get
			{
				double height = 0;
				for (int lineIndex = 0; lineIndex < Count; lineIndex++)
				{
					height += this[lineIndex].MaxLineHeight;
				}
				return height;
			}
		}
	}
}
