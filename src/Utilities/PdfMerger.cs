/*
 * Merges several PDF inputs into one document by grafting later files' catalog structures onto the
 * first file. The first appended file becomes the main file, and its page tree root is wrapped in
 * a new Pages node. Each later file's page tree, outlines, optional content and AcroForm fields
 * are then linked into that main catalog. Dests, JavaScript and EmbeddedFiles name trees from
 * every file go into three shared accumulators and are only sorted, balanced and written into the
 * catalog when Save runs. AppendFile must therefore run at least once before Save, because Save
 * works on the main file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Utilities
{
    /// <summary>
    /// Represents a PdfMerger class.
    /// </summary>
    public class PdfMerger
    {
        #region Variables
        /// <summary>
        /// Stays null until the first AppendFile call, which makes the first input the document
        /// that every later input is merged into.
        /// </summary>
        PdfFile mainFile;
        /// <summary>
        /// Accumulators for the Dests, JavaScript and EmbeddedFiles name trees, collected from
        /// every appended file and turned into output trees only in BuildNamesDictionary.
        /// </summary>
        PcitureResolver destsNameTree;
        PcitureResolver javaScriptNameTree;
        PcitureResolver embeddedFilesNameTree;
        #endregion

        #region Constructors

        /// <summary>
        /// Each accumulator starts from its own container holding an empty Names array, so
        /// BuildNamesDictionary skips a tree that no input contributed to.
        /// </summary>
        public PdfMerger()
        {
            destsNameTree = new PcitureResolver(new PdfCosDictionaryContainer(PdfNames.Names, new PdfCosArray()));
            javaScriptNameTree = new PcitureResolver(new PdfCosDictionaryContainer(PdfNames.Names, new PdfCosArray()));
            embeddedFilesNameTree = new PcitureResolver(new PdfCosDictionaryContainer(PdfNames.Names, new PdfCosArray()));
        }

        #endregion



        /// <summary>
        /// Merge files and save resulted file.
        /// </summary>
        /// <param name="output">The PDF stream into which the resulting file is copied.</param>
        /// <param name="input">The PDF streams that are merged.</param>
        public static void MergeFiles(Stream output, params Stream[] input)
        {
            // A null or empty input list is rejected before any merger work starts.
            if (input == null || input.Length == 0) { throw new ArgumentException("inputFiles cannot be null or empty"); }

            PdfMerger merger = new PdfMerger();
            for (int i = 0; i < input.Length; ++i)
            {
                merger.AppendFile(input[i]);
            }
            // Inputs are appended in argument order, so the first stream's page tree, outlines and
            // forms come first in the result.
            merger.Save(output);
        }

        /// <summary>
        /// Merge files and save resulted file.
        /// </summary>
        /// <param name="fileName">The PDF file into which the document is copied.</param>
        /// <param name="securityHandler">The security handler that controls encryption and user access permissions. The system validates access based on the results of PdfSecurityHandler.ValidateUserPassword and PdfSecurityHandler.ValidateOwnerPassword methods. Pass null to allow unrestricted access.</param>
        /// <param name="enableObjectCompression">If true PDF objects are compressed to reduce resulting file size.</param>
        public void Save(string fileName, PdfSecurityHandler securityHandler = null, bool enableObjectCompression = false)
        {
            // File.Create overwrites an existing file, and the using block closes it even if
            // saving throws.
            using (FileStream stream = File.Create(fileName))
            {
                this.Save(stream, securityHandler, enableObjectCompression);
                stream.Flush();
            }
        }

        /// <summary>
        /// Merge files and save resulted file.
        /// </summary>
        /// <param name="output">The PDF stream into which the resulting file is copied.</param>
        /// <param name="securityHandler">The security handler that controls encryption and user access permissions. The system validates access based on the results of PdfSecurityHandler.ValidateUserPassword and PdfSecurityHandler.ValidateOwnerPassword methods. Pass null to allow unrestricted access.</param>
        /// <param name="enableObjectCompression">If true PDF objects are compressed to reduce resulting file size.</param>
        public void Save(Stream output, PdfSecurityHandler securityHandler = null, bool enableObjectCompression = false)
        {
            // random file id
            byte[] elementId = new byte[16];
            // A fresh random 16-byte identifier is generated on every Save call, so two saves of
            // the same merger get different file IDs.
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(elementId);
            }

            // Building sorts the accumulated names, so it has to happen here, after every
            // AppendFile call has added its names.
            PdfCosDictionary names = BuildNamesDictionary();
            if (names.BackingDictionary.Count > 0)
            {
                // A non-empty result replaces whatever Names entry the main catalog already had,
                // which is safe because that entry's trees were read into the accumulators when
                // the first file was appended.
                mainFile.PdfCatalog[PdfNames.Names] = names;
            }

            // imitate Save process from document
            if (securityHandler != null)
            {
                // The handler receives the same identifier that is passed to the writer below, and
                // it must get it before InitializeEncryption runs.
                securityHandler.DocumentId = elementId;
                securityHandler.InitializeEncryption();
            }

            // The same identifier goes both to the security handler above and to the writer.
            mainFile.Save(output, elementId, securityHandler, enableObjectCompression);
        }

        /// <summary>
        /// Appends file to resulted file.
        /// </summary>
        /// <param name="input">The pdf stream that need to be appended.</param>
        /// <param name="password">The string that represents password to open.</param>
        public void AppendFile(Stream input, string password = null)
        {
            // Opened with the given password; later inputs keep their own objects and are
            // referenced from the main file's catalog.
            PdfFile appendedFile = new PdfFile(input, password, null);
            // First input: it becomes the main file, and its page root is wrapped so later page
            // trees can be added as sibling kids.
            if (mainFile == null)
            {
                mainFile = appendedFile;

                // The original root is read before the catalog entry is replaced below; a catalog
                // without a Pages dictionary makes the next lines fail.
                PdfCosDictionary pages = mainFile.PdfCatalog[PdfNames.Pages] as PdfCosDictionary;
                var newPages = new PdfCosDictionaryContainer();

                newPages[PdfNames.Type] = PdfNames.Pages;
                // The wrapper starts with the original page count, or 0 when Count is missing, for
                // example 3 for a three-page first file.
                newPages[PdfNames.Count] = new PdfCosNumber(pages.GetKeyValueAsInt(PdfNames.Count, 0));

                PdfCosArray kids = new PdfCosArray();
                kids.Add(pages);
                newPages[PdfNames.Kids] = kids;

                // The old root now points up to the wrapper, so the tree stays linked in both
                // directions.
                pages[PdfNames.Parent] = newPages;

                // From here on AppendPages always finds a root with a Kids array.
                mainFile.PdfCatalog[PdfNames.Pages] = newPages;

                // The first file's own name trees go into the accumulators, because Save later
                // replaces its Names entry.
                var names = mainFile.PdfCatalog[PdfNames.Names] as PdfCosDictionary;
                this.AppendNameTree(destsNameTree, names, PdfNames.Dests);
                this.AppendNameTree(javaScriptNameTree, names, PdfNames.JavaScript);
                this.AppendNameTree(embeddedFilesNameTree, names, PdfNames.EmbeddedFiles);
                return;
            }

            // The order of steps matters little for correctness because each step touches a
            // separate catalog entry; names are only collected here, not written.
            AppendPages(mainFile, appendedFile);
            AppendOutlines(mainFile, appendedFile);

            AppendOptionalContent(mainFile, appendedFile);

            // The appended file's Names dictionary may be null; AppendNameTree then does nothing.
            PdfCosDictionary names2 = appendedFile.PdfCatalog[PdfNames.Names] as PdfCosDictionary;
            this.AppendNameTree(destsNameTree, names2, PdfNames.Dests);
            this.AppendNameTree(javaScriptNameTree, names2, PdfNames.JavaScript);
            this.AppendNameTree(embeddedFilesNameTree, names2, PdfNames.EmbeddedFiles);
            // Forms are merged last, after pages, so the widget annotations that
            // ReplaceWidgetInAnnots edits belong to pages already in the main tree.
            AppendAcroForm(mainFile, appendedFile);
        }

        /// <summary>
        /// Appends file to resulted file.
        /// </summary>
        /// <param name="fileName">The pdf file that need to be appended.</param>
        /// <param name="password">The string that represents password to open.</param>
        public void AppendFile(string fileName, string password = null)
        {
            // The stream is closed as soon as AppendFile returns.
            using (FileStream stream = File.OpenRead(fileName))
            {
                this.AppendFile(stream, password);
            }
        }

        /// <summary>
        /// Merge files and save resulted file.
        /// </summary>
        /// <param name="outputFile">The PDF file into which the resulting file is copied.</param>
        /// <param name="inputFiles">The PDF files that are merged.</param>
        public static void MergeFiles(string outputFile, params string[] inputFiles)
        {
            // Same check and order as the stream overload; each file is opened without a password.
            if (inputFiles == null || inputFiles.Length == 0) { throw new ArgumentException("inputFiles cannot be null or empty"); }

            PdfMerger merger = new PdfMerger();
            for (int i = 0; i < inputFiles.Length; ++i)
            {
                merger.AppendFile(inputFiles[i]);
            }
            merger.Save(outputFile);
        }

        #region private methods

        #region append

        /// <summary>
        /// Adds the source file's whole page tree as one more kid of the target root instead of
        /// copying pages one by one.
        /// </summary>
        private void AppendPages(PdfFile target, PdfFile source)
        {
            PdfCosDictionary pages1 = target.PdfCatalog[PdfNames.Pages] as PdfCosDictionary;
            PdfCosDictionary pages2 = source.PdfCatalog[PdfNames.Pages] as PdfCosDictionary;

            int pageCount1 = pages1.GetKeyValueAsInt(PdfNames.Count, 0);
            int pageCount2 = pages2.GetKeyValueAsInt(PdfNames.Count, 0);

            // For example, a 3-page target and a 5-page source give a Count of 8, and Kids becomes
            // the old root followed by the source root.
            pageCount1 += pageCount2;

            pages1[PdfNames.Count] = new PdfCosNumber(pageCount1);

            (pages1[PdfNames.Kids] as PdfCosArray).Add(pages2);

            // The reparented source root then counts toward the target total.
            pages2[PdfNames.Parent] = pages1;
        }

        /// <summary>
        /// Joins the source's top-level outline items onto the end of the target's outline list.
        /// </summary>
        private void AppendOutlines(PdfFile target, PdfFile source)
        {
            PdfCosDictionary outline1 = target.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;
            PdfCosDictionary outline2 = source.PdfCatalog[PdfNames.Outlines] as PdfCosDictionary;

            // With no target outline, the source outline (possibly null) is taken as is.
            if (outline1 == null)
            {
                target.PdfCatalog[PdfNames.Outlines] = outline2;
                return;
            }

            if (outline2 != null)
            {
                PdfCosDictionary lastOutline1 = outline1[PdfNames.Last] as PdfCosDictionary;
                // A target outline without a Last item is treated as empty and replaced entirely
                // by the source outline.
                if (lastOutline1 == null) { target.PdfCatalog[PdfNames.Outlines] = outline2; return; }

                PdfCosDictionary firstOutline2 = outline2[PdfNames.First] as PdfCosDictionary;
                if (firstOutline2 != null)
                {
                    // Counts are added, for example 4 visible target items plus 2 source items
                    // give 6; a missing Count counts as 0.
                    int c1 = outline1.GetKeyValueAsInt(PdfNames.Count, 0);
                    int c2 = outline2.GetKeyValueAsInt(PdfNames.Count, 0);

                    c1 += c2;
                    outline1[PdfNames.Count] = new PdfCosNumber(c1);

                    // Links the two sibling chains: the old last item points forward to the
                    // source's first item and back again.
                    lastOutline1[PdfNames.Next] = firstOutline2;
                    firstOutline2[PdfNames.Prev] = lastOutline1;

                    outline1[PdfNames.Last] = outline2[PdfNames.Last];

                    // Walks the source's top-level chain through Next so every moved item points
                    // to the target outline root.
                    while (firstOutline2 != null)
                    {
                        firstOutline2[PdfNames.Parent] = outline1;
                        firstOutline2 = firstOutline2[PdfNames.Next] as PdfCosDictionary;
                    }
                }
            }
        }

        /// <summary>
        /// Merges optional content properties: group lists and alternate configurations are
        /// concatenated, and default configurations are merged entry by entry.
        /// </summary>
        private void AppendOptionalContent(PdfFile target, PdfFile source)
        {
            PdfCosDictionary ek1 = target.PdfCatalog[PdfNames.OCProperties] as PdfCosDictionary;
            PdfCosDictionary ek2 = source.PdfCatalog[PdfNames.OCProperties] as PdfCosDictionary;

            if (ek2 != null)
            {
                // If the target has no optional content, the source dictionary is adopted whole
                // and nothing else is merged.
                if (ek1 == null)
                {
                    target.PdfCatalog[PdfNames.OCProperties] = ek2;
                    return;
                }

                // Group lists are concatenated, so a group shared by both files appears twice.
                PdfCosArray ocGs1 = ek1[PdfNames.OCGs] as PdfCosArray;
                PdfCosArray ocGs2 = ek2[PdfNames.OCGs] as PdfCosArray;

                if (ocGs2 != null)
                {
                    if (ocGs1 == null)
                    {
                        ek1[PdfNames.OCGs] = ocGs2;
                    }
                    else
                    {
                        ocGs1.AddRange(ocGs2);
                    }
                }

                // When both files have a default configuration, the target's scalar values win and
                // its arrays grow.
                PdfCosDictionary defaultDic1 = ek1[PdfNames.D] as PdfCosDictionary;
                PdfCosDictionary defaultDic2 = ek2[PdfNames.D] as PdfCosDictionary;

                if (defaultDic2 != null)
                {
                    if (defaultDic1 == null)
                    {
                        ek1[PdfNames.D] = defaultDic2;
                    }
                    else
                    {
                        MergeOptionalContentConfig(defaultDic1, defaultDic2);
                    }
                }

                // Extra configurations are appended after the target's own; when the target has
                // none, the source array is used directly.
                PdfCosArray cfg1 = ek1[PdfNames.Configs] as PdfCosArray;
                PdfCosArray cfg2 = ek2[PdfNames.Configs] as PdfCosArray;

                if (cfg2 != null)
                {
                    if (cfg1 == null)
                    {
                        ek1[PdfNames.Configs] = cfg2;
                        return;
                    }

                    cfg1.AddRange(cfg2);
                }
            }
        }

        /// <summary>
        /// Scalar entries keep the target's value and take the source's only when missing; array
        /// entries are concatenated, target first.
        /// </summary>
        private void MergeOptionalContentConfig(PdfCosDictionary target, PdfCosDictionary source)
        {
            // name
            this.MergeEntry(target, source, PdfNames.Name);

            // creator
            this.MergeEntry(target, source, PdfNames.Creator);

            // baseState
            this.MergeEntry(target, source, PdfNames.BaseState);

            // on
            this.MergeArrayEntry(target, source, PdfNames.ON);

            // off
            this.MergeArrayEntry(target, source, PdfNames.OFF);

            // intent
            this.MergeEntry(target, source, PdfNames.Intent);

            // as
            this.MergeArrayEntry(target, source, PdfNames.AS);

            // order
            this.MergeArrayEntry(target, source, PdfNames.Order);

            // listMode
            this.MergeEntry(target, source, PdfNames.ListMode);

            // rbGroups
            this.MergeArrayEntry(target, source, PdfNames.RBGroups);

            // locked
            this.MergeArrayEntry(target, source, PdfNames.Locked);
        }

        /// <summary>
        /// The target's existing value always wins; the source only fills an entry that is missing.
        /// </summary>
        private void MergeEntry(PdfCosDictionary target, PdfCosDictionary source, PdfCosName key)
        {
            PdfCosObject setContentsItem1 = target[key];
            PdfCosObject setContentsItem2 = source[key];
            if (setContentsItem2 != null)
            {
                if (setContentsItem1 == null)
                {
                    target[key] = setContentsItem2;
                    return;
                }
            }
        }

        /// <summary>
        /// Concatenates two arrays, keeping the target elements first.
        /// </summary>
        private void MergeArrayEntry(PdfCosDictionary target, PdfCosDictionary source, PdfCosName key)
        {
            PdfCosArray setItems1 = target[key] as PdfCosArray;
            PdfCosArray setItems2 = source[key] as PdfCosArray;

            if (setItems2 != null)
            {
                if (setItems1 == null)
                {
                    // A missing target array, or a target value that is not an array, is replaced
                    // by the source's array object itself.
                    target[key] = setItems2;
                    return;
                }

                setItems1.AddRange(setItems2);
            }
        }

        /// <summary>
        /// Reads one name tree from a Names dictionary and adds its pairs to an accumulator; a
        /// missing dictionary or key adds nothing.
        /// </summary>
        private void AppendNameTree(PcitureResolver tree, PdfCosDictionary names, PdfCosName key)
        {
            if (names != null)
            {
                PdfCosDictionary set1 = names[key] as PdfCosDictionary;
                if (set1 != null)
                {
                    PcitureResolver nameTree = new PcitureResolver(set1);
                    // Flattened first, so nested kids nodes are read into one list before they are
                    // appended.
                    nameTree.FlattenNames();
                    tree.AppendNames(nameTree);
                }
            }
        }

        /// <summary>
        /// Produces a Names dictionary containing only the trees that received names; an empty
        /// result makes Save leave the catalog unchanged.
        /// </summary>
        private PdfCosDictionary BuildNamesDictionary()
        {
            PdfCosDictionary result = new PdfCosDictionary();

            if (!destsNameTree.HasNoNames())
            {
                // Names are sorted before the tree is built because PDF name tree keys must be in
                // sorted order, and the three inputs were appended without sorting.
                destsNameTree.SortNames();
                destsNameTree.BuildBalancedTree(32);
                result[PdfNames.Dests] = destsNameTree.NameTreeDictionary;
            }

            if (!javaScriptNameTree.HasNoNames())
            {
                javaScriptNameTree.SortNames();
                javaScriptNameTree.BuildBalancedTree(32);
                result[PdfNames.JavaScript] = javaScriptNameTree.NameTreeDictionary;
            }

            if (!embeddedFilesNameTree.HasNoNames())
            {
                embeddedFilesNameTree.SortNames();
                embeddedFilesNameTree.BuildBalancedTree(32);
                result[PdfNames.EmbeddedFiles] = embeddedFilesNameTree.NameTreeDictionary;
            }

            return result;
        }

        /// <summary>
        /// Merges interactive form fields: with no target form the source form is adopted whole,
        /// otherwise source fields are merged into the target's Fields array by name.
        /// </summary>
        private void AppendAcroForm(PdfFile target, PdfFile source)
        {
            PdfCosDictionary acroForm1 = target.PdfCatalog[PdfNames.AcroForm] as PdfCosDictionary;
            PdfCosDictionary acroForm2 = source.PdfCatalog[PdfNames.AcroForm] as PdfCosDictionary;

            if (acroForm2 != null)
            {
                if (acroForm1 == null)
                {
                    target.PdfCatalog[PdfNames.AcroForm] = acroForm2;
                    return;
                }

                // A target form without Fields gets an empty array so source fields have somewhere
                // to go.
                PdfCosArray fields1 = acroForm1[PdfNames.Fields] as PdfCosArray;
                if (fields1 == null)
                {
                    fields1 = new PdfCosArray();
                    acroForm1[PdfNames.Fields] = fields1;
                }

                PdfCosArray fields2 = acroForm2[PdfNames.Fields] as PdfCosArray;
                if (fields2 != null && fields2.Length > 0)
                {
                    for (int i = 0; i < fields2.Length; ++i)
                    {
                        // Entries that are not dictionaries reach AppendField as null and are
                        // skipped.
                        AppendField(fields2[i] as PdfCosDictionary, fields1);
                    }
                }
            }
        }

        /// <summary>
        /// Merges one field into a field list by matching partial names (T), recursing into kids
        /// when both sides have them.
        /// </summary>
        private void AppendField(PdfCosDictionary sourceField, PdfCosArray targetFields)
        {
            if (sourceField == null) { return; }
            string name1 = sourceField.GetKeyValueAsString(PdfNames.T, "");

            // Fields without a name cannot be matched, so they are always added as separate
            // entries.
            if (name1 == "")
            {
                targetFields.Add(sourceField);
                return;
            }

            bool added = false;
            // Only the first target field with the same name is used; the comparison is an ordinal
            // string equality.
            for (int j = 0; j < targetFields.Length; ++j)
            {
                PdfCosDictionary field = targetFields[j] as PdfCosDictionary;
                if (field.GetKeyValueAsString(PdfNames.T, "") == name1)
                {
                    PdfCosArray kids1 = sourceField[PdfNames.Kids] as PdfCosArray;
                    PdfCosArray kids2 = field[PdfNames.Kids] as PdfCosArray;

                    // Both sides have kids: each source kid is merged into the target's kids by
                    // name, one level down.
                    if (kids1 != null && kids2 != null)
                    {
                        for (int i = 0; i < kids1.Length; ++i)
                        {
                            AppendField(kids1[i] as PdfCosDictionary, kids2);
                        }
                    }
                    else if (kids1 == null && kids2 == null)
                    {
                        // Neither side has kids: both fields go through
                        // VectorToken.BatchBuildGroup and ReplaceWidgetInAnnots, and the Kids
                        // arrays read afterward are joined, with the target's kids first.
                        VectorToken.BatchBuildGroup(field);
                        this.ReplaceWidgetInAnnots(field);
                        VectorToken.BatchBuildGroup(sourceField);
                        this.ReplaceWidgetInAnnots(sourceField);

                        kids1 = sourceField[PdfNames.Kids] as PdfCosArray;
                        kids2 = field[PdfNames.Kids] as PdfCosArray;

                        kids2.AddRange(kids1);
                    }
                    else if (kids1 == null && kids2 != null)
                    {
                        // Only the source lacks kids, so only the source goes through the same
                        // steps before its kids are added to the target's.
                        VectorToken.BatchBuildGroup(sourceField);
                        this.ReplaceWidgetInAnnots(sourceField);

                        kids1 = sourceField[PdfNames.Kids] as PdfCosArray;
                        kids2.AddRange(kids1);
                    }
                    else
                    {
                        // Only the target lacks kids, so only it goes through those steps, and the
                        // source's existing kids are added.
                        VectorToken.BatchBuildGroup(field);
                        this.ReplaceWidgetInAnnots(field);

                        kids2 = field[PdfNames.Kids] as PdfCosArray;
                        kids2.AddRange(kids1);
                    }

                    added = true;
                    break;
                }
            }

            // A name with no match becomes a new top-level entry in the list.
            if (!added)
            {
                targetFields.Add(sourceField);
            }
        }

        /// <summary>
        /// In the page's Annots array, replaces the field itself with the first kid of the field,
        /// where the page is the one the kid's P entry points to.
        /// </summary>
        private void ReplaceWidgetInAnnots(PdfCosDictionary field)
        {
            // Expects Kids to be an array with at least one element; the kid's P entry gives the
            // page.
            PdfCosDictionary kid = (field[PdfNames.Kids] as PdfCosArray)[0] as PdfCosDictionary;
            PdfCosDictionary page = kid[PdfNames.P] as PdfCosDictionary;
            if (page != null)
            {
                PdfCosArray annots = page[PdfNames.Annots] as PdfCosArray;
                // A page without Annots gets an empty array, and then the loop below finds nothing
                // to replace.
                if (annots == null)
                {
                    annots = new PdfCosArray();
                    page[PdfNames.Annots] = annots;
                }

                for (int i = 0; i < annots.Length; ++i)
                {
                    // Only the first matching annotation is replaced, and the loop then returns.
                    if (annots[i] == field)
                    {
                        annots[i] = kid;
                        return;
                    }
                }
            }
        }


        #endregion


        #endregion
    }
}
