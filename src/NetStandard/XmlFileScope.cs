/*
 * Exposes a PDF media rendition dictionary through typed properties that read and write its keys
 * directly. The parameterless constructor creates a new dictionary marked as a media rendition
 * with a fresh media clip, while the other constructor wraps an existing dictionary as is. The
 * name, clip, control flag and duration properties each map to one key or to a chain of nested
 * dictionaries under /P and /BE. Missing levels are created only when a write actually changes the
 * value.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class XmlFileScope
    {
        private PdfCosDictionaryContainer renditionDictionary;

        /// <summary>
        /// Holds the wrapper last assigned through SplitControl; the wrapping constructor does not
        /// read /C, so for an existing dictionary this stays null until it is set.
        /// </summary>
        private RegistryLayout mediaClip;

        /// <summary>
        /// Chains to the wrapping constructor first, so the dictionary exists before the keys and
        /// the clip are set. Setting ExitForm to false writes nothing here, because the getter
        /// already returns false on a dictionary without /P.
        /// </summary>
        internal XmlFileScope()
            :this(new PdfCosDictionaryContainer())
        {
            renditionDictionary[PdfNames.Type] = PdfNames.Rendition;
            renditionDictionary[PdfNames.S] = PdfNames.MR; 

            SplitControl = new RegistryLayout();

            ExitForm = false;
        }

        internal XmlFileScope(PdfCosDictionaryContainer rendition)
        {
            this.renditionDictionary = rendition;
        }

        internal PdfCosDictionaryContainer DeletePage
        {
            get
            {
                return renditionDictionary;
            }
        }

        /// <summary>
        /// Reads /N as a string, giving an empty string when it is absent; the setter wraps
        /// non-null values in a PDF string and passes null straight to the indexer.
        /// </summary>
        internal string ViewForm
        {
            get
            {
                return renditionDictionary.GetKeyValueAsString("/N", "");
            }

            set
            {
                if (value != null)
                {
                    renditionDictionary[PdfNames.N] = new PdfCosString(value);
                }
                else
                {
                    renditionDictionary[PdfNames.N] = null;
                }
            }
        }

        internal RegistryLayout SplitControl
        {
            get
            {
                return mediaClip;
            }

            // Stores the wrapper's DeletePage value under /C, or null when the wrapper is null, so
            // the field and the key are always assigned together.
            set
            {
                mediaClip = value;
                if (mediaClip != null)
                {
                    renditionDictionary[PdfNames.C] = mediaClip.DeletePage;
                }
                else
                {
                    renditionDictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Reads the boolean at /P /BE /C and treats any missing level or key as false.
        /// </summary>
        internal bool ExitForm
        {
            get
            {
                bool showControls = false;

                PdfCosDictionary playerDictionary = renditionDictionary[PdfNames.P] as PdfCosDictionary;
                if (playerDictionary != null)
                {
                    PdfCosDictionary behaviorDictionary = playerDictionary[PdfNames.BE] as PdfCosDictionary;
                    if (behaviorDictionary != null)
                    {
                        showControls = behaviorDictionary.GetKeyValueAsBool("/C", false); 
                    }
                }

                return showControls;
            }

            set
            {
                // Writes only on a change, so the nested dictionaries are created only when a
                // value different from the current one is stored.
                if (value != ExitForm)
                {
                    PdfCosDictionary playerDictionary = renditionDictionary[PdfNames.P] as PdfCosDictionary;

                    if (playerDictionary == null)
                    {
                        playerDictionary = new PdfCosDictionary();
                        renditionDictionary[PdfNames.P] = playerDictionary;
                    }

                    PdfCosDictionary behaviorDictionary = playerDictionary[PdfNames.BE] as PdfCosDictionary;

                    if (behaviorDictionary == null)
                    {
                        behaviorDictionary = new PdfCosDictionary();
                        playerDictionary[PdfNames.BE] = behaviorDictionary;
                    }                    

                    behaviorDictionary[PdfNames.C] = new PdfCosBoolean(value);
                }
            }
        }

        /// <summary>
        /// Reads the duration from /P /BE /D: an /S of /T yields the number at /T /V (or -1 if that
        /// is missing), an /S of /F yields 0, and anything else, including a missing level, yields
        /// -1.
        /// </summary>
        internal double EditEditor
        {
            get
            {
                double duration = -1;

                PdfCosDictionary playerDictionary = renditionDictionary[PdfNames.P] as PdfCosDictionary;
                if (playerDictionary != null)
                {
                    PdfCosDictionary behaviorDictionary = playerDictionary[PdfNames.BE] as PdfCosDictionary;
                    if (behaviorDictionary != null)
                    {
                        PdfCosDictionary behaviorMediaDictionary = behaviorDictionary[PdfNames.D] as PdfCosDictionary;
                        if (behaviorMediaDictionary != null)
                        {
                            string type = behaviorMediaDictionary.GetKeyValueAsString("/S", "");
                            if (type == "/T")
                            {
                                PdfCosDictionary temporalDictionary = behaviorMediaDictionary[PdfNames.T] as PdfCosDictionary;
                                if (temporalDictionary != null)
                                {
                                    duration = temporalDictionary.GetKeyValueAsNumber("/V", -1);
                                }
                            }
                            else if (type == "/F")
                            {
                                duration = 0;
                            }
                        }
                    }
                }

                return duration;
            }

            set
            {
                // -1 is the only value allowed below zero; it means no duration and removes /D.
                if(value < 0 && value != -1)
                {
                    throw new ArgumentOutOfRangeException("Duration", "Duration cannot be less than 0.");
                }

                // An unchanged value writes nothing; for example, setting -1 on a fresh rendition
                // leaves it without /P.
                if(value != EditEditor)
                {
                    PdfCosDictionary playerDictionary = renditionDictionary[PdfNames.P] as PdfCosDictionary;

                    if(playerDictionary == null)
                    {
                        playerDictionary = new PdfCosDictionary();
                        renditionDictionary[PdfNames.P] = playerDictionary;
                    }

                    PdfCosDictionary behaviorDictionary = playerDictionary[PdfNames.BE] as PdfCosDictionary;

                    if(behaviorDictionary == null)
                    {
                        behaviorDictionary = new PdfCosDictionary();
                        playerDictionary[PdfNames.BE] = behaviorDictionary;
                    }

                    PdfCosDictionary behaviorMediaDictionary = behaviorDictionary[PdfNames.D] as PdfCosDictionary;
                    
                    // A /D dictionary is created only for a real duration, and an existing one is
                    // removed for -1, though /P and /BE stay.
                    if(behaviorMediaDictionary == null)
                    {
                        if (value != -1)
                        {
                            behaviorMediaDictionary = new PdfCosDictionary();
                            behaviorDictionary[PdfNames.D] = behaviorMediaDictionary;
                        }
                    }
                    else
                    {
                        if (value == -1)
                        {
                            behaviorMediaDictionary = null;                           

                            behaviorDictionary.RemoveKey("/D");
                        }
                    }

                    if (behaviorMediaDictionary != null)
                    {
                        // Zero is stored as /S /F with /T cleared. Any positive value is stored as
                        // /S /T plus a timespan dictionary; for example, 12.5 gives a /T with /S
                        // /S and /V 12.5, which the getter returns as 12.5.
                        if (value == 0)
                        {
                            behaviorMediaDictionary[PdfNames.S] = PdfNames.F;
                            behaviorMediaDictionary[PdfNames.T] = null;
                        }
                        else
                        {
                            behaviorMediaDictionary[PdfNames.S] = PdfNames.T;
                            
                            PdfCosDictionary temporalDictionary = behaviorMediaDictionary[PdfNames.T] as PdfCosDictionary;
                        
                            if (temporalDictionary == null)
                            {
                                // A new timespan dictionary gets /S set to /S before its /V is
                                // written; an existing one keeps its other keys.
                                temporalDictionary = new PdfCosDictionary();
                                temporalDictionary[PdfNames.S] = PdfNames.S;
                                behaviorMediaDictionary[PdfNames.T] = temporalDictionary;
                            }

                            temporalDictionary[PdfNames.V] = new PdfCosNumber(value);
                        }
                    }                    
                }
            }
        }
    }
}
