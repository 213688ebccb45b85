/*
 * Manages a PDF name tree: string keys kept in ordinal order in /Names arrays of alternating keys
 * and values, with /Kids and /Limits nodes above the leaves. Each instance wraps one root
 * dictionary, which holds its pairs either directly in /Names or in leaves reached through /Kids.
 * InsertName, RemoveName and LookupName use a root /Names array when there is one, and otherwise
 * route by /Limits. To rebuild a tree, FlattenNames copies every pair onto the root, SortNames
 * orders them, and BuildBalancedTree splits the sorted pairs into leaves and groups those under a
 * new root. EnumeratePairs reads a loaded tree without an instance.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Helper class for Name Tree.
    /// </summary>
    internal class PcitureResolver
    {
        /// <summary>
        /// The root node; BuildBalancedTree replaces it with a new object, so NameTreeDictionary
        /// must be read again after a rebuild.
        /// </summary>
        private PdfCosDictionary nameTreeDictionary;

        internal PcitureResolver()
        {
            // The default tree is a /Kids root over one leaf with an empty /Names array and a
            // two-entry /Limits array, so the insert path search always finds a leaf and its
            // /Limits reads succeed.
            PdfCosDictionary rootNameTreeNode = new PdfCosDictionaryContainer();
            rootNameTreeNode[PdfNames.Names] = new PdfCosArray();
            rootNameTreeNode[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] {new PdfCosString(""), new PdfCosString("")});
            PdfCosArray kids = new PdfCosArray();
            kids.Add(rootNameTreeNode);
            this.nameTreeDictionary = new PdfCosDictionaryContainer();
            this.nameTreeDictionary[PdfNames.Kids] = kids;
        }

        internal PcitureResolver(PdfCosDictionary nameTreeDictionary)
        {
            // The given dictionary becomes the root as it is; edits through this instance change
            // that dictionary.
            this.nameTreeDictionary = nameTreeDictionary;
        }

        /// <summary>
        /// The key and value pairs of a loaded name tree, in key order of its leaves. Nodes are
        /// compared by reference, so a tree whose /Kids point back is walked once.
        /// </summary>
        internal static IEnumerable<KeyValuePair<PdfCosString, PdfCosObject>> EnumeratePairs(PdfCosDictionary root)
        {
            // Visited nodes are kept in a list and checked by reference, so each pop scans all
            // nodes seen so far.
            List<PdfCosDictionary> visited = new List<PdfCosDictionary>();
            Stack<PdfCosDictionary> pending = new Stack<PdfCosDictionary>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                PdfCosDictionary current = pending.Pop();
                if (current == null || visited.Exists(v => ReferenceEquals(v, current)))
                {
                    continue;
                }
                visited.Add(current);

                PdfCosArray names = current[PdfNames.Names] as PdfCosArray;
                if (names != null)
                {
                    // Stepping by two while i + 1 < Length drops a trailing key that has no value;
                    // entries whose key is not a string are skipped.
                    for (int i = 0; i + 1 < names.Length; i += 2)
                    {
                        PdfCosString name = names[i] as PdfCosString;
                        if (name != null)
                        {
                            yield return new KeyValuePair<PdfCosString, PdfCosObject>(name, names[i + 1]);
                        }
                    }
                }

                PdfCosArray kids = current[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    // Kids are pushed last to first so the stack pops them first to last, keeping
                    // leaf order; a kid that is not a dictionary is pushed as null and skipped
                    // when popped.
                    for (int i = kids.Length - 1; i >= 0; i--)
                    {
                        pending.Push(kids[i] as PdfCosDictionary);
                    }
                }
            }
        }

        internal PdfCosDictionary NameTreeDictionary
        {
            get
            {
                return this.nameTreeDictionary;
            }
        }

        /// <summary>
        /// Inserts in ordinal key order; an existing equal key is removed first, so a key holds one
        /// value.
        /// </summary>
        internal void InsertName(string key, PdfCosObject value)
        {
            RemoveName(key);
            // A root with its own /Names array takes the pair there, and any /Kids are not
            // consulted.
            if (this.nameTreeDictionary[PdfNames.Names] != null)
            {
                InsertNamePair(this.nameTreeDictionary[PdfNames.Names] as PdfCosArray, key, value);
            }
            else
            {
                PdfCosArray kids = this.nameTreeDictionary[PdfNames.Kids] as PdfCosArray;
                // The path runs from the chosen top kid down to a leaf, and every node on it has
                // its /Limits widened so the key lies inside each range. At least one kid is
                // needed, since the last path entry is taken as the leaf.
                List<PdfCosDictionary> address = FindNameInsertPath(kids, key);
                WidenNameLimits(address, key);
                PdfCosDictionary rootNameTreeNode = address[address.Count - 1];
                PdfCosArray names = rootNameTreeNode[PdfNames.Names] as PdfCosArray;
                // A leaf without /Names gets a new array before the pair is added.
                if (names == null)
                {
                    names = new PdfCosArray();
                    rootNameTreeNode[PdfNames.Names] = names;
                }
                InsertNamePair(names, key, value);
            }
        }

        internal void RemoveName(string key)
        {
            if (this.nameTreeDictionary[PdfNames.Names] != null)
            {
                RemoveNamePair(this.nameTreeDictionary[PdfNames.Names] as PdfCosArray, key);
            }
            else
            {
                PdfCosArray kids = this.nameTreeDictionary[PdfNames.Kids] as PdfCosArray;
                // A lookup path ending in null means no kid's range holds the key, and nothing is
                // removed.
                List<PdfCosDictionary> address = FindNameLookupPath(kids, key);
                PdfCosDictionary rootNameTreeNode = address[address.Count - 1];
                if (rootNameTreeNode != null)
                {
                    PdfCosArray names = rootNameTreeNode[PdfNames.Names] as PdfCosArray;
                    RemoveNamePair(names, key);
                }
            }
        }

        internal PdfCosObject LookupName(string key)
        {
            PdfCosObject value = null;

            if (this.nameTreeDictionary[PdfNames.Names] != null)
            {
                // Returns the value of the first matching key, or null when none matches; the scan
                // is linear.
                value = FindNameValue(this.nameTreeDictionary[PdfNames.Names] as PdfCosArray, key);
            }
            else
            {
                PdfCosArray kids = this.nameTreeDictionary[PdfNames.Kids] as PdfCosArray;
                List<PdfCosDictionary> address = FindNameLookupPath(kids, key);
                PdfCosDictionary rootNameTreeNode = address[address.Count - 1];
                if (rootNameTreeNode != null)
                {
                    PdfCosArray names = rootNameTreeNode[PdfNames.Names] as PdfCosArray;
                    value = FindNameValue(names, key);
                }
            }

            return value;
        }

        /// <summary>
        /// Names are appended unsorted and may duplicate keys; SortNames can restore order
        /// afterwards.
        /// </summary>
        internal void AppendNames(PcitureResolver nameTree)
        {
            // Only the other tree's root /Names array is read, so a /Kids-shaped tree adds nothing
            // unless it was flattened first.
            PdfCosArray names = this.nameTreeDictionary[PdfNames.Names] as PdfCosArray;
            PdfCosArray nameTreeNames = nameTree.NameTreeDictionary[PdfNames.Names] as PdfCosArray;
            if (nameTreeNames != null)
            {
                if (names == null)
                {
                    // With no /Names here, the other tree's array is assigned to this root rather
                    // than copied pair by pair.
                    this.nameTreeDictionary[PdfNames.Names] = nameTreeNames;
                }
                else
                {
                    names.AddRange(nameTreeNames);
                }
            }
        }

        private void InsertNamePair(PdfCosArray names, string key, PdfCosObject value)
        {
            //find place and insert.
            int index = 0;
            // The loop stops at the first key ordinally greater than the new one, and the pair
            // goes in front of it; if no key is greater, index ends at Length and the pair is
            // appended. Example: [a,1,c,3] with key b stops at index 2, giving [a,1,b,v,c,3].
            for (index = 0; index < names.Length; index = index + 2)
            {
                if (string.CompareOrdinal((names[index] as PdfCosString).Value, key) > 0)
                {
                    break;
                }
            }
            names.Insert(index, new PdfCosString(key));
            names.Insert(index + 1, value);
        }

        private void RemoveNamePair(PdfCosArray names, string key)
        {
            //find place and remove.
            int index = 0;
            for (index = 0; index < names.Length; index = index + 2)
            {
                if (string.CompareOrdinal((names[index] as PdfCosString).Value, key) == 0)
                {
                    // The value is removed before the key so index still points at the key for the
                    // second removal; only the first match is removed.
                    names.RemoveAt(index+1);
                    names.RemoveAt(index);
                    return;
                }
            }
        }

        private PdfCosObject FindNameValue(PdfCosArray names, string key)
        {
            PdfCosObject result = null;
            //find value.
            int index = 0;
            for (index = 0; index < names.Length; index = index + 2)
            {
                if (string.CompareOrdinal((names[index] as PdfCosString).Value, key) == 0)
                {
                    result = names[index + 1];
                    break;
                }
            }
            return result;
        }

        private List<PdfCosDictionary> FindNameInsertPath(PdfCosArray kids, string key)
        {
            List<PdfCosDictionary> result = new List<PdfCosDictionary>();
            FindNameInsertPath(kids, key, result);
            return result;
        }

        private void FindNameInsertPath(PdfCosArray kids, string key, List<PdfCosDictionary> address)
        {
            PdfCosDictionary node = null;
            // Picks the first kid whose upper limit is at or above the key, or else the last kid,
            // then descends until it reaches a node without /Kids. Example: with kid limits [a,c]
            // and [e,g], key b goes to the first kid, d to the second, z to the last.
            for (int index = 0; index < kids.Length; index++)
            {
                node = null;
                PdfCosDictionary kid = kids[index] as PdfCosDictionary;
                PdfCosArray limits = kid[PdfNames.Limits] as PdfCosArray;
                string limitStart = (limits[0] as PdfCosString).Value;
                string limitEnd = (limits[1] as PdfCosString).Value;
                if (string.CompareOrdinal(key, limitEnd) <= 0)
                {
                    node = kid;
                }
                else if (index == kids.Length - 1) //last one, use it.
                {
                    node = kid;
                }
                if (node != null)
                {
                    address.Add(node);
                    PdfCosArray descendantKids = node[PdfNames.Kids] as PdfCosArray;

                    //leaf does not have Kids
                    if (descendantKids != null) //do recursion: find leaf node.
                    {
                        FindNameInsertPath(descendantKids, key, address);
                    }
                    // Returning after the first chosen kid keeps one node per level in the path.
                    return;
                }
            }
        }

        private void WidenNameLimits(List<PdfCosDictionary> address, string key)
        {
            // Widening every node on the path, from top to leaf, keeps each parent's range
            // covering the ranges of its kids.
            for (int index = 0; index < address.Count; index++)
            {
                PdfCosArray limits = address[index][PdfNames.Limits] as PdfCosArray;

                string limitStart = (limits[0] as PdfCosString).Value;
                string limitEnd = (limits[1] as PdfCosString).Value;
                // A key outside a node's range moves that limit; IsModified marks the limits
                // array as changed.
                if (string.CompareOrdinal(key, limitStart) < 0)
                {
                    limits[0] = new PdfCosString(key);
                    limits.IsModified = true;
                }
                if (string.CompareOrdinal(key, limitEnd) > 0)
                {
                    limits[1] = new PdfCosString(key);
                    limits.IsModified = true;
                }
            }
        }

        private List<PdfCosDictionary> FindNameLookupPath(PdfCosArray kids, string key)
        {
            List<PdfCosDictionary> result = new List<PdfCosDictionary>();
            FindNameLookupPath(kids, key, result);
            return result;
        }

        private void FindNameLookupPath(PdfCosArray kids, string key, List<PdfCosDictionary> address)
        {
            bool found = false;
            // A kid is chosen only when low ≤ key ≤ high; with limits [a,c] and [e,g], key d
            // matches no kid and the path ends in null.
            for (int index = 0; index < kids.Length; index++)
            {
                PdfCosDictionary current = kids[index] as PdfCosDictionary;
                PdfCosArray nearLimits = current[PdfNames.Limits] as PdfCosArray;
                string current1LowLimit = (nearLimits[0] as PdfCosString).Value;
                string high1Limit = (nearLimits[1] as PdfCosString).Value;
                if (string.CompareOrdinal(key, current1LowLimit) >= 0)
                {
                    if (string.CompareOrdinal(key, high1Limit) <= 0)
                    {
                        address.Add(current);
                        PdfCosArray descendantKids = current[PdfNames.Kids] as PdfCosArray;
                        if (descendantKids != null)
                        {
                            FindNameLookupPath(descendantKids, key, address);
                        }
                        found = true;
                        break;
                    }
                }
            }
            // Appending null lets callers test only the last path entry; a miss below a matched
            // node also leaves null as the last entry.
            if (!found)
            {
                //no kid found
                address.Add(null);
            }
        }

        /// <summary>
        /// Collects every key and value pair from the whole tree, depth first, into a flat Names
        /// array on the root.
        /// </summary>
        internal void FlattenNames()
        {
            PdfCosArray newNames = new PdfCosArray();
            CollectNamePairs(newNames, nameTreeDictionary);
            // The root keeps its /Kids, but once /Names is set, InsertName, RemoveName and
            // LookupName use only this flat array. Any pairs already on the root come first, since
            // collection starts at the root.
            this.nameTreeDictionary[PdfNames.Names] = newNames;
        }

        private void CollectNamePairs(PdfCosArray names, PdfCosDictionary nameTreeDictionary)
        {
            PdfCosArray values = nameTreeDictionary[PdfNames.Names] as PdfCosArray;
            if (values != null)
            {
                // Halving the length ignores a trailing unpaired entry, and pairs with a
                // non-string key or a null value are dropped.
                int count = values.Length/2;
                for (int index = 0; index < count; index++)
                {
                    PdfCosString keyString = values[2 * index] as PdfCosString;
                    PdfCosObject valueString = values[2 * index + 1];
                    if (keyString != null && valueString != null)
                    {
                        names.Add(keyString);
                        names.Add(valueString);
                    }
                }
            }
            // Kids are visited after the node's own pairs and in array order, so the collected
            // pairs follow the tree's left-to-right order.
            PdfCosArray kids = nameTreeDictionary[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int index = 0; index < kids.Length; index++)
                {
                    PdfCosDictionary node = kids[index] as PdfCosDictionary;
                    CollectNamePairs(names, node);
                }
            }
        }

        internal bool HasNoNames()
        {
            // Requires a Names array on the root, such as one built by FlattenNames.
            return (this.nameTreeDictionary[PdfNames.Names] as PdfCosArray).Length == 0;
        }

        internal void SortNames()
        {
            // Bubble sort over key positions: each swap moves a key and its value together, and
            // passes repeat until one makes no swap, so equal keys keep their order. Example:
            // [c,3,a,1] becomes [a,1,c,3] in one swap, and a second pass confirms it. Needs a root
            // /Names array with string keys.
            PdfCosArray names = this.nameTreeDictionary[PdfNames.Names] as PdfCosArray;
            bool completed = false;
            while (!completed)
            {
                completed = true;
                for (int index = 2; index < names.Length; index = index + 2)
                {
                    if (string.CompareOrdinal((names[index - 2] as PdfCosString).Value, (names[index] as PdfCosString).Value) > 0)
                    {
                        PdfCosObject value = names[index - 2];
                        names[index - 2] = names[index];
                        names[index] = value;
                        value = names[index - 1];
                        names[index - 1] = names[index + 1];
                        names[index + 1] = value;
                        completed = false;
                    }
                }
            }
        }

        internal void BuildBalancedTree(int maxLength)
        {
            // Expects a sorted root /Names array, as FlattenNames followed by SortNames provides,
            // because each leaf takes its /Limits from its first and last keys. maxLength, the
            // largest number of pairs per leaf and of kids per node, must be positive, or the
            // modulo throws.
            var names = this.nameTreeDictionary[PdfNames.Names] as PdfCosArray;
            int count = names.Length / 2;
            List<PdfCosDictionaryContainer> kidList = new List<PdfCosDictionaryContainer>();
            List<PdfCosDictionaryContainer> kids = new List<PdfCosDictionaryContainer>();
            PdfCosArray nameBundle = new PdfCosArray();
            PdfCosDictionaryContainer nameTreeDictionary = new PdfCosDictionaryContainer(new PdfCosObject[] {PdfNames.Names, nameBundle});
            int nameCount;
            for (nameCount = 0; nameCount < count; nameCount++)
            {
                // A leaf is closed when nameCount reaches a multiple of maxLength; its upper limit
                // is the last key, at Length - 2, because values sit at odd positions.
                if (nameCount != 0 && nameCount%maxLength == 0)
                {
                    nameTreeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] { nameBundle[0], nameBundle[nameBundle.Length - 2] });
                    kidList.Add(nameTreeDictionary);
                    nameTreeDictionary = null;
                    if (nameCount < count)
                    {
                        nameBundle = new PdfCosArray();
                        nameTreeDictionary = new PdfCosDictionaryContainer(new PdfCosObject[] { PdfNames.Names, nameBundle });
                    }
                }
                nameBundle.Add(names[2*nameCount]);
                nameBundle.Add(names[2*nameCount + 1]);
            }
            // The last leaf gets /Limits only when other leaves exist. With count ≤ maxLength the
            // single leaf becomes the root without /Limits, and with count 0 its /Names is empty.
            if (nameTreeDictionary != null)
            {
                if (kidList.Count > 0)
                {
                    nameTreeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] { nameBundle[0], nameBundle[nameBundle.Length - 2] });
                }
                kidList.Add(nameTreeDictionary);
            }
            // Each pass groups up to maxLength nodes under a new parent whose limits are the first
            // kid's low and the last kid's high, until one node is left. Example: 5 pairs with
            // maxLength 2 give leaves of 2, 2 and 1 pairs, then one parent over the first two
            // leaves and one over the third, then a root over those two.
            while (kidList.Count > 1)
            {
                PdfCosArray kidBundle = new PdfCosArray();
                nameTreeDictionary = new PdfCosDictionaryContainer(new PdfCosObject[] {PdfNames.Kids, kidBundle});
                for (int index = 0; index < kidList.Count; index++)
                {
                    if (index != 0 && index%maxLength == 0)
                    {
                        PdfCosString low = ((kidBundle[0] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[0] as PdfCosString;
                        PdfCosString high = ((kidBundle[kidBundle.Length - 1] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[1] as PdfCosString;
                        nameTreeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] {low, high});
                        kids.Add(nameTreeDictionary);
                        nameTreeDictionary = null;
                        if (index < kidList.Count)
                        {
                            kidBundle = new PdfCosArray();
                            nameTreeDictionary = new PdfCosDictionaryContainer(new PdfCosObject[] { PdfNames.Kids, kidBundle });
                        }
                    }
                    kidBundle.Add(kidList[index]);
                }
                // The last, possibly partial group is closed the same way; unlike at the leaf
                // level, every parent here gets /Limits, the final root included.
                if (nameTreeDictionary != null)
                {
                    PdfCosString low = ((kidBundle[0] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[0] as PdfCosString;
                    PdfCosString high = ((kidBundle[kidBundle.Length - 1] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[1] as PdfCosString;
                    nameTreeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] { low, high });
                    kids.Add(nameTreeDictionary);
                }
                kidList = kids;
                kids = new List<PdfCosDictionaryContainer>();
            }
            //there is only one left.
            this.nameTreeDictionary = kidList[0];
        }
    }
}
