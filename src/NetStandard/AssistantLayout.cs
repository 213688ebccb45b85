/*
 * Reads and edits a rendition dictionary: its /N name, its /C clip held as an AspectCollection,
 * and two play parameters under /P /BE. These are a /C boolean exposed as SaveIcon and a /D
 * duration exposed as ReduceTemplate. The parameterless constructor first runs the loading
 * constructor on an empty dictionary, then writes /Type /Rendition and /S /MR and attaches a fresh
 * clip. Both nested setters create /P and /BE on demand and write only when the new value differs
 * from what their getter reads.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    class AssistantLayout
    {
        PdfCosDictionaryContainer _cosDictionary;
        AspectCollection _collection;
                
        /// <summary>
        /// Chaining sets _cosDictionary first; the empty dictionary has no /C, so _collection stays
        /// null until DeployIcon assigns the new clip. SaveIcon = false compares against a getter
        /// that already reads false without /P, so it writes nothing.
        /// </summary>
        internal AssistantLayout() : this(new PdfCosDictionaryContainer())
        {
            _cosDictionary[PdfNames.Type] = PdfNames.Rendition;
            _cosDictionary[PdfNames.S] = PdfNames.MR;
            DeployIcon = new AspectCollection();
            SaveIcon = false;
        }

        internal AssistantLayout(PdfCosDictionaryContainer cosDictionary)
        {
            _cosDictionary = cosDictionary;
            // A loaded rendition wraps its /C media clip and the clip's /D file specification, the
            // way a new rendition writes them.
            if (cosDictionary[PdfNames.C] is PdfCosDictionaryContainer clip)
            {
                // Only a /C that is a dictionary container is wrapped; otherwise DeployIcon
                // returns null for a loaded rendition.
                _collection = new AspectCollection();
                _collection.ReduceStream = clip;
                if (clip[PdfNames.D] is PdfCosDictionary file)
                {
                    _collection.SaveIcon = new FileSpecification(file);
                }
            }
        }

        internal PdfCosDictionaryContainer ReduceStream
        {
            get { return _cosDictionary; }
        }

        internal string ProcessQueue
        {
            get { return _cosDictionary.GetKeyValueAsString("/N", ""); }
            set
            {
                // A null name writes null under /N, while the getter reads a missing /N as an
                // empty string.
                if (value != null)
                {
                    _cosDictionary[PdfNames.N] = new PdfCosString(value);
                }
                else
                {
                    _cosDictionary[PdfNames.N] = null;
                }
            }
        }

        internal AspectCollection DeployIcon
        {
            get
            {
                return _collection;
            }
            set
            {
                _collection = value;

                if (_collection != null)
                {
                    _cosDictionary[PdfNames.C] = this._collection.ReduceStream;
                }
                else
                {
                    _cosDictionary[PdfNames.C] = null;
                }
            }
        }

        internal bool SaveIcon
        {
            get
            {
                bool value = false;
                PdfCosDictionary p = _cosDictionary[PdfNames.P] as PdfCosDictionary;

                if (p != null)
                {
                    PdfCosDictionary be = p[PdfNames.BE] as PdfCosDictionary;

                    if (be != null)
                    {
                        // A missing level anywhere on the path /P, /BE, /C gives false.
                        value = be.GetKeyValueAsBool("/C", false);
                    }
                }

                return value;
            }

            set
            {
                // Skipping equal values keeps a false setting from creating empty /P and /BE
                // dictionaries.
                if (value != this.SaveIcon)
                {
                    PdfCosDictionary p = _cosDictionary[PdfNames.P] as PdfCosDictionary;

                    if (p == null)
                    {
                        p = new PdfCosDictionary();
                        _cosDictionary[PdfNames.P] = p;
                    }

                    PdfCosDictionary be = p[PdfNames.BE] as PdfCosDictionary;

                    if (be == null)
                    {
                        be = new PdfCosDictionary();
                        p[PdfNames.BE] = be;
                    }

                    be[PdfNames.C] = new PdfCosBoolean(value);
                }
            }
        }

        internal double ReduceTemplate
        {
            get
            {
                // -1 means no duration. It is returned when /P, /BE or /D is missing, when /D's /S
                // is neither /T nor /F, or when /S /T has no /T dictionary; /S /F reads as 0.
                double value = -1;

                PdfCosDictionary p = _cosDictionary[PdfNames.P] as PdfCosDictionary;

                if (p != null)
                {
                    PdfCosDictionary be = p[PdfNames.BE] as PdfCosDictionary;

                    if (be != null)
                    {
                        PdfCosDictionary d = be[PdfNames.D] as PdfCosDictionary;

                        if (d != null)
                        {
                            string s = d.GetKeyValueAsString("/S", "");

                            if (s == "/T")
                            {
                                PdfCosDictionary t = d[PdfNames.T] as PdfCosDictionary;
                                if (t != null)
                                {
                                    value = t.GetKeyValueAsNumber("/V", -1);
                                }
                            }
                            else if (s == "/F")
                            {
                                value = 0;
                            }
                        }
                    }
                }

                return value;
            }

            set
            {
                // Among negatives only -1 is accepted; -2 or -0.5 throws.
                if (value < 0)
                {
                    if (value != -1)
                    {
                        throw new ArgumentOutOfRangeException("Duration", "Duration cannot be less than 0.");
                    }
                }

                // Equal values skip all writes; for example, setting -1 when there is no /D leaves
                // /P and /BE uncreated.
                if (value != this.ReduceTemplate)
                {
                    PdfCosDictionary p = _cosDictionary[PdfNames.P] as PdfCosDictionary;

                    if (p == null)
                    {
                        p = new PdfCosDictionary();
                        _cosDictionary[PdfNames.P] = p;
                    }

                    PdfCosDictionary be = p[PdfNames.BE] as PdfCosDictionary;

                    if (be == null)
                    {
                        be = new PdfCosDictionary();
                        p[PdfNames.BE] = be;
                    }

                    PdfCosDictionary d = be[PdfNames.D] as PdfCosDictionary;

                    if (d == null)
                    {
                        // With no /D, only a real duration creates one; -1 leaves it absent.
                        if (value != -1)
                        {
                            d = new PdfCosDictionary();
                            be[PdfNames.D] = d;
                        }
                    }
                    else if (value == -1)
                    {
                        // Removing /D on -1 drops its /S and /T too, returning the getter to -1.
                        d = null;

                        //clear all
                        be.RemoveKey("/D");
                    }

                    if (d != null)
                    {
                        // Example: setting 5 with no /D yields /D << /S /T /T << /S /S /V 5 >> >>;
                        // then setting 0 turns /S to /F and clears /T, and the getter reads 0.
                        if (value == 0)
                        {
                            d[PdfNames.S] = PdfNames.F;
                            d[PdfNames.T] = null; //this will remove dictionary
                        }
                        else
                        {
                            d[PdfNames.S] = PdfNames.T;

                            PdfCosDictionary t = d[PdfNames.T] as PdfCosDictionary;

                            // An existing /T dictionary is reused, so only /V changes when one
                            // positive duration replaces another.
                            if (t == null)
                            {
                                t = new PdfCosDictionary();
                                t[PdfNames.S] = PdfNames.S;
                                d[PdfNames.T] = t;
                            }

                            t[PdfNames.V] = new PdfCosNumber(value);
                        }
                    }
                }
            }       
        }
    }
}
