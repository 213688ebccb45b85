/*
 * Brings text into a composed normal form in three passes. First, each Hangul syllable is split
 * arithmetically into its jamo, and other characters are replaced through a sorted lookup table.
 * Next, runs of characters with a nonzero class are stably reordered by class. Finally, each mark
 * is merged into the nearest preceding class-0 character wherever a pair rule yields a result. The
 * class and pair lookups all go through paged static tables indexed by the high byte and low byte
 * of the character.
 */
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	internal class ComponentContext
	{
		private const int SyllableBase = 44032;

		private const int LeadBase = 4352;

		private const int VowelBase = 4449;

		private const int TrailBase = 4519;

		private const int LeadCount = 19;

		private const int VowelCount = 21;

		private const int TrailCount = 28;

		/// <summary>
		/// 21 * 28 = 588 characters per leading jamo; SyllableCount is 19 * 588 = 11172.
		/// </summary>
		private static readonly int VowelTrailCount = VowelCount * TrailCount;

		private static readonly int SyllableCount = LeadCount * VowelTrailCount;

		internal static string ReplaceDeployment(string text)
		{
			var stringBuilder = new StringBuilder();
			for (var index = 0; index < text.Length; index++)
			{
				var c = text[index];
				if (c >= SyllableBase && c <= '\ud7af')
				{
					stringBuilder.Append(DecomposeSyllable(c));
				}
				else
				{
					var decompositionIndex = FindDecomposition(c);
					if (decompositionIndex == -1)
					{
						stringBuilder.Append(c);
						continue;
					}
					stringBuilder.Append(ConfigManager.currentUrl[decompositionIndex]);
				}
			}
			// Reordering must come before composition, because the blocking test below compares
			// neighbouring classes.
			ReorderMarks(stringBuilder);
			var lastClass = 0;
			var starterIndex = 0;
			for (var position = 0; position < stringBuilder.Length; position++)
			{
				var currentClass = GetCombiningClass(stringBuilder[position]);
				// A mark may join the current starter only if no earlier mark of the same class
				// sits between them.
				if (position > 0 && (lastClass == 0 || lastClass != currentClass))
				{
					var starter = stringBuilder[starterIndex];
					var current = stringBuilder[position];
					var composed = Compose(starter, current);
					if (composed != -1)
					{
						stringBuilder[starterIndex] = (char)composed;
						stringBuilder.Remove(position, 1);
						// Removing the merged character shifts the next one into this slot, so
						// stepping back makes the loop examine it next.
						position--;
						// If the removed character sat directly after the starter, nothing blocks
						// the following character, so lastClass resets to 0; otherwise lastClass
						// is recomputed from an earlier character.
						if (position == starterIndex)
						{
							lastClass = 0;
							continue;
						}
						lastClass = GetCombiningClass(stringBuilder[position - 1]);
						continue;
					}
				}
				if (currentClass == 0)
				{
					starterIndex = position;
				}
				lastClass = currentClass;
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Binary search over pairs stored flat as key, value, key, value, with keys ascending; the
		/// value returned is an index into the replacement table, and -1 means the character is
		/// kept.
		/// </summary>
		private static int FindDecomposition(char character)
		{
			var low = 0;
			var high = ActivatorEventArgs.currentUrl.Length / 2;
			while (true)
			{
				var middle = (low + high) / 2;
				var key = ActivatorEventArgs.currentUrl[middle * 2];
				if (character == key)
				{
					return ActivatorEventArgs.currentUrl[middle * 2 + 1];
				}
				if (middle == low)
				{
					break;
				}
				if (character > key)
				{
					low = middle;
				}
				else
				{
					high = middle;
				}
			}
			return -1;
		}

		private static int GetCombiningClass(char character)
		{
			// Pages with index -1 hold only class 0, so most characters never touch the large
			// table.
			var page = (int)(character >> 8);
			var offset = character & 0xFF;
			var pageIndex = QueueSite.dataMap[page];
			if (pageIndex > -1)
			{
				return QueueSite.currentUrl[pageIndex, offset];
			}
			return 0;
		}

		private static void ReorderMarks(StringBuilder text)
		{
			var sorted = false;
			while (!sorted)
			{
				sorted = true;
				var previousClass = 0;
				if (text.Length > 0)
				{
					previousClass = GetCombiningClass(text[0]);
				}
				for (var i = 0; i < text.Length - 1; i++)
				{
					var nextClass = GetCombiningClass(text[i + 1]);
					if (nextClass != 0 && previousClass > nextClass)
					{
						// Moves the mark leftward until a character of lower or equal class is
						// reached, so class-0 characters act as barriers and equal classes keep
						// their order.
						for (var j = i + 1; j > 0; j--)
						{
							if (GetCombiningClass(text[j - 1]) <= nextClass)
							{
								break;
							}
							var c = text[j];
							text[j] = text[j - 1];
							text[j - 1] = c;
							sorted = false;
						}
						// After the move, position i+1 holds the character that had previousClass,
						// so the scan continues from that value.
						nextClass = previousClass;
					}
					previousClass = nextClass;
				}
			}
		}

		private static int GetCompositionIndex(char character)
		{
			if (character >> 8 >= IconHelper.firstTimer.Length)
			{
				return -1;
			}
			var page = IconHelper.firstTimer[character >> 8];
			if (page == -1)
			{
				return -1;
			}
			return IconHelper.reasonCollection[page, character & 0xFF];
		}

		/// <summary>
		/// GetCompositionIndex splits characters into ranges: below windowDisposed for first
		/// members of a grid pair, up to namesInstance for second members, up to lastCaption for
		/// firsts with one partner, and above that for seconds with one partner.
		/// </summary>
		private static int Compose(char first, char second)
		{
			var syllable = ComposeSyllable(first, second);
			if (syllable != -1)
			{
				return syllable;
			}
			var firstIndex = GetCompositionIndex(first);
			if (firstIndex >= IconHelper.namesInstance && firstIndex < IconHelper.lastCaption)
			{
				if (second == IconHelper.dataMap[firstIndex - IconHelper.namesInstance, 0])
				{
					return IconHelper.dataMap[firstIndex - IconHelper.namesInstance, 1];
				}
				return -1;
			}
			var secondIndex = GetCompositionIndex(second);
			if (secondIndex >= IconHelper.lastCaption)
			{
				if (first == IconHelper.addressPosition[secondIndex - IconHelper.lastCaption, 0])
				{
					return IconHelper.addressPosition[secondIndex - IconHelper.lastCaption, 1];
				}
				return -1;
			}
			if (firstIndex >= 0 && firstIndex < IconHelper.windowDisposed && secondIndex >= IconHelper.windowDisposed && secondIndex < IconHelper.namesInstance)
			{
				var row = IconHelper.currentUrl[firstIndex];
				if (secondIndex - IconHelper.windowDisposed < row.Length)
				{
					var c = row[secondIndex - IconHelper.windowDisposed];
					// A '\0' cell marks a pair that does not combine.
					if (c == '\0')
					{
						return -1;
					}
					return c;
				}
			}
			return -1;
		}

		private static string DecomposeSyllable(char character)
		{
			// For example, 44033 gives index 1, which yields lead 4352, vowel 4449 and trail 4520;
			// 44032 gives trail 4519, so the trail is omitted.
			var syllableIndex = character - SyllableBase;
			if (syllableIndex < 0 || syllableIndex >= SyllableCount)
			{
				return character.ToString();
			}
			var stringBuilder = new StringBuilder();
			var lead = LeadBase + syllableIndex / VowelTrailCount;
			var vowel = VowelBase + syllableIndex % VowelTrailCount / TrailCount;
			var trail = TrailBase + syllableIndex % TrailCount;
			stringBuilder.Append((char)lead);
			stringBuilder.Append((char)vowel);
			if (trail != TrailBase)
			{
				stringBuilder.Append((char)trail);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Handles two steps: lead 4352 with vowel 4449 gives 44032, and 44032 (which has no trail,
		/// since its index is a multiple of 28) with 4520 gives 44033.
		/// </summary>
		private static int ComposeSyllable(char first, char second)
		{
			var leadIndex = first - LeadBase;
			int partIndex;
			if (0 <= leadIndex)
			{
				if (leadIndex < LeadCount)
				{
					partIndex = second - VowelBase;
					if (0 <= partIndex && partIndex < VowelCount)
					{
						return SyllableBase + (leadIndex * VowelCount + partIndex) * TrailCount;
					}
				}
			}
			var syllableIndex = first - SyllableBase;
			if (0 <= syllableIndex && syllableIndex < SyllableCount && syllableIndex % TrailCount == 0)
			{
				partIndex = second - TrailBase;
				if (0 <= partIndex && partIndex < TrailCount)
				{
					return first + partIndex;
				}
			}
			return -1;
		}
	}
}
