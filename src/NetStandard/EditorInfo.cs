/*
 * Reads a PDF file's cross-reference data and loads its objects on demand, with helpers that pull
 * the catalog, page tree, outlines, name trees, form and optional-content data into memory. The
 * input stream is wrapped once in a TreeNodeToken, and the ConnectionDictionary lexer parses from
 * that same wrapper, so every read shares one stream position and the 1 MiB _commonBuffer.
 * ReadCrossReferences, or RebuildXrefEntries when that fails, fills _xrefEntries and the _xrefs
 * trailer list, whose first item serves as the trailer. The security setup then installs a handler
 * on the lexer, and ReadRootCatalog must run before the readers that start from _root.
 * ResolveReference is the central path: it finds an entry by object number, parses it from a file
 * offset or an object stream, and caches the result in the entry's CosObject so later calls reuse
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Every read seeks the one shared stream wrapper and writes into the one shared buffer. Nested
    /// reads, such as resolving a stream's /Length while loading that stream, therefore seek back
    /// to their own position before they continue parsing.
    /// </summary>
    class EditorInfo
    {
        /// <summary>
        /// Stream wrapper over the input. The lexer reads through this same instance, so a Seek
        /// here moves the lexer's read position as well.
        /// </summary>
        TreeNodeToken _sr;
        /// <summary>
        /// Lexer and parser over _sr. Its DecryptionHandler is set only by
        /// InitializeSecurityHandler, and only when the file has a usable /Encrypt dictionary.
        /// </summary>
        ConnectionDictionary _lexer;
        /// <summary>
        /// Handler passed to every ResolveReference call. It is null until
        /// InitializeSecurityHandler or IsPasswordValid runs. Both first set a ContextProvider and
        /// replace it only when /Encrypt resolves to a dictionary.
        /// </summary>
        PdfSecurityHandler _securityHandler;
        /// <summary>
        /// Holds the three characters that follow "%PDF-" in the header, for example "1.7" for a
        /// header of "%PDF-1.7".
        /// </summary>
        string _headerVersion;
        /// <summary>
        /// Byte offset taken from the last startxref keyword near the end of the file, or -1 when
        /// none was found.
        /// </summary>
        long _startXref;
        /// <summary>
        /// Describes only the first section read, which is the one at startxref, because
        /// _xrefTypeDetected latches after that read and later sections in the /Prev chain cannot
        /// change it.
        /// </summary>
        bool _xrefCompressed;
        bool _xrefTypeDetected;
        /// <summary>
        /// Trailer dictionaries and cross-reference streams in the order they were read. Index 0 is
        /// the section at startxref, or the last trailer found by RebuildXrefEntries, because that
        /// method inserts at the front. Trailer, the security setup and ReadInfo all use index 0.
        /// </summary>
        List<PdfCosStream> _xrefs;
        /// <summary>
        /// Wrapper around the document catalog, set by ReadRootCatalog or ChangeToolbox. Most
        /// readers below dereference it without a null check, so one of those two must run first.
        /// </summary>
        StubQueue _root;
        Mivoza.Pdf.Core.Cos.PdfCosDictionary _ocprops;
        Mivoza.Pdf.Core.Cos.PdfCosDictionary _acroform;
        Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer _info;
        /// <summary>
        /// Table indexed by object number. A null slot means there is no entry. CopyMenu grows it,
        /// and the readers fill only empty slots, so the first section read for a number wins.
        /// </summary>
        Disk[] _xrefEntries;
        /// <summary>
        /// 1 MiB scratch buffer shared by the header, xref, object and stream readers. Its contents
        /// are only valid until the next read.
        /// </summary>
        byte[] _commonBuffer = new byte[1024 * 1024];
        /// <summary>
        /// Collects page objects in tree order. ShowAddin adds leaf dictionaries, and DisableQueue
        /// adds kid entries as they stand when a node's kid count equals its /Count.
        /// </summary>
        private List<PdfCosObject> _tempPagesList;
        /// <summary>
        /// Original object numbers of leaf pages in the order the tree walk meets them.
        /// GetPageIndex maps an object number back to a zero-based page index with it.
        /// </summary>
        private List<long> _pagesTemp;
        /// <summary>
        /// Page count read from /Count of the pages root by ReadPagesRoot. It bounds every
        /// page-number argument, so it stays 0 and rejects all page numbers until that method runs.
        /// </summary>
        private int _pagesCount = 0;
        /// <summary>
        /// Holds the /Prev offsets on the current recursion path of ReadXrefSections. A repeated
        /// offset means the chain loops back.
        /// </summary>
        private HashSet<long> _xrefChain = new HashSet<long>();


        /// <summary>
        /// Only wires the stream to the lexer; nothing is read here. ReadCrossReferences or
        /// RebuildXrefEntries must run before any member that touches _xrefs or _xrefEntries.
        /// </summary>
        internal EditorInfo(Stream nsr)
        {
            _sr = new TreeNodeToken(nsr);
            _lexer = new ConnectionDictionary(_sr);
            _xrefs = new List<PdfCosStream>();
            _tempPagesList = new List<PdfCosObject>();
            _pagesTemp = new List<long>();
        }

        /// <summary>
        /// Resolves /Encrypt from the trailer at _xrefs[0] with a ContextProvider, so the
        /// encryption dictionary itself is read without decryption. Then it builds the standard
        /// handler from that dictionary, the first /ID string and the password. Installing the
        /// handler on the lexer makes later object and stream reads decrypt. With no /Encrypt, or
        /// one that does not resolve to a dictionary container, the ContextProvider stays in
        /// _securityHandler and the lexer is left unchanged.
        /// </summary>
        internal void InitializeSecurityHandler(string password)
        {
            _securityHandler = new ContextProvider();

            PdfCosIndirectReference encryptEntryIndRef = _xrefs[0]["/Encrypt"] as PdfCosIndirectReference;

            if (encryptEntryIndRef != null)
            {
                PdfCosDictionaryContainer encryptDictionary = ResolveReference(encryptEntryIndRef, _securityHandler) as PdfCosDictionaryContainer;

                if (encryptDictionary != null)
                {
                    // Inlines every indirect value inside the encryption dictionary, so
                    // CreateSecurityHandler sees direct objects. The false flag leaves object
                    // numbers of containers reached in the walk untouched.
                    ResolveReferencesInTree(encryptDictionary, false);

                    // id stays null when /ID is missing or is not an array. The handler is then
                    // created without a file identifier.
                    byte[] id = null;

                    PdfCosArray idArray = _xrefs[0]["/ID"] as PdfCosArray;

                    if (idArray != null)
                    {
                        id = (idArray[0] as PdfCosString).BinaryValue;
                    }

                    _securityHandler = PdfStandardSecurityHandler.CreateSecurityHandler(encryptDictionary, id, password);

                    _lexer.DecryptionHandler = _securityHandler;
                }
            }
        }

        /// <summary>
        /// Runs the same /Encrypt lookup, but through ReadEncryptDictionary, which also returns the
        /// stored owner and user values. openMode 1 checks the password as a user password and
        /// openMode 2 as an owner password. Any other mode, or a file without a resolvable /Encrypt
        /// dictionary, returns true. The handler is stored in _securityHandler but is not installed
        /// on the lexer.
        /// </summary>
        internal bool IsPasswordValid(string password, int openMode)
        {
            bool result = true;

            _securityHandler = new ContextProvider();

            PdfCosIndirectReference encryptEntryIndRef = _xrefs[0]["/Encrypt"] as PdfCosIndirectReference;

            if (encryptEntryIndRef != null)
            {
                PdfCosDictionaryContainer encryptDictionary = ResolveReference(encryptEntryIndRef, _securityHandler) as PdfCosDictionaryContainer;

                if (encryptDictionary != null)
                {
                    ResolveReferencesInTree(encryptDictionary, false);

                    byte[] id = ((_xrefs[0]["/ID"] as PdfCosArray)[0] as PdfCosString).BinaryValue;

                    _securityHandler = PdfStandardSecurityHandler.ReadEncryptDictionary(encryptDictionary, id, password, out byte[] ownerValue, out byte[] userValue, out byte[] encryptionKey, out byte[] ownerKey, out byte[] userKey);

                    switch(openMode)
                    {
                        case 1:
                            result = (_securityHandler as PdfStandardSecurityHandler).IsUserPasswordValid(ownerValue, userValue);
                            break;
                        case 2:
                            result = (_securityHandler as PdfStandardSecurityHandler).IsOwnerPasswordValid(ownerValue, userValue);
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the catalog named by the trailer's /Root and throws when the entry or the object
        /// is missing. The dictionary is wrapped in a StubQueue that carries its object number as
        /// both the existing and the original number. The wrapper is written back into the table,
        /// so a later ResolveReference of the catalog's number returns this same wrapper and not
        /// the bare dictionary.
        /// </summary>
        internal void ReadRootCatalog()
        {
            PdfCosIndirectReference rootEntryIndRef = _xrefs[0][PdfNames.Root] as PdfCosIndirectReference;

            if (rootEntryIndRef == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }

            PdfCosDictionaryContainer rootDictionary = ResolveReference(rootEntryIndRef, _securityHandler) as PdfCosDictionaryContainer;

            if (rootDictionary == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }

            _root = new StubQueue(rootDictionary);
            _root.ExistingNumber = rootDictionary.ExistingNumber;
            _root.OriginalObjectNumber = rootDictionary.ExistingNumber;
            _xrefEntries[rootDictionary.ExistingNumber].CosObject = _root;
        }

        /// <summary>
        /// Each entry is tried first as a direct value and then as an indirect reference.
        /// /OCProperties is cached only in _ocprops and is not written back into the catalog. /D
        /// and its /ON, /OFF and /Locked arrays are written back once resolved, so later readers
        /// find direct objects there.
        /// </summary>
        internal void ReadOptionalContentProperties()
        {
            _ocprops = _root[PdfNames.OCProperties] as PdfCosDictionary;

            if (_ocprops == null)
            {
                PdfCosIndirectReference ocpropsEntryIndRef = _root[PdfNames.OCProperties] as PdfCosIndirectReference;

                if (ocpropsEntryIndRef != null)
                {
                    _ocprops = ResolveReference(ocpropsEntryIndRef, _securityHandler) as PdfCosDictionary;
                }
            }

            if (_ocprops != null)
            {
                PdfCosDictionary ocdEntry = _ocprops[PdfNames.D] as PdfCosDictionary;

                if (ocdEntry == null)
                {
                    PdfCosIndirectReference ocdEntryIndRef = _ocprops[PdfNames.D] as PdfCosIndirectReference;

                    if (ocdEntryIndRef != null)
                    {
                        ocdEntry = ResolveReference(ocdEntryIndRef, _securityHandler) as PdfCosDictionary;

                        if (ocdEntry != null)
                        {
                            // The resolved /D replaces the reference inside _ocprops, so
                            // OptionalContentProperties exposes the configuration dictionary
                            // directly.
                            _ocprops[PdfNames.D] = ocdEntry;
                        }
                    }
                }

                if (ocdEntry != null)
                {
                    PdfCosArray onEntry = ocdEntry[PdfNames.ON] as PdfCosArray;

                    if (onEntry == null)
                    {
                        PdfCosIndirectReference onEntryIndRef = ocdEntry[PdfNames.ON] as PdfCosIndirectReference;

                        if (onEntryIndRef != null)
                        {
                            onEntry = ResolveReference(onEntryIndRef, _securityHandler) as PdfCosArray;

                            if (onEntry != null)
                            {
                                ocdEntry[PdfNames.ON] = onEntry;
                            }
                        }
                    }

                    PdfCosArray offEntry = ocdEntry[PdfNames.OFF] as PdfCosArray;

                    if (offEntry == null)
                    {
                        PdfCosIndirectReference offEntryIndRef = ocdEntry[PdfNames.OFF] as PdfCosIndirectReference;

                        if (offEntryIndRef != null)
                        {
                            offEntry = ResolveReference(offEntryIndRef, _securityHandler) as PdfCosArray;

                            if (offEntry != null)
                            {
                                ocdEntry[PdfNames.OFF] = offEntry;
                            }
                        }
                    }

                    PdfCosArray lockedEntry = ocdEntry[PdfNames.Locked] as PdfCosArray;

                    if (lockedEntry == null)
                    {
                        PdfCosIndirectReference lockedEntryIndRef = ocdEntry[PdfNames.Locked] as PdfCosIndirectReference;

                        if (lockedEntryIndRef != null)
                        {
                            lockedEntry = ResolveReference(lockedEntryIndRef, _securityHandler) as PdfCosArray;

                            if (lockedEntry != null)
                            {
                                ocdEntry[PdfNames.Locked] = lockedEntry;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads /AcroForm by the same direct-then-indirect pattern and keeps it in _acroform
        /// without writing it back into the catalog. The /DR resources dictionary and its /Font
        /// subdictionary are written back once resolved. The whole font subtree is then inlined
        /// with ResolveReferencesInTree, leaving object numbers as they are.
        /// </summary>
        internal void ReadAcroForm()
        {
            _acroform = _root[PdfNames.AcroForm] as PdfCosDictionary;

            if (_acroform == null)
            {
                PdfCosIndirectReference acroformEntryIndRef = _root[PdfNames.AcroForm] as PdfCosIndirectReference;

                if (acroformEntryIndRef != null)
                {
                    _acroform = ResolveReference(acroformEntryIndRef, _securityHandler) as PdfCosDictionary;
                }
            }

            if (_acroform != null)
            {
                PdfCosDictionary drEntry = _acroform[PdfNames.DR] as PdfCosDictionary;

                if (drEntry == null)
                {
                    PdfCosIndirectReference drEntryIndRef = _acroform[PdfNames.DR] as PdfCosIndirectReference;

                    if (drEntryIndRef != null)
                    {
                        drEntry = ResolveReference(drEntryIndRef, _securityHandler) as PdfCosDictionary;

                        if (drEntry != null)
                        {
                            _acroform[PdfNames.DR] = drEntry;
                        }
                    }
                }

                if (drEntry != null)
                {
                    PdfCosDictionary fontEntry = drEntry[PdfNames.Font] as PdfCosDictionary;

                    if (fontEntry == null)
                    {
                        PdfCosIndirectReference fontEntryIndRef = drEntry[PdfNames.Font] as PdfCosIndirectReference;

                        if (fontEntryIndRef != null)
                        {
                            fontEntry = ResolveReference(fontEntryIndRef, _securityHandler) as PdfCosDictionary;

                            if (fontEntry != null)
                            {
                                drEntry[PdfNames.Font] = fontEntry;
                            }
                        }
                    }

                    if (fontEntry != null)
                    {
                        ResolveReferencesInTree(fontEntry, false);
                    }
                }
            }
        }

        /// <summary>
        /// _info stays null when the trailer has no /Info reference or when the reference does not
        /// resolve to a dictionary container.
        /// </summary>
        internal void ReadInfo()
        {
            PdfCosIndirectReference infoEntryIndRef = _xrefs[0][PdfNames.Info] as PdfCosIndirectReference;

            if (infoEntryIndRef != null)
            {
                _info = ResolveReference(infoEntryIndRef, _securityHandler) as PdfCosDictionaryContainer;
            }
        }

        /// <summary>
        /// Relies on ReadPagesRoot having replaced the catalog's /Pages reference with a
        /// dictionary, since it casts the value directly. DisableQueue runs first and may add
        /// entries to _tempPagesList. The list is cleared afterwards, so only the leaves that
        /// ShowAddin collects remain, in document order.
        /// </summary>
        internal void ReadPageTree()
        {
            PdfCosDictionary pagesEntry = _root[PdfNames.Pages] as PdfCosDictionary;

            this.DisableQueue(pagesEntry);

            _tempPagesList.Clear();
            this.ShowAddin(pagesEntry);
        }

        /// <summary>
        /// Resolves the catalog's /Pages reference and throws unless the result is a plain
        /// dictionary or a container. A plain dictionary is wrapped in a container that carries the
        /// reference's object number. The container is stored back in the catalog, so
        /// GetPageDictionary and the tree walkers can cast /Pages to a dictionary. An indirect
        /// /Count is resolved in place before it is read into _pagesCount, which falls back to 0
        /// when /Count is absent.
        /// </summary>
        internal PdfCosDictionary ReadPagesRoot()
        {
            PdfCosIndirectReference pagesEntryIndRef = _root[PdfNames.Pages] as PdfCosIndirectReference;

            if (pagesEntryIndRef == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }

            PdfCosDictionaryContainer pagesDictionary = null;
            PdfCosObject pagesObject = ResolveReference(pagesEntryIndRef, _securityHandler);

            if ((pagesObject == null) || ((pagesObject.Type != PdfCosObjectType.Dictionary) && (pagesObject.Type != PdfCosObjectType.Cos)))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }

            if (pagesObject.Type == PdfCosObjectType.Dictionary)
            {
                pagesDictionary = new PdfCosDictionaryContainer(pagesObject as PdfCosDictionary);
                pagesDictionary.ExistingNumber = pagesEntryIndRef.ObjectNumber;
                pagesDictionary.OriginalObjectNumber = pagesEntryIndRef.ObjectNumber;
            }
            else
            {
                pagesDictionary = pagesObject as PdfCosDictionaryContainer;
            }

            _root[PdfNames.Pages] = pagesDictionary;

            if (pagesDictionary[PdfNames.Count] != null)
            {
                if (pagesDictionary[PdfNames.Count].Type == PdfCosObjectType.IndirectReference)
                    pagesDictionary[PdfNames.Count] = ResolveReference(pagesDictionary[PdfNames.Count] as PdfCosIndirectReference, _securityHandler);
            }
            _pagesCount = pagesDictionary.GetKeyValueAsInt("/Count", 0);

            return pagesDictionary;
        }

        /// <summary>
        /// Walks the page tree, marking each node with a temporary /Visited key so that a node
        /// reached twice through a cycle returns at once. The key is removed on the way out. When a
        /// node's kid count differs from its /Count, the code takes that to mean some kids are
        /// intermediate nodes: each kid reference is resolved, stored in the array and walked. When
        /// the two counts match, the kids are appended to _tempPagesList as they stand, whether
        /// references or dictionaries.
        /// </summary>
        void DisableQueue(PdfCosDictionary pages)
        {
            if (pages["/Visited"] != null)
            {
                return;
            }

            pages["/Visited"] = PdfCosNull.SharedInstance;

            PdfCosArray kids = pages[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                PdfCosIndirectReference kidsIndRef = pages[PdfNames.Kids] as PdfCosIndirectReference;

                if (kidsIndRef != null)
                {
                    kids = ResolveReference(kidsIndRef, _securityHandler) as PdfCosArray;
                }
            }

            // With no /Count the value is 0. A node with kids then takes the resolving branch,
            // because its kid count cannot be 0. For example, 3 kids and /Count 7 resolve and
            // recurse, while 3 kids and /Count 3 are appended as they are.
            int count = pages.GetKeyValueAsInt("/Count", 0);

            if (kids != null)
            {
                if (kids.Length != count)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosIndirectReference kidIndRef = kids[i] as PdfCosIndirectReference;

                        if (kidIndRef != null)
                        {
                            PdfCosObject kid = ResolveReference(kidIndRef, _securityHandler);

                            if (kid != null)
                            {
                                kids[i] = kid;

                                this.DisableQueue(kid as PdfCosDictionaryContainer);
                            }
                        }
                    }

                    // Resetting IsModified keeps these load-time replacements from being treated
                    // as edits to the array or node.
                    kids.IsModified = false;
                }
                else
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        _tempPagesList.Add(kids[i]);
                    }
                }
            }

            pages.RemoveKey("/Visited");
            pages.IsModified = false;
        }

        /// <summary>
        /// Walks the whole page tree depth-first with the same /Visited guard. It resolves /Kids
        /// and /Parent and replaces each reference in place with its object. Nodes without a /Kids
        /// array are leaves: they are added to _tempPagesList, and their original object numbers go
        /// to _pagesTemp, so both lists follow page order. Kids that do not resolve to a dictionary
        /// are removed, and the /Count of this node and of every ancestor drops by one.
        /// </summary>
        void ShowAddin(PdfCosDictionary pages)
        {
            if (pages["/Visited"] != null)
            {
                return;
            }
            pages["/Visited"] = PdfCosNull.SharedInstance;

            PdfCosArray kids = pages[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                PdfCosIndirectReference kidsIndRef = pages[PdfNames.Kids] as PdfCosIndirectReference;

                if (kidsIndRef != null)
                {
                    kids = ResolveReference(kidsIndRef, _securityHandler) as PdfCosArray;
                }
            }

            // /Parent becomes the resolved object itself. DisposeEditor, BuildProject and
            // PrintXmlFile therefore have to walk /Parent both as a reference and as a dictionary.
            PdfCosIndirectReference parentIndRef = pages[PdfNames.Parent] as PdfCosIndirectReference;

            if (parentIndRef != null)
            {
                pages[PdfNames.Parent] = ResolveReference(parentIndRef, _securityHandler);
            }

            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;

                    if (kid == null)
                    {
                        PdfCosIndirectReference kidIndRef = kids[i] as PdfCosIndirectReference;

                        if (kidIndRef != null)
                        {
                            kid = ResolveReference(kidIndRef, _securityHandler) as PdfCosDictionary;
                        }
                    }

                    if (kid != null)
                    {
                        kids[i] = kid;

                        this.ShowAddin(kid as PdfCosDictionaryContainer);
                    }
                    else
                    {
                        // Stepping i back by one makes the next iteration look at the same index,
                        // which now holds the kid that followed the removed one.
                        kids.RemoveAt(i);
                        i = i - 1;

                        // update amount of children in parent's page tree nodes
                        PdfCosDictionary parentDictionary = pages;
                        PdfCosDictionary nextDictionary = pages;

                        // Climbs through /Parent, whether it is already a dictionary or still a
                        // reference. For example, removing one bad kid from a node with /Count 4
                        // whose parent has /Count 10 leaves 3 and 9.
                        while (parentDictionary != null)
                        {
                            // Update amount of children
                            int count = parentDictionary.GetKeyValueAsInt(PdfNames.Count, 0);

                            // A count that is already 0, or missing, is not decremented, so no
                            // /Count goes below zero.
                            if (count != 0)
                            {
                                count -= 1;
                                parentDictionary[PdfNames.Count] = new PdfCosNumber(count);
                            }

                            // Get next parent
                            nextDictionary = parentDictionary[PdfNames.Parent] as PdfCosDictionary;

                            if (nextDictionary == null)
                            {
                                PdfCosIndirectReference parentIndirectReference = parentDictionary[PdfNames.Parent] as PdfCosIndirectReference;

                                if (parentIndirectReference != null)
                                {
                                    nextDictionary = ResolveReference(parentIndirectReference, _securityHandler) as PdfCosDictionary;
                                }
                            }

                            parentDictionary = nextDictionary;
                        }
                    }
                }

                kids.IsModified = false;
            }
            else
            {
                // The cast assumes leaves are containers, which is what ResolveReference yields
                // for objects loaded from object streams and what ReadPagesRoot makes of the root.
                _tempPagesList.Add(pages);
                _pagesTemp.Add((pages as PdfCosDictionaryContainer).OriginalObjectNumber);
            }

            pages.RemoveKey("/Visited");
            pages.IsModified = false;
        }

        /// <summary>
        /// Rebuilds only the page-number list. It walks from the catalog's /Pages with the same
        /// /Visited guard and inlines resolvable kids. Unlike ShowAddin, it leaves /Parent alone,
        /// skips kids that do not resolve instead of removing them, and does not touch
        /// _tempPagesList.
        /// </summary>
        internal void HideGroup()
        {
            PdfCosDictionary pagesEntry = _root[PdfNames.Pages] as PdfCosDictionary;

            HideGroup(pagesEntry);
        }

        void HideGroup(PdfCosDictionary pages)
        {
            if (pages["/Visited"] != null)
            {
                return;
            }

            pages["/Visited"] = PdfCosNull.SharedInstance;

            PdfCosArray kids = pages[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                PdfCosIndirectReference kidsIndRef = pages[PdfNames.Kids] as PdfCosIndirectReference;

                if (kidsIndRef != null)
                {
                    kids = ResolveReference(kidsIndRef, _securityHandler) as PdfCosArray;
                }
            }

            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;

                    if (kid == null)
                    {
                        PdfCosIndirectReference kidIndRef = kids[i] as PdfCosIndirectReference;

                        if (kidIndRef != null)
                        {
                            kid = ResolveReference(kidIndRef, _securityHandler) as PdfCosDictionary;
                        }
                    }

                    if (kid != null)
                    {
                        kids[i] = kid;
                        this.HideGroup(kid as PdfCosDictionaryContainer);
                    }
                }

                kids.IsModified = false;
            }
            else
            {
                // Only leaves reach this line, so _pagesTemp gains one original object number per
                // page in tree order.
                _pagesTemp.Add((pages as PdfCosDictionaryContainer).OriginalObjectNumber);
            }

            pages.RemoveKey("/Visited");
            pages.IsModified = false;
        }

        /// <summary>
        /// Loads every table entry that has no cached object yet. Free entries get the shared null
        /// object. Compressed entries load their object stream and unpack it with QuotePackage,
        /// which fills every entry that points at that stream. Unlike ResolveReference, this path
        /// does not wrap unpacked dictionaries in containers. If the object stream cannot be
        /// loaded, the entry stays empty.
        /// </summary>
        internal void ResolveAllObjects()
        {
            for (int i = 0; i < _xrefEntries.Length; i++)
            {
                if (_xrefEntries[i] != null)
                {
                    if (_xrefEntries[i].CosObject == null)
                    {
                        switch (_xrefEntries[i].XrefEntryType)
                        {
                            case  'f':
                                {
                                    _xrefEntries[i].CosObject = PdfCosNull.SharedInstance;
                                    break;
                                }

                            case 'o':
                                {
                                    PdfCosIndirectReference objrecIndRef = new PdfCosIndirectReference((int)_xrefEntries[i].OffsetOrStreamNumber, 0);
                                    PdfCosStream objrec = ResolveReference(objrecIndRef, _securityHandler) as PdfCosStream;

                                    if (objrec == null)
                                    {
                                        continue;
                                    }
                                    QuotePackage(objrec, i);

                                    break;
                                }
                            // Parses the object at its offset. For a stream whose data is not
                            // loaded yet and whose /Length is an indirect reference, it resolves
                            // the length and reads the data. Streams with a direct /Length are
                            // left as the lexer returned them.
                            case 'n':
                                {
                                    long n = _sr.Seek(_xrefEntries[i].OffsetOrStreamNumber, SeekOrigin.Begin);
                                    _xrefEntries[i].CosObject = _lexer.ReadIndirectObject(_commonBuffer, true);

                                    PdfCosStream stream = _xrefEntries[i].CosObject as PdfCosStream;

                                    if (stream == null)
                                    {
                                        continue;
                                    }

                                    if (stream.StreamDataOffset <= 0)
                                    {
                                        continue;
                                    }

                                    if (stream.InternalStream != null)
                                    {
                                        continue;
                                    }

                                    PdfCosIndirectReference lengthIndRef = stream[PdfNames.Length] as PdfCosIndirectReference;

                                    if (lengthIndRef == null)
                                    {
                                        continue;
                                    }

                                    PdfCosNumber length = ResolveReference(lengthIndRef, _securityHandler) as PdfCosNumber;

                                    if (length == null)
                                    {
                                        // When the length object cannot be resolved, the size is
                                        // taken from /Width times /Height times 3. For example,
                                        // 100 by 50 gives 15000 bytes, and a stream lacking either
                                        // key gives 0.
                                        int wth = stream.GetKeyValueAsInt(PdfNames.Width, 0);
                                        int hgt = stream.GetKeyValueAsInt(PdfNames.Height, 0);
                                        length = new PdfCosNumber(wth * hgt * 3);
                                    }

                                    if (length == null)
                                    {
                                        continue;
                                    }

                                    // Resolving the length may have parsed another object and
                                    // moved the stream, so the position is set back to the data
                                    // offset before the bytes are read.
                                    _sr.Seek(stream.StreamDataOffset, SeekOrigin.Begin);
                                    stream.InternalStream = _lexer.ReadStreamData((int)length.Value, (int)stream.ExistingNumber, (int)stream.Generation, _securityHandler, _commonBuffer, stream);

                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks setName up in the catalog first and, when it is absent there, in the /Names
        /// dictionary. An indirect /Names is resolved and written back into the catalog. A resolved
        /// value is stored back into whichever of the two dictionaries held it. When it is a
        /// container, dictionary or array, its whole subtree is inlined without clearing object
        /// numbers. A name found in neither place leaves everything unchanged.
        /// </summary>
        internal void ReadCatalogEntry(string setName)
        {
            PdfCosDictionary settings = _root;
            PdfCosObject setValue = settings[setName];

            if (setValue == null)
            {
                PdfCosDictionary names = settings[PdfNames.Names] as PdfCosDictionary;

                if (names == null)
                {
                    PdfCosIndirectReference namesIndRef = _root[PdfNames.Names] as PdfCosIndirectReference;

                    if (namesIndRef != null)
                    {
                        names = ResolveReference(namesIndRef, _securityHandler) as PdfCosDictionary;

                        if (names != null)
                        {
                            _root[PdfNames.Names] = names;
                        }
                    }
                }

                if (names != null)
                {
                    settings = names;
                    setValue = settings[setName];
                }
            }
            if (setValue != null)
            {
                if (setValue.Type == PdfCosObjectType.IndirectReference)
                {
                    setValue = ResolveReference(setValue as PdfCosIndirectReference, _securityHandler);
                }
            }

            if (setValue != null)
            {
                settings[setName] = setValue;

                if ((setValue.Type == PdfCosObjectType.Cos) || (setValue.Type == PdfCosObjectType.Dictionary) || (setValue.Type == PdfCosObjectType.Array))
                {
                    ResolveReferencesInTree(setValue, false);
                }
            }
        }

        /// <summary>
        /// Runs DisableQueue on the page tree first, so page nodes reached through the tree are
        /// resolved objects before the outline walk starts. The outline root is not written back
        /// into the catalog. Its subtree is inlined with toRemove set, so every container reached
        /// gets ExistingNumber 0. The method returns null when the catalog has no usable /Outlines.
        /// </summary>
        internal PdfCosDictionary ReadOutlines()
        {
            DisableQueue(_root[PdfNames.Pages] as PdfCosDictionary);

            PdfCosDictionary outlinesEntry = _root[PdfNames.Outlines] as PdfCosDictionary;

            if (outlinesEntry == null)
            {
                PdfCosIndirectReference outlinesEntryIndRef = _root[PdfNames.Outlines] as PdfCosIndirectReference;

                if (outlinesEntryIndRef != null)
                {
                    outlinesEntry = ResolveReference(outlinesEntryIndRef, _securityHandler) as PdfCosDictionary;
                }
            }

            if (outlinesEntry != null)
            {
                ResolveReferencesInTree(outlinesEntry, true);
            }

            return outlinesEntry;
        }

        /// <summary>
        /// Resolves /Names and writes it back into the catalog, then does the same for its
        /// /JavaScript tree. The whole tree is inlined with toRemove set, which clears the object
        /// numbers of containers reached in the walk. Nothing changes when either level is missing.
        /// </summary>
        internal void ReadJavaScriptNames()
        {
            PdfCosDictionary namesEntry = _root[PdfNames.Names] as PdfCosDictionary;

            if (namesEntry == null)
            {
                PdfCosIndirectReference namesEntryIndRef = _root[PdfNames.Names] as PdfCosIndirectReference;

                if (namesEntryIndRef != null)
                {
                    namesEntry = ResolveReference(namesEntryIndRef, _securityHandler) as PdfCosDictionary;

                    if (namesEntry != null)
                    {
                        _root[PdfNames.Names] = namesEntry;
                    }
                }
            }

            if (namesEntry != null)
            {
                PdfCosDictionary javaScriptEntry = namesEntry[PdfNames.JavaScript] as PdfCosDictionary;

                if (javaScriptEntry == null)
                {
                    PdfCosIndirectReference javaScriptEntryIndRef = namesEntry[PdfNames.JavaScript] as PdfCosIndirectReference;

                    if (javaScriptEntryIndRef != null)
                    {
                        javaScriptEntry = ResolveReference(javaScriptEntryIndRef, _securityHandler) as PdfCosDictionary;
                    }
                }

                if (javaScriptEntry != null)
                {
                    namesEntry[PdfNames.JavaScript] = javaScriptEntry;
                    ResolveReferencesInTree(javaScriptEntry, true);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as ReadJavaScriptNames, but for the /EmbeddedFiles name tree:
        /// /Names is written back into the catalog, then the tree is written back into /Names and
        /// inlined with object numbers cleared.
        /// </summary>
        internal void ReadEmbeddedFileNames()
        {
            PdfCosDictionary namesEntry = _root[PdfNames.Names] as PdfCosDictionary;

            if (namesEntry == null)
            {
                PdfCosIndirectReference namesEntryIndRef = _root[PdfNames.Names] as PdfCosIndirectReference;

                if (namesEntryIndRef != null)
                {
                    namesEntry = ResolveReference(namesEntryIndRef, _securityHandler) as PdfCosDictionary;

                    if (namesEntry != null)
                    {
                        _root[PdfNames.Names] = namesEntry;
                    }
                }
            }

            if (namesEntry != null)
            {
                PdfCosDictionary embeddedFilesEntry = namesEntry[PdfNames.EmbeddedFiles] as PdfCosDictionary;

                if (embeddedFilesEntry == null)
                {
                    PdfCosIndirectReference embeddedFilesEntryIndRef = namesEntry[PdfNames.EmbeddedFiles] as PdfCosIndirectReference;

                    if (embeddedFilesEntryIndRef != null)
                    {
                        embeddedFilesEntry = ResolveReference(embeddedFilesEntryIndRef, _securityHandler) as PdfCosDictionary;
                    }
                }

                if (embeddedFilesEntry != null)
                {
                    namesEntry[PdfNames.EmbeddedFiles] = embeddedFilesEntry;
                    ResolveReferencesInTree(embeddedFilesEntry, true);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as ReadJavaScriptNames for the /Dests name tree, so named
        /// destinations are fully inlined and their containers get ExistingNumber 0.
        /// </summary>
        internal void ReadDestinationNames()
        {
            PdfCosDictionary namesEntry = _root[PdfNames.Names] as PdfCosDictionary;

            if (namesEntry == null)
            {
                PdfCosIndirectReference namesEntryIndRef = _root[PdfNames.Names] as PdfCosIndirectReference;

                if (namesEntryIndRef != null)
                {
                    namesEntry = ResolveReference(namesEntryIndRef, _securityHandler) as PdfCosDictionary;

                    if (namesEntry != null)
                    {
                        _root[PdfNames.Names] = namesEntry;
                    }
                }
            }

            if (namesEntry != null)
            {
                PdfCosDictionary destsEntry = namesEntry[PdfNames.Dests] as PdfCosDictionary;

                if (destsEntry == null)
                {
                    PdfCosIndirectReference destsEntryIndRef = namesEntry[PdfNames.Dests] as PdfCosIndirectReference;

                    if (destsEntryIndRef != null)
                    {
                        destsEntry = ResolveReference(destsEntryIndRef, _securityHandler) as PdfCosDictionary;
                    }
                }

                if (destsEntry != null)
                {
                    namesEntry[PdfNames.Dests] = destsEntry;
                    ResolveReferencesInTree(destsEntry, true);
                }
            }
        }

        /// <summary>
        /// Finds the page by index and resolves its entries one level in place. The Keys array is
        /// read once before the loop, so assigning values during the loop does not disturb the
        /// iteration. resolveContent controls /Annots and resolveResources controls /Contents.
        /// /Resources and every other key are always handled, and this includes /Parent, which
        /// becomes a dictionary.
        /// </summary>
        internal PdfCosDictionary ReadPage(int pageNumber, bool resolveContent, bool resolveResources)
        {
            if ((pageNumber < 0) || (pageNumber >= _pagesCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = GetPageDictionary(pageNumber);

            foreach (string keyName in page.Keys)
            {
                switch (keyName)
                {
                    case "/Annots":
                        {
                            if (resolveContent == false)
                            {
                                continue;
                            }

                            // The annotation subtree is inlined without clearing object numbers,
                            // so annotation containers keep their numbers.
                            ResolveReferencesInTree(page[PdfNames.Annots], false);

                            break;
                        }

                    // A /Contents reference that resolves to an object of type Cos is turned into
                    // a one-element array holding the same reference. The cached object in its
                    // table entry is cleared, so the next ResolveReference of that number parses
                    // it again from the file. A direct array or dictionary in /Contents is left as
                    // it is.
                    case "/Contents":
                        {
                            if (resolveResources == false)
                            {
                                continue;
                            }

                            PdfCosObject contents = page[PdfNames.Contents];

                            if (contents.Type != PdfCosObjectType.IndirectReference)
                            {
                                continue;
                            }

                            PdfCosIndirectReference contentsIndRef = contents as PdfCosIndirectReference;

                            long objectNum = contentsIndRef.ObjectNumber;

                            contents = this.ResolveReference(contentsIndRef, _securityHandler);

                            if (contents.Type != PdfCosObjectType.Cos)
                            {
                                continue;
                            }

                            _xrefEntries[objectNum].CosObject = null;

                            PdfCosArray newContents = new PdfCosArray();
                            newContents.Add(contentsIndRef);
                            page[PdfNames.Contents] = newContents;

                            break;
                        }

                    // /Resources is resolved if indirect and stored back in the page. Then only
                    // its /Font, /XObject, /ColorSpace, /Pattern, /Shading and /Properties entries
                    // are inlined, one level deep. Nested references inside those dictionaries
                    // stay references.
                    case "/Resources":
                        {
                            PdfCosObject resources = page[PdfNames.Resources];

                            if (resources.Type == PdfCosObjectType.IndirectReference)
                            {
                                resources = this.ResolveReference(resources as PdfCosIndirectReference, _securityHandler);
                            }

                            if (resources == null)
                            {
                                continue;
                            }

                            page[PdfNames.Resources] = resources;

                            PdfCosDictionary resourcesDictionary = resources as PdfCosDictionary;

                            {
                                PdfCosIndirectReference fontIndRef = resourcesDictionary[PdfNames.Font] as PdfCosIndirectReference;

                                if (fontIndRef != null)
                                {
                                    resourcesDictionary[PdfNames.Font] = this.ResolveReference(fontIndRef, _securityHandler);
                                }
                            }

                            {
                                PdfCosIndirectReference xobjectIndRef = resourcesDictionary[PdfNames.XObject] as PdfCosIndirectReference;

                                if (xobjectIndRef != null)
                                {
                                    resourcesDictionary[PdfNames.XObject] = this.ResolveReference(xobjectIndRef, _securityHandler);
                                }
                            }

                            {
                                PdfCosIndirectReference colorspaceIndRef = resourcesDictionary[PdfNames.ColorSpace] as PdfCosIndirectReference;

                                if (colorspaceIndRef != null)
                                {
                                    resourcesDictionary[PdfNames.ColorSpace] = this.ResolveReference(colorspaceIndRef, _securityHandler);
                                }
                            }

                            {
                                PdfCosIndirectReference patternIndRef = resourcesDictionary[PdfNames.Pattern] as PdfCosIndirectReference;

                                if (patternIndRef != null)
                                {
                                    resourcesDictionary[PdfNames.Pattern] = this.ResolveReference(patternIndRef, _securityHandler);
                                }
                            }

                            {
                                PdfCosIndirectReference shadingIndRef = resourcesDictionary[PdfNames.Shading] as PdfCosIndirectReference;

                                if (shadingIndRef != null)
                                {
                                    resourcesDictionary[PdfNames.Shading] = this.ResolveReference(shadingIndRef, _securityHandler);
                                }
                            }

                            {
                                PdfCosIndirectReference propertiesIndRef = resourcesDictionary[PdfNames.Properties] as PdfCosIndirectReference;

                                if (propertiesIndRef != null)
                                {
                                    resourcesDictionary[PdfNames.Properties] = this.ResolveReference(propertiesIndRef, _securityHandler);
                                }
                            }

                            resourcesDictionary.IsModified = false;

                            break;
                        }

                    default:
                        {
                            PdfCosObject tmpObj = page[keyName];

                            if (tmpObj.Type == PdfCosObjectType.IndirectReference)
                            {
                                tmpObj = this.ResolveReference(tmpObj as PdfCosIndirectReference, _securityHandler);
                                page[keyName] = tmpObj;
                            }

                            break;
                        }
                }
            }

            page.IsModified = false;

            return page;
        }

        /// <summary>
        /// Returns page dictionaries with inherited /Resources, page boxes and /Rotate copied from
        /// ancestors. When resolutionMode is set and remove is not, the table is swapped for an
        /// array of Disk copies made by Disk's copy constructor. Objects cached while the pages are
        /// cloned and resolved then land in those copies. The original table is put back before
        /// returning, so entries loaded during this call are not kept in it.
        /// </summary>
        internal PdfCosDictionary[] ReadPages(int[] pageNumbers, bool resolutionMode, bool remove)
        {
            // Find the input page and save its resources and contents content-streams to a dedicated array.
            // This array will be later attached back to the pages.
            // This is done to resolve "inherited from parent page tree" attributes.
            Disk[] backupXrefs = _xrefEntries;
            Disk[] tempXrefs;
            int i;

            if ((resolutionMode == true) && (remove == false))
            {
                tempXrefs = new Disk[_xrefEntries.Length];

                for (i = 0; i < tempXrefs.Length; i++)
                {
                    if (_xrefEntries[i] != null)
                    {
                        tempXrefs[i] = new Disk(_xrefEntries[i]);
                    }
                }

                _xrefEntries = tempXrefs;
            }

            PdfCosDictionary[] allPages = new PdfCosDictionary[pageNumbers.Length];

            for (i = 0; i < pageNumbers.Length; i++)
            {
                PdfCosDictionary page = GetPageDictionary(pageNumbers[i]);

                // Runs before any cloning so the inherited /Resources comes from the page's own
                // ancestors in the live tree.
                PrintXmlFile(page);

                // The clone keeps the original object number, so callers can still match it to its
                // source page. Its whole tree is inlined with toRemove set, which clears the
                // object numbers of containers reached.
                if (resolutionMode)
                {
                    long objNum = (page as PdfCosDictionaryContainer).OriginalObjectNumber;

                    page = XmlFileEditor.ClonePageDictionary(page);

                    (page as PdfCosDictionaryContainer).OriginalObjectNumber = objNum;

                    this.ResolveReferencesInTree(page, true);

                    // A fresh array holding the same elements replaces /Annots. Later changes to
                    // the returned page's annotation list therefore do not reach the array it was
                    // built from.
                    PdfCosArray arr = page[PdfNames.Annots] as PdfCosArray;
                    if (arr != null)
                    {
                        PdfCosArray array = new PdfCosArray();
                        for (int j = 0; j < arr.Length; j++)
                            array.Add(arr[j]);
                        page[PdfNames.Annots] = array;
                    }
                }

                // MediaBox, CropBox, TrimBox, BleedBox, ArtBox and Rotate are looked up the
                // ancestor chain only when the page lacks them. The array or number found is
                // stored into the page by reference, not copied.
                this.DisposeEditor(page, PdfNames.MediaBox);
                this.DisposeEditor(page, PdfNames.CropBox);
                this.DisposeEditor(page, PdfNames.TrimBox);
                this.DisposeEditor(page, PdfNames.BleedBox);
                this.DisposeEditor(page, PdfNames.ArtBox);
                this.BuildProject(page);

                allPages[i] = page;
            }

            _xrefEntries = backupXrefs;

            return allPages;
        }

        /// <summary>
        /// Gives a page a missing array attribute, such as a box, from the nearest ancestor that
        /// has it. /Parent is either a reference or a dictionary, so at most one of the two loops
        /// does any work. Nothing changes when the page already has the key or no ancestor supplies
        /// it. For example, if a page and its parent lack /MediaBox and the grandparent has [0 0
        /// 612 792], that same array is stored in the page.
        /// </summary>
        void DisposeEditor(PdfCosDictionary context, PdfCosName setName)
        {
            if (context[setName] == null)
            {
                PdfCosArray kids = null;

                if (context[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference pageTreeNodeOrRootNodeIndRef = context[PdfNames.Parent] as PdfCosIndirectReference;

                    // Reference form: it follows only objects already cached in the table and
                    // resolves nothing. An ancestor whose value for the key is a reference is
                    // passed over, and the walk continues upward.
                    while (pageTreeNodeOrRootNodeIndRef != null)
                    {
                        Disk pageTreeNodeXrefEntry = GetXrefEntry(pageTreeNodeOrRootNodeIndRef.ObjectNumber);

                        if (pageTreeNodeXrefEntry == null)
                        {
                            break;
                        }

                        PdfCosDictionary parentEntry = pageTreeNodeXrefEntry.CosObject as PdfCosDictionary;

                        if (parentEntry == null)
                        {
                            break;
                        }

                        kids = parentEntry[setName] as PdfCosArray;

                        if (kids != null)
                        {
                            break;
                        }

                        pageTreeNodeOrRootNodeIndRef = parentEntry[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary parentEntryDictionary = context[PdfNames.Parent] as PdfCosDictionary;

                    // Dictionary form, which appears after ShowAddin or ReadPage replaced /Parent.
                    // Here an indirect value is resolved once, cached in its table entry and used.
                    while (parentEntryDictionary != null)
                    {
                        kids = parentEntryDictionary[setName] as PdfCosArray;

                        if (kids == null)
                        {
                            PdfCosIndirectReference kidIndRef = parentEntryDictionary[setName] as PdfCosIndirectReference;

                            if (kidIndRef != null)
                            {
                                Disk kidXrefEntry = GetXrefEntry(kidIndRef.ObjectNumber);

                                if (kidXrefEntry == null)
                                {
                                    break;
                                }

                                if (kidXrefEntry.CosObject == null)
                                {
                                    kidXrefEntry.CosObject = ResolveReference(kidIndRef, _securityHandler) as PdfCosArray;
                                }

                                kids = kidXrefEntry.CosObject as PdfCosArray;
                            }
                        }

                        if (kids != null)
                        {
                            break;
                        }

                        parentEntryDictionary = parentEntryDictionary[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (kids != null)
                {
                    context[setName] = kids;
                }
            }
        }

        /// <summary>
        /// Fills a missing /Rotate from the nearest ancestor, with the same two walks as
        /// DisposeEditor. It takes only number objects: in the reference walk a direct number, and
        /// in the dictionary walk a direct or resolved indirect one. For example, a page without
        /// /Rotate under a node with /Rotate 90 gets that 90.
        /// </summary>
        void BuildProject(PdfCosDictionary context)
        {
            if (context[PdfNames.Rotate] == null)
            {
                PdfCosNumber rotate = null;

                if (context[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference pageTreeNodeOrRootNodeIndRef = context[PdfNames.Parent] as PdfCosIndirectReference;

                    while (pageTreeNodeOrRootNodeIndRef != null)
                    {
                        Disk pageTreeNodeXrefEntry = GetXrefEntry(pageTreeNodeOrRootNodeIndRef.ObjectNumber);

                        if (pageTreeNodeXrefEntry == null)
                        {
                            break;
                        }

                        PdfCosDictionary parentEntry = pageTreeNodeXrefEntry.CosObject as PdfCosDictionary;

                        if (parentEntry == null)
                        {
                            break;
                        }

                        rotate = parentEntry[PdfNames.Rotate] as PdfCosNumber;

                        if (rotate != null)
                        {
                            break;
                        }

                        pageTreeNodeOrRootNodeIndRef = parentEntry[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary parentEntryDictionary = context[PdfNames.Parent] as PdfCosDictionary;

                    while (parentEntryDictionary != null)
                    {
                        rotate = parentEntryDictionary[PdfNames.Rotate] as PdfCosNumber;

                        if (rotate == null)
                        {
                            PdfCosIndirectReference kidIndRef = parentEntryDictionary[PdfNames.Rotate] as PdfCosIndirectReference;

                            if (kidIndRef != null)
                            {
                                Disk kidXrefEntry = GetXrefEntry(kidIndRef.ObjectNumber);

                                if (kidXrefEntry == null)
                                {
                                    break;
                                }

                                if (kidXrefEntry.CosObject == null)
                                {
                                    kidXrefEntry.CosObject = ResolveReference(kidIndRef, _securityHandler) as PdfCosNumber;
                                }

                                rotate = kidXrefEntry.CosObject as PdfCosNumber;
                            }
                        }

                        if (rotate != null)
                        {
                            break;
                        }

                        parentEntryDictionary = parentEntryDictionary[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (rotate != null)
                {
                    context[PdfNames.Rotate] = rotate;
                }
            }
        }

        /// <summary>
        /// Fills a missing /Resources from the nearest ancestor, with the same two walks. In the
        /// reference walk only a direct dictionary counts. In the dictionary walk an indirect
        /// /Resources is copied into the page as the reference itself, without resolving it, and
        /// the walk stops there.
        /// </summary>
        void PrintXmlFile(PdfCosDictionary context)
        {
            if ((context[PdfNames.Resources] == null))
            {
                PdfCosDictionary resources = null;

                if (context[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference pageTreeNodeOrRootNodeIndRef = context[PdfNames.Parent] as PdfCosIndirectReference;

                    while (pageTreeNodeOrRootNodeIndRef != null)
                    {
                        Disk pageTreeNodeXrefEntry = GetXrefEntry(pageTreeNodeOrRootNodeIndRef.ObjectNumber);

                        if (pageTreeNodeXrefEntry == null)
                        {
                            break;
                        }

                        PdfCosDictionary parentEntry = pageTreeNodeXrefEntry.CosObject as PdfCosDictionary;

                        if (parentEntry == null)
                        {
                            break;
                        }

                        resources = parentEntry[PdfNames.Resources] as PdfCosDictionary;

                        if (resources != null)
                        {
                            break;
                        }

                        pageTreeNodeOrRootNodeIndRef = parentEntry[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary parentEntryDictionary = context[PdfNames.Parent] as PdfCosDictionary;

                    while (parentEntryDictionary != null)
                    {
                        resources = parentEntryDictionary[PdfNames.Resources] as PdfCosDictionary;

                        if (resources == null)
                        {
                            PdfCosIndirectReference kidIndRef = parentEntryDictionary[PdfNames.Resources] as PdfCosIndirectReference;

                            if (kidIndRef != null)
                            {
                                context[PdfNames.Resources] = kidIndRef;
                                break;
                            }
                        }

                        if (resources != null)
                        {
                            break;
                        }

                        parentEntryDictionary = parentEntryDictionary[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (resources != null)
                {
                    context[PdfNames.Resources] = resources;
                }
            }
        }

        /// <summary>
        /// Builds a reduced dictionary holding only MediaBox, CropBox, Rotate, Contents, Resources
        /// and Group, taken from the page after its boxes have been inherited. Rotate and Resources
        /// are copied only if the page itself has them. The reduced dictionary's tree is then
        /// inlined with toRemove set, so the returned object holds direct values with container
        /// object numbers cleared.
        /// </summary>
        internal PdfCosDictionary SelectMenuItem(int pageNumber)
        {
            if ((pageNumber < 0) || (pageNumber >= _pagesCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = GetPageDictionary(pageNumber);

            this.DisposeEditor(page, PdfNames.MediaBox);
            this.DisposeEditor(page, PdfNames.CropBox);

            PdfCosDictionary shrinkedPage = new PdfCosDictionary();
            shrinkedPage[PdfNames.MediaBox] = page[PdfNames.MediaBox];
            shrinkedPage[PdfNames.CropBox] = page[PdfNames.CropBox];
            shrinkedPage[PdfNames.Rotate] = page[PdfNames.Rotate];
            shrinkedPage[PdfNames.Contents] = page[PdfNames.Contents];
            shrinkedPage[PdfNames.Resources] = page[PdfNames.Resources];
            shrinkedPage[PdfNames.Group] = page[PdfNames.Group];
            this.ResolveReferencesInTree(shrinkedPage, true);

            this.DisposeEditor(shrinkedPage, PdfNames.MediaBox);
            this.DisposeEditor(shrinkedPage, PdfNames.CropBox);

            return shrinkedPage;
        }

        internal ConnectionDictionary Tokenizer
        {
            get
            {
                return _lexer;
            }
        }

        internal PdfSecurityHandler SecurityHandler
        {
            get
            {
                return _securityHandler;
            }
        }

        internal string FileVersion
        {
            get
            {
                return _headerVersion;
            }
        }

        internal long StartXref
        {
            get
            {
                return _startXref;
            }
        }

        internal bool IsXrefCompressed
        {
            get
            {
                return _xrefCompressed;
            }
        }

        /// <summary>
        /// The trailer is the first item of _xrefs, which is the section at startxref or the last
        /// trailer found by RebuildXrefEntries.
        /// </summary>
        internal PdfCosDictionary Trailer
        {
            get
            {
                return _xrefs[0];
            }
        }

        internal StubQueue Root
        {
            get
            {
                return _root;
            }
        }

        internal PdfCosDictionary OptionalContentProperties
        {
            get
            {
                return _ocprops;
            }
        }

        internal PdfCosDictionary AcroFormDictionary
        {
            get
            {
                return _acroform;
            }
        }

        internal PdfCosDictionaryContainer DocumentInfo
        {
            get
            {
                return _info;
            }
        }

        internal Disk[] CrossReferenceEntries
        {
            get
            {
                return _xrefEntries;
            }
        }

        /// <summary>
        /// Filled by ReadPageTree, so this list is empty until that method runs.
        /// </summary>
        internal List<PdfCosObject> PageObjects
        {
            get
            {
                return _tempPagesList;
            }
        }

        /// <summary>
        /// Comes from the root's /Count, not from the number of leaves collected, so it can differ
        /// from PageObjects.Count.
        /// </summary>
        internal int TotalPageCount
        {
            get
            {
                return _pagesCount;
            }
        }

        /// <summary>
        /// Equals one more than the highest object number the table can hold, because slot 0 is
        /// included.
        /// </summary>
        internal long XrefEntryCount
        {
            get
            {
                return _xrefEntries.Length;
            }
        }

        /// <summary>
        /// Reads the header, finds startxref and reads the whole chain of sections. Success also
        /// requires every in-use entry's offset to lie inside the file. For example, with a
        /// 10000-byte file, an 'n' entry at offset 12000 makes this return false, even though the
        /// table has already been filled.
        /// </summary>
        internal bool ReadCrossReferences()
        {
            bool result = false;

            if (this.ReadVersionHeader())
            {
                _startXref = this.LocateStartXref();

                // A startxref of 0, or -1 for none found, counts as failure without trying to read
                // any section.
                if (_startXref > 0)
                {
                    if (this.ReadXrefSections(_commonBuffer, _startXref))
                    {
                        result = true;

                        for (int i = 0; i < _xrefEntries.Length; i++)
                        {
                            if (_xrefEntries[i] != null)
                            {
                                if (_xrefEntries[i].XrefEntryType == 'n')
                                {
                                    if ((_xrefEntries[i].OffsetOrStreamNumber < 0) || (_xrefEntries[i].OffsetOrStreamNumber >= _sr.Length))
                                    {
                                        result = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Grows the table to hold at least length entries and never shrinks it. Existing entries
        /// keep their slots. For example, a table of 10 asked for 25 becomes 25 long with the first
        /// 10 copied over, while a request for 8 leaves it unchanged.
        /// </summary>
        void CopyMenu(long length)
        {
            if (_xrefEntries == null)
            {
                _xrefEntries = new Disk[length];
            }
            else
            {
                if (length > _xrefEntries.Length)
                {
                    Disk[] newXrefEntries = new Disk[length];
                    Array.Copy(_xrefEntries, 0, newXrefEntries, 0, _xrefEntries.Length);
                    _xrefEntries = newXrefEntries;
                }
            }
        }

        /// <summary>
        /// Reads up to 1024 bytes from the start of the file and finds "%PDF-" anywhere in them, so
        /// junk before the header is allowed. The version is the next three bytes, for example
        /// "1.4" from "%PDF-1.4". The return value only says whether the signature was found.
        /// </summary>
        internal bool ReadVersionHeader()
        {
            long n = _sr.Seek(0, SeekOrigin.Begin);
            int k = _sr.Read(_commonBuffer, 0, 1024);
            byte[] signature = new byte[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' };
            int headerIndex = AssemblySerializer.IndexOfBytes(_commonBuffer, 0, signature);

            if (headerIndex >= 0)
            {
                _headerVersion = PcitureSettings.ReduceAction.DecodeBytes(_commonBuffer, headerIndex + 5, 3);
            }

            return (headerIndex >= 0);
        }

        /// <summary>
        /// Reads the last 4 KiB of the file, or all of it when the file is smaller. It scans
        /// backward, so the last startxref keyword wins when several revisions are present. After
        /// the keyword it skips white space, collects the digits and parses them. For example, a
        /// tail of "startxref\n116\n%%EOF" yields 116. It returns -1 when the keyword is not
        /// present.
        /// </summary>
        internal long LocateStartXref()
        {
            byte[] buffer = new byte[4 * 1024];
            long startXFrefPointer = -1;
            long pos = ((_sr.Length < buffer.Length) ? 0 : (_sr.Length - buffer.Length));

            _sr.Seek(pos, SeekOrigin.Begin);

            int count = _sr.Read(buffer, 0, buffer.Length);

            if (count > 0)
            {
                byte[] signature = new byte[] { (byte)'s', (byte)'t', (byte)'a', (byte)'r', (byte)'t', (byte)'x', (byte)'r', (byte)'e', (byte)'f' };
                for (int i = count - signature.Length; i >= 0; i--)
                {
                    if (AssemblySerializer.BytesEqual(buffer, i, signature, 0, signature.Length))
                    {
                        // Moves past the nine bytes of the keyword to the first byte after it.
                        i += 9;

                        while (AssemblySerializer.IsPdfWhiteSpace(buffer[i]) && (i < count))
                        {
                            i++;
                        }

                        int j = i;
                        while ((buffer[i] >= '0') && (buffer[i] <= '9') && (i < count))
                        {
                            i++;
                        }

                        startXFrefPointer = (long)QueueOptions.ParseAsciiNumber(buffer, j, (i - j));
                        break;
                    }
                }
            }

            return startXFrefPointer;
        }

        /// <summary>
        /// Reads the section at pos and then follows its links. A hybrid /XRefStm is read before
        /// /Prev, so its entries claim empty slots ahead of older sections. A /Prev equal to pos,
        /// or already on the current path, ends the read with false. For example, 1200 pointing to
        /// 800 and back to 1200 fails at 800's section when 800 is offered again. Removing the
        /// offset after the recursive call keeps only the active path in the set.
        /// </summary>
        internal bool ReadXrefSections(byte[] block, long pos)
        {
            if (ReadXrefAt(block, pos))
            {
                // The section just read is the last item, because both section readers append to
                // _xrefs.
                PdfCosStream xrefStream = _xrefs[_xrefs.Count - 1];

                long xRefStmPos = (long)xrefStream.GetKeyValueAsNumber("/XRefStm", -1);
                if (xRefStmPos > 0)
                {
                    if (!ReadXrefSections(block, xRefStmPos))
                    {
                        return false;
                    }
                }

                long prev = (long)xrefStream.GetKeyValueAsNumber("/Prev", -1);

                if (prev > 0)
                {
                    if (prev == pos)
                    {
                        return false;
                    }

                    if (!_xrefChain.Add(prev))
                    {
                        return false;
                    }

                    bool prevResult = ReadXrefSections(block, prev);
                    _xrefChain.Remove(prev);

                    if (!prevResult)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Skips white space and steps back one byte, so the parser starts at the first significant
        /// character. An 'x' starts a classic table and a digit starts an indirect object holding a
        /// cross-reference stream. Anything else fails. The first kind seen latches _xrefCompressed
        /// for the file.
        /// </summary>
        internal bool ReadXrefAt(byte[] block, long pos)
        {
            bool result = false;

            long n = _sr.Seek(pos, SeekOrigin.Begin);
            int ch = _sr.ReadByte();

            while (AssemblySerializer.IsPdfWhiteSpace(ch))
            {
                ch = _sr.ReadByte();
            }

            long p = _sr.Seek(-1, SeekOrigin.Current);

            if (ch == 'x')
            {
                if (!_xrefTypeDetected)
                {
                    _xrefTypeDetected = true;
                    _xrefCompressed = false;
                }

                result = AddSolution(block);
            }
            else if ((ch >= '0') && (ch <= '9'))
            {
                if (!_xrefTypeDetected)
                {
                    _xrefTypeDetected = true;
                    _xrefCompressed = true;
                }

                result = ReadXrefStreamObject(block);
            }

            return result;
        }

        /// <summary>
        /// Parses a classic table. The first read must put the bytes "xref" somewhere in block.
        /// Subsection headers of a first object number and a count follow for as long as the next
        /// character is a digit. Each entry gives an offset, a generation and a type character,
        /// which is the first byte of the third token. Trailer tokens of kind lastCaption and then
        /// currentAddress must follow, and the trailer dictionary read after them is appended to
        /// _xrefs.
        /// </summary>
        bool AddSolution(byte[] block)
        {
            byte[] signaturebuf = new byte[] { (byte)'x', (byte)'r', (byte)'e', (byte)'f' };
            int i = _sr.AllocateConnection(block);

            if (AssemblySerializer.IndexOfBytes(block, 0, signaturebuf) == -1)
            {
                return false;
            }

            int p = 0;
            ToolboxEventArgs tokenType;

            while (true)
            {
                _lexer.ObjectTokenizer.DeployIcon();

                p = _sr.Peek();

                // A non-digit ends the list of subsections and hands over to the trailer check.
                if ((p < '0') || (p > '9'))
                {
                    break;
                }
                p = _lexer.ObjectTokenizer.ReduceContext(block, out tokenType);

                if (tokenType != ToolboxEventArgs.currentUrl)
                {
                    return false;
                }

                int subsectionFirstInUseObjectNumber = (int)QueueOptions.ParseAsciiNumber(block, 0, p);

                p = _lexer.ObjectTokenizer.ReduceContext(block, out tokenType);
                if (tokenType != ToolboxEventArgs.currentUrl)
                {
                    return false;
                }
                int subsectionObjectsCount = (int)QueueOptions.ParseAsciiNumber(block, 0, p);

                // A count larger than the bytes left in the stream is rejected before the table
                // grows. For example, with 200 bytes left, a count of 500 returns false. This
                // bounds the allocation that CopyMenu would make.
                if ((subsectionFirstInUseObjectNumber < 0) || (subsectionObjectsCount < 0) || (subsectionObjectsCount > _sr.Length - _sr.Position))
                {
                    return false;
                }

                // The sum is taken as long, so two large ints cannot overflow before the size
                // check inside CopyMenu.
                CopyMenu((long)subsectionFirstInUseObjectNumber + subsectionObjectsCount);

                for (int i2 = subsectionFirstInUseObjectNumber; i2 < subsectionFirstInUseObjectNumber + subsectionObjectsCount; i2++)
                {
                    p = _lexer.ObjectTokenizer.ReduceContext(block, out tokenType);

                    if (tokenType != ToolboxEventArgs.currentUrl)
                    {
                        return false;
                    }

                    long objOffset = (long)QueueOptions.ParseAsciiNumber(block, 0, p);
                    p = _lexer.ObjectTokenizer.ReduceContext(block, out tokenType);

                    if (tokenType != ToolboxEventArgs.currentUrl)
                    {
                        return false;
                    }

                    int objGenNum = (int)QueueOptions.ParseAsciiNumber(block, 0, p);
                    p = _lexer.ObjectTokenizer.ReduceContext(block, out tokenType);
                    var entryType = (char)block[0];
                    // When the entry read for object 1 is the free-list head (offset 0, generation
                    // 65535, type f), it is stored in slot 0 instead.
                    if ((objOffset == 0) && (objGenNum == 65535) && (entryType == 'f') && i2 == 1)
                    {
                        i2 = 0;
                    }

                    // Only empty slots are filled. Newer sections are read first, so their entries
                    // take precedence over those in /Prev sections.
                    if (_xrefEntries[i2] == null)
                    {
                        _xrefEntries[i2] = new Disk(objOffset, objGenNum, entryType);
                    }
                }
            }

            p = _lexer.ObjectTokenizer.ReduceContext(block, out tokenType);

            if (tokenType != ToolboxEventArgs.lastCaption)
            {
                return false;
            }
            p = _lexer.ObjectTokenizer.ReduceContext(block, out tokenType);
            if (tokenType != ToolboxEventArgs.currentAddress)
            {
                return false;
            }

            PdfCosDictionary trailer = _lexer.ReadDictionary(block, 0, 0);

            if (trailer == null)
            {
                return false;
            }
            // Converting the trailer to a stream lets _xrefs hold the same type for classic
            // trailers and cross-reference streams.
            PdfCosStream streamTemp = trailer.ToStream();

            _xrefs.Add(streamTemp);

            return true;
        }

        /// <summary>
        /// Parses the indirect object at the current position as a cross-reference stream and
        /// appends it to _xrefs before the checks that can fail. /Size and the stream's own object
        /// number set the minimum table size. /W gives the byte width of the three columns. /Index
        /// lists pairs of first number and count, and without it one subsection from 0 to /Size is
        /// read. The result stays false when /W is missing.
        /// </summary>
        internal bool ReadXrefStreamObject(byte[] block)
        {
            bool result = false;

            PdfCosStream xrefStream = _lexer.ReadIndirectObject(block, true) as PdfCosStream;

            if (xrefStream != null)
            {
                _xrefs.Add(xrefStream);

                int size = xrefStream.GetKeyValueAsInt("/Size", 0);

                if (size < 0)
                {
                    return false;
                }

                CopyMenu(size);

                if (xrefStream.ExistingNumber >= _xrefEntries.Length)
                {
                    CopyMenu(xrefStream.ExistingNumber + 1);
                }

                PdfCosArray wArray = xrefStream["/W"] as PdfCosArray;
                if (wArray != null)
                {
                    int col1size = wArray.GetElementAsInt(0);
                    int col2size = wArray.GetElementAsInt(1);
                    int col3size = wArray.GetElementAsInt(2);

                    PdfBlockStream dataStream = xrefStream.DecodedStream as PdfBlockStream;

                    PdfCosArray indexArray = xrefStream["/Index"] as PdfCosArray;

                    if (indexArray == null)
                    {
                        result = ReadXrefStreamSubsection(dataStream, 0, size, col1size, col2size, col3size);
                    }
                    else
                    {
                        // For example, /Index [0 3 10 2] with /W [1 2 1] reads objects 0 to 2 and
                        // then 10 to 11, at 4 bytes per row, and stops at the first subsection
                        // that fails.
                        for (int i = 0; i < indexArray.Length; i += 2)
                        {
                            int subsectionFirstInUseObjectNumber = indexArray.GetElementAsInt(i);
                            int subsectionObjectsCount = indexArray.GetElementAsInt(i + 1);

                            result = ReadXrefStreamSubsection(dataStream, subsectionFirstInUseObjectNumber, subsectionObjectsCount, col1size, col2size, col3size);

                            if (!result)
                            {
                                break;
                            }
                        }
                    }
                }

                // A cross-reference stream is never encrypted, so it is kept as read here and not
                // read again through the security handler.
                Disk xrefStreamEntry = GetXrefEntry(xrefStream.ExistingNumber);
                if ((xrefStreamEntry != null) && (xrefStreamEntry.CosObject == null))
                {
                    xrefStreamEntry.CosObject = xrefStream;
                }
            }

            return result;
        }

        /// <summary>
        /// Decodes fixed-width rows, each column read as a big-endian number. Type 0 is free, 1 is
        /// in use at a file offset, and 2 is stored in an object stream, with column 2 holding the
        /// stream number. An absent type column means type 1, and any other type value becomes
        /// '\0'. For example, bytes 01 00 0F 00 under /W [1 2 1] give type 'n', offset 15 and
        /// generation 0.
        /// </summary>
        internal bool ReadXrefStreamSubsection(PdfBlockStream stream, int subsectionFirstInUseObjectNumber, int subsectionObjectsCount, int col1size, int col2size, int col3size)
        {
            int c1data;
            int c2data;
            int c3data;

            // The subsection must fit inside the table already sized from /Size, so a bad /Index
            // fails instead of writing past the end.
            if ((subsectionFirstInUseObjectNumber < 0) || (subsectionObjectsCount < 0) || ((long)subsectionFirstInUseObjectNumber + subsectionObjectsCount > _xrefEntries.Length))
            {
                return false;
            }

            for (int i = subsectionFirstInUseObjectNumber; i < subsectionFirstInUseObjectNumber + subsectionObjectsCount; i++)
            {
                c1data = c2data = c3data = 0;

                for (int j = 0; j < col1size; j++)
                {
                    c1data = (c1data << 8) + stream.ReadByte();
                }

                for (int j = 0; j < col2size; j++)
                {
                    c2data = (c2data << 8) + stream.ReadByte();
                }

                for (int j = 0; j < col3size; j++)
                {
                    c3data = (c3data << 8) + stream.ReadByte();
                }
                // Rows for occupied slots are still consumed, which keeps the stream aligned on
                // the next row, but they do not replace the entry already there.
                if (_xrefEntries[i] == null)
                {
                    int column1data = (col1size == 0) ? 1 : c1data;

                    char type;

                    switch (column1data)
                    {
                        case 0:
                            type = 'f';
                            break;
                        case 1:
                            type = 'n';
                            break;
                        case 2:
                            type = 'o';
                            break;
                        default:
                            type = '\0';
                            break;
                    }

                    long column2data = (col2size == 0) ? 0 : c2data;

                    int column3data = (col3size == 0) ? 0 : c3data;

                    _xrefEntries[i] = new Disk(column2data, column3data, type);
                }
            }

            return true;
        }

        /// <summary>
        /// Object number 0 and numbers outside the table give null. A cached object is returned as
        /// it is, unless it is a stream with IsContentPending and resolveOdjectsLocation is set, in
        /// which case it is loaded again. Free entries give the shared null object. Compressed
        /// entries unpack their object stream and wrap a dictionary in a container carrying the
        /// object number. In-use entries are parsed from their offset, and a stream with an
        /// indirect /Length gets its data read here.
        /// </summary>
        internal PdfCosObject ResolveReference(PdfCosIndirectReference objRef, PdfSecurityHandler securityHandler, bool resolveOdjectsLocation = true)
        {
            PdfCosObject obj = null;

            long objectNum = objRef.ObjectNumber;

            if ((objectNum > 0) && (objectNum < _xrefEntries.Length))
            {
                Disk xrefEntry = _xrefEntries[(int)objectNum];

                if (xrefEntry != null)
                {
                    obj = xrefEntry.CosObject;

                    PdfCosStream stream = obj as PdfCosStream;
                    bool isObjectStream = ((stream != null) && (stream.IsContentPending)) && resolveOdjectsLocation;

                    if ((obj == null) || isObjectStream)
                    {
                        switch (xrefEntry.XrefEntryType)
                        {
                            case 'f':
                                {
                                    obj = PdfCosNull.SharedInstance;
                                    break;
                                }

                            case 'o':
                                {
                                    // Object streams are always looked up with generation 0, and
                                    // they are resolved through this same method, so they are
                                    // cached like any other object.
                                    PdfCosIndirectReference container = new PdfCosIndirectReference((int)xrefEntry.OffsetOrStreamNumber, 0);
                                    PdfCosStream objrec = ResolveReference(container, securityHandler) as PdfCosStream;
                                    if (objrec != null)
                                    {
                                        QuotePackage(objrec, (int)objectNum);
                                        // QuotePackage stores objects only into entries that point
                                        // at this stream, so obj can stay null when the entry
                                        // names a different stream.
                                        obj = _xrefEntries[objectNum].CosObject;
                                        PdfCosDictionary objcontentdict = obj as PdfCosDictionary;

                                        if (objcontentdict != null)
                                        {
                                            PdfCosDictionaryContainer container1 = new PdfCosDictionaryContainer(objcontentdict);
                                            container1.ExistingNumber = objectNum;
                                            container1.OriginalObjectNumber = objectNum;
                                            _xrefEntries[objectNum].CosObject = container1;
                                            obj = container1;
                                        }
                                    }

                                    break;
                                }

                            case 'n':
                                {
                                    long n = _sr.Seek(xrefEntry.OffsetOrStreamNumber, SeekOrigin.Begin);
                                    obj = _lexer.ReadIndirectObject(_commonBuffer, resolveOdjectsLocation);

                                    bool loadStreamData = ((obj is PdfCosStream) && ((obj as PdfCosStream).StreamDataOffset > 0) && ((obj as PdfCosStream).InternalStream == null)) && resolveOdjectsLocation;

                                    if (loadStreamData)
                                    {
                                        PdfCosStream stream1 = obj as PdfCosStream;

                                        PdfCosIndirectReference lengthIndRef1 = stream1[PdfNames.Length] as PdfCosIndirectReference;

                                        if (lengthIndRef1 != null)
                                        {
                                            PdfCosNumber length = ResolveReference(lengthIndRef1, securityHandler) as PdfCosNumber;

                                            if (length != null)
                                            {
                                                // Resolving the length may have parsed another
                                                // object and moved the shared stream, so the
                                                // position is set back to the data offset first.
                                                long n1 = _sr.Seek(stream1.StreamDataOffset, SeekOrigin.Begin);
                                                stream1.InternalStream = _lexer.ReadStreamData((int)length.Value, (int)stream1.ExistingNumber, (int)stream1.Generation, securityHandler, _commonBuffer, stream1);
                                            }
                                        }
                                    }

                                    break;
                                }
                        }

                        // The result is cached even when it is null, or when an unknown entry type
                        // left obj unchanged.
                        xrefEntry.CosObject = obj;
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Unpacks an object stream. /N is the number of objects and /First the byte offset of the
        /// first one. The header holds /N pairs of object number and offset relative to /First. For
        /// example, /N 2, /First 10 and a header of "5 0 6 14" put object 5 at byte 10 and object 6
        /// at byte 24 of the decoded data. A count above the table size throws before the arrays
        /// are allocated.
        /// </summary>
        void QuotePackage(PdfCosStream objrec, int objectNum)
        {
            int reclen = objrec.GetKeyValueAsInt("/N", 0);
            int recfirst = objrec.GetKeyValueAsInt("/First", 0);

            if ((reclen < 0) || (reclen > _xrefEntries.Length))
            {
                throw new PdfInvalidDataException(string.Format("Object stream {0} declares an invalid number of objects ({1}).", objectNum, reclen));
            }
            int[] recObjNums = new int[reclen];
            int[] recOffsets = new int[reclen];
            PdfBlockStream objrecstr = objrec.DecodedStream as PdfBlockStream;
            ConnectionDictionary lobjstmlxr = new ConnectionDictionary(objrecstr);

            ToolboxEventArgs tokenType = ToolboxEventArgs.currentColor;
            for (int i = 0; i < reclen; i++)
            {
                int len = lobjstmlxr.ObjectTokenizer.ReduceContext(_commonBuffer, out tokenType);
                // A token that is not of kind currentUrl leaves 0 in that slot, and an object
                // number of 0 then fails the range check below with an exception.
                if (tokenType == ToolboxEventArgs.currentUrl)
                {
                    recObjNums[i] = (int)QueueOptions.ParseAsciiNumber(_commonBuffer, 0, len);
                }

                len = lobjstmlxr.ObjectTokenizer.ReduceContext(_commonBuffer, out tokenType);
                if (tokenType == ToolboxEventArgs.currentUrl)
                {
                    recOffsets[i] = (int)QueueOptions.ParseAsciiNumber(_commonBuffer, 0, len);
                }
            }

            for (int i = 0; i < reclen; i++)
            {
                if ((recObjNums[i] < 1) || (recObjNums[i] >= _xrefEntries.Length))
                {
                    throw new PdfInvalidDataException(string.Format("Object {0} is out of range (1..{1})", recObjNums[i], _xrefEntries.Length - 1));
                }

                objrecstr.Seek(recfirst + recOffsets[i], SeekOrigin.Begin);

                PdfCosObject obj = lobjstmlxr.ReadDirectValue(_commonBuffer, recObjNums[i]);
                // An object is stored only when its table entry is compressed and names this very
                // stream. An old copy in one stream cannot replace an entry that a newer section
                // assigned elsewhere.
                if ((_xrefEntries[recObjNums[i]] != null) && (_xrefEntries[recObjNums[i]].XrefEntryType == 'o'))
                {
                    if (_xrefEntries[recObjNums[i]].OffsetOrStreamNumber == objrec.ExistingNumber)
                    {
                        _xrefEntries[recObjNums[i]].CosObject = obj;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces indirect references inside every cached dictionary, container and array with
        /// the objects they point to, descending into directly nested dictionaries and arrays.
        /// References that do not resolve become the shared null object. ResolveReference caches
        /// what it loads, so objects loaded during the pass at a higher object number are also
        /// visited when the loop reaches them.
        /// </summary>
        internal void RegisterBuilder()
        {
            for (int i = 0; i < _xrefEntries.Length; i++)
            {
                if (_xrefEntries[i] != null)
                {
                    if (_xrefEntries[i].CosObject != null)
                    {
                        switch (_xrefEntries[i].CosObject.Type)
                        {
                            case PdfCosObjectType.Cos:
                            case PdfCosObjectType.Dictionary:
                                {
                                    GenerateLine(_xrefEntries[i].CosObject as PdfCosDictionary);

                                    break;
                                }

                            case PdfCosObjectType.Array:
                                {
                                    CleanBookmark(_xrefEntries[i].CosObject as PdfCosArray);

                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keys is read once into an array, so replacing values during the loop is allowed. Nested
        /// values of type Dictionary or Array are walked, while objects that replaced a reference
        /// are stored but not descended into.
        /// </summary>
        void GenerateLine(PdfCosDictionary context)
        {
            foreach (string keyName in context.Keys)
            {
                switch (context[keyName].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        {
                            PdfCosObject obj = ResolveReference(context[keyName] as PdfCosIndirectReference, _securityHandler);

                            if (obj == null)
                            {
                                obj = PdfCosNull.SharedInstance;
                            }

                            context[keyName] = obj;

                            break;
                        }

                    case PdfCosObjectType.Dictionary:
                        {
                            GenerateLine(context[keyName] as PdfCosDictionary);
                            break;
                        }

                    case PdfCosObjectType.Array:
                        {
                            CleanBookmark(context[keyName] as PdfCosArray);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Array counterpart of GenerateLine: references are replaced in place, unresolvable ones
        /// by the shared null object, and nested dictionaries and arrays are walked.
        /// </summary>
        void CleanBookmark(PdfCosArray tempArray)
        {
            for (int i = 0; i < tempArray.Length; i++)
            {
                switch (tempArray[i].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        {
                            PdfCosObject obj = ResolveReference(tempArray[i] as PdfCosIndirectReference, _securityHandler);

                            if (obj == null)
                            {
                                obj = PdfCosNull.SharedInstance;
                            }

                            tempArray[i] = obj;

                            break;
                        }

                    case PdfCosObjectType.Dictionary:
                        {
                            GenerateLine(tempArray[i] as PdfCosDictionary);
                            break;
                        }

                    case PdfCosObjectType.Array:
                        {
                            CleanBookmark(tempArray[i] as PdfCosArray);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Returns -1 when the number is not in the list, including when neither ShowAddin nor
        /// HideGroup has run.
        /// </summary>
        internal int GetPageIndex(long matchedKidNode)
        {
            return _pagesTemp.IndexOf(matchedKidNode);
        }

        /// <summary>
        /// Finds a page by zero-based index. It starts at the catalog's /Pages and passes a running
        /// count of pages skipped so far. For example, with root kids A (/Count 3) and B (/Count
        /// 2), page 4 skips A, which raises the count to 3. In B, leaf b0 raises it to 4, and leaf
        /// b1 matches and is returned.
        /// </summary>
        internal PdfCosDictionary GetPageDictionary(int pageNumber)
        {
            if ((pageNumber < 0) || (pageNumber >= _pagesCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            PdfCosDictionary pages = _root[PdfNames.Pages] as PdfCosDictionary;

            int toIgnore = 0;

            return GetPageDictionary(pages, pageNumber, ref toIgnore);
        }

        PdfCosDictionary GetPageDictionary(PdfCosDictionary context, int pageNumber, ref int toIgnore)
        {
            // A node is treated as a page when its /Type is /Page or it has no /Kids, and it is
            // returned when the running count has reached the wanted index.
            if (((context.GetKeyValueAsString("/Type", string.Empty) == "/Page") || (context[PdfNames.Kids] == null)) && (pageNumber == toIgnore))
            {
                return context;
            }
            // Without /Count a node counts as one page, which is how leaves advance the running
            // count.
            int count = context.GetKeyValueAsInt("/Count", 1);

            if (pageNumber >= toIgnore && pageNumber < (toIgnore + count))
            {
                PdfCosArray kids = context[PdfNames.Kids] as PdfCosArray;

                if (kids == null)
                {
                    PdfCosIndirectReference kidsIndRef = context[PdfNames.Kids] as PdfCosIndirectReference;

                    if (kidsIndRef != null)
                    {
                        kids = ResolveReference(kidsIndRef, _securityHandler) as PdfCosArray;
                    }
                }
                if (kids == null)
                    return null;
                PdfCosDictionary result = null;
                for (int i = 0; i < kids.Length; i++)
                {
                    result = kids[i] as PdfCosDictionary;
                    if (result == null)
                    {
                        PdfCosIndirectReference resultIndRef = kids[i] as PdfCosIndirectReference;

                        if (resultIndRef != null)
                        {
                            result = ResolveReference(resultIndRef, _securityHandler) as PdfCosDictionary;
                        }
                    }

                    result = GetPageDictionary(result, pageNumber, ref toIgnore);

                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            else
            {
                // A subtree that cannot contain the wanted page is skipped whole by adding its
                // /Count, without resolving any of its kids.
                toIgnore = toIgnore + count;
            }

            return null;
        }

        /// <summary>
        /// Inlines references in a tree with an explicit stack instead of recursion. In
        /// dictionaries, resolved values replace references, and containers are walked as
        /// dictionaries. A container whose /Type is /Page or /Pages gets its original reference
        /// back and is not entered, so links such as /P or /Parent do not pull in the page tree. In
        /// arrays only /Page containers are kept as references. With toRemove set, every container
        /// popped has ExistingNumber set to 0.
        /// </summary>
        private void ResolveReferencesInTree(PdfCosObject obj, bool toRemove)
        {
            Stack<PdfCosObject> toCheck = new Stack<PdfCosObject>();
            toCheck.Push(obj);
            Dictionary<PdfCosDictionaryContainer, bool> visited = new Dictionary<PdfCosDictionaryContainer, bool>();
            while (toCheck.Count > 0)
            {
                obj = toCheck.Pop();
                switch (obj.Type)
                {
                    case PdfCosObjectType.Cos:
                    case PdfCosObjectType.Dictionary:
                        {
                            if (obj.Type == PdfCosObjectType.Cos)
                            {
                                if (toRemove)
                                {
                                    (obj as PdfCosDictionaryContainer).ExistingNumber = 0;
                                    (obj as PdfCosDictionaryContainer).IsModified = true;
                                }

                            }
                            // Keys is taken as an array once, so replacing values while iterating
                            // over it is allowed.
                            PdfCosDictionary dsr = obj as PdfCosDictionary;
                            string[] keys = dsr.Keys;
                            for (int i = 0; i < keys.Length; i++)
                            {
                                obj = dsr[keys[i]];

                                PdfCosObjectType objectType = obj.Type;
                                if (objectType == PdfCosObjectType.IndirectReference)
                                {
                                    obj = this.ResolveReference(obj as PdfCosIndirectReference, _securityHandler);
                                    if (obj != null)
                                    {
                                        PdfCosObject s = dsr[keys[i]];
                                        objectType = obj.Type;
                                        dsr[keys[i]] = obj;
                                        if (obj.Type == PdfCosObjectType.Cos)
                                        {
                                            obj = obj as PdfCosDictionaryContainer;
                                            objectType = PdfCosObjectType.Dictionary;
                                            string ds = (obj as PdfCosDictionary).GetKeyValueAsString("/Type", string.Empty);
                                            if (ds == "/Page" || ds == "/Pages")
                                            {
                                                objectType = PdfCosObjectType.IndirectReference;
                                                dsr[keys[i]] = s;
                                            }
                                        }
                                    }
                                }

                                if ((objectType == PdfCosObjectType.Array) || (objectType == PdfCosObjectType.Dictionary))
                                {
                                    toCheck.Push(obj);
                                }
                            }
                            // Resetting the flag keeps these load-time replacements from being
                            // treated as edits.
                            dsr.IsModified = false;
                        }
                        break;
                    case PdfCosObjectType.Array:
                        {
                            PdfCosArray arr = obj as PdfCosArray;
                            for (int i = 0; i < arr.Length; i++)
                            {
                                obj = arr[i];

                                PdfCosObjectType objectType = obj.Type;
                                if (objectType == PdfCosObjectType.IndirectReference)
                                {
                                    obj = this.ResolveReference(obj as PdfCosIndirectReference, _securityHandler);
                                    if (obj != null)
                                    {
                                        if (obj.Type == PdfCosObjectType.Cos)
                                        {
                                            string ds = (obj as PdfCosDictionary).GetKeyValueAsString("/Type", string.Empty);
                                            if (ds != "/Page")
                                            {
                                                arr[i] = obj;
                                                objectType = PdfCosObjectType.Dictionary;
                                            }
                                        }
                                        else
                                        {
                                            objectType = obj.Type;
                                            arr[i] = obj;
                                        }
                                    }
                                }

                                if ((objectType == PdfCosObjectType.Array) || (objectType == PdfCosObjectType.Dictionary))
                                {
                                    toCheck.Push(obj);
                                }
                            }
                            arr.IsModified = false;
                        }
                        break;
                }
            }

            visited.Clear();
        }

        /// <summary>
        /// Recovers the object table by scanning the file token by token from pos. It keeps the
        /// last two numbers and their positions. When a token of kind firstTimer follows them, it
        /// records the object number, the generation and the position of the first number. For
        /// example, "12 0" at offset 500 followed by that token records object 12, generation 0 and
        /// offset 500. Trailer dictionaries and /XRef streams met on the way are merged into
        /// trailers that are added to the front of _xrefs.
        /// </summary>
        internal bool RebuildXrefEntries(long pos)
        {
            _sr.Position = pos;

            long start = _sr.Position;

            int headerCount = _sr.Read(_commonBuffer, 0, 1024);
            _sr.Position = start;
            byte[] header = new byte[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' };

            int index = AssemblySerializer.IndexOfBytes(_commonBuffer, 0, header);

            if (index >= 0)
            {
                // Skips the eight bytes of "%PDF-" and the three version characters that follow,
                // so the header is not read as tokens.
                _sr.Position = (start + index) + 8;
            }

            PdfCosObject encryptEntry = null;
            PdfCosObject idEntry = null;
            PdfCosObject rootEntry = null;
            PdfCosObject infoEntry = null;
            PdfCosObject prevEntry = null;
            long n = 0;
            long objectNumber = 0;
            long maxObjectNumber = 0;
            long objectType = 0;
            long inUseInstanceLocation = 0;
            long lastNumberPosition = 0;

            List<long[]> newXrefEntries = new List<long[]>();


            // Loop trough all PDF revisions and trailers.
            // Idea how to parse PDF integrity even if the startXFref or XRefStm is invalid
            int len = 0;
            ToolboxEventArgs tokenType;

            do
            {
                // Save the position of the first token, this means first valid token after the startXFref (if startXFref is correct)
                n = _sr.Position;

                len = _lexer.ObjectTokenizer.ReduceContext(_commonBuffer, out tokenType);

                if (tokenType == ToolboxEventArgs.currentUrl)
                {
                    inUseInstanceLocation = lastNumberPosition;
                    objectNumber = objectType;
                    lastNumberPosition = n;
                    objectType = (int)QueueOptions.ParseAsciiNumber(_commonBuffer, 0, len);
                }

                if (tokenType == ToolboxEventArgs.firstTimer)
                {
                    //store latest entry...
                    if (objectNumber >= 0)
                    {
                        newXrefEntries.Add(new long[] { objectNumber, objectType, inUseInstanceLocation });
                    }

                    if (objectNumber > maxObjectNumber)
                    {
                        maxObjectNumber = objectNumber;
                    }

                    // Reads the object's dictionary, if it has one, and skips its stream data.
                    // When the dictionary is an /XRef stream, its trailer keys are added to the
                    // keys gathered so far.
                    PdfCosDictionary obj = OrderToolbar(ref encryptEntry, ref idEntry);

                    if (obj != null)
                    {
                        string pdfTypeValue = obj.GetKeyValueAsString(PdfNames.Type, string.Empty);
                        if (pdfTypeValue == "/XRef")
                        {
                            if (obj[PdfNames.Encrypt] != null)
                            {
                                encryptEntry = obj[PdfNames.Encrypt];
                            }

                            if (obj[PdfNames.ID] != null)
                            {
                                idEntry = obj[PdfNames.ID];
                            }

                            if (obj[PdfNames.Root] != null)
                            {
                                rootEntry = obj[PdfNames.Root];
                            }

                            if (obj[PdfNames.Info] != null)
                            {
                                infoEntry = obj[PdfNames.Info];
                            }

                            if (obj[PdfNames.Prev] != null)
                            {
                                prevEntry = obj[PdfNames.Prev];
                            }

                            // Each trailer found merges into the keys seen earlier, a key changing
                            // only when the new dictionary has it. /Size reflects the highest
                            // object number seen up to this point. Inserting at index 0 makes the
                            // last trailer in the file the one Trailer returns.
                            PdfCosStream trailer = new PdfCosStream();
                            trailer[PdfNames.Size] = new PdfCosNumber(maxObjectNumber + 1);
                            trailer[PdfNames.Root] = rootEntry;
                            trailer[PdfNames.Encrypt] = encryptEntry;
                            trailer[PdfNames.Info] = infoEntry;
                            trailer[PdfNames.Prev] = prevEntry;
                            trailer[PdfNames.ID] = idEntry;

                            _xrefs.Insert(0, trailer);
                        }
                    }
                }

                if (tokenType == ToolboxEventArgs.currentAddress)
                {
                    PdfCosDictionary trailer = _lexer.ReadDictionary(_commonBuffer, 0, 0);

                    if (trailer[PdfNames.Encrypt] != null)
                    {
                        encryptEntry = trailer[PdfNames.Encrypt];
                    }

                    if (trailer[PdfNames.ID] != null)
                    {
                        idEntry = trailer[PdfNames.ID];
                    }

                    if (trailer[PdfNames.Root] != null)
                    {
                        rootEntry = trailer[PdfNames.Root];
                    }

                    if (trailer[PdfNames.Info] != null)
                    {
                        infoEntry = trailer[PdfNames.Info];
                    }

                    if (trailer[PdfNames.Prev] != null)
                    {
                        prevEntry = trailer[PdfNames.Prev];
                    }

                    PdfCosStream trailerr = new PdfCosStream();
                    trailerr[PdfNames.Size] = new PdfCosNumber(maxObjectNumber + 1);
                    trailerr[PdfNames.Root] = rootEntry;
                    trailerr[PdfNames.Encrypt] = encryptEntry;
                    trailerr[PdfNames.Info] = infoEntry;
                    trailerr[PdfNames.Prev] = prevEntry;
                    trailerr[PdfNames.ID] = idEntry;

                    _xrefs.Insert(0, trailerr);
                }

                // A token of kind timer consumes one more byte so the scan always moves forward.
                if (tokenType == ToolboxEventArgs.timer)
                {
                    _sr.ReadByte();
                }
            } while (tokenType != ToolboxEventArgs.addressToken);

            // Numbers were collected in file order, so a later definition of the same object
            // overwrites an earlier one. For example, object 12 found at offset 500 and again at
            // 9000 ends with offset 9000, the newest revision.
            CopyMenu(maxObjectNumber + 1);

            for (int i = 0; i < newXrefEntries.Count; i++)
            {
                long[] ee = newXrefEntries[i];

                objectNumber = ee[0];
                objectType = ee[1];
                inUseInstanceLocation = ee[2];
                _xrefEntries[objectNumber] = new Disk(inUseInstanceLocation, (int)objectType, 'n');
            }

            _xrefEntries[0] = new Disk(0, 65536, 'f');

            return true;
        }

        /// <summary>
        /// Reads the token after an object header. When that token opens a dictionary, it parses it
        /// and throws if that fails, and it picks up /Encrypt and /ID from an /XRef dictionary.
        /// Tokens are then skipped until one of kind previousMessage, reasonCollection, timer or
        /// addressToken. After previousMessage the stream data is skipped: by the /Length value
        /// when the token right after that many bytes is of kind optionsList, or otherwise by a
        /// byte scan. The dictionary is returned, or null when the object had none.
        /// </summary>
        PdfCosDictionary OrderToolbar(ref PdfCosObject encryptEntry, ref PdfCosObject idEntry)
        {
            long lenght = 0;
            long pos = 0;
            PdfCosDictionary trailer = null;
            ToolboxEventArgs tokenType;
            int len = _lexer.ObjectTokenizer.ReduceContext(_commonBuffer, out tokenType);

            if (tokenType == ToolboxEventArgs.currentAddress)
            {
                trailer = _lexer.ReadDictionary(_commonBuffer, 0, 0);

                if (trailer == null)
                {
                    throw new PdfInvalidDataException("Cannot parse dictionary.");
                }

                if (trailer.GetKeyValueAsString("/Type", string.Empty) == "/XRef")
                {
                    if (trailer[PdfNames.Encrypt] != null)
                    {
                        encryptEntry = trailer[PdfNames.Encrypt];
                    }

                    if (trailer[PdfNames.ID] != null)
                    {
                        idEntry = trailer[PdfNames.ID];
                    }
                }

                lenght = trailer.GetKeyValueAsInt("/Length", 0);

                // An indirect /Length cannot be read here, so a length of 1 is used instead. The
                // check after a one-byte jump then falls back to the byte scan whenever the token
                // found there is not of kind optionsList.
                if ((lenght == 0) && (trailer[PdfNames.Length] is PdfCosIndirectReference))
                {
                    lenght++;
                }
            }

            while ((tokenType != ToolboxEventArgs.previousMessage) && (tokenType != ToolboxEventArgs.reasonCollection) && (tokenType != ToolboxEventArgs.timer) && (tokenType != ToolboxEventArgs.addressToken))
            {
                len = _lexer.ObjectTokenizer.ReduceContext(_commonBuffer, out tokenType);
            }

            if (tokenType == ToolboxEventArgs.previousMessage)
            {
                // One byte after the token is always consumed, and a CR consumes a following LF as
                // well, so the data is taken to start after a CR, CRLF or any single byte.
                int c = _sr.ReadByte();

                if (c == 13)
                {
                    c = _sr.Peek();

                    if (c == 10)
                    {
                        int d = _sr.ReadByte();
                    }
                }

                pos = _sr.Position;

                if (lenght > 0)
                {
                    _sr.Position = pos + lenght;

                    len = _lexer.ObjectTokenizer.ReduceContext(_commonBuffer, out tokenType);

                    if (tokenType != ToolboxEventArgs.optionsList)
                    {
                        _sr.Position = pos;

                        byte[] endstreamTest = new byte[] { (byte)'e', (byte)'n', (byte)'d', (byte)'s', (byte)'t', (byte)'r', (byte)'e', (byte)'a', (byte)'m' };
                        byte[] endobjTest = new byte[] { (byte)'e', (byte)'n', (byte)'d', (byte)'o', (byte)'b', (byte)'j' };

                        int endLength = endobjTest.Length;

                        int l = _sr.Read(_commonBuffer, 0, endLength);

                        // A six-byte window slides one byte at a time. Only six bytes are
                        // compared, so "endstream" matches by its first six bytes, "endstr", and
                        // "endobj" matches whole. End of file also stops the scan.
                        while (!AssemblySerializer.BytesEqual(_commonBuffer, 0, endstreamTest, 0, endLength) && !AssemblySerializer.BytesEqual(_commonBuffer, 0, endobjTest, 0, endLength))
                        {
                            c = _sr.ReadByte();
                            if (c == -1)
                            {
                                break;
                            }

                            for (int ai = 0; ai < endLength - 1; ai++)
                            {
                                _commonBuffer[ai] = _commonBuffer[ai + 1];
                            }

                            _commonBuffer[endLength - 1] = (byte)c;
                        }

                        lenght = _sr.Position - pos - endLength;
                    }
                }
            }

            return trailer;
        }

        /// <summary>
        /// Rebuilds _root from the cached table entry of the trailer's /Root without resolving
        /// anything, so the catalog must already be loaded, for example by ResolveAllObjects.
        /// Unlike ReadRootCatalog, it neither copies object numbers onto the wrapper nor stores the
        /// wrapper back into the table.
        /// </summary>
        internal void ChangeToolbox()
        {
            PdfCosIndirectReference rootIndirectReference = _xrefs[0][PdfNames.Root] as PdfCosIndirectReference;

            if (rootIndirectReference != null)
            {
                Disk rootXrefEntry = GetXrefEntry(rootIndirectReference.ObjectNumber);

                if (rootXrefEntry != null)
                {
                    _root = new StubQueue(rootXrefEntry.CosObject as PdfCosDictionary);
                }
            }
        }

        /// <summary>
        /// Returns null for a missing table or an out-of-range number. The ancestor walks treat
        /// null as the end of the chain.
        /// </summary>
        private Disk GetXrefEntry(long objectNumber)
        {
            if ((_xrefEntries == null) || (objectNumber < 0) || (objectNumber >= _xrefEntries.Length))
            {
                return null;
            }

            return _xrefEntries[objectNumber];
        }
    }
}
