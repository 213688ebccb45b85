/*
 * Maintains a PDF number tree: sorted key/value pairs stored flat in Nums arrays. These arrays sit
 * either on the root itself or in leaf nodes reached through Kids, where each node's Limits hold
 * its lowest and highest key. Insert, remove and lookup each check first for a Nums array on the
 * root and work on it directly. Otherwise they walk down the Kids, comparing the key with each
 * node's Limits. Insertion always picks some node and widens Limits along the path. Removal and
 * lookup need a range that holds the key, and they leave Limits unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.NetStandard
{
    class ImageProvider
    {
        /// <summary>
        /// Root of the tree. It holds either Nums directly or Kids, and it is edited in place.
        /// </summary>
        PdfCosDictionary treeRoot;
        internal ImageProvider()
        {
            // The default tree is a root with one leaf whose Nums is empty and whose Limits are [0
            // 0]. Limits only widen, so a first key of 7 leaves them at [0 7].
            PdfCosDictionaryContainer nums = new PdfCosDictionaryContainer();
            nums[PdfNames.Nums] = new PdfCosArray();
            PdfCosArray limits = new PdfCosArray();
            limits.Add(new PdfCosNumber(0));
            limits.Add(new PdfCosNumber(0));
            nums[PdfNames.Limits] = limits;

            PdfCosArray kids = new PdfCosArray();
            kids.Add(nums);

            treeRoot = new PdfCosDictionaryContainer();
            treeRoot[PdfNames.Kids] = kids;
        }

        /// <summary>
        /// Wraps an existing tree, which the insert and remove methods edit in place.
        /// </summary>
        internal ImageProvider(PdfCosDictionary treeRoot)
        {
            this.treeRoot = treeRoot;
        }

        internal PdfCosDictionary TreeRoot
        {
            get
            {
                return treeRoot;
            }
        }

        internal void InsertNumberEntry(int key, PdfCosObject value)
        {
            if (this.treeRoot[PdfNames.Nums] != null)
            {
                // A root that holds Nums has no Limits to maintain.
                InsertEntry(this.treeRoot[PdfNames.Nums] as PdfCosArray, key, value);
            }
            else
            {
                PdfCosArray kids = this.treeRoot[PdfNames.Kids] as PdfCosArray;
                List<PdfCosDictionary> pathNode = FindInsertPath(kids, key);
                // Limits are widened before the entry is added. For kids with limits [0 10] and
                // [20 30], key 15 goes to the second kid. Key 40 also goes to that last kid,
                // raising its upper limit to 40.
                UpdateLimits(pathNode, key);
                PdfCosDictionary leafNode = pathNode[pathNode.Count - 1];
                PdfCosArray nums = leafNode[PdfNames.Nums] as PdfCosArray;
                // A selected node without Nums gets a new, empty array.
                if (nums == null)
                {
                    nums = new PdfCosArray();
                    leafNode[PdfNames.Nums] = nums;
                }
                InsertEntry(nums, key, value);
            }
        }

        internal void RemoveNumberEntry(int key)
        {
            if (this.treeRoot[PdfNames.Nums] != null)
            {
                RemoveEntry(this.treeRoot[PdfNames.Nums] as PdfCosArray, key);
            }
            else
            {
                PdfCosArray kids = this.treeRoot[PdfNames.Kids] as PdfCosArray;
                // Removal does not narrow Limits, so they may stay wider than the keys that
                // remain.
                List<PdfCosDictionary> pathNode = FindLookupPath(kids, key);
                PdfCosDictionary leafNode = pathNode[pathNode.Count - 1];
                // A null last path entry means no node's range holds the key, so nothing is
                // removed.
                if (leafNode != null)
                {
                    PdfCosArray nums = leafNode[PdfNames.Nums] as PdfCosArray;
                    RemoveEntry(nums, key);
                }
            }
        }

        internal PdfCosObject LookupNumberEntry(int key)
        {
            PdfCosObject value = null;
            if (this.treeRoot[PdfNames.Nums] != null)
            {
                value = FindEntry(this.treeRoot[PdfNames.Nums] as PdfCosArray, key);
            }
            else
            {
                PdfCosArray kids = this.treeRoot[PdfNames.Kids] as PdfCosArray;
                List<PdfCosDictionary> pathNode = FindLookupPath(kids, key);
                // An absent key gives null, whether no range holds it or the leaf has no matching
                // pair.
                PdfCosDictionary leafNode = pathNode[pathNode.Count - 1];
                if (leafNode != null)
                {
                    PdfCosArray nums = leafNode[PdfNames.Nums] as PdfCosArray;
                    value = FindEntry(nums, key);
                }
            }
            return value;
        }

        private void InsertEntry(PdfCosArray nums, int key, PdfCosObject value)
        {
            // Finds the first key greater than the new one and inserts the pair before it, which
            // keeps keys ascending. For [1 a 5 b], key 3 goes in at index 2. An equal key is not
            // replaced: inserting 5 appends a second pair with key 5 after the first.
            int index = 0;
            for (index = 0; index < nums.Length; index += 2)
            {
                if ((nums[index] as PdfCosNumber).Value > key)
                {
                    break;
                }
            }
            nums.Insert(index, new PdfCosNumber(key));
            nums.Insert(index + 1, value);
        }

        private void RemoveEntry(PdfCosArray nums, int key)
        {
            int index = 0;
            for (index = 0; index < nums.Length; index += 2)
            {
                if ((nums[index] as PdfCosNumber).Value == key)
                {
                    // The value at index+1 is removed first, so the key is still at index for the
                    // second removal. Only the first pair with the key is removed.
                    nums.RemoveAt(index + 1);
                    nums.RemoveAt(index);
                    break;
                }
            }
        }
        private PdfCosObject FindEntry(PdfCosArray nums, int key)
        {
            PdfCosObject value = null;
            // Linear scan over the even key positions. With duplicate keys, the first pair wins.
            for (int index = 0; index < nums.Length; index += 2)
            {
                if ((nums[index] as PdfCosNumber).Value == key)
                {
                    value = nums[index + 1];
                    break;
                }
            }
            return value;
        }
        private List<PdfCosDictionary> FindInsertPath(PdfCosArray kids, int key)
        {
            List<PdfCosDictionary> path = new List<PdfCosDictionary>();
            FindInsertPath(kids, key, path);
            return path;
        }

        private void FindInsertPath(PdfCosArray kids, int key, List<PdfCosDictionary> path)
        {
            PdfCosDictionary selectedNode = null;
            // Chooses the first kid whose upper limit is at least the key, falling back to the
            // last kid when the key exceeds them all. The lower limit is not checked, so a key
            // below the first range goes to the first kid.
            for (int index = 0; index < kids.Length; index++)
            {
                selectedNode = null;
                PdfCosDictionary node = kids[index] as PdfCosDictionary;
                PdfCosArray limits = node[PdfNames.Limits] as PdfCosArray;
                int upperLimit = (int)(limits[1] as PdfCosNumber).Value;
                if (key <= upperLimit)
                {
                    selectedNode = node;
                }
                else if (index == kids.Length - 1)
                {
                    selectedNode = node;
                }
                if (selectedNode != null)
                {
                    path.Add(selectedNode);
                    // Descent stops at a node without Kids. That node becomes the last path entry
                    // and receives the pair.
                    PdfCosArray childKids = selectedNode[PdfNames.Kids] as PdfCosArray;
                    if (childKids != null)
                    {
                        FindInsertPath(childKids, key, path);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Each node on the path, from the root's child down to the leaf, has its Limits stretched
        /// to cover the key. The numbers are changed in place and the array is flagged as modified.
        /// </summary>
        private void UpdateLimits(List<PdfCosDictionary> path, int key)
        {
            int index = 0;
            while (index < path.Count)
            {
                PdfCosArray limits = path[index][PdfNames.Limits] as PdfCosArray;
                int lowerLimit = (int)(limits[0] as PdfCosNumber).Value;
                int upperLimit = (int)(limits[1] as PdfCosNumber).Value;
                if (key < lowerLimit)
                {
                    (limits[0] as PdfCosNumber).Value = key;
                    limits.IsModified = true;
                }
                if (key > upperLimit)
                {
                    (limits[1] as PdfCosNumber).Value = key;
                    limits.IsModified = true;
                }
                index++;
            }
        }

        private List<PdfCosDictionary> FindLookupPath(PdfCosArray kids, int key)
        {
            List<PdfCosDictionary> path = new List<PdfCosDictionary>();
            FindLookupPath(kids, key, path);
            return path;
        }

        private void FindLookupPath(PdfCosArray kids, int key, List<PdfCosDictionary> path)
        {
            bool found = false;
            // Descends into the first kid whose inclusive [lower, upper] range holds the key. For
            // limits [0 10] and [20 30], key 15 matches neither.
            for (int index = 0; index < kids.Length; index++)
            {
                PdfCosDictionary node = kids[index] as PdfCosDictionary;
                PdfCosArray limits = node[PdfNames.Limits] as PdfCosArray;
                int lowerLimit = (int)(limits[0] as PdfCosNumber).Value;
                int upperLimit = (int)(limits[1] as PdfCosNumber).Value;
                if (key >= lowerLimit && key <= upperLimit)
                {
                    path.Add(node);
                    PdfCosArray childKids = node[PdfNames.Kids] as PdfCosArray;
                    if (childKids != null)
                    {
                        FindLookupPath(childKids, key, path);
                    }
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // A level with no matching kid ends the path with null, which the callers read as
                // not found.
                path.Add(null);
            }
        }
    }
}
