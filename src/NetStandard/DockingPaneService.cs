/*
 * Maintains a PDF name tree mapping string keys to COS objects. Entries sit either in a flat root
 * Names array of key/value pairs or under a Kids hierarchy whose nodes carry Limits of [min, max].
 * Add, Remove and GetValue use the root Names array when it is present and otherwise walk Kids:
 * Order picks the leaf for an insert, SetLimits widens the limits along that path, and
 * ResolveCurrent finds the leaf whose limits contain a key. AlignNames, Sort and Balance form a
 * rebuild sequence: flatten every entry into the root Names array, order the entries by key, then
 * split them into leaves and parent nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	internal class DockingPaneService
	{
		/// <summary>
		/// Root of the tree; the other methods change it in place, except Balance, which replaces
		/// it with a new root.
		/// </summary>
		private PdfCosDictionary m_names;

		internal DockingPaneService(PdfCosDictionary names)
		{
			m_names = names;
		}

		/// <summary>
		/// Builds a root that has only Kids, holding one leaf with an empty Names array and a
		/// Limits pair, so the first Add goes through the Kids path and finds a leaf to insert
		/// into.
		/// </summary>
		internal DockingPaneService()
		{
			PdfCosDictionary limits = new PdfCosDictionaryContainer();
			limits[PdfNames.Names] = new PdfCosArray();
			limits[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] {new PdfCosString(""), new PdfCosString("") });
			PdfCosArray kids = new PdfCosArray();
			kids.Add(limits);
			m_names = new PdfCosDictionaryContainer();
			m_names[PdfNames.Kids] = kids;
		}

		internal PdfCosDictionary Names 
		{
			get
			{
				return m_names;
			}
		}

		internal void Add(string name, PdfCosObject obj)
		{
			if(m_names[PdfNames.Names] != null)
			{
				Add(m_names[PdfNames.Names] as PdfCosArray, name, obj);
			}
			else
			{
				PdfCosArray kids = m_names[PdfNames.Kids] as PdfCosArray;
				// Order returns the path from a top-level kid down to the chosen leaf; SetLimits
				// widens every node on that path before the leaf receives the pair, creating the
				// leaf's Names array if it lacks one.
				List<PdfCosDictionary> nodes = Order(kids, name);
				SetLimits(nodes, name);
				PdfCosDictionary node = nodes[nodes.Count - 1];
				PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
				if(names == null)
				{
					names = new PdfCosArray();
					node[PdfNames.Names] = names;
				}
				Add(names, name, obj);
			}
		}

		internal void Remove(string name)
		{
			if(m_names[PdfNames.Names] != null)
			{
				Remove(m_names[PdfNames.Names] as PdfCosArray, name);
			}
			else
			{
				PdfCosArray kids = m_names[PdfNames.Kids] as PdfCosArray;
				// ResolveCurrent's list is never empty, and its last element is null when no
				// node's limits contain the key, which the null check covers.
				List<PdfCosDictionary> nodes = ResolveCurrent(kids, name);
				PdfCosDictionary node = nodes[nodes.Count - 1];
				if(node != null)
				{
					PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
					Remove(names, name);
				}
			}
		}

		internal PdfCosObject GetValue(string name)
		{
			PdfCosObject result = null;
			if(m_names[PdfNames.Names] != null)
			{
				result = GetValue(m_names[PdfNames.Names] as PdfCosArray, name);
			}
			else
			{
				PdfCosArray kids = m_names[PdfNames.Kids] as PdfCosArray;
				List<PdfCosDictionary> nodes = ResolveCurrent(kids, name);
				PdfCosDictionary node = nodes[nodes.Count - 1];
				if(node != null)
				{
					PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
					result = GetValue(names, name);
				}
			}
			return result;
		}

		/// <summary>
		/// Only the root Names arrays are merged, and Kids of either tree are ignored; the appended
		/// pairs are not re-sorted, so the result is in key order only after Sort.
		/// </summary>
		internal void Combine(DockingPaneService service)
		{
			PdfCosArray names = m_names[PdfNames.Names] as PdfCosArray;
			PdfCosArray serviceNames = service.Names[PdfNames.Names] as PdfCosArray;
			if(serviceNames != null)
			{
				if(names == null)
				{
					m_names[PdfNames.Names] = serviceNames;
				}
				else
				{
					names.AddRange(serviceNames);
				}
			}
		}

		/// <summary>
		/// Inserts before the first key that compares ordinally greater, keeping a sorted array
		/// sorted; equal keys go after existing ones. Example: with keys "a" at 0 and "c" at 2,
		/// adding "b" stops at index 2, so "b" lands at 2, its value at 3, and "c" moves to 4.
		/// </summary>
		private void Add(PdfCosArray array, string key, PdfCosObject value)
		{
			int index = 0;
			for(index = 0; index < array.Length; index += 2)
			{
				if(string.CompareOrdinal((array[index] as PdfCosString).Value, key) > 0)
				{
					break;
				}
			}
			array.Insert(index, new PdfCosString(key));
			array.Insert(index + 1, value);
		}

		private void Remove(PdfCosArray array, string key)
		{
			int index = 0;
			for(index = 0; index < array.Length; index += 2)
			{
				if(string.CompareOrdinal((array[index] as PdfCosString).Value, key) == 0)
				{
					// The value is removed before its key so that index still points at the key;
					// only the first matching pair is removed.
					array.RemoveAt(index + 1);
					array.RemoveAt(index);
					break;
				}
			}
		}

		/// <summary>
		/// Scans the keys at even positions and returns null when the key is absent.
		/// </summary>
		private PdfCosObject GetValue(PdfCosArray array, string key)
		{
			PdfCosObject result = null;
			for(int index = 0; index < array.Length; index += 2)
			{
				if(string.CompareOrdinal((array[index] as PdfCosString).Value, key) == 0)
				{
					result = array[index + 1];
					break;
				}
			}
			return result;
		}

		private List<PdfCosDictionary> Order(PdfCosArray array, string key)
		{
			List<PdfCosDictionary> result = new List<PdfCosDictionary>();
			Order(array, key, result);
			return result;
		}

		/// <summary>
		/// Takes the first child whose max is at or above the key, or the last child when the key
		/// is above every max. It then recurses into that child's Kids, and a child without Kids
		/// ends the walk as the leaf. Example: for children limited [a,c] and [d,f], key "e" picks
		/// the second, "b" the first, and "z" the second via the last-child rule.
		/// </summary>
		private void Order(PdfCosArray array, string key, List<PdfCosDictionary> nodes)
		{
			PdfCosDictionary node = null;
			for(int index = 0; index < array.Length; index++)
			{
				node = null;
				PdfCosDictionary dictionary = array[index] as PdfCosDictionary;
				PdfCosArray limits = dictionary[PdfNames.Limits] as PdfCosArray;
				string min = (limits[0] as PdfCosString).Value;
				string max = (limits[1] as PdfCosString).Value;
				if(string.CompareOrdinal(key, max) <= 0)
				{
					node = dictionary;
				}
				else if(index == array.Length - 1)
				{
					node = dictionary;
				}
				if(node != null)
				{
					nodes.Add(node);
					PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
					if(kids != null)
					{
						Order(kids, key, nodes);
						return;
					}
					else
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Walks the path from leaf to root, lowering min or raising max in place when the key
		/// falls outside them, and flags the changed limits array as modified.
		/// </summary>
		private void SetLimits(List<PdfCosDictionary> nodes, string key)
		{
			for(int index = nodes.Count - 1; index >= 0; index--)
			{
				PdfCosArray limits = nodes[index][PdfNames.Limits] as PdfCosArray;
				string min = (limits[0] as PdfCosString).Value;
				string max = (limits[1] as PdfCosString).Value;
				if(string.CompareOrdinal(key, min) < 0)
				{
					(limits[0] as PdfCosString).Value = key;
					limits.IsModified = true;
				}
				if(string.CompareOrdinal(key, max) > 0)
				{
					(limits[1] as PdfCosString).Value = key;
					limits.IsModified = true;
				}
			}
		}

		private List<PdfCosDictionary> ResolveCurrent(PdfCosArray array, string key)
		{
			List<PdfCosDictionary> result = new List<PdfCosDictionary>();
			ResolveCurrent(array, key, result);
			return result;
		}

		/// <summary>
		/// Unlike Order, a child is taken only when min &lt;= key &lt;= max; if no child at a level
		/// qualifies, a null is appended, so the caller's last element is the matching leaf or
		/// null.
		/// </summary>
		private void ResolveCurrent(PdfCosArray array, string key, List<PdfCosDictionary> nodes)
		{
			bool done = false;
			for(int index = 0; index < array.Length; index++)
			{
				PdfCosDictionary dictionary = array[index] as PdfCosDictionary;
				PdfCosArray limits = dictionary[PdfNames.Limits] as PdfCosArray;
				string min = (limits[0] as PdfCosString).Value;
				string max = (limits[1] as PdfCosString).Value;
				if(string.CompareOrdinal(key, min) >= 0)
				{
					if(string.CompareOrdinal(key, max) <= 0)
					{
						nodes.Add(dictionary);
						PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;
						if(kids != null)
						{
							ResolveCurrent(kids, key, nodes);
						}
						done = true;
						break;
					}
				}
			}

			if(!done)
			{
				nodes.Add(null);
			}
		}

		/// <summary>
		/// Gathers the root's own Names, then each kid's entries depth-first, into a new array that
		/// replaces the root Names; the root keeps its Kids entry.
		/// </summary>
		internal void AlignNames()
		{
			PdfCosArray result = new PdfCosArray();
			Align(result, m_names);
			m_names[PdfNames.Names] = result;
		}

		private void Align(PdfCosArray array, PdfCosDictionary section)
		{
			PdfCosArray sectionNames = section[PdfNames.Names] as PdfCosArray;
			if(sectionNames != null)
			{
				int length = sectionNames.Length / 2;
				for(int index = 0; index < length; index++)
				{
					PdfCosString name = sectionNames[2 * index] as PdfCosString;
					PdfCosDictionary obj = sectionNames[2 * index + 1] as PdfCosDictionary;
					// Only pairs with a string key and a dictionary value are kept.
					if(name != null && obj != null)
					{
						array.Add(name);
						array.Add(obj);
					}
				}
			}

			PdfCosArray kids = section[PdfNames.Kids] as PdfCosArray;
			if(kids != null)
			{
				for(int index = 0; index < kids.Length; index++)
				{
					PdfCosDictionary kid = kids[index] as PdfCosDictionary;
					Align(array, kid);
				}
			}
		}

		/// <summary>
		/// Requires the root Names array to exist, as it does after AlignNames.
		/// </summary>
		internal bool HasNames()
		{
			return (m_names[PdfNames.Names] as PdfCosArray).Length > 0;
		}

		/// <summary>
		/// Bubble sort on the keys at even positions, moving each value with its key, repeated
		/// until a full pass makes no swap.
		/// </summary>
		internal void Sort()
		{
			PdfCosArray names = m_names[PdfNames.Names] as PdfCosArray;

			bool sorted = false;
			while(!sorted)
			{
				sorted = true;
				for(int index = 2; index < names.Length; index+=2)
				{
					if(string.CompareOrdinal((names[index - 2] as PdfCosString).Value, (names[index] as PdfCosString).Value) > 0)
					{
						PdfCosObject t = names[index - 2];
						names[index - 2] = names[index];
						names[index] = t;
						t = names[index - 1];
						names[index - 1] = names[index + 1];
						names[index + 1] = t;
						sorted = false;
					}
				}
			}
		}

		/// <summary>
		/// Splits the root Names array into leaves of at most maxKidCount pairs, then groups nodes
		/// into parents of at most maxKidCount kids, level by level, until one node remains as the
		/// new root. maxKidCount must be positive, or the modulo throws. Example: five pairs with
		/// maxKidCount 2 give leaves of 2, 2 and 1 pairs, then parents over 2 and 1 leaves, then
		/// one root.
		/// </summary>
		internal void Balance(int maxKidCount)
		{
			PdfCosArray names = m_names[PdfNames.Names] as PdfCosArray;
			int count = names.Length / 2;

			List<PdfCosDictionaryContainer> result = new List<PdfCosDictionaryContainer>();
			List<PdfCosDictionaryContainer> sl0 = new List<PdfCosDictionaryContainer>();

			PdfCosArray namesBalance = new PdfCosArray();
			
			PdfCosDictionaryContainer currentNames = new PdfCosDictionaryContainer(PdfNames.Names, namesBalance);
			for(int index = 0; index < count; index++)
			{
				// A new leaf begins at every multiple of maxKidCount. The finished leaf's Limits
				// are its first and last keys, which match its range only if Sort ran first.
				if(index != 0 && index % maxKidCount == 0)
				{
					currentNames[PdfNames.Limits] = new PdfCosArray(new PdfCosString((namesBalance[0] as PdfCosString).Value), new PdfCosString((namesBalance[namesBalance.Length - 2] as PdfCosString).Value));
					result.Add(currentNames);
					currentNames = null;
					if(index < count)
					{
						namesBalance = new PdfCosArray();
						currentNames = new PdfCosDictionaryContainer(PdfNames.Names, namesBalance);
					}
				}
				namesBalance.Add(names[2 * index]);
				namesBalance.Add(names[2 * index + 1]);
			}
			if(currentNames != null)
			{
				// A lone leaf becomes the root and gets no Limits.
				if(result.Count > 0)
				{
					currentNames[PdfNames.Limits] = new PdfCosArray(new PdfCosString((namesBalance[0] as PdfCosString).Value), new PdfCosString((namesBalance[namesBalance.Length - 2] as PdfCosString).Value));
				}
				result.Add(currentNames);
			}
			
			while(result.Count > 1)
			{
				PdfCosArray kids = new PdfCosArray();
				currentNames = new PdfCosDictionaryContainer(PdfNames.Kids, kids);
				for(int index = 0; index < result.Count; index++)
				{
					if(index != 0 && index % maxKidCount == 0)
					{
						// The parent's limits reuse the first kid's min string object and the last
						// kid's max string object.
						PdfCosString min = ((((kids[0] as PdfCosDictionary)[PdfNames.Limits]) as PdfCosArray)[0]) as PdfCosString;
						PdfCosString max = ((((kids[kids.Length - 1] as PdfCosDictionary)[PdfNames.Limits]) as PdfCosArray)[1]) as PdfCosString;
						currentNames[PdfNames.Limits] = new PdfCosArray(min, max);
						sl0.Add(currentNames);
						currentNames = null;
						if(index < result.Count)
						{
							kids = new PdfCosArray();
							currentNames = new PdfCosDictionaryContainer(PdfNames.Kids, kids);
						}
					}
					kids.Add(result[index]);
				}

				if(currentNames != null)
				{
					PdfCosString min = ((((kids[0] as PdfCosDictionary)[PdfNames.Limits]) as PdfCosArray)[0]) as PdfCosString;
					PdfCosString max = ((((kids[kids.Length - 1] as PdfCosDictionary)[PdfNames.Limits]) as PdfCosArray)[1]) as PdfCosString;
					currentNames[PdfNames.Limits] = new PdfCosArray(min, max);
					sl0.Add(currentNames);
				}
				// The finished parent level becomes the input for the next pass.
				result = sl0;
				sl0 = new List<PdfCosDictionaryContainer>();
			}
			// With zero pairs, result holds a single leaf with an empty Names array.
			m_names = result[0];
		}
	}
}
