/*
 * Reads a PDF from a seekable stream into a table indexed by object number, and resolves catalog
 * parts on demand. Cross-reference data comes first. ReadXrefAndValidate finds the header and the
 * startxref offset, then follows /XRefStm and /Prev links; RebuildXrefTable instead scans the body
 * for object and dictionary tokens. Both fill xreftable with Disk entries and collect trailer
 * dictionaries in streams, where streams[0] supplies /Root, /Encrypt, /ID and /Info.
 * ResolveIndirectObject parses objects lazily and caches each one in its Disk entry, decrypting
 * with the handler set by LoadSecurityHandler or CheckPassword. ReadCatalog must run before the
 * catalog loaders, and ReadPagesDictionary must run before any page lookup because it sets the
 * page count that FindPage checks. Page-tree walks mark nodes with a temporary /Visited key so
 * that cycles stop them.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds one parse session over a single stream. Every method shares the same file position and
    /// the same scratch buffer, so each step seeks before it reads, and no two parse calls may
    /// interleave.
    /// </summary>
    class DialogTree
    {
        /// <summary>
        /// Positioned reader over the input; both the parser and the direct Seek, Read and Peek
        /// calls in this class move the same position.
        /// </summary>
        TreeNodeToken file;
        /// <summary>
        /// Object and token parser built on the same file; LoadSecurityHandler gives it the
        /// security handler it needs for encrypted files.
        /// </summary>
        PcitureFactory parser;
        /// <summary>
        /// Scratch area of 1024 * 1024 = 1,048,576 bytes that is reused for tokens, header search,
        /// object parsing and stream copies; each call overwrites what the previous one left there.
        /// </summary>
        byte[] buffer = new byte[1024 * 1024];
        /// <summary>
        /// Null until LoadSecurityHandler or CheckPassword runs; those methods set a
        /// ContextProvider first and replace it only when the trailer has an indirect /Encrypt
        /// entry.
        /// </summary>
        PdfSecurityHandler secHandler;
        /// <summary>
        /// The three characters that follow "%PDF-" in the header, for example "1.7".
        /// </summary>
        string pdfversion;
        /// <summary>
        /// Offset read after the last "startxref" keyword; it stays 0 until ReadXrefAndValidate
        /// runs and becomes -1 if the keyword is not found.
        /// </summary>
        long startxref = 0;
        /// <summary>
        /// Set by the first cross-reference section read, so streamDetected describes only that
        /// first section and not the older ones reached through /Prev.
        /// </summary>
        bool initTableFlag = false;
        bool streamDetected = false;
        /// <summary>
        /// Trailer dictionaries in the order they were read, each stored as a stream so that
        /// classic trailers and cross-reference streams share one type. Index 0 is the section at
        /// startxref, or the synthetic trailer inserted by RebuildXrefTable.
        /// </summary>
        List<PdfCosStream> streams;
        /// <summary>
        /// The catalog wrapper created by ReadCatalog or WrapLoadedCatalog. The loaders below
        /// replace indirect entries in it with the objects they resolve.
        /// </summary>
        OutlineConverter trailer;
        PdfCosDictionary ocPropertiesDict;
        PdfCosDictionary acroFormDict;
        PdfCosDictionaryContainer infoObj;
        /// <summary>
        /// Indexed by object number; a null slot means no entry. Each Disk caches its parsed object
        /// in CosObject, and the array only grows, through EnsureXrefTableSize.
        /// </summary>
        Disk[] xreftable;
        /// <summary>
        /// Page-tree nodes collected by LoadPageTree: first the flat kid lists from
        /// LoadPageTreeKids, then, after clearing, the leaves found by ResolvePageTreeNode.
        /// </summary>
        List<PdfCosObject> pagesRenumberChilds;
        /// <summary>
        /// Original object numbers of leaf pages in tree order; IndexOfPageObject turns an object
        /// number into a zero-based page position with it.
        /// </summary>
        List<long> pagesRenumberChildsObjNums;
        /// <summary>
        /// The /Count of the root pages node, set by ReadPagesDictionary; page indexes from 0 to
        /// foundPages - 1 are accepted.
        /// </summary>
        int foundPages;

        /// <summary>
        /// Creates new instance of PdfStreamParser object.
        /// </summary>
        /// <param name="inputStream">Stream to parse.</param>
        internal DialogTree(Stream inputStream)
        {
            // The parser below is built on this same reader, so a seek made by either one moves
            // the other.
            file = new TreeNodeToken(inputStream);
            parser = new PcitureFactory(file);
            // These three lists start empty; the xref readers and the page-tree walks fill them.
            streams = new List<PdfCosStream>();
            pagesRenumberChilds = new List<PdfCosObject>();
            pagesRenumberChildsObjNums = new List<long>();
        }

        /// <summary>
        /// Needs streams[0], so a cross-reference section or a rebuild must already be loaded.
        /// Without an indirect /Encrypt, or when it does not resolve to a dictionary container,
        /// only the ContextProvider is kept and the parser is not changed.
        /// </summary>
        internal void LoadSecurityHandler(string password)
        {
            // Set first because the /Encrypt dictionary itself is resolved through this handler
            // before the real one exists.
            secHandler = new ContextProvider();

            // Only an indirect /Encrypt is handled; a direct dictionary fails the cast and the
            // file is treated as unencrypted.
            PdfCosIndirectReference encryptRef = streams[0]["/Encrypt"] as PdfCosIndirectReference;
            if (encryptRef != null)
            {
                PdfCosDictionaryContainer encryptDict = ResolveIndirectObject(encryptRef, secHandler, true) as PdfCosDictionaryContainer;

                if (encryptDict != null)
                {
                    // Pulls nested indirect entries into the encrypt dictionary, so the handler
                    // factory reads values and not references. The false flag keeps the object
                    // numbers of the containers it reaches.
                    ResolveReferencesDeep(encryptDict, false);

                    byte[] id = null;
                    PdfCosArray idArr = streams[0]["/ID"] as PdfCosArray;

                    if (idArr != null)
                    {
                        // Only the first /ID string is used; when /ID is absent, id stays null and
                        // goes to the handler factory as null.
                        id = (idArr[0] as PdfCosString).BinaryValue;
                    }

                    // Builds the handler from the encrypt dictionary, the ID bytes and the
                    // password. Passing it to the parser is what lets later object reads decrypt
                    // strings and streams.
                    secHandler = PdfStandardSecurityHandler.CreateSecurityHandler(encryptDict, id, password);
                    parser.SecurityHandler = (secHandler);
                }
            }
        }

        /// <summary>
        /// Returns true when the file has no indirect /Encrypt. Otherwise encryption 1 checks the
        /// password as a user password and 2 checks it as an owner password; any other value also
        /// returns true. Unlike LoadSecurityHandler, it replaces only the secHandler field and
        /// leaves the parser's handler alone.
        /// </summary>
        internal bool CheckPassword(string paswordUser, int encryption)
        {
            bool opened = true;

            secHandler = new ContextProvider();

            PdfCosIndirectReference encryptRef = streams[0]["/Encrypt"] as PdfCosIndirectReference;
            if (encryptRef != null)
            {
                PdfCosDictionaryContainer encryptDict = ResolveIndirectObject(encryptRef, secHandler, true) as PdfCosDictionaryContainer;
                if (encryptDict != null)
                {
                    ResolveReferencesDeep(encryptDict, false);
                    // Reads the first /ID string without a null check, so here the trailer must
                    // carry /ID.
                    byte[] id = ((streams[0]["/ID"] as PdfCosArray)[0] as PdfCosString).BinaryValue;

                    byte[] oKey;
                    byte[] uKey;
                    byte[] encKey;
                    byte[] fileEncKey;
                    byte[] permsKey;

                    // Returns the handler and five derived keys through the out parameters; only
                    // the O and U keys are used in the checks below.
                    secHandler = PdfStandardSecurityHandler.ReadEncryptDictionary(encryptDict, id, paswordUser, out oKey, out uKey, out encKey, out fileEncKey, out permsKey);

                    switch (encryption)
                    {
                        case 1:
                            opened = (secHandler as PdfStandardSecurityHandler).IsUserPasswordValid(oKey, uKey);
                            break;

                        case 2:
                            opened = (secHandler as PdfStandardSecurityHandler).IsOwnerPasswordValid(oKey, uKey);
                            break;
                    }
                }
            }

            return opened;
        }

        /// <summary>
        /// Needs streams[0] and a loaded cross-reference table. It throws when /Root is missing or
        /// does not resolve to a dictionary container, and it leaves the catalog wrapper in both
        /// the trailer field and the root's table slot.
        /// </summary>
        internal void ReadCatalog()
        {
            PdfCosIndirectReference rootRef = streams[0][PdfNames.Root] as PdfCosIndirectReference;
            if (rootRef == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }

            // This resolution goes through secHandler, so a security handler must be loaded before
            // the catalog is read for an encrypted file.
            PdfCosDictionaryContainer rootObj = ResolveIndirectObject(rootRef, secHandler, true) as PdfCosDictionaryContainer;
            if (rootObj == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }

            // The wrapper keeps the root's object number as both its current and its original
            // number, so writers that look at either one see the same object.
            trailer = new OutlineConverter(rootObj);
            trailer.ExistingNumber = rootObj.ExistingNumber;
            trailer.OriginalObjectNumber = rootObj.ExistingNumber;

            // Replacing the cached object means later resolutions of the root reference return
            // this wrapper instead of the plain dictionary.
            xreftable[rootObj.ExistingNumber].CosObject = trailer;
        }

        /// <summary>
        /// /OCProperties may be direct or indirect. Its /D, /ON, /OFF and /Locked entries that were
        /// references are written back as resolved objects, but /OCProperties itself is only kept
        /// in ocPropertiesDict and is not written back into the catalog.
        /// </summary>
        internal void LoadOptionalContentProperties()
        {
            ocPropertiesDict = trailer[PdfNames.OCProperties] as PdfCosDictionary;
            if (ocPropertiesDict == null)
            {
                PdfCosIndirectReference OCPropertiesRef = trailer[PdfNames.OCProperties] as PdfCosIndirectReference;
                if (OCPropertiesRef != null)
                {
                    ocPropertiesDict = ResolveIndirectObject(OCPropertiesRef, secHandler, true) as PdfCosDictionary;
                }
            }

            if (ocPropertiesDict != null)
            {
                // The default configuration dictionary; when /D is a reference that resolves to a
                // dictionary, the result replaces the reference in place.
                PdfCosDictionary DDict = ocPropertiesDict[PdfNames.D] as PdfCosDictionary;
                if (DDict == null)
                {
                    PdfCosIndirectReference DRef = ocPropertiesDict[PdfNames.D] as PdfCosIndirectReference;
                    if (DRef != null)
                    {
                        DDict = ResolveIndirectObject(DRef, secHandler, true) as PdfCosDictionary;
                        if (DDict != null)
                        {
                            ocPropertiesDict[PdfNames.D] = DDict;
                        }
                    }
                }

                if (DDict != null)
                {
                    // /ON, /OFF and /Locked follow the same rule: a direct array is used as it is,
                    // a reference is resolved and written back, and any other value is left alone.
                    PdfCosArray ONArr = DDict[PdfNames.ON] as PdfCosArray;
                    if (ONArr == null)
                    {
                        PdfCosIndirectReference ONRef = DDict[PdfNames.ON] as PdfCosIndirectReference;
                        if (ONRef != null)
                        {
                            ONArr = ResolveIndirectObject(ONRef, secHandler, true) as PdfCosArray;
                            if (ONArr != null)
                            {
                                DDict[PdfNames.ON] = ONArr;
                            }
                        }
                    }

                    PdfCosArray OFFArr = DDict[PdfNames.OFF] as PdfCosArray;
                    if (OFFArr == null)
                    {
                        PdfCosIndirectReference OFFRef = DDict[PdfNames.OFF] as PdfCosIndirectReference;
                        if (OFFRef != null)
                        {
                            OFFArr = ResolveIndirectObject(OFFRef, secHandler, true) as PdfCosArray;
                            if (OFFArr != null)
                            {
                                DDict[PdfNames.OFF] = OFFArr;
                            }
                        }
                    }

                    PdfCosArray LockedArr = DDict[PdfNames.Locked] as PdfCosArray;
                    if (LockedArr == null)
                    {
                        PdfCosIndirectReference LockedRef = DDict[PdfNames.Locked] as PdfCosIndirectReference;
                        if (LockedRef != null)
                        {
                            LockedArr = ResolveIndirectObject(LockedRef, secHandler, true) as PdfCosArray;
                            if (LockedArr != null)
                            {
                                DDict[PdfNames.Locked] = LockedArr;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves /AcroForm, then its /DR resources and the /Font dictionary inside them, writing
        /// each resolved reference back except /AcroForm itself. The fonts are then resolved deeply
        /// without clearing object numbers.
        /// </summary>
        internal void LoadAcroForm()
        {
            acroFormDict = trailer[PdfNames.AcroForm] as PdfCosDictionary;
            if (acroFormDict == null)
            {
                PdfCosIndirectReference acroFormRef = trailer[PdfNames.AcroForm] as PdfCosIndirectReference;
                if (acroFormRef != null)
                {
                    acroFormDict = ResolveIndirectObject(acroFormRef, secHandler, true) as PdfCosDictionary;
                }
            }

            if (acroFormDict != null)
            {
                // Getting resources.
                PdfCosDictionary DRDict = acroFormDict[PdfNames.DR] as PdfCosDictionary;
                // A /DR that is missing or that does not resolve to a dictionary ends the work
                // here; only the form dictionary is kept.
                if (DRDict == null)
                {
                    PdfCosIndirectReference DRRef = acroFormDict[PdfNames.DR] as PdfCosIndirectReference;
                    if (DRRef != null)
                    {
                        DRDict = ResolveIndirectObject(DRRef, secHandler, true) as PdfCosDictionary;
                        if (DRDict != null)
                        {
                            acroFormDict[PdfNames.DR] = DRDict;
                        }
                    }
                }

                if (DRDict != null)
                {
                    PdfCosDictionary fontDictionary = DRDict[PdfNames.Font] as PdfCosDictionary;
                    if (fontDictionary == null)
                    {
                        PdfCosIndirectReference fontRef = DRDict[PdfNames.Font] as PdfCosIndirectReference;
                        if (fontRef != null)
                        {
                            fontDictionary = ResolveIndirectObject(fontRef, secHandler, true) as PdfCosDictionary;
                            if (fontDictionary != null)
                            {
                                DRDict[PdfNames.Font] = fontDictionary;
                            }
                        }
                    }

                    if (fontDictionary != null)
                    {
                        // With lockObj false, fonts keep their object numbers while every nested
                        // reference except page nodes is replaced by its object.
                        ResolveReferencesDeep(fontDictionary, false);
                    }
                }
            }
        }

        /// <summary>
        /// Only an indirect /Info is read; a direct dictionary or a missing entry leaves infoObj
        /// null.
        /// </summary>
        internal void LoadInfoDictionary()
        {
            PdfCosIndirectReference infoRef = streams[0][PdfNames.Info] as PdfCosIndirectReference;
            if (infoRef != null)
            {
                infoObj = ResolveIndirectObject(infoRef, secHandler, true) as PdfCosDictionaryContainer;
            }
        }

        /// <summary>
        /// Reads /Pages from the catalog as a dictionary, so ReadPagesDictionary must already have
        /// replaced the reference there. The first pass fills pagesRenumberChilds with flat kid
        /// lists. The list is then cleared, and the second pass refills it with leaf pages only,
        /// appending their numbers to pagesRenumberChildsObjNums.
        /// </summary>
        internal void LoadPageTree()
        {
            PdfCosDictionary pagesDict = trailer[PdfNames.Pages] as PdfCosDictionary;
            LoadPageTreeKids(pagesDict);
            pagesRenumberChilds.Clear();
            ResolvePageTreeNode(pagesDict);
        }

        /// <summary>
        /// Throws unless /Pages is an indirect reference that resolves to a Dictionary or to a
        /// Cos-typed container. The resolved node is written back into the catalog, and foundPages
        /// is set from its /Count.
        /// </summary>
        internal PdfCosDictionary ReadPagesDictionary()
        {
            PdfCosIndirectReference pagesRef = trailer[PdfNames.Pages] as PdfCosIndirectReference;
            if (pagesRef == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }

            PdfCosDictionaryContainer pagesDict = null;
            PdfCosObject pagesObj = ResolveIndirectObject(pagesRef, secHandler, true);
            if (pagesObj == null || (pagesObj.Type != PdfCosObjectType.Dictionary && pagesObj.Type != PdfCosObjectType.Cos))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }

            // A plain dictionary is wrapped so that it carries an object number; the number comes
            // from the reference, because a plain dictionary has none of its own. The wrapper is
            // stored only in the catalog and not in xreftable.
            if (pagesObj.Type == PdfCosObjectType.Dictionary)
            {
                pagesDict = new PdfCosDictionaryContainer(pagesObj as PdfCosDictionary);
                pagesDict.ExistingNumber = pagesRef.ObjectNumber;
                pagesDict.OriginalObjectNumber = pagesRef.ObjectNumber;
            }
            else
            {
                pagesDict = pagesObj as PdfCosDictionaryContainer;
            }

            // Later code such as FindPage and LoadPageTree reads /Pages as a dictionary, which
            // relies on this write.
            trailer[PdfNames.Pages] = pagesDict;

            if (pagesDict[PdfNames.Count] != null)
            {
                // An indirect /Count is resolved and stored directly, so GetKeyValueAsInt below
                // reads a number; a missing /Count gives 0 pages.
                if (pagesDict[PdfNames.Count].Type == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject count = ResolveIndirectObject(pagesDict[PdfNames.Count] as PdfCosIndirectReference, secHandler, true);
                    pagesDict[PdfNames.Count] = count;
                }
            }

            foundPages = pagesDict.GetKeyValueAsInt("/Count", 0);

            return pagesDict;
        }

        /// <summary>
        /// Walks the page tree from pagesDict. A node whose /Kids length differs from its /Count
        /// holds nested subtrees, so each referenced kid is resolved, put into the array and
        /// walked. A node whose /Kids length equals /Count has its kids added to
        /// pagesRenumberChilds as they stand, references included. Example: /Count 3 with three
        /// kids adds three entries; /Count 10 with two kids resolves both and walks each.
        /// </summary>
        private void LoadPageTreeKids(PdfCosDictionary pagesDict)
        {
            // The marker is set on entry and removed on exit, so only a cycle along the current
            // path stops the walk. A node reached twice through separate branches is walked twice.
            if (pagesDict["/Visited"] != null)
                return; //loop detected

            pagesDict["/Visited"] = PdfCosNull.SharedInstance;

            PdfCosArray kidsObj = pagesDict[PdfNames.Kids] as PdfCosArray;
            if (kidsObj == null)
            {
                PdfCosIndirectReference kidsRef = pagesDict[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsRef != null)
                {
                    kidsObj = ResolveIndirectObject(kidsRef, secHandler, true) as PdfCosArray;
                }
            }

            // A missing /Count reads as 0, so a node with any kids and no /Count takes the
            // resolving branch.
            int count = pagesDict.GetKeyValueAsInt("/Count", 0);

            if (kidsObj != null)
            {
                if (kidsObj.Length != count)
                {
                    for (int kidIndex = 0; kidIndex < kidsObj.Length; kidIndex++)
                    {
                        PdfCosIndirectReference kid = kidsObj[kidIndex] as PdfCosIndirectReference;
                        if (kid != null)
                        {
                            PdfCosObject page = ResolveIndirectObject(kid, secHandler, true);
                            if (page != null)
                            {
                                kidsObj[kidIndex] = page;
                                // Only resolved objects that are dictionary containers fit this
                                // cast; the recursion then runs on the kid's own /Kids and /Count.
                                LoadPageTreeKids(page as PdfCosDictionaryContainer);
                            }
                        }
                    }

                    // The array was changed in memory only, so it is marked unmodified to keep
                    // these replacements from counting as document edits.
                    kidsObj.IsModified = (false);
                }
                else
                {
                    for (int kidIndex = 0; kidIndex < kidsObj.Length; kidIndex++)
                    {
                        pagesRenumberChilds.Add(kidsObj[kidIndex]);
                    }
                }
            }
            // Removing the marker lets the next walk over this node, in ResolvePageTreeNode or
            // CollectLeafPageNumbers, use the same key.
            pagesDict.RemoveKey("/Visited");
            pagesDict.IsModified = (false);
        }

        /// <summary>
        /// Resolves /Kids and /Parent for every node, replaces referenced kids with their
        /// dictionaries, and records each leaf (a node without /Kids) in both renumber lists in
        /// tree order. A kid that cannot be resolved to a dictionary is removed, and /Count drops
        /// by one on this node and on every ancestor reached through /Parent.
        /// </summary>
        private void ResolvePageTreeNode(PdfCosDictionary pagesDict)
        {
            if (pagesDict["/Visited"] != null) return; //loop detected
            pagesDict["/Visited"] = PdfCosNull.SharedInstance;

            PdfCosArray kidsObj = pagesDict[PdfNames.Kids] as PdfCosArray;
            if (kidsObj == null)
            {
                PdfCosIndirectReference kidsRef = pagesDict[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsRef != null)
                {
                    kidsObj = ResolveIndirectObject(kidsRef, secHandler, true) as PdfCosArray;
                }
            }

            PdfCosIndirectReference parentRef = pagesDict[PdfNames.Parent] as PdfCosIndirectReference;
            if (parentRef != null)
            {
                // Storing the resolved parent in place lets the ancestor walk below, and the
                // second loops of InheritPageBox, InheritRotate and InheritResources, follow
                // /Parent as a dictionary.
                pagesDict[PdfNames.Parent] = ResolveIndirectObject(parentRef, secHandler, true);
            }

            if (kidsObj != null)
            {
                for (int kidIndex = 0; kidIndex < kidsObj.Length; kidIndex++)
                {
                    PdfCosDictionary kidDict = kidsObj[kidIndex] as PdfCosDictionary;
                    if (kidDict == null)
                    {
                        PdfCosIndirectReference kidRef = kidsObj[kidIndex] as PdfCosIndirectReference;
                        if (kidRef != null)
                        {
                            kidDict = ResolveIndirectObject(kidRef, secHandler, true) as PdfCosDictionary;
                        }
                    }

                    // The resolved kid replaces its reference in /Kids before recursion, so later
                    // FindPage calls find dictionaries and need no resolution.
                    if (kidDict != null)
                    {
                        kidsObj[kidIndex] = kidDict;
                        ResolvePageTreeNode(kidDict as PdfCosDictionaryContainer);
                    }
                    else
                    {
                        // Stepping the index back makes the next pass read the element that moved
                        // into this slot. Example: kids [R1, R2, R3] with R2 broken become [R1,
                        // R3], and R3 is checked at index 1.
                        kidsObj.RemoveAt(kidIndex);
                        kidIndex--;

                        PdfCosDictionary kid = pagesDict;
                        PdfCosDictionary parent = pagesDict;

                        // Kid object's tree is corrupted, reducing all Count by 1.
                        for (; kid != null; kid = parent)
                        {
                            int count = kid.GetKeyValueAsInt(PdfNames.Count, 0);
                            if (count != 0)
                            {
                                count--;
                                kid[PdfNames.Count] = new PdfCosNumber(count);
                            }

                            parent = kid[PdfNames.Parent] as PdfCosDictionary;
                            if (parent == null)
                            {
                                PdfCosIndirectReference kidParentRef = kid[PdfNames.Parent] as PdfCosIndirectReference;
                                if (kidParentRef != null)
                                {
                                    // A referenced parent is resolved only to keep climbing; it is
                                    // not written back into kid.
                                    parent = ResolveIndirectObject(kidParentRef, secHandler, true) as PdfCosDictionary;
                                }
                            }
                        }
                    }
                }

                kidsObj.IsModified = (false);
            }
            else
            {
                // A node with neither a direct nor a resolvable /Kids array counts as a leaf page.
                // Its original object number makes up the list that IndexOfPageObject searches.
                pagesRenumberChilds.Add(pagesDict);
                pagesRenumberChildsObjNums.Add((pagesDict as PdfCosDictionaryContainer).OriginalObjectNumber);
            }

            pagesDict.RemoveKey("/Visited");
            pagesDict.IsModified = (false);
        }

        /// <summary>
        /// Starts from the catalog /Pages node, so ReadPagesDictionary must run first.
        /// </summary>
        internal void CollectLeafPageNumbers()
        {
            PdfCosDictionary pagesDict = trailer[PdfNames.Pages] as PdfCosDictionary;
            CollectLeafPageNumbers(pagesDict);
        }

        /// <summary>
        /// The root's kids are handed to ResolvePageTreeNode, which records their leaves in both
        /// renumber lists and removes broken entries further down. A kid of the root that cannot be
        /// resolved is skipped here and not removed. Only a root with no /Kids is recorded
        /// directly, and only in the object number list.
        /// </summary>
        private void CollectLeafPageNumbers(PdfCosDictionary pagesDict)
        {
            if (pagesDict["/Visited"] != null)
                return; //loop detected

            pagesDict["/Visited"] = PdfCosNull.SharedInstance;

            PdfCosArray kidsObj = pagesDict[PdfNames.Kids] as PdfCosArray;
            if (kidsObj == null)
            {
                PdfCosIndirectReference kidsRef = pagesDict[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsRef != null)
                {
                    kidsObj = ResolveIndirectObject(kidsRef, secHandler, true) as PdfCosArray;
                }
            }

            if (kidsObj != null)
            {
                for (int kidIndex = 0; kidIndex < kidsObj.Length; kidIndex++)
                {
                    PdfCosDictionary kidDict = kidsObj[kidIndex] as PdfCosDictionary;
                    if (kidDict == null)
                    {
                        PdfCosIndirectReference kidRef = kidsObj[kidIndex] as PdfCosIndirectReference;
                        if (kidRef != null)
                        {
                            kidDict = ResolveIndirectObject(kidRef, secHandler, true) as PdfCosDictionary;
                        }
                    }

                    if (kidDict != null)
                    {
                        kidsObj[kidIndex] = kidDict;
                        ResolvePageTreeNode(kidDict as PdfCosDictionaryContainer);
                    }
                }

                kidsObj.IsModified = (false);
            }
            else
            {
                pagesRenumberChildsObjNums.Add((pagesDict as PdfCosDictionaryContainer).OriginalObjectNumber);
            }

            pagesDict.RemoveKey("/Visited");
            pagesDict.IsModified = (false);
        }

        /// <summary>
        /// Parses every table slot that has not been parsed yet, in object-number order. In-use
        /// objects are read from their offsets, members of object streams are loaded through their
        /// containing stream, and free entries get the shared null object. Slots of any other type
        /// stay unparsed.
        /// </summary>
        internal void LoadAllObjects()
        {
            for (int i = 0; i < xreftable.Length; i++)
            {
                // A null slot has no entry, and a filled CosObject was already parsed, for example
                // by ResolveIndirectObject; both are skipped.
                if (xreftable[i] == null)
                {
                    continue;
                }
                if (xreftable[i].CosObject != null)
                {
                    continue;
                }

                switch (xreftable[i].XrefEntryType)
                {
                    // Object is in use.
                    case 'n':
                        {
                            file.Seek(xreftable[i].OffsetOrStreamNumber, SeekOrigin.Begin);
                            // The offset points at the object's number, so the parser reads the
                            // whole object including its dictionary.
                            xreftable[i].CosObject = parser.ResolveProcess(buffer, true);

                            PdfCosStream stream = xreftable[i].CosObject as PdfCosStream;
                            if (stream == null)
                                continue;

                            // Skips streams that have no data offset and streams whose content is
                            // already loaded. A direct /Length also skips the copy below, so only
                            // an indirect /Length leads to reading content here.
                            if (stream.StreamDataOffset <= 0 || stream.InternalStream != null)
                                continue;

                            PdfCosIndirectReference streamLenRef = stream[PdfNames.Length] as PdfCosIndirectReference;
                            if (streamLenRef == null)
                                continue;

                            PdfCosNumber streamLen = ResolveIndirectObject(streamLenRef, secHandler, true) as PdfCosNumber;
                            if (streamLen == null)
                            {
                                // When /Length does not resolve to a number, image dimensions
                                // supply a fallback size of three bytes per pixel. Example: /Width
                                // 100 and /Height 50 give 100 * 50 * 3 = 15000 bytes.
                                int width = stream.GetKeyValueAsInt(PdfNames.Width, 0);
                                int height = stream.GetKeyValueAsInt(PdfNames.Height, 0);
                                streamLen = (new PdfCosNumber(width * height * 3));
                            }

                            if (streamLen == null)
                                continue;

                            file.Seek(stream.StreamDataOffset, SeekOrigin.Begin);
                            // Object number and generation go along with the handler so that the
                            // content can be decrypted per object. The length is truncated to int,
                            // which bounds a single stream's size.
                            stream.InternalStream = (parser.CopyStreamContent((int)streamLen.Value, (int)stream.ExistingNumber, (int)stream.Generation, secHandler, buffer));
                            break;
                        }
                    // Object stream.
                    case 'o':
                        {
                            // For object-stream entries the table keeps the containing stream's
                            // object number; that stream is looked up with generation 0.
                            PdfCosIndirectReference streamRef1 = new PdfCosIndirectReference((int)xreftable[i].OffsetOrStreamNumber, 0);
                            PdfCosStream objectsStm = ResolveIndirectObject(streamRef1, secHandler, true) as PdfCosStream;

                            if (objectsStm == null)
                                continue;

                            // Fills the cache for each member of the stream whose table entry
                            // points back to it. Plain dictionaries loaded this way are not
                            // wrapped into containers, unlike the same case in
                            // ResolveIndirectObject.
                            LoadObjectStream(objectsStm, i);
                            break;
                        }
                    // Object is deleted.
                    case 'f':
                        xreftable[i].CosObject = PdfCosNull.SharedInstance;
                        break;
                }
            }
        }

        /// <summary>
        /// Looks for the entry in the catalog first and then in the /Names dictionary. A reference
        /// is resolved and stored back into whichever dictionary held the entry, and a resolved
        /// dictionary or array is then resolved deeply while keeping its object numbers. Example:
        /// when the catalog lacks the entry but /Names has it, the /Names entry is replaced.
        /// </summary>
        internal void LoadCatalogEntry(string name)
        {
            PdfCosDictionary objDict = trailer;
            PdfCosObject obj = objDict[name];
            if (obj == null)
            {
                // It is possible that objDict is Names dictionary. Trying to workaround the problem. 
                PdfCosDictionary namesDict = trailer[PdfNames.Names] as PdfCosDictionary;
                if (namesDict == null)
                {
                    PdfCosIndirectReference namesRef = trailer[PdfNames.Names] as PdfCosIndirectReference;
                    if (namesRef != null)
                    {
                        namesDict = ResolveIndirectObject(namesRef, secHandler, true) as PdfCosDictionary;
                        if (namesDict != null)
                        {
                            // The resolved /Names dictionary replaces its reference in the
                            // catalog, so later lookups skip resolution.
                            trailer[PdfNames.Names] = namesDict;
                        }
                    }
                }

                if (namesDict != null)
                {
                    objDict = namesDict;
                    obj = objDict[name];
                }
            }

            if (obj != null)
            {
                if (obj.Type == PdfCosObjectType.IndirectReference)
                {
                    obj = ResolveIndirectObject(obj as PdfCosIndirectReference, secHandler, true);
                }
            }

            if (obj != null)
            {
                // The value is written back even when it was already direct; for references this
                // is the step that swaps the reference for the object.
                objDict[name] = obj;

                if (obj.Type == PdfCosObjectType.Cos || obj.Type == PdfCosObjectType.Dictionary || obj.Type == PdfCosObjectType.Array)
                {
                    ResolveReferencesDeep(obj, false);
                }
            }
        }

        /// <summary>
        /// Walks the page tree with LoadPageTreeKids before reading outlines, so kids of nested
        /// page nodes already hold resolved objects. The outline tree is then resolved deeply with
        /// object numbers cleared, while references to page nodes inside dictionaries stay
        /// references. Returns null when there is no outline dictionary; the result is not written
        /// into the catalog.
        /// </summary>
        internal PdfCosDictionary LoadOutlines()
        {
            LoadPageTreeKids(trailer[PdfNames.Pages] as PdfCosDictionary);

            PdfCosDictionary outlinesDict = trailer[PdfNames.Outlines] as PdfCosDictionary;
            if (outlinesDict == null)
            {
                PdfCosIndirectReference outlinesRef = trailer[PdfNames.Outlines] as PdfCosIndirectReference;
                if (outlinesRef != null)
                {
                    outlinesDict = ResolveIndirectObject(outlinesRef, secHandler, true) as PdfCosDictionary;
                }
            }

            if (outlinesDict != null)
            {
                // Clearing object numbers on the containers reached lets the outline items be
                // handled as objects without their file numbers. Each link is followed once
                // because it is overwritten with the object.
                ResolveReferencesDeep(outlinesDict, true);
            }

            return outlinesDict;
        }

        /// <summary>
        /// Makes the /Names dictionary and its JavaScript subtree direct, writing each resolved
        /// dictionary back into its parent. The subtree is resolved deeply with object numbers
        /// cleared. When /Names or the subtree is missing, nothing is changed.
        /// </summary>
        internal void LoadJavaScriptNames()
        {
            PdfCosDictionary namesDict = trailer[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesRef = trailer[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    namesDict = ResolveIndirectObject(namesRef, secHandler, true) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        trailer[PdfNames.Names] = namesDict;
                    }
                }
            }

            if (namesDict != null)
            {
                PdfCosDictionary javaScriptDict = namesDict[PdfNames.JavaScript] as PdfCosDictionary;
                if (javaScriptDict == null)
                {
                    PdfCosIndirectReference javaScriptRef = namesDict[PdfNames.JavaScript] as PdfCosIndirectReference;
                    if (javaScriptRef != null)
                    {
                        javaScriptDict = ResolveIndirectObject(javaScriptRef, secHandler, true) as PdfCosDictionary;
                    }
                }

                if (javaScriptDict != null)
                {
                    namesDict[PdfNames.JavaScript] = javaScriptDict;

                    ResolveReferencesDeep(javaScriptDict, true);
                }
            }
        }

        /// <summary>
        /// Same steps as LoadJavaScriptNames, applied to the embedded files name tree.
        /// </summary>
        internal void LoadEmbeddedFileNames()
        {
            PdfCosDictionary namesDict = trailer[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesRef = trailer[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    namesDict = ResolveIndirectObject(namesRef, secHandler, true) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        trailer[PdfNames.Names] = namesDict;
                    }
                }
            }

            if (namesDict != null)
            {
                PdfCosDictionary filesDict = namesDict[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (filesDict == null)
                {
                    PdfCosIndirectReference filesRef = namesDict[PdfNames.EmbeddedFiles] as PdfCosIndirectReference;
                    if (filesRef != null)
                    {
                        filesDict = ResolveIndirectObject(filesRef, secHandler, true) as PdfCosDictionary;
                    }
                }

                if (filesDict != null)
                {
                    namesDict[PdfNames.EmbeddedFiles] = filesDict;

                    ResolveReferencesDeep(filesDict, true);
                }
            }
        }

        /// <summary>
        /// Same steps as LoadJavaScriptNames, applied to the named destinations tree. Page
        /// references inside destination dictionaries are kept as references by
        /// ResolveReferencesDeep.
        /// </summary>
        internal void LoadDestinationNames()
        {
            PdfCosDictionary namesDict = trailer[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesRef = trailer[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    namesDict = ResolveIndirectObject(namesRef, secHandler, true) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        trailer[PdfNames.Names] = namesDict;
                    }
                }
            }

            if (namesDict != null)
            {
                PdfCosDictionary destsDict = namesDict[PdfNames.Dests] as PdfCosDictionary;
                if (destsDict == null)
                {
                    PdfCosIndirectReference destsRef = namesDict[PdfNames.Dests] as PdfCosIndirectReference;
                    if (destsRef != null)
                    {
                        destsDict = ResolveIndirectObject(destsRef, secHandler, true) as PdfCosDictionary;
                    }
                }

                if (destsDict != null)
                {
                    namesDict[PdfNames.Dests] = destsDict;

                    ResolveReferencesDeep(destsDict, true);
                }
            }
        }

        /// <summary>
        /// Throws for an index outside 0 to foundPages - 1. Finds the page and resolves its
        /// top-level entries one level deep, except /Annots, which is resolved deeply when
        /// loadAnnots is set. The page dictionary is marked unmodified afterwards.
        /// </summary>
        internal PdfCosDictionary LoadPage(int pageNumber, bool loadAnnots, bool loadContents)
        {
            if (pageNumber < 0 || pageNumber >= foundPages)
                throw new ArgumentOutOfRangeException("pageNumber");

            PdfCosDictionary pageDict = FindPage(pageNumber);

            // Entries are replaced while their keys are enumerated; only values change and no keys
            // are added or removed.
            foreach (string key in pageDict.Keys)
            {
                switch (key)
                {
                    case "/Annots":
                        {
                            // Within the switch, continue moves on to the next key, so annotations
                            // stay unresolved when they are not asked for.
                            if (!loadAnnots)
                                continue;

                            // Deep resolution with object numbers kept; annotation links to page
                            // dictionaries stay references.
                            ResolveReferencesDeep(pageDict[PdfNames.Annots], false);
                            break;
                        }
                    case "/Contents":
                        {
                            if (!loadContents)
                                continue;

                            // Only a single indirect /Contents is handled here; an array of
                            // content references is left as it is.
                            PdfCosObject contentsObj = pageDict[PdfNames.Contents];
                            if (contentsObj.Type != PdfCosObjectType.IndirectReference)
                                continue;

                            PdfCosIndirectReference streamRef = contentsObj as PdfCosIndirectReference;
                            long streamNum = streamRef.ObjectNumber;

                            contentsObj = (ResolveIndirectObject(streamRef, secHandler, true));
                            // The resolved object must report type Cos, or the entry is left
                            // alone.
                            if (contentsObj == null || contentsObj.Type != PdfCosObjectType.Cos)
                                continue;

                            // Dropping the cached object makes the next resolution of this number
                            // parse it from the file again.
                            xreftable[streamNum].CosObject = null;

                            PdfCosArray contentsArr = new PdfCosArray();
                            contentsArr.Add(streamRef);
                            // Wraps the single reference in a one-element array, so later code can
                            // treat /Contents as an array in every case.
                            pageDict[PdfNames.Contents] = contentsArr;
                            break;
                        }

                    case "/Resources":
                        {
                            PdfCosObject resObject = pageDict[PdfNames.Resources];
                            if (resObject.Type == PdfCosObjectType.IndirectReference)
                                resObject = ResolveIndirectObject(resObject as PdfCosIndirectReference, secHandler);

                            // A reference that does not resolve leaves /Resources unchanged;
                            // otherwise the resolved object replaces the reference.
                            if (resObject == null)
                                continue;

                            pageDict[PdfNames.Resources] = resObject;

                            // The resolved resources are used as a dictionary from here on, so a
                            // non-dictionary value stops this step.
                            PdfCosDictionary resDict = resObject as PdfCosDictionary;

                            // Only these six subdictionaries are resolved, and only one level;
                            // their own entries keep their references.
                            PdfCosIndirectReference fontRef = resDict[PdfNames.Font] as PdfCosIndirectReference;
                            if (fontRef != null)
                                resDict[PdfNames.Font] = ResolveIndirectObject(fontRef, secHandler);

                            PdfCosIndirectReference xobjectRef = resDict[PdfNames.XObject] as PdfCosIndirectReference;
                            if (xobjectRef != null)
                                resDict[PdfNames.XObject] = ResolveIndirectObject(xobjectRef, secHandler);

                            PdfCosIndirectReference colorspaceRef = resDict[PdfNames.ColorSpace] as PdfCosIndirectReference;
                            if (colorspaceRef != null)
                                resDict[PdfNames.ColorSpace] = ResolveIndirectObject(colorspaceRef, secHandler);

                            PdfCosIndirectReference patternRef = resDict[PdfNames.Pattern] as PdfCosIndirectReference;
                            if (patternRef != null)
                                resDict[PdfNames.Pattern] = ResolveIndirectObject(patternRef, secHandler);

                            PdfCosIndirectReference shadingRef = resDict[PdfNames.Shading] as PdfCosIndirectReference;
                            if (shadingRef != null)
                                resDict[PdfNames.Shading] = ResolveIndirectObject(shadingRef, secHandler);

                            PdfCosIndirectReference propertiesRef = resDict[PdfNames.Properties] as PdfCosIndirectReference;
                            if (propertiesRef != null)
                                resDict[PdfNames.Properties] = ResolveIndirectObject(propertiesRef, secHandler);

                            // Marked unmodified because the changes above only swap references for
                            // the objects they point to.
                            resDict.IsModified = (false);
                            break;
                        }

                    default:
                        // Any other indirect page entry, such as /Parent or a box given by
                        // reference, is resolved once and stored in place.
                        PdfCosObject pageObj = pageDict[key];
                        if (pageObj.Type == PdfCosObjectType.IndirectReference)
                        {
                            pageObj = ResolveIndirectObject(pageObj as PdfCosIndirectReference, secHandler);

                            pageDict[key] = pageObj;
                        }
                        break;
                }
            }

            pageDict.IsModified = (false);

            return pageDict;
        }

        /// <summary>
        /// Returns one page dictionary for each requested index, in the same order, with resources,
        /// page boxes and /Rotate copied from ancestors when the page lacks them. With
        /// renumberChilds, each page is cloned and resolved deeply with object numbers cleared.
        /// When removeBrokenRefs is false as well, the method works on a table of new Disk
        /// instances built from the current entries, so the objects it caches land there, and the
        /// original array is put back at the end.
        /// </summary>
        internal PdfCosDictionary[] LoadPages(int[] pageNumbers, bool renumberChilds, bool removeBrokenRefs)
        {
            Disk[] tmpTabLe = xreftable;
            if (renumberChilds && !removeBrokenRefs)
            {
                Disk[] tmpTable = new Disk[xreftable.Length];
                for (int i = 0; i < tmpTable.Length; i++)
                {
                    if (xreftable[i] != null)
                    {
                        // New Disk instances, so cache writes during this call go to these
                        // instances and not to the entries of the saved table.
                        tmpTable[i] = new Disk(xreftable[i]);
                    }
                }

                xreftable = tmpTable;
            }

            PdfCosDictionary[] pages = new PdfCosDictionary[pageNumbers.Length];
            for (int pagesIndex = 0; pagesIndex < pageNumbers.Length; pagesIndex++)
            {
                // Throws for an index outside 0 to foundPages - 1; LoadPages itself does no range
                // check.
                PdfCosDictionary pageDict = FindPage(pageNumbers[pagesIndex]);

                // Runs before cloning, so the clone already carries the inherited /Resources.
                InheritResources(pageDict);

                if (renumberChilds)
                {
                    // Read before cloning and set again on the clone, so callers can still match
                    // the clone to its source page and to IndexOfPageObject.
                    long objNum = (pageDict as PdfCosDictionaryContainer).OriginalObjectNumber;

                    pageDict = PageDictionaryCloner.ClonePage(pageDict);

                    (pageDict as PdfCosDictionaryContainer).OriginalObjectNumber = objNum;

                    // Clears object numbers on the containers reached, so the resolved resources
                    // and annotations are handled as objects without their file numbers. Page and
                    // Pages references stay references.
                    ResolveReferencesDeep(pageDict, true);

                    PdfCosArray annotsArr = pageDict[PdfNames.Annots] as PdfCosArray;

                    if (annotsArr != null)
                    {
                        // Copies the elements into a new array so that this page no longer shares
                        // its annotation array instance with the page it was cloned from.
                        PdfCosArray newAnnotsArr = new PdfCosArray();
                        for (int annotIndex = 0; annotIndex < annotsArr.Length; annotIndex++)
                        {
                            newAnnotsArr.Add(annotsArr[annotIndex]);

                        }

                        pageDict[PdfNames.Annots] = newAnnotsArr as PdfCosObject;
                    }
                }

                // Boxes and /Rotate are filled in after cloning, so the returned page holds them
                // directly even when only an ancestor defined them.
                InheritPageBox(pageDict, PdfNames.MediaBox);
                InheritPageBox(pageDict, PdfNames.CropBox);
                InheritPageBox(pageDict, PdfNames.TrimBox);
                InheritPageBox(pageDict, PdfNames.BleedBox);
                InheritPageBox(pageDict, PdfNames.ArtBox);
                InheritRotate(pageDict);

                pages[pagesIndex] = pageDict;
            }

            xreftable = tmpTabLe;

            return pages;
        }

        /// <summary>
        /// Copies a page box from the nearest ancestor that has one. /Parent is either a reference
        /// or a dictionary, so only one of the two loops runs. With a reference, the walk uses
        /// objects already cached in xreftable and stops at the first missing one. With a
        /// dictionary, an indirect box value is resolved and cached. The page gets the same array
        /// instance that the ancestor holds.
        /// </summary>
        private void InheritPageBox(PdfCosDictionary pageDict, PdfCosName name)
        {
            if (pageDict[name] == null)
            {
                PdfCosArray result = null;

                if (pageDict[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parent = pageDict[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parent != null)
                    {
                        // Looks at the cached object only and parses nothing, so an unparsed
                        // parent ends the climb without a result.
                        Disk disk = this.xreftable[parent.ObjectNumber];
                        if (disk == null)
                            break;

                        PdfCosDictionary parentDict = disk.CosObject as PdfCosDictionary;
                        if (parentDict == null)
                            break;

                        result = parentDict[name] as PdfCosArray;

                        if (result != null)
                            break;

                        parent = parentDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary parentDict1 = pageDict[PdfNames.Parent] as PdfCosDictionary;

                    // Example: a page without /MediaBox whose parent has none and whose
                    // grandparent holds [0 0 612 792] receives that grandparent array.
                    while (parentDict1 != null)
                    {
                        result = parentDict1[name] as PdfCosArray;

                        if (result == null)
                        {
                            PdfCosIndirectReference tmpRef = parentDict1[name] as PdfCosIndirectReference;
                            if (tmpRef != null)
                            {
                                Disk disk = this.xreftable[tmpRef.ObjectNumber];

                                if (disk == null)
                                    break;

                                // Resolves the box only when its slot is not cached yet; a cached
                                // value is reused as it is.
                                if (disk.CosObject == null)
                                {
                                    disk.CosObject = ResolveIndirectObject(tmpRef, secHandler, true) as PdfCosArray;
                                }

                                result = disk.CosObject as PdfCosArray;
                            }
                        }

                        if (result != null)
                            break;

                        parentDict1 = parentDict1[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (result != null)
                {
                    pageDict[name] = result as PdfCosObject;
                }
            }
        }

        /// <summary>
        /// Copies /Rotate from the nearest ancestor in the same two ways that InheritPageBox uses;
        /// a page with its own /Rotate is left alone.
        /// </summary>
        private void InheritRotate(PdfCosDictionary pageDict)
        {
            if (pageDict[PdfNames.Rotate] == null)
            {
                PdfCosNumber rotate = null;

                if (pageDict[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parent = pageDict[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parent != null)
                    {
                        Disk disk = this.xreftable[parent.ObjectNumber];
                        if (disk == null)
                            break;

                        PdfCosDictionary parentDict = disk.CosObject as PdfCosDictionary;
                        if (parentDict == null)
                            break;

                        // Only a direct number counts in this loop; an indirect /Rotate on a
                        // parent that is reached by reference is not resolved.
                        rotate = parentDict[PdfNames.Rotate] as PdfCosNumber;

                        if (rotate != null)
                            break;

                        parent = parentDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary parentDict1 = pageDict[PdfNames.Parent] as PdfCosDictionary;

                    while (parentDict1 != null)
                    {
                        rotate = parentDict1[PdfNames.Rotate] as PdfCosNumber;

                        if (rotate == null)
                        {
                            PdfCosIndirectReference tmpRef = parentDict1[PdfNames.Rotate] as PdfCosIndirectReference;
                            if (tmpRef != null)
                            {
                                Disk disk = this.xreftable[tmpRef.ObjectNumber];

                                if (disk == null)
                                    break;

                                if (disk.CosObject == null)
                                {
                                    disk.CosObject = ResolveIndirectObject(tmpRef, secHandler, true) as PdfCosArray;
                                }

                                rotate = disk.CosObject as PdfCosNumber;
                            }
                        }

                        if (rotate != null)
                            break;

                        parentDict1 = parentDict1[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (rotate != null)
                {
                    pageDict[PdfNames.Rotate] = rotate as PdfCosObject;
                }
            }
        }

        /// <summary>
        /// Copies /Resources from the nearest ancestor that has them as a direct dictionary. When
        /// /Parent is a dictionary and an ancestor holds an indirect /Resources, the reference
        /// itself is put on the page; the climb then goes on, and a direct dictionary found further
        /// up replaces it.
        /// </summary>
        private void InheritResources(PdfCosDictionary pageDict)
        {
            if (pageDict[PdfNames.Resources] == null)
            {
                PdfCosDictionary result = null;

                if (pageDict[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parent = pageDict[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parent != null)
                    {
                        // Like the box walk, this uses cached parents only and stops at the first
                        // one not yet parsed.
                        Disk disk = this.xreftable[parent.ObjectNumber];
                        if (disk == null)
                            break;

                        PdfCosDictionary parentDict = disk.CosObject as PdfCosDictionary;
                        if (parentDict == null)
                            break;

                        result = parentDict[PdfNames.Resources] as PdfCosDictionary;

                        if (result != null)
                            break;

                        parent = parentDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary parentDict1 = pageDict[PdfNames.Parent] as PdfCosDictionary;

                    while (parentDict1 != null)
                    {
                        result = parentDict1[PdfNames.Resources] as PdfCosDictionary;

                        if (result == null)
                        {
                            PdfCosIndirectReference tmpRef = parentDict1[PdfNames.Resources] as PdfCosIndirectReference;
                            if (tmpRef != null)
                            {
                                // The reference is stored as it is; LoadPage resolves an indirect
                                // /Resources later.
                                pageDict[PdfNames.Resources] = tmpRef;
                            }
                        }

                        if (result != null)
                            break;

                        parentDict1 = parentDict1[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (result != null)
                {
                    pageDict[PdfNames.Resources] = result as PdfCosObject;
                }
            }
        }

        /// <summary>
        /// Throws for an index outside 0 to foundPages - 1. It builds a new dictionary holding only
        /// the page's boxes, rotation, contents, resources and group, inheriting /MediaBox and
        /// /CropBox from ancestors first. The copy is then resolved deeply with object numbers
        /// cleared, and the source page dictionary keeps its own entries.
        /// </summary>
        internal PdfCosDictionary LoadPageContentCopy(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= foundPages)
                throw new ArgumentOutOfRangeException("pageNumber");

            PdfCosDictionary pageDict = FindPage(pageNumber);

            InheritPageBox(pageDict, PdfNames.MediaBox);
            InheritPageBox(pageDict, PdfNames.CropBox);

            // The new dictionary has no /Parent, so the inheritance calls on it below find no
            // ancestors to climb.
            PdfCosDictionary newPageDict = new PdfCosDictionary();

            newPageDict[PdfNames.MediaBox] = pageDict[PdfNames.MediaBox];
            newPageDict[PdfNames.CropBox] = pageDict[PdfNames.CropBox];
            newPageDict[PdfNames.Rotate] = pageDict[PdfNames.Rotate];
            newPageDict[PdfNames.Contents] = pageDict[PdfNames.Contents];
            newPageDict[PdfNames.Resources] = pageDict[PdfNames.Resources];
            newPageDict[PdfNames.Group] = pageDict[PdfNames.Group];

            // References to page and pages nodes stay references; every other container the copy
            // reaches is resolved and has its object number cleared.
            ResolveReferencesDeep(newPageDict, true);

            InheritPageBox(newPageDict, PdfNames.MediaBox);
            InheritPageBox(newPageDict, PdfNames.CropBox);

            return newPageDict;
        }

        /// <summary>
        /// Exposes the parser that shares this class's reader and file position.
        /// </summary>
        internal PcitureFactory ObjectParser
        {
            get { return parser; }
        }

        /// <summary>
        /// Null until LoadSecurityHandler or CheckPassword runs.
        /// </summary>
        internal PdfSecurityHandler CurrentSecurityHandler
        {
            get { return secHandler; }
        }

        internal string HeaderVersion
        {
            get { return pdfversion; }
        }

        /// <summary>
        /// Set by ReadXrefAndValidate; -1 means the keyword was not found.
        /// </summary>
        internal long StartXrefOffset
        {
            get { return startxref; }
        }

        /// <summary>
        /// True when the first cross-reference section read was a cross-reference stream and not a
        /// classic table.
        /// </summary>
        internal bool IsXrefStream
        {
            get { return streamDetected; }
        }

        /// <summary>
        /// The catalog wrapper, or null before ReadCatalog or WrapLoadedCatalog runs.
        /// </summary>
        internal OutlineConverter RootCatalog
        {
            get { return trailer; }
        }

        internal PdfCosDictionary OCPropertiesDictionary
        {
            get { return ocPropertiesDict; }
        }

        internal PdfCosDictionary AcroFormDictionary
        {
            get { return acroFormDict; }
        }

        internal PdfCosDictionaryContainer InfoDictionary
        {
            get { return infoObj; }
        }

        /// <summary>
        /// The live table; LoadPages swaps it for a copy only while it runs.
        /// </summary>
        internal Disk[] XrefTable
        {
            get { return xreftable; }
        }

        /// <summary>
        /// Filled by LoadPageTree and CollectLeafPageNumbers, which append to it.
        /// </summary>
        internal List<PdfCosObject> PagesToRenumber
        {
            get { return pagesRenumberChilds; }
        }

        /// <summary>
        /// Zero until ReadPagesDictionary reads the root /Count.
        /// </summary>
        internal int FoundPageCount
        {
            get { return foundPages; }
        }

        internal long XrefTableLength
        {
            get { return xreftable.Length; }
        }

        /// <summary>
        /// Returns true only when the header is found, a positive startxref is found, the whole
        /// chain of sections reads, and every in-use entry's offset lies in [0, file length).
        /// Example: in a 1000-byte file, an in-use entry at offset 1000 makes the result false.
        /// </summary>
        internal bool ReadXrefAndValidate()
        {
            bool cont = false;

            if (FindVersionHeader())
            {
                // A result of 0 or -1 counts as a failure here, so a chain is never read from
                // offset 0.
                startxref = FindStartXref();
                if (startxref > 0)
                {
                    if (ReadXrefChain(buffer, startxref))
                    {
                        cont = true;
                        // Free entries and object-stream entries are not checked; only in-use
                        // offsets must point inside the file.
                        for (int i = 0; i < xreftable.Length; i++)
                        {
                            if (xreftable[i] != null && xreftable[i].XrefEntryType == 'n')
                            {
                                if (xreftable[i].OffsetOrStreamNumber >= 0)
                                {
                                    if (xreftable[i].OffsetOrStreamNumber < file.Length)
                                    {
                                        continue;
                                    }
                                }

                                cont = false;
                                break;
                            }
                        }
                    }
                }
            }

            return cont;
        }

        /// <summary>
        /// Grows the table and never shrinks it, keeping the existing entries in their slots.
        /// Example: growing from 10 to 25 copies 10 slots and leaves 15 null.
        /// </summary>
        private void EnsureXrefTableSize(long newSize)
        {
            if (xreftable == null)
            {
                xreftable = new Disk[newSize];
            }
            else if (newSize > xreftable.Length)
            {
                Disk[] tmpTable = new Disk[newSize];
                Array.Copy(xreftable, 0, tmpTable, 0, xreftable.Length);

                xreftable = tmpTable;
            }
        }

        /// <summary>
        /// Looks for "%PDF-" anywhere in the first 1024 bytes, so leading junk before the header is
        /// tolerated. It stores the next three bytes as the version and returns whether the header
        /// was found.
        /// </summary>
        internal bool FindVersionHeader()
        {
            file.Seek(0, SeekOrigin.Begin);

            // Reads into the shared buffer; the search below runs from the start of that buffer.
            file.Read(buffer, 0, 1024);

            // Searching for PDF/FDF version header (bytes 25 50 44 46 2D) anywhere withing first 1024 bytes.
            byte[] header = new byte[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' };
            int headerOffset = AssemblySerializer.IndexOfBytes(buffer, 0, header);

            if (headerOffset >= 0)
            {
                pdfversion = PcitureSettings.ReduceAction.DecodeBytes(buffer, headerOffset + 5, 3);
            }

            return headerOffset >= 0;
        }

        /// <summary>
        /// Reads the last 4096 bytes, or the whole file if it is shorter, and scans backwards, so
        /// the final "startxref" keyword wins over earlier ones left by incremental updates.
        /// Example: a tail of "startxref\n12345\n%%EOF" returns 12345. Returns -1 when the keyword
        /// is absent.
        /// </summary>
        internal long FindStartXref()
        {
            // A local buffer and a local startxref that hide the fields of the same names; the
            // field is set only by the caller.
            byte[] buffer = new byte[4096];
            long startxref = -1;

            long filesize = file.Length;
            // For files smaller than 4096 bytes, reading starts at 0 and read holds the actual
            // length.
            long seekPos = filesize < buffer.Length ? 0 : filesize - buffer.Length;
            file.Seek(seekPos, SeekOrigin.Begin);
            int read = file.Read(buffer, 0, buffer.Length);

            if (read > 0)
            {
                byte[] keyword = new byte[] { (byte)'s', (byte)'t', (byte)'a', (byte)'r', (byte)'t', (byte)'x', (byte)'r', (byte)'e', (byte)'f' };

                // Starting at read minus the keyword length keeps the comparison inside the bytes
                // that were actually read.
                for (int i = read - keyword.Length; i >= 0; i--)
                {
                    if (AssemblySerializer.BytesEqual(buffer, i, keyword, 0, keyword.Length))
                    {
                        // Nine is the length of "startxref"; the whitespace after it is skipped,
                        // then the run of digits is parsed.
                        i += 9;

                        while (AssemblySerializer.IsPdfWhiteSpace(buffer[i]) && i < read)
                            i++;

                        int start = i;

                        while (buffer[i] >= (byte)'0' && buffer[i] <= (byte)'9' && i < read)
                            i++;

                        startxref = (long)QueueOptions.ParseAsciiNumber(buffer, start, i - start);
                        break;
                    }
                }
            }

            return startxref;
        }

        /// <summary>
        /// Starts a walk with an empty set of visited offsets.
        /// </summary>
        internal bool ReadXrefChain(byte[] buffer, long offset)
        {
            return ReadXrefChain(buffer, offset, new HashSet<long>());
        }

        /// <summary>
        /// Reads one section, then its /XRefStm and then its /Prev section, depth first. Table
        /// slots are filled only when empty, so sections read earlier win: the current section,
        /// then its cross-reference stream, then older revisions. An offset seen before ends that
        /// branch and counts as success, so /Prev loops stop. Example: 5000, then /Prev 1200, then
        /// /Prev 5000 reads two sections.
        /// </summary>
        private bool ReadXrefChain(byte[] buffer, long offset, HashSet<long> visitedOffsets)
        {
            if (!visitedOffsets.Add(offset))
                return true;

            if (ReadXrefSection(buffer, offset))
            {
                // Captured before recursing, so the /Prev read below belongs to this section even
                // though the recursive calls append more trailers.
                PdfCosStream stream = streams[streams.Count - 1];

                // Offsets of 0 or less, including the -1 default for a missing key, are not
                // followed.
                long xrefstm = (long)stream.GetKeyValueAsNumber("/XRefStm", -1d);
                if (xrefstm > 0)
                {
                    if (!ReadXrefChain(buffer, xrefstm, visitedOffsets))
                        return false;
                }

                long prev = (long)stream.GetKeyValueAsNumber("/Prev", -1d);
                if (prev > 0)
                {
                    if (!ReadXrefChain(buffer, prev, visitedOffsets))
                        return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides the section kind from its first non-whitespace byte. An 'x' starts a classic
        /// table; a digit starts an indirect object, read as a cross-reference stream. Any other
        /// byte returns false.
        /// </summary>
        internal bool ReadXrefSection(byte[] buffer, long offset)
        {
            bool result = false;

            file.Seek(offset, SeekOrigin.Begin);

            int peek = file.ReadByte();
            while (AssemblySerializer.IsPdfWhiteSpace(peek))
                peek = file.ReadByte();

            // Steps back over the byte just peeked, so the readers below see the section from its
            // first character.
            file.Seek(-1, SeekOrigin.Current);

            if (peek == 'x')
            {
                // Only the first section sets streamDetected; later sections of either kind leave
                // it unchanged.
                if (!initTableFlag)
                {
                    initTableFlag = true;
                    streamDetected = false;
                }

                result = ReadXrefTable(buffer);
            }
            else if (peek >= (byte)'0' && peek <= (byte)'9')
            {
                if (!initTableFlag)
                {
                    initTableFlag = true;
                    streamDetected = true;
                }

                result = ReadXrefStream(buffer);
            }

            return result;
        }

        /// <summary>
        /// Reads subsections until the next character is not a digit. Each subsection is a start
        /// number and a count, followed by count entries of offset, generation and type. The method
        /// then expects the token kinds lastCaption and currentAddress before parsing the trailer
        /// dictionary, which is added to streams. Any unexpected token returns false.
        /// </summary>
        private bool ReadXrefTable(byte[] buffer)
        {
            byte[] buff4 = new byte[] { (byte)'x', (byte)'r', (byte)'e', (byte)'f' };
            file.AllocateConnection(buffer);
            // The buffer filled through AllocateConnection must contain "xref", or the section is
            // rejected.
            if (AssemblySerializer.IndexOfBytes(buffer, 0, buff4) == -1)
                return false;

            ToolboxEventArgs ret;
            int number;

            while (true)
            {
                parser.TokenizerInternal.SkipWhiteSpace();
                int peek = file.Peek();
                if (peek < (byte)'0' || peek > (byte)'9')
                    break;

                number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
                if (ret != ToolboxEventArgs.currentUrl)
                    return false;
                long num = (int)QueueOptions.ParseAsciiNumber(buffer, 0, number);

                number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
                if (ret != ToolboxEventArgs.currentUrl)
                    return false;
                int count = (int)QueueOptions.ParseAsciiNumber(buffer, 0, number);

                // Rejects negative numbers, and ranges whose last object number exceeds the file's
                // byte count, before the table is grown to that size.
                if (num < 0 || count < 0 || num + count > file.Length)
                    return false;

                EnsureXrefTableSize(num + count);

                // Slots already filled by a newer section are kept, because the chain is read from
                // newest to oldest.
                for (int i = (int)num; i < num + count; i++)
                {
                    number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
                    if (ret != ToolboxEventArgs.currentUrl)
                        return false;
                    long objOffset = (long)QueueOptions.ParseAsciiNumber(buffer, 0, number);

                    number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
                    if (ret != ToolboxEventArgs.currentUrl)
                        return false;
                    int objGen = (int)QueueOptions.ParseAsciiNumber(buffer, 0, number);

                    // The third token's first byte is taken as the entry type, normally 'n' or
                    // 'f'; its token kind is not checked.
                    number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
                    char objFreeOrUsed = (char)buffer[0];

                    // Creating dummy object for 0 object number.
                    if (objOffset == 0 && objGen == 65535 && objFreeOrUsed == 'f' && i == 1)
                    {
                        i = 0;
                    }

                    if (xreftable[i] == null)
                    {
                        xreftable[i] = new Disk(objOffset, objGen, objFreeOrUsed);
                    }
                }
            }

            number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
            if (ret != ToolboxEventArgs.lastCaption)
                return false;

            number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
            if (ret != ToolboxEventArgs.currentAddress)
                return false;

            PdfCosDictionary dict = parser.ParseDictionary(buffer, 0, 0);
            if (dict == null)
                return false;

            // The trailer becomes a stream object so that ReadXrefChain can read /Prev and
            // /XRefStm from either kind of section in the same way.
            PdfCosStream stream = dict.ToStream();
            streams.Add(stream);

            return true;
        }

        /// <summary>
        /// Parses the object at the current position; it must be a stream, which is added to
        /// streams before validation. /Size and the stream's own object number must fit the file
        /// size. The table grows to hold both, and the entries are read by /W widths over the
        /// /Index ranges, or over 0 to /Size when /Index is absent. Without /W the result is false.
        /// </summary>
        internal bool ReadXrefStream(byte[] buffer)
        {
            bool result = false;

            PdfCosStream stream = parser.ResolveProcess(buffer, true) as PdfCosStream;

            if (stream != null)
            {
                streams.Add(stream);

                int size = stream.GetKeyValueAsInt("/Size", 0);
                // Bounding /Size by the file length limits how large EnsureXrefTableSize can grow
                // the table for a damaged stream.
                if (size < 0 || size > file.Length || stream.ExistingNumber < 0 || stream.ExistingNumber >= file.Length)
                    return false;

                this.EnsureXrefTableSize(size);

                if (stream.ExistingNumber >= xreftable.Length)
                {
                    this.EnsureXrefTableSize(stream.ExistingNumber + 1);
                }

                PdfCosArray wArr = stream["/W"] as PdfCosArray;
                if (wArr != null)
                {
                    int xrefentrysize1 = wArr.GetElementAsInt(0);
                    int xrefentrysize2 = wArr.GetElementAsInt(1);
                    int xrefentrysize3 = wArr.GetElementAsInt(2);

                    PdfBlockStream decodedStream = stream.DecodedStream as PdfBlockStream;

                    PdfCosArray indexArr = stream["/Index"] as PdfCosArray;
                    if (indexArr == null)
                    {
                        result = ReadXrefStreamEntries(decodedStream, 0, size, xrefentrysize1, xrefentrysize2, xrefentrysize3);
                    }
                    else
                    {
                        // Subsections are read in order from the same decoded data. Example:
                        // /Index [0 5 20 3] reads 5 entries for objects 0 to 4, then 3 entries for
                        // objects 20 to 22.
                        for (int i = 0; i < indexArr.Length; i += 2)
                        {
                            int first = indexArr.GetElementAsInt(i);
                            int count = indexArr.GetElementAsInt(i + 1);

                            // The sum is taken as long, so a large first plus count cannot
                            // overflow int before the comparison.
                            if (first < 0 || count < 0 || (long)first + count > file.Length)
                                return false;

                            this.EnsureXrefTableSize((long)first + count);

                            result = ReadXrefStreamEntries(decodedStream, first, count, xrefentrysize1, xrefentrysize2, xrefentrysize3);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each field is a big-endian number of the given width. A field of width 0 takes its
        /// default: type 1 for the first field and 0 for the other two. Types 0, 1 and 2 map to
        /// 'f', 'n' and 'o'; any other type is stored as '\0'. Example: widths [1 2 1] with bytes
        /// 01 00 7B 00 give an in-use entry at offset 123 with generation 0.
        /// </summary>
        internal bool ReadXrefStreamEntries(PdfBlockStream stream, int first, int count, int nxrefentrysize1, int nxrefentrysize2, int nxrefentrysize3)
        {
            int xrefentrysize1 = 0;
            int xrefentrysize2 = 0;
            int xrefentrysize3 = 0;

            for (int i = first; i < first + count; i++)
            {
                // Reset for each entry so that bits from the previous entry do not carry into this
                // one.
                xrefentrysize1 = xrefentrysize2 = xrefentrysize3 = 0;

                for (int j = 0; j < nxrefentrysize1; j++)
                {
                    xrefentrysize1 = (xrefentrysize1 << 8) + stream.ReadByte();
                }

                for (int j = 0; j < nxrefentrysize2; j++)
                {
                    xrefentrysize2 = (xrefentrysize2 << 8) + stream.ReadByte();
                }

                for (int j = 0; j < nxrefentrysize3; j++)
                {
                    xrefentrysize3 = (xrefentrysize3 << 8) + stream.ReadByte();
                }

                // Bytes are read even for filled slots, keeping the stream aligned with the next
                // entry; only empty slots take the value.
                if (xreftable[i] == null)
                {
                    int entryType1 = nxrefentrysize1 != 0 ? xrefentrysize1 : 1;
                    char entry1 = entryType1 == 0 ? 'f' : (entryType1 == 1 ? 'n' : (entryType1 == 2 ? 'o' : '\0'));

                    long entry2 = nxrefentrysize2 != 0 ? xrefentrysize2 : 0;
                    int entry3 = nxrefentrysize3 != 0 ? xrefentrysize3 : 0;

                    xreftable[i] = new Disk(entry2, entry3, entry1);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for object 0, for numbers outside the table, and for empty slots. The
        /// generation in the reference is not compared. A cached object is returned unless it is a
        /// stream with pending content and lockObj is true; in that case the object is parsed
        /// again. Each result is cached in its slot, and stream data is decrypted with the handler
        /// passed in, not the field.
        /// </summary>
        internal PdfCosObject ResolveIndirectObject(PdfCosIndirectReference objRef, PdfSecurityHandler secHandler, bool lockObj = true)
        {
            PdfCosObject obj = null;

            long objNum = objRef.ObjectNumber;

            if (objNum > 0 && objNum < xreftable.Length)
            {
                Disk xreftableEntry = xreftable[objNum];

                if (xreftableEntry != null)
                {
                    obj = xreftableEntry.CosObject;
                    PdfCosStream stream = obj as PdfCosStream;
                    // Streams parsed with lockObj false can keep their content pending. A later
                    // call with lockObj true reparses them so that their data gets loaded.
                    bool alloc = (stream != null && stream.IsContentPending) && lockObj;

                    if (obj == null || alloc)
                    {
                        switch (xreftableEntry.XrefEntryType)
                        {
                            case 'n':
                                {
                                    file.Seek(xreftableEntry.OffsetOrStreamNumber, SeekOrigin.Begin);
                                    obj = parser.ResolveProcess(buffer, lockObj);

                                    PdfCosStream tmpStream = obj as PdfCosStream;
                                    // Only an indirect /Length makes this method copy the content;
                                    // the length is resolved through a recursive call on its own
                                    // slot.
                                    if (tmpStream != null && tmpStream.StreamDataOffset > 0 && tmpStream.InternalStream == null && lockObj)
                                    {
                                        PdfCosIndirectReference streamLenRef = tmpStream[PdfNames.Length] as PdfCosIndirectReference;

                                        if (streamLenRef != null)
                                        {
                                            PdfCosNumber streamLen = ResolveIndirectObject(streamLenRef, secHandler, true) as PdfCosNumber;

                                            if (streamLen != null)
                                            {
                                                file.Seek(tmpStream.StreamDataOffset, SeekOrigin.Begin);
                                                tmpStream.InternalStream = (parser.CopyStreamContent((int)streamLen.Value, (int)tmpStream.ExistingNumber, (int)tmpStream.Generation, secHandler, buffer));
                                            }
                                        }
                                    }

                                    break;
                                }

                            case 'o':
                                {
                                    // The slot holds the containing stream's object number; that
                                    // stream is resolved as generation 0 and parsed first.
                                    PdfCosIndirectReference objStmRef = new PdfCosIndirectReference((int)xreftableEntry.OffsetOrStreamNumber, 0);

                                    PdfCosStream objStm = ResolveIndirectObject(objStmRef, secHandler, true) as PdfCosStream;
                                    if (objStm != null)
                                    {
                                        LoadObjectStream(objStm, (int)objNum);
                                        // LoadObjectStream fills the slots of every member that
                                        // points to this stream, so later members come from the
                                        // cache without a new parse.
                                        obj = xreftable[objNum].CosObject;

                                        PdfCosDictionary dict = obj as PdfCosDictionary;
                                        if (dict != null)
                                        {
                                            // It's just an Dictionary. Relocating it.
                                            PdfCosDictionaryContainer newDict = new PdfCosDictionaryContainer(dict);
                                            newDict.ExistingNumber = objNum;
                                            newDict.OriginalObjectNumber = objNum;

                                            xreftable[objNum].CosObject = newDict;
                                            obj = newDict;
                                        }
                                    }

                                    break;
                                }

                            case 'f':
                                obj = PdfCosNull.SharedInstance;
                                break;
                        }

                        xreftableEntry.CosObject = obj;
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Reads the /N pairs of object number and relative offset at the start of the decoded
        /// data, then parses each object at /First plus its offset. Example: /First 20 with pairs
        /// "12 0" and "13 45" parses object 12 at 20 and object 13 at 65. It throws when a listed
        /// object number falls outside 1 to the last table index.
        /// </summary>
        private void LoadObjectStream(PdfCosStream stream, int objNum)
        {
            int number = stream.GetKeyValueAsInt("/N", 0);

            int first = stream.GetKeyValueAsInt("/First", 0);
            int[] objNums = new int[number];
            int[] offsets = new int[number];

            PdfBlockStream decodedStream = stream.DecodedStream as PdfBlockStream;

            // A separate parser over the decoded data, so the main file position does not move; it
            // still shares the scratch buffer.
            PcitureFactory tmpParser = new PcitureFactory(decodedStream);
            ToolboxEventArgs ret = ToolboxEventArgs.currentColor;
            for (int i = 0; i < number; i++)
            {
                int num = tmpParser.TokenizerInternal.ReadNextToken(buffer, out ret);
                // A token of any other kind leaves 0 in that slot of the array.
                if (ret == ToolboxEventArgs.currentUrl)
                {
                    objNums[i] = (int)QueueOptions.ParseAsciiNumber(buffer, 0, num);
                }

                num = tmpParser.TokenizerInternal.ReadNextToken(buffer, out ret);
                if (ret == ToolboxEventArgs.currentUrl)
                {
                    offsets[i] = (int)QueueOptions.ParseAsciiNumber(buffer, 0, num);
                }
            }

            for (int i = 0; i < number; i++)
            {
                if (objNums[i] < 1 || objNums[i] >= xreftable.Length)
                    throw new PdfInvalidDataException(string.Format("Object {0} is out of range (1..{1})", objNums[i], xreftable.Length - 1));

                decodedStream.Seek(first + offsets[i], SeekOrigin.Begin);

                PdfCosObject o = tmpParser.ParseObject(buffer, objNums[i]);

                // The object is stored only when the table still names this stream as its home. A
                // version of the same object number from a later revision, stored elsewhere, is
                // not overwritten.
                if (xreftable[objNums[i]].XrefEntryType == 'o')
                {
                    if (xreftable[objNums[i]].OffsetOrStreamNumber == stream.ExistingNumber)
                        xreftable[objNums[i]].CosObject = o;
                }
            }
        }

        /// <summary>
        /// Replaces indirect references inside every parsed dictionary and array in the table with
        /// the objects they point to; an unresolvable reference becomes the shared null. Slots not
        /// yet parsed are skipped.
        /// </summary>
        internal void ResolveAllReferences()
        {
            for (int i = 0; i < xreftable.Length; i++)
            {
                if (xreftable[i] != null && xreftable[i].CosObject != null)
                {
                    PdfCosObjectType type = xreftable[i].CosObject.Type;
                    switch (type)
                    {
                        case PdfCosObjectType.Cos:
                        case PdfCosObjectType.Dictionary:
                            ResolveDictionaryReferences(xreftable[i].CosObject as PdfCosDictionary);
                            break;
                        case PdfCosObjectType.Array:
                            ResolveArrayReferences(xreftable[i].CosObject as PdfCosArray);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Recurses into nested direct dictionaries and arrays. A value that replaces a reference
        /// is not descended into here.
        /// </summary>
        private void ResolveDictionaryReferences(PdfCosDictionary dict)
        {
            foreach (string key in dict.Keys)
            {
                PdfCosObjectType type = dict[key].Type;
                switch (type)
                {
                    case PdfCosObjectType.IndirectReference:
                        {
                            // Uses the default lockObj of true, so streams reached this way have
                            // their content read.
                            PdfCosObject obj = this.ResolveIndirectObject(dict[key] as PdfCosIndirectReference, secHandler);
                            if (obj == null)
                                obj = PdfCosNull.SharedInstance;

                            dict[key] = obj;
                            break;
                        }
                    case PdfCosObjectType.Dictionary:
                        ResolveDictionaryReferences(dict[key] as PdfCosDictionary);
                        break;
                    case PdfCosObjectType.Array:
                        ResolveArrayReferences(dict[key] as PdfCosArray);
                        break;
                }
            }
        }

        private void ResolveArrayReferences(PdfCosArray array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                PdfCosObjectType type = array[i].Type;
                switch (type)
                {
                    case PdfCosObjectType.IndirectReference:
                        {
                            PdfCosObject obj = this.ResolveIndirectObject(array[i] as PdfCosIndirectReference, secHandler);
                            if (obj == null)
                                obj = PdfCosNull.SharedInstance;

                            array[i] = obj;
                            break;
                        }
                    case PdfCosObjectType.Dictionary:
                        ResolveDictionaryReferences(array[i] as PdfCosDictionary);
                        break;
                    case PdfCosObjectType.Array:
                        ResolveArrayReferences(array[i] as PdfCosArray);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the zero-based page position of a leaf's original object number, or -1 when it
        /// was not recorded.
        /// </summary>
        internal int IndexOfPageObject(long objNum)
        {
            return pagesRenumberChildsObjNums.IndexOf(objNum);
        }

        /// <summary>
        /// Throws for an index outside 0 to foundPages - 1. Otherwise it searches from the catalog
        /// /Pages node with a running first-page index of 0, and returns null when the tree does
        /// not lead to the page.
        /// </summary>
        internal PdfCosDictionary FindPage(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= foundPages)
                throw new ArgumentOutOfRangeException("pageNumber");

            PdfCosDictionary pagesDict = trailer[PdfNames.Pages] as PdfCosDictionary;

            PdfCosArray path = new PdfCosArray();
            path.Add(pagesDict);

            int firstPageNum = 0;

            return FindPage(pagesDict, pageNumber, ref firstPageNum);
        }

        /// <summary>
        /// Descends by /Count. firstPageNum is the index of the first page under pageNode, and it
        /// grows by the count of each subtree skipped. Example: a root with /Count 5 over kids A
        /// (/Count 3) and B (/Count 2); for page 3, A covers 0 to 2 so firstPageNum becomes 3, B
        /// covers 3 to 4, and B's first leaf matches.
        /// </summary>
        private PdfCosDictionary FindPage(PdfCosDictionary pageNode, int pageNumber, ref int firstPageNum)
        {
            // A node with /Type /Page, or with no /Kids entry, counts as a leaf; it matches when
            // its position equals the requested index.
            if ((pageNode.GetKeyValueAsString("/Type", "") == "/Page" || pageNode[PdfNames.Kids] == null) && pageNumber == firstPageNum)
            {
                return pageNode;
            }

            // PDF Reference 1.7, 3.6.2. Page Tree.
            int count = pageNode.GetKeyValueAsInt("/Count", 1);

            if (pageNumber >= firstPageNum && pageNumber < firstPageNum + count)
            {
                // This node has leaf node, we should search it.
                PdfCosArray kids = pageNode[PdfNames.Kids] as PdfCosArray;
                if (kids == null)
                {
                    PdfCosIndirectReference kidsRef = pageNode[PdfNames.Kids] as PdfCosIndirectReference;
                    if (kidsRef != null)
                    {
                        // A referenced /Kids array is resolved here but not stored back into the
                        // node.
                        kids = ResolveIndirectObject(kidsRef, secHandler, true) as PdfCosArray;
                    }
                }

                if (kids == null)
                    return null;

                PdfCosDictionary kidDict = null;
                for (int j = 0; j < kids.Length; j++)
                {
                    kidDict = kids[j] as PdfCosDictionary;
                    if (kidDict == null)
                    {
                        PdfCosIndirectReference kid = kids[j] as PdfCosIndirectReference;

                        if (kid != null)
                        {
                            kidDict = ResolveIndirectObject(kid, secHandler, true) as PdfCosDictionary;
                        }
                    }

                    if (kidDict == null)
                        continue;

                    // Each kid either returns the page or advances firstPageNum past its own
                    // range, so the next kid starts at the right index.
                    kidDict = FindPage(kidDict, pageNumber, ref firstPageNum);

                    // Found target page.
                    if (kidDict != null)
                    {
                        return kidDict;
                    }
                }
            }
            else
            {
                firstPageNum += count;
            }

            return null;
        }

        /// <summary>
        /// Walks the object graph from o with an explicit stack, replacing each indirect reference
        /// with its object. Dictionaries and arrays reached this way are pushed and walked in turn.
        /// Each link is followed only once, because it is overwritten with the object and a direct
        /// container value is not pushed again; this ends walks over cyclic links. With lockObj,
        /// every container reached gets ExistingNumber 0.
        /// </summary>
        private void ResolveReferencesDeep(PdfCosObject o, bool lockObj)
        {
            Stack<PdfCosObject> objects = new Stack<PdfCosObject>();
            objects.Push(o);

            while (objects.Count > 0)
            {
                PdfCosObject pdfCosObject = objects.Pop();
                PdfCosObjectType type = pdfCosObject.Type;

                switch (type)
                {
                    case PdfCosObjectType.Cos:
                    case PdfCosObjectType.Dictionary:
                        {
                            // Applies only to Cos-typed containers, the type that ExistingNumber
                            // belongs to; plain dictionaries are walked without it.
                            if (pdfCosObject.Type == PdfCosObjectType.Cos && lockObj)
                            {
                                (pdfCosObject as PdfCosDictionaryContainer).ExistingNumber = 0;
                                (pdfCosObject as PdfCosDictionaryContainer).IsModified = true;
                            }

                            PdfCosDictionary dict = pdfCosObject as PdfCosDictionary;

                            string[] keys = dict.Keys;
                            for (int i = 0; i < keys.Length; i++)
                            {
                                pdfCosObject = dict[keys[i]];

                                type = pdfCosObject.Type;

                                if (type == PdfCosObjectType.IndirectReference)
                                {
                                    pdfCosObject = ResolveIndirectObject(pdfCosObject as PdfCosIndirectReference, secHandler, true);
                                    if (pdfCosObject != null)
                                    {
                                        PdfCosObject prevKid = dict[keys[i]];
                                        type = pdfCosObject.Type;

                                        dict[keys[i]] = pdfCosObject;

                                        // A resolved container is pushed as a dictionary. Resolved
                                        // page or pages nodes are put back as their original
                                        // references and are not walked, so links such as /Parent
                                        // or /P do not pull the whole page tree into the walk.
                                        if (pdfCosObject.Type == PdfCosObjectType.Cos)
                                        {
                                            // Converting original dictionaries to extended ones and to subobjects too.
                                            pdfCosObject = pdfCosObject as PdfCosDictionaryContainer;

                                            type = PdfCosObjectType.Dictionary;
                                            string dictType = (pdfCosObject as PdfCosDictionary).GetKeyValueAsString("/Type", "");
                                            if ("/Page" == dictType || "/Pages" == dictType)
                                            {
                                                type = PdfCosObjectType.IndirectReference;
                                                dict[keys[i]] = prevKid;
                                            }
                                        }
                                    }
                                }

                                if (type == PdfCosObjectType.Array || type == PdfCosObjectType.Dictionary)
                                {
                                    objects.Push(pdfCosObject);
                                }
                            }

                            // The replacements are in-memory resolution only, so the container is
                            // marked unmodified after its keys are done.
                            dict.IsModified = (false);

                            break;
                        }
                    case PdfCosObjectType.Array:
                        {
                            PdfCosArray arr = pdfCosObject as PdfCosArray;

                            for (int i = 0; i < arr.Length; i++)
                            {
                                pdfCosObject = arr[i];

                                type = pdfCosObject.Type;

                                if (type == PdfCosObjectType.IndirectReference)
                                {
                                    pdfCosObject = ResolveIndirectObject(pdfCosObject as PdfCosIndirectReference, secHandler, true);

                                    if (pdfCosObject != null)
                                    {
                                        // In arrays, only nodes with /Type /Page stay as
                                        // references; a resolved /Pages node is stored in place
                                        // and walked.
                                        if (pdfCosObject.Type == PdfCosObjectType.Cos)
                                        {
                                            string dictType = (pdfCosObject as PdfCosDictionary).GetKeyValueAsString("/Type", "");
                                            if ("/Page" != dictType)
                                            {
                                                arr[i] = pdfCosObject;

                                                type = PdfCosObjectType.Dictionary;
                                            }
                                        }
                                        else
                                        {
                                            type = pdfCosObject.Type;
                                            arr[i] = pdfCosObject;
                                        }
                                    }
                                }

                                if (type == PdfCosObjectType.Array || type == PdfCosObjectType.Dictionary)
                                {
                                    objects.Push(pdfCosObject);
                                }
                            }

                            arr.IsModified = (false);

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Scans the file from offset and builds table entries from the objects it finds, without
        /// using any existing cross-reference data. Each trailer or cross-reference stream
        /// dictionary met on the way adds a synthetic trailer at streams[0], carrying the latest
        /// /Root, /Encrypt, /Info, /Prev and /ID seen and a /Size of the highest object number plus
        /// one. Always returns true.
        /// </summary>
        internal bool RebuildXrefTable(long offset)
        {
            file.Position = offset;

            long currentPosition = file.Position;

            file.Read(buffer, 0, 1024);

            // The lookahead read does not consume anything; the position is reset, and it moves 8
            // bytes past "%PDF-" only when the header is in the first 1024 bytes.
            file.Position = currentPosition;

            // Searching for PDF version header (bytes 25 50 44 46 2D) anywhere withing first 1024 bytes.
            byte[] header = new byte[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' };
            int versionOffset = AssemblySerializer.IndexOfBytes(buffer, 0, header);

            if (versionOffset >= 0)
            {
                file.Position = currentPosition + versionOffset + 8;
            }

            PdfCosObject encrypt = null;
            PdfCosObject id = null;
            PdfCosObject root = null;
            PdfCosObject info = null;
            PdfCosObject prev = null;

            long trailerOffset = 0;
            long newObjNum = 0;
            long newObjCount = 0;
            long newObjGen = 0;
            long buf = 0;
            long newObjOffset = 0;

            List<long[]> newEntries = new List<long[]>();

            int number;
            ToolboxEventArgs ret;
            do
            {
                // The position before each token, so an entry's offset is where reading of its
                // first number began, leading whitespace included.
                trailerOffset = file.Position;
                number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
                // Keeps a sliding window of the last two numbers and their positions. Example: for
                // "7 0" read from 1500, the window becomes object 7, generation 0 at offset 1500.
                if (ret == ToolboxEventArgs.currentUrl)
                {
                    buf = newObjOffset;
                    newObjNum = newObjGen;
                    newObjOffset = trailerOffset;
                    newObjGen = (int)QueueOptions.ParseAsciiNumber(buffer, 0, number);
                }

                // A firstTimer token closes an object header; the two numbers before it become the
                // entry, which is recorded only when its object number lies in [0, file length).
                if (ret == ToolboxEventArgs.firstTimer)
                {
                    long[] newEntry = new long[3];

                    newEntry[0] = newObjNum;
                    newEntry[1] = newObjGen;
                    newEntry[2] = buf;

                    if (newObjNum >= 0 && newObjNum < file.Length)
                    {
                        newEntries.Add(newEntry);

                        if (newObjNum > newObjCount)
                            newObjCount = newObjNum;
                    }

                    // Parses the object's dictionary and skips past its stream data, so stream
                    // bytes are not tokenized as body objects.
                    PdfCosDictionary trailerDict = ParseObjectDictionary(ref encrypt, ref id);

                    if (trailerDict != null)
                    {
                        // A cross-reference stream dictionary doubles as a trailer here. Its keys
                        // replace the ones collected so far, and keys it lacks keep their earlier
                        // values.
                        if (trailerDict.GetKeyValueAsString(PdfNames.Type, "") == "/XRef")
                        {
                            if (trailerDict[PdfNames.Encrypt] != null)
                                encrypt = trailerDict[PdfNames.Encrypt];

                            if (trailerDict[PdfNames.ID] != null)
                                id = trailerDict[PdfNames.ID];

                            if (trailerDict[PdfNames.Root] != null)
                                root = trailerDict[PdfNames.Root];

                            if (trailerDict[PdfNames.Info] != null)
                                info = trailerDict[PdfNames.Info];

                            if (trailerDict[PdfNames.Prev] != null)
                                prev = trailerDict[PdfNames.Prev];

                            PdfCosStream xrefStm = new PdfCosStream();

                            xrefStm[PdfNames.Size] = (new PdfCosNumber(newObjCount + 1));
                            xrefStm[PdfNames.Root] = root;
                            xrefStm[PdfNames.Encrypt] = encrypt;
                            xrefStm[PdfNames.Info] = info;
                            xrefStm[PdfNames.Prev] = prev;
                            xrefStm[PdfNames.ID] = id;

                            streams.Insert(0, xrefStm);
                        }
                    }
                }

                // A dictionary met outside an object header is taken as a trailer. An unparsable
                // one becomes empty, which keeps the values collected before.
                if (ret == ToolboxEventArgs.currentAddress)
                {
                    PdfCosDictionary trailerDict = parser.ParseDictionary(buffer, 0, 0) ?? new PdfCosDictionary();

                    if (trailerDict[PdfNames.Encrypt] != null)
                        encrypt = trailerDict[PdfNames.Encrypt];

                    if (trailerDict[PdfNames.ID] != null)
                        id = trailerDict[PdfNames.ID];

                    if (trailerDict[PdfNames.Root] != null)
                        root = trailerDict[PdfNames.Root];

                    if (trailerDict[PdfNames.Info] != null)
                        info = trailerDict[PdfNames.Info];

                    if (trailerDict[PdfNames.Prev] != null)
                        prev = trailerDict[PdfNames.Prev];

                    PdfCosStream xrefStm = new PdfCosStream();

                    xrefStm[PdfNames.Size] = (new PdfCosNumber(newObjCount + 1));
                    xrefStm[PdfNames.Root] = root;
                    xrefStm[PdfNames.Encrypt] = encrypt;
                    xrefStm[PdfNames.Info] = info;
                    xrefStm[PdfNames.Prev] = prev;
                    xrefStm[PdfNames.ID] = id;

                    streams.Insert(0, xrefStm);
                }

                // One byte is skipped after a timer token so that the scan moves on.
                if (ret == ToolboxEventArgs.timer)
                {
                    file.ReadByte();
                }
            }
            while (ret != ToolboxEventArgs.addressToken);

            // Grown once, to the largest object number found plus one, before any entry is
            // written.
            this.EnsureXrefTableSize(newObjCount + 1);

            // Updating xreftable.
            for (int i = 0; i < newEntries.Count; i++)
            {
                long[] newEntry = newEntries[i];
                newObjNum = newEntry[0];
                newObjGen = newEntry[1];
                buf = newEntry[2];

                // Assigned without checking the slot, so a later occurrence of an object number
                // overwrites an earlier one; the last definition in the file wins.
                xreftable[newObjNum] = new Disk(buf, (int)newObjGen, 'n');
            }
            // Slot 0 is always set to a free entry, whatever the scan found for it.
            xreftable[0] = new Disk(0, 65536, 'f');

            return true;
        }

        /// <summary>
        /// Reads the dictionary after an object header, if there is one, and moves the position
        /// past any stream data that follows. It returns the dictionary, or null when the object
        /// does not start with one, and throws when the dictionary cannot be parsed. For
        /// cross-reference stream dictionaries, /Encrypt and /ID are passed out through the ref
        /// parameters.
        /// </summary>
        private PdfCosDictionary ParseObjectDictionary(ref PdfCosObject encrypt, ref PdfCosObject id)
        {
            long length = 0;
            long pos = 0;
            PdfCosDictionary trailerDict = null;

            ToolboxEventArgs ret;

            int number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
            if (ret == ToolboxEventArgs.currentAddress)
            {
                trailerDict = parser.ParseDictionary(buffer, 0, 0);
                if (trailerDict == null)
                    throw new PdfInvalidDataException("Cannot parse dictionary.");

                if (trailerDict.GetKeyValueAsString("/Type", "") == "/XRef")
                {
                    if (trailerDict[PdfNames.Encrypt] != null)
                        encrypt = trailerDict[PdfNames.Encrypt];

                    if (trailerDict[PdfNames.ID] != null)
                        id = trailerDict[PdfNames.ID];
                }

                length = trailerDict.GetKeyValueAsInt("/Length", 0);
                // An indirect /Length cannot be read here, so it is set to 1; the check below then
                // fails, and the byte scan finds the end.
                if (length == 0 && trailerDict[PdfNames.Length] is PdfCosIndirectReference)
                {
                    length++;
                }
            }

            // Skips tokens until one of these four kinds; only previousMessage leads to the stream
            // handling below.
            while (ret != ToolboxEventArgs.previousMessage && ret != ToolboxEventArgs.reasonCollection &&
                ret != ToolboxEventArgs.timer && ret != ToolboxEventArgs.addressToken)
            {
                number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
            }

            if (ret == ToolboxEventArgs.previousMessage)
            {
                // Consumes one end-of-line byte, plus the LF after a CR, so pos is the first byte
                // of the stream data.
                int b = file.ReadByte();
                if (b == 13)
                {
                    b = file.Peek();
                    if (b == 10)
                        file.ReadByte();
                }

                pos = file.Position;

                // With a usable /Length, the jump lands right before the next token, which must be
                // optionsList; otherwise the position goes back to the data start and the bytes
                // are scanned.
                if (length > 0)
                {
                    file.Position = pos + length;

                    number = parser.TokenizerInternal.ReadNextToken(buffer, out ret);
                    if (ret != ToolboxEventArgs.optionsList)
                    {
                        file.Position = pos;

                        byte[] buff9 = new byte[] { (byte)'e', (byte)'n', (byte)'d', (byte)'s', (byte)'t', (byte)'r', (byte)'e', (byte)'a', (byte)'m' };
                        byte[] buff6 = new byte[] { (byte)'e', (byte)'n', (byte)'d', (byte)'o', (byte)'b', (byte)'j' };
                        int len = buff6.Length;

                        file.Read(buffer, 0, len);

                        // Slides a 6-byte window one byte at a time until it matches "endobj" or
                        // the first six bytes of "endstream", or the file ends. The position then
                        // sits just past the matched bytes.
                        while (!AssemblySerializer.BytesEqual(buffer, 0, buff9, 0, len) && !AssemblySerializer.BytesEqual(buffer, 0, buff6, 0, len))
                        {
                            b = file.ReadByte();
                            if (b == -1)
                            {
                                break;
                            }

                            for (int i = 0; i < len - 1; i++)
                            {
                                buffer[i] = buffer[i + 1];
                            }
                            buffer[len - 1] = (byte)b;
                        }

                        // The scanned data length: the bytes between the data start and the match.
                        length = (file.Position - pos) - len;
                    }
                }
            }

            return trailerDict;
        }

        /// <summary>
        /// Wraps the /Root object already cached in xreftable, without resolving or parsing it, so
        /// the root must already be loaded, for example by LoadAllObjects. Unlike ReadCatalog, it
        /// sets no object numbers and does not store the wrapper back in the table.
        /// </summary>
        internal void WrapLoadedCatalog()
        {
            PdfCosIndirectReference rootRef = streams[0][PdfNames.Root] as PdfCosIndirectReference;
            if (rootRef != null)
            {
                Disk disk = xreftable[rootRef.ObjectNumber];
                trailer = new OutlineConverter(disk.CosObject as PdfCosDictionary);
            }
        }
    }
}
