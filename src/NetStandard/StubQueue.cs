/*
 * Walks the COS object graph below a container in three ways, each with an explicit stack instead
 * of recursion. EditCondition(saveContext) asks each reachable container to process itself for a
 * save and lists, in pop order, those that report true; it descends only below dictionary
 * containers that did. EditCondition() collects every reachable container as a set, expanding each
 * dictionary container once. ExtractEditor does the same from a given dictionary but leaves out
 * /Page and /Pages containers, and sets that dictionary's /Type to /Page when done. Only arrays,
 * dictionaries and the two container kinds are ever pushed, so indirect references are not
 * followed.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class StubQueue : PdfCosDictionaryContainer
    {
        internal StubQueue()
        {
        }

        internal StubQueue(PdfCosDictionary dictionary) : base(dictionary)
        {
        }

        /// <summary>
        /// Returns containers in the order they are popped; the stack is LIFO, so among siblings
        /// the last one pushed is handled first. Example: keys /A then /B holding containers push A
        /// then B, so B is processed and listed before A. No visited set is kept here, so a
        /// container reached twice is asked again, and whether it is listed again is up to
        /// IsProcessedInContext and ProcessObject.
        /// </summary>
        internal LinkedList<PartitionSite> EditCondition(XmlFileResolver saveContext)
        {
            var stack = new Stack<PdfCosObject>();
            // This container itself is the first object popped.
            stack.Push(this);
            var revisionList = new LinkedList<PartitionSite>();

            while (stack.Count > 0)
            {
                // The context check below applies only to Cos dictionary containers; CosContainer
                // objects always reach ProcessObject.
                PdfCosObject currentObject = stack.Pop();

                // Containers that IsProcessedInContext reports for the current deployment are skipped
                // whole, children included.
                if ((currentObject.Type == PdfCosObjectType.Cos) &&
                    ((currentObject as PdfCosDictionaryContainer).IsProcessedInContext(saveContext.SaveContextId)))
                {
                    continue;
                }

                switch (currentObject.Type)
                {
                    // A CosContainer is listed when ProcessObject reports true, but its contents
                    // are never walked.
                    case PdfCosObjectType.CosContainer:
                        StoreEditor editor = currentObject as StoreEditor;
                        if (editor.ProcessObject(saveContext))
                        {
                            revisionList.AddLast(editor as PartitionSite);
                        }
                        break;
                    case PdfCosObjectType.Cos:
                        PdfCosDictionaryContainer container = currentObject as PdfCosDictionaryContainer;
                        // Only a dictionary container whose ProcessObject returns true is listed
                        // and has its values pushed; on false its whole subtree is left out of
                        // this walk.
                        if (container.ProcessObject(saveContext))
                        {
                            revisionList.AddLast(container as PartitionSite);

                            // Values of other types, such as names, numbers, strings and indirect
                            // references, are not pushed, so an object reachable only through a
                            // reference is not visited.
                            foreach (KeyValuePair<PdfCosName, PdfCosObject> kv in container.BackingDictionary)
                            {
                                // currentObject is reused for the child, since the popped object
                                // is not needed after this point.
                                currentObject = kv.Value;

                                switch (currentObject.Type)
                                {
                                    case PdfCosObjectType.Array:
                                    case PdfCosObjectType.CosContainer:
                                    case PdfCosObjectType.Cos:
                                    case PdfCosObjectType.Dictionary:
                                        stack.Push(currentObject);
                                        break;
                                }
                            }
                        }
                        break;
                    // Plain dictionaries are never listed themselves; they only pass their
                    // container, dictionary and array values on to the stack.
                    case PdfCosObjectType.Dictionary:
                        PdfCosDictionary dictionary = currentObject as PdfCosDictionary;

                        foreach (KeyValuePair<PdfCosName, PdfCosObject> kv in dictionary.BackingDictionary)
                        {
                            currentObject = kv.Value;

                            switch (currentObject.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Cos:
                                case PdfCosObjectType.Dictionary:
                                    stack.Push(currentObject);
                                    break;
                            }
                        }
                        break;
                    // Arrays behave like plain dictionaries, pushing qualifying elements by index
                    // from 0 to Length - 1.
                    case PdfCosObjectType.Array:
                        PdfCosArray array = currentObject as PdfCosArray;

                        for (var i = 0; i < array.Length; ++i)
                        {
                            currentObject = array[i];

                            switch (currentObject.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Cos:
                                case PdfCosObjectType.Dictionary:
                                    stack.Push(currentObject);
                                    break;
                            }
                        }
                        break;
                }
            }

            return revisionList;
        }

        /// <summary>
        /// Builds a set of every container reachable from this one, using a dictionary whose values
        /// are always true. A dictionary container is expanded only the first time it is popped.
        /// The ContainsKey checks before pushing keep already-recorded containers off the stack,
        /// and the check at pop time catches one pushed twice before it was recorded. Example: two
        /// entries pointing at the same unrecorded container push it twice; the first pop records
        /// and expands it, and the second pop finds it recorded and does nothing.
        /// </summary>
        internal Dictionary<PartitionSite, bool> EditCondition()
        {
            var stack = new Stack<PdfCosObject>();
            stack.Push(this);
            Dictionary<PartitionSite, bool> extractHandle = new Dictionary<PartitionSite, bool>();

            while (stack.Count > 0)
            {
                PdfCosObject currentObject = stack.Pop();

                switch (currentObject.Type)
                {
                    // CosContainers are recorded, but their contents are not walked.
                    case PdfCosObjectType.CosContainer:
                        if (!extractHandle.ContainsKey(currentObject as PartitionSite))
                        {
                            extractHandle[currentObject as PartitionSite] = true;
                        }

                        break;
                    case PdfCosObjectType.Cos:
                        PdfCosDictionaryContainer dictionaryContainer = currentObject as PdfCosDictionaryContainer;

                        // The recorded check doubles as the visited mark, so each dictionary
                        // container's values are scanned at most once per call.
                        if (!extractHandle.ContainsKey(dictionaryContainer as PartitionSite))
                        {
                            extractHandle[dictionaryContainer as PartitionSite] = true;

                            string[] keys = dictionaryContainer.Keys;
                            for (var i = 0; i < keys.Length; ++i)
                            {
                                currentObject = dictionaryContainer[keys[i]];

                                // Arrays, dictionaries and CosContainers are pushed without a
                                // check; only dictionary containers are filtered against the set,
                                // because only they are expanded.
                                switch (currentObject.Type)
                                {
                                    case PdfCosObjectType.Array:
                                    case PdfCosObjectType.CosContainer:
                                    case PdfCosObjectType.Dictionary:
                                        stack.Push(currentObject);
                                        break;
                                    case PdfCosObjectType.Cos:
                                        if (!extractHandle.ContainsKey(currentObject as PdfCosDictionaryContainer))
                                        {
                                            stack.Push(currentObject);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    // Plain dictionaries and arrays are never recorded, so one reached along two
                    // paths is walked twice, while containers inside it are still recorded once.
                    case PdfCosObjectType.Dictionary:
                        PdfCosDictionary dictionary = currentObject as PdfCosDictionary;
                        string[] dictionaryKeys = dictionary.Keys;
                        for (var i = 0; i < dictionaryKeys.Length; ++i)
                        {
                            currentObject = dictionary[dictionaryKeys[i]];

                            switch (currentObject.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Dictionary:
                                    stack.Push(currentObject);
                                    break;
                                case PdfCosObjectType.Cos:
                                    if (!extractHandle.ContainsKey(currentObject as PdfCosDictionaryContainer))
                                    {
                                        stack.Push(currentObject);
                                    }
                                    break;
                            }
                        }
                        break;
                    case PdfCosObjectType.Array:
                        PdfCosArray array = currentObject as PdfCosArray;

                        for (var i = 0; i < array.Length; ++i)
                        {
                            currentObject = array[i];

                            switch (currentObject.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Dictionary:
                                    stack.Push(currentObject);
                                    break;
                                case PdfCosObjectType.Cos:
                                    if (!extractHandle.ContainsKey(currentObject as PdfCosDictionaryContainer))
                                    {
                                        stack.Push(currentObject);
                                    }
                                    break;
                            }
                        }
                        break;
                }
            }

            return extractHandle;
        }

        /// <summary>
        /// Collects reachable containers like EditCondition(), starting from the given dictionary
        /// instead of this container. A dictionary container whose /Type is /Page or /Pages is
        /// neither recorded nor walked, so no page or page-tree container enters the result or is
        /// entered.
        /// </summary>
        internal Dictionary<PartitionSite, bool> ExtractEditor(PdfCosDictionary dictionary)
        {
            var stack = new Stack<PdfCosObject>();
            stack.Push(dictionary);
            // /Type is cleared before the walk and set to /Page after it, so the caller's
            // dictionary ends up typed as a page whatever it held before.
            dictionary[PdfNames.Type] = null;

            Dictionary<PartitionSite, bool> cleanHandle = new Dictionary<PartitionSite, bool>();

            while (stack.Count > 0)
            {
                PdfCosObject currentObject = stack.Pop();

                switch (currentObject.Type)
                {
                    case PdfCosObjectType.CosContainer:
                        if (!cleanHandle.ContainsKey(currentObject as PartitionSite))
                        {
                            cleanHandle[currentObject as PartitionSite] = true;
                        }

                        break;
                    case PdfCosObjectType.Cos:
                        PdfCosDictionaryContainer dictionaryContainer = currentObject as PdfCosDictionaryContainer;
                        // A missing /Type reads as the empty default, which matches neither case
                        // and lets the container through to the visited check.
                        var type = dictionaryContainer.GetKeyValueAsString("/Type", "");
                        switch (type)
                        {
                            case "/Page":
                                // This continue applies to the enclosing while loop, so the
                                // container is dropped: it is not recorded and its values are not
                                // pushed.
                                continue;
                            case "/Pages":
                                continue;
                        }

                        // Page filtering happens before the visited check, so page containers
                        // never enter the set however often they are reached.
                        if (!cleanHandle.ContainsKey(dictionaryContainer as PartitionSite))
                        {
                            cleanHandle[dictionaryContainer as PartitionSite] = true;

                            string[] keys = dictionaryContainer.Keys;
                            for (var i = 0; i < keys.Length; ++i)
                            {
                                currentObject = dictionaryContainer[keys[i]];

                                switch (currentObject.Type)
                                {
                                    case PdfCosObjectType.Array:
                                    case PdfCosObjectType.CosContainer:
                                    case PdfCosObjectType.Dictionary:
                                        stack.Push(currentObject);
                                        break;
                                    case PdfCosObjectType.Cos:
                                        if (!cleanHandle.ContainsKey(currentObject as PdfCosDictionaryContainer))
                                        {
                                            stack.Push(currentObject);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    // Plain dictionaries and arrays are walked as in EditCondition() and are not
                    // subject to the /Type filter.
                    case PdfCosObjectType.Dictionary:
                        PdfCosDictionary otherDictionary = currentObject as PdfCosDictionary;
                        string[] otherDictionaryKeys = otherDictionary.Keys;
                        for (var i = 0; i < otherDictionaryKeys.Length; ++i)
                        {
                            currentObject = otherDictionary[otherDictionaryKeys[i]];

                            switch (currentObject.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Dictionary:
                                    stack.Push(currentObject);
                                    break;
                                case PdfCosObjectType.Cos:
                                    if (!cleanHandle.ContainsKey(currentObject as PdfCosDictionaryContainer))
                                    {
                                        stack.Push(currentObject);
                                    }
                                    break;
                            }
                        }
                        break;
                    case PdfCosObjectType.Array:
                        PdfCosArray array = currentObject as PdfCosArray;

                        for (var i = 0; i < array.Length; ++i)
                        {
                            currentObject = array[i];

                            switch (currentObject.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Dictionary:
                                    stack.Push(currentObject);
                                    break;
                                case PdfCosObjectType.Cos:
                                    if (!cleanHandle.ContainsKey(currentObject as PdfCosDictionaryContainer))
                                    {
                                        stack.Push(currentObject);
                                    }
                                    break;
                            }
                        }
                        break;
                }
            }

            // Reached only when the walk completes; an exception during it leaves /Type cleared.
            dictionary[PdfNames.Type] = PdfNames.Page;
            return cleanHandle;
        }
    }
}
