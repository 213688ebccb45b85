/*
 * Checks and rewrites a password against character tables held in AssistantInvoker.
 * PreparePassword runs one fixed pipeline on a StringBuilder: reject listed characters, delete
 * listed characters, map listed characters to spaces, apply NFKC normalization, reject prohibited
 * characters, then apply a direction rule. The private overloads do the lookups. A table is either
 * a flat char array or an array of entries, where each entry holds one character or an inclusive
 * two-character range.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	internal class ReferenceInfo
	{
		/// <summary>
		/// Returns the rewritten text, or throws ArgumentException at the first rule that is
		/// broken. An empty string passes every check and comes back empty.
		/// </summary>
		internal static string PreparePassword(string currentUrl)
		{
			
			if (currentUrl == null)			
				throw new NullReferenceException();	
			
			var addressResult = new StringBuilder(currentUrl);

			// Contains unassigned code points in the password 
			if (ContainsListed(addressResult, AssistantInvoker.currentUrl))
				throw new ArgumentException("Password contains unassigned codepoints.");

			RemoveListed(addressResult, AssistantInvoker.dataMap);

			// Mapping keeps the length unchanged: with X listed, 'aXb' becomes 'a b'.
			for (int i = 0; i < addressResult.Length; i++)
			{	
				if (Array.IndexOf(AssistantInvoker.reasonCollection, addressResult[i]) != -1)
					addressResult[i] = ' ';
			}

			// Normalization can change the length, so the builder is rebuilt from the normalized
			// string. string.Normalize throws ArgumentException on invalid Unicode, such as a lone
			// surrogate.
			addressResult = new StringBuilder(addressResult.ToString().Normalize(NormalizationForm.FormKC));

			// These checks see the normalized text, so characters that normalization produces are
			// caught too.
			if ((ContainsListed(addressResult, AssistantInvoker.reasonCollection))
				// Contains prohibited characters in the password
				|| (ContainsListed(addressResult, AssistantInvoker.currentColor))
				|| (ContainsListed(addressResult, AssistantInvoker.previousMessage)) 
				|| (ContainsListed(addressResult, AssistantInvoker.optionsList)) 
				|| (ContainsListed(addressResult, AssistantInvoker.pathID))
				|| (ContainsListed(addressResult, AssistantInvoker.syncObjectID)) 
				|| (ContainsListed(addressResult, AssistantInvoker.nextUserData)) 
				|| (ContainsListed(addressResult, AssistantInvoker.addressToken)) 
				|| (ContainsListed(addressResult, AssistantInvoker.timer))
				)
				throw new ArgumentException("Password contains prohibited characters.");
			
			bool hasRightToLeft = ContainsListed(addressResult, AssistantInvoker.currentAddress);
			bool hasLeftToRight = ContainsListed(addressResult, AssistantInvoker.previousValues);

			if (hasRightToLeft && hasLeftToRight)
				throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
			
			if (hasRightToLeft)
			{ 
				// The builder is non-empty here because hasRightToLeft found a character, so
				// indexing the first and last positions stays in range.
				if (!ContainsListed(addressResult[0], AssistantInvoker.currentAddress) || !ContainsListed(addressResult[addressResult.Length - 1], AssistantInvoker.currentAddress))
					throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
			}

			return addressResult.ToString();
		}

		private static bool ContainsListed(StringBuilder currentUrl, char[] dataMap)
		{
			for (int i = 0; i < dataMap.Length; i++)
			{
				char currentChar = dataMap[i];

				for (int j = 0; j < currentUrl.Length; j++) 
				{ 
					if (currentChar == currentUrl[j])
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// An entry of length one matches that character, and an entry of length two matches its
		/// inclusive range; entries of any other length are skipped. An entry {'a','f'} matches
		/// 'c'. Comparison is per UTF-16 code unit.
		/// </summary>
		private static bool ContainsListed(StringBuilder currentUrl, char[][] dataMap)
		{
			for (int i = 0; i < dataMap.Length; i++)
			{
				char[] currentRange = dataMap[i];

				if (1 == currentRange.Length)
				{
					char currentChar = currentRange[0];

					for (int j = 0; j < currentUrl.Length; j++)
					{ 
						if (currentChar == currentUrl[j])
							return true;
					}
				}
				else if (2 == currentRange.Length)
				{
					char rangeStart = currentRange[0];
					char rangeEnd = currentRange[1];

					for (int j = 0; j < currentUrl.Length; j++)
					{ 
						if (rangeStart <= currentUrl[j])
						{
							if (rangeEnd >= currentUrl[j])
								return true;
						}
					}
				}
			}

			return false;
		}

		private static bool ContainsListed(char currentUrl, char[][] dataMap)
		{
			for (int i = 0; i < dataMap.Length; i++)
			{
				char[] currentRange = dataMap[i];

				if (1 == currentRange.Length)
				{
					if (currentUrl == currentRange[0])
						return true;
				}
				else if (2 == currentRange.Length)
				{
					char rangeStart = currentRange[0];
					char rangeEnd = currentRange[1];

					if (rangeStart <= currentUrl && rangeEnd >= currentUrl)
							return true;
				}
			}

			return false;
		}

		private static void RemoveListed(StringBuilder currentUrl, char[] dataMap)
		{
			for (int i = 0; i < dataMap.Length; i++)
			{
				char currentChar = dataMap[i];

				// j advances only when nothing is removed, because Remove shifts the next
				// character into position j. For 'aab' with 'a' listed, j stays at 0 twice and the
				// result is 'b'.
				for (int j = 0; j < currentUrl.Length; )
				{ 
					if (currentChar == currentUrl[j])
						currentUrl.Remove(j, 1);
					else
						j++;
				}
			}
		}

		private static void RemoveListed(StringBuilder currentUrl, char[][] dataMap)
		{
			for (int i = 0; i < dataMap.Length; i++)
			{
				char[] currentRange = dataMap[i];

				if (1 == currentRange.Length)
				{
					char currentChar = currentRange[0];

					for (int j = 0; j < currentUrl.Length; )
					{ 
						if (currentChar == currentUrl[j])
							currentUrl.Remove(j, 1);
						else
							j++;
					}
				}
				else if (2 == currentRange.Length)
				{
					char rangeStart = currentRange[0];
					char rangeEnd = currentRange[1];

					for (int j = 0; j < currentUrl.Length; )
					{ 
						if (rangeStart <= currentUrl[j] && rangeEnd >= currentUrl[j])
							currentUrl.Remove(j, 1);
						else
							j++;
					}
				}
			}
		}

		/// <summary>
		/// Replaces each occurrence of dataMap[i] with addressPosition[i], so the two arrays are
		/// paired by index. A null replacement just deletes the character. Otherwise j moves onto
		/// the last inserted character, which is compared again before scanning goes on.
		/// </summary>
		private static void ReplaceListed(StringBuilder currentUrl, char[] dataMap, string[] addressPosition)
		{
			for (int i = 0; i < dataMap.Length; i++)
			{
				char currentChar = dataMap[i];

				for (int j = 0; j < currentUrl.Length; )
				{ 
					if (currentChar == currentUrl[j])
					{ 
						currentUrl.Remove(j, 1);

						if (addressPosition[i] != null)
						{
							currentUrl.Insert(j, addressPosition[i]);
							j += addressPosition[i].Length - 1;
						}
							
					}
					else
						j++;
				}
			}
		}
    }    
}
