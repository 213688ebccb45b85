/*
 * Number tree in COS form: key/value pairs in /Nums arrays, with keys as PdfCosNumber at even
 * indices and values at the odd index after each key. The pairs sit either on the root itself or
 * in leaves under /Kids, whose /Limits give each node's key range. Each operation uses the root's
 * /Nums directly when present. Otherwise it walks a path from the root's kids down to a leaf:
 * FindInsertPath picks where a new key goes and UpdateLimits widens ranges along it, while
 * FindPath finds the leaf whose range holds the key.
 */
namespace Mivoza.Pdf.NetStandard
{
	using System.Collections.Generic;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	internal class SelectionTree
	{
		private PdfCosDictionary treeRoot;
		/// <summary>
		/// A new tree is a root with /Kids holding one empty leaf with Limits [0 0]. Because limits
		/// only ever widen, that leaf's range always includes 0; inserting 5 first gives Limits [0
		/// 5].
		/// </summary>
		internal SelectionTree()
		{
			PdfCosDictionaryContainer dictionary = new PdfCosDictionaryContainer();
			dictionary[PdfNames.Nums] = new PdfCosArray();
			PdfCosArray limits = new PdfCosArray();
			limits.Add(new PdfCosNumber(0));
			limits.Add(new PdfCosNumber(0));
			dictionary[PdfNames.Limits] = limits;
			PdfCosArray kids = new PdfCosArray();
			kids.Add(dictionary);
			this.treeRoot = new PdfCosDictionaryContainer();
			this.treeRoot[PdfNames.Kids] = kids;
		}
		internal SelectionTree(PdfCosDictionary treeRoot)
		{
			this.treeRoot = treeRoot;
		}
		internal PdfCosDictionary RootDictionary
		{
			get
			{
				return treeRoot;
			}
		}
		internal void InsertPair(int key, PdfCosObject value)
		{
			if (this.treeRoot[PdfNames.Nums] != null)
			{
				InsertNumber(this.treeRoot[PdfNames.Nums] as PdfCosArray, key, value);
			}
			else
			{
				PdfCosArray kids = this.treeRoot[PdfNames.Kids] as PdfCosArray;
				List<PdfCosDictionary> path = FindInsertPath(kids, key);
				UpdateLimits(path, key);
				PdfCosDictionary dictionary = path[path.Count - 1];
				// A leaf reached on the path may lack /Nums, so one is created before inserting.
				PdfCosArray nums = dictionary[PdfNames.Nums] as PdfCosArray;
				if (nums == null)
				{
					nums = new PdfCosArray();
					dictionary[PdfNames.Nums] = nums;
				}
				InsertNumber(nums, key, value);
			}
		}
		/// <summary>
		/// Removes only the first pair with the key and does nothing when the key is not found.
		/// Limits are never narrowed.
		/// </summary>
		internal void RemovePair(int key)
		{
			if (this.treeRoot[PdfNames.Nums] != null)
			{
				RemoveNumber(this.treeRoot[PdfNames.Nums] as PdfCosArray, key);
			}
			else
			{
				PdfCosArray kids = this.treeRoot[PdfNames.Kids] as PdfCosArray;
				List<PdfCosDictionary> path = FindPath(kids, key);
				PdfCosDictionary dictionary = path[path.Count - 1];
				if (dictionary != null)
				{
					PdfCosArray nums = dictionary[PdfNames.Nums] as PdfCosArray;
					RemoveNumber(nums, key);
				}
			}
		}
		/// <summary>
		/// Returns the value of the first pair with the key, or null when no leaf range contains
		/// the key or the leaf lacks it.
		/// </summary>
		internal PdfCosObject FindValue(int key)
		{
			PdfCosObject result = null;
			if (this.treeRoot[PdfNames.Nums] != null)
			{
				result = FindNumber(this.treeRoot[PdfNames.Nums] as PdfCosArray, key);
			}
			else
			{
				PdfCosArray kids = this.treeRoot[PdfNames.Kids] as PdfCosArray;
				List<PdfCosDictionary> path = FindPath(kids, key);
				PdfCosDictionary dictionary = path[path.Count - 1];
				if (dictionary != null)
				{
					PdfCosArray nums = dictionary[PdfNames.Nums] as PdfCosArray;
					result = FindNumber(nums, key);
				}
			}
			return result;
		}
		/// <summary>
		/// Inserts before the first key greater than key, which keeps keys ascending. An equal key
		/// goes after the existing ones, so duplicates are kept rather than replaced. Example: with
		/// [1 a 5 b], key 3 stops at offset 2, giving [1 a 3 x 5 b]; key 9 stops at offset 4 and is
		/// appended.
		/// </summary>
		private void InsertNumber(PdfCosArray nums, int key, PdfCosObject value)
		{
			uint offset = 0;
			for (offset = 0; offset < nums.Length; offset = offset + 2)
			{
				PdfCosNumber currentNumber = nums[(int)offset] as PdfCosNumber;
				if (currentNumber.Value > key)
				{
					break;
				}
			}
			nums.Insert((int)offset, new PdfCosNumber(key));
			nums.Insert((int)offset + 1, value);
		}
		private void RemoveNumber(PdfCosArray nums, int key)
		{
			uint offset = 0;
			for (offset = 0; offset < nums.Length; offset = offset + 2)
			{
				PdfCosNumber currentNumber = nums[(int)offset] as PdfCosNumber;
				if (currentNumber.Value == key)
				{
					// The value is removed before the key, so offset still points at the key.
					nums.RemoveAt((int)offset + 1);
					nums.RemoveAt((int)offset);
					return;
				}
			}
		}
		private PdfCosObject FindNumber(PdfCosArray nums, int key)
		{
			PdfCosObject result = null;
			uint offset = 0;
			while (offset < nums.Length)
			{
				PdfCosNumber currentNumber = nums[(int)offset] as PdfCosNumber;
				if (currentNumber.Value == key)
				{
					result = nums[(int)(offset + 1)];
					break;
				}
				offset = offset + 2;
			}
			return result;
		}
		private List<PdfCosDictionary> FindInsertPath(PdfCosArray kids, int key)
		{
			List<PdfCosDictionary> path = new List<PdfCosDictionary>();
			FindInsertPath(kids, key, path);
			return path;
		}
		/// <summary>
		/// At each level this picks the first node whose upper limit is at least key, or the last
		/// node when key is above them all, and follows its Kids until it reaches a node with none.
		/// Example: with siblings [0 10] and [11 20], key 15 and key 30 both pick the second node,
		/// and UpdateLimits then raises its upper limit to 30. Lower limits are not checked.
		/// </summary>
		private void FindInsertPath(PdfCosArray nodes, int key, List<PdfCosDictionary> path)
		{
			PdfCosDictionary selectedNode = null;
			uint offset = 0;
			while (offset < nodes.Length)
			{
				selectedNode = null;
				PdfCosDictionary dictionary = nodes[(int)offset] as PdfCosDictionary;
				PdfCosArray limits = dictionary[PdfNames.Limits] as PdfCosArray;
				double minimumBound = (limits[0] as PdfCosNumber).Value;
				int maximumBound = (int)(limits[1] as PdfCosNumber).Value;
				if (key <= maximumBound)
				{
					selectedNode = dictionary;
				}
				else if (offset == nodes.Length - 1)
				{
					selectedNode = dictionary;
				}
				if (selectedNode != null)
				{
					path.Add(selectedNode);
					PdfCosArray kids = selectedNode[PdfNames.Kids] as PdfCosArray;
					if (kids == null)
					{
						break;
					}
					FindInsertPath(kids, key, path);
					return;
				}
				offset += 1;
			}
		}
		/// <summary>
		/// Widens each node on the path, so a node's range covers every key inserted beneath it.
		/// </summary>
		private void UpdateLimits(List<PdfCosDictionary> path, int key)
		{
			for (int offset = 0; offset < path.Count; offset++)
			{
				PdfCosArray limits = path[offset][PdfNames.Limits] as PdfCosArray;
				int minimumBound = (int)(limits[0] as PdfCosNumber).Value;
				int maximumBound = (int)(limits[1] as PdfCosNumber).Value;
				if (key < minimumBound)
				{
					(limits[0] as PdfCosNumber).Value = key;
					limits.IsModified = true;
				}
				if (key > maximumBound)
				{
					(limits[1] as PdfCosNumber).Value = key;
					limits.IsModified = true;
				}
			}
		}
		private List<PdfCosDictionary> FindPath(PdfCosArray kids, int key)
		{
			List<PdfCosDictionary> path = new List<PdfCosDictionary>();
			FindPath(kids, key, path);
			return path;
		}
		/// <summary>
		/// At each level this follows the first node whose limits contain key. When no node at a
		/// level matches, null is appended, so callers test only the last entry. Example: with [0
		/// 10] and [11 20], key 15 goes into the second node, while key 25 appends null.
		/// </summary>
		private void FindPath(PdfCosArray nodes, int key, List<PdfCosDictionary> path)
		{
			bool foundPath = false;
			uint offset = 0;
			while (offset < nodes.Length)
			{
				PdfCosDictionary dictionary = nodes[(int)offset] as PdfCosDictionary;
				PdfCosArray limits = dictionary[PdfNames.Limits] as PdfCosArray;
				int minimumBound = (int)(limits[0] as PdfCosNumber).Value;
				int maximumBound = (int)(limits[1] as PdfCosNumber).Value;
				if (key >= minimumBound)
				{
					if (key <= maximumBound)
					{
						path.Add(dictionary);
						PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;
						if (kids != null)
						{
							FindPath(kids, key, path);
						}
						foundPath = true;
						break;
					}
				}
				offset += 1;
			}
			if (!foundPath)
			{
				path.Add(null);
			}
		}
	}
}
