/*
 * Wraps one optional content group dictionary and exposes its name and its usage-based visibility,
 * print and export states as properties read from and written to that dictionary. The default
 * state and the lock flag live only in fields of this class; the properties class sets them from
 * the ON, OFF and Locked arrays. The three state properties follow one pattern. A missing Usage
 * entry, sub-dictionary or state value reads as the conditional default. Setting any other value
 * creates Usage and the sub-dictionary as needed, and setting the default removes the
 * sub-dictionary again.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;


namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content group "PDF 1.7 Reference Chapter 4.10.1. Optional Content Groups."
    /// </summary>
    public class PdfOptionalContentGroup
    {

        /// <summary>
        /// Name and all three state properties read and write through this dictionary, so every
        /// holder of the same dictionary sees their changes.
        /// </summary>
        PdfCosDictionary _cosOptionalContentGroup;
        /// <summary>
        /// Set only by the public constructor; the internal constructor leaves it null.
        /// </summary>
        string _uniqueName;
        PdfOptionalContentGroupDefaultState _defaultState;
        bool _locked;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfOptionalContentGroup()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each new group gets a
            // distinct name that starts with a slash.
            _uniqueName = "/OCG_" + Guid.NewGuid().ToString("N");

            // A new group starts with only /Type /OCG; it has no /Name until the Name property is
            // assigned.
            _cosOptionalContentGroup = new PdfCosDictionaryContainer();
            _cosOptionalContentGroup[PdfNames.Type] = PdfNames.OCG;
            // New groups default to On and unlocked.
            _defaultState = PdfOptionalContentGroupDefaultState.On;
            _locked = false;
        }
        /// <summary>
        /// Loaded groups start in the None state and unlocked until the properties constructor
        /// checks them against the ON, OFF and Locked arrays.
        /// </summary>
        internal PdfOptionalContentGroup(PdfCosDictionary cosOptionalContentGroup)
        {
            _cosOptionalContentGroup = cosOptionalContentGroup;
            _defaultState = PdfOptionalContentGroupDefaultState.None;
        }

        #region CosProperties

        
        internal PdfCosDictionary CosOptionalContentGroup 
        {
            get { return _cosOptionalContentGroup; }
            set { _cosOptionalContentGroup = value; }
        }

        internal string UniqueName
        {
            get { return _uniqueName; }
            set { _uniqueName = value; }
        }

        #endregion

        /// <summary>
        /// Gets or sets name of the optional content group. 
        /// </summary>
        public string Name
        {
            // Returns null when the dictionary has no /Name entry.
            get { return _cosOptionalContentGroup.GetKeyValueAsString("/Name", null); }
            set
            {
                // An empty string is also rejected, and it too is reported as
                // ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Name");
                }

                _cosOptionalContentGroup[PdfNames.Name] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the type of optional content group.
        /// </summary>
        public PdfOptionalContentGroupDefaultState DefaultState
        {
            // Kept only in this field and never written into the group dictionary by this class.
            get { return _defaultState; }
            set { _defaultState = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the optional content group locked.
        /// </summary>
        public bool Locked 
        {
            get { return _locked; }
            set { _locked = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the optional content group is always visible, never visible or visible when referencing object enabled.
        /// </summary>
        public PdfOptionalContentGroupVisibilityState VisibilityState
        {
            get 
            {
                // This value is returned unless a /View dictionary holds a ViewState of exactly
                // /ON or /OFF.
                var state = PdfOptionalContentGroupVisibilityState.VisibleWhenOn;
                var pdfUsage = _cosOptionalContentGroup[PdfNames.Usage] as PdfCosDictionary;
                if (pdfUsage != null)
                {
                    var pdfView = pdfUsage[PdfNames.View] as PdfCosDictionary;
                    if (pdfView != null)
                    {
                        // The empty fallback makes both comparisons below fail, which keeps the
                        // default.
                        var viewState = pdfView.GetKeyValueAsString("/ViewState", "");

                        if (viewState == "/ON")
                        {
                            state = PdfOptionalContentGroupVisibilityState.AlwaysVisible;
                        }
                        else if (viewState == "/OFF")
                        {
                            state = PdfOptionalContentGroupVisibilityState.NeverVisible;
                        }
                    }
                }
                return state;
            }
            set 
            {
                // Returning early when nothing changes keeps empty Usage or View dictionaries from
                // being created.
                if (value != VisibilityState)
                {
                    var pdfUsage = _cosOptionalContentGroup[PdfNames.Usage] as PdfCosDictionary;
                    
                    if (pdfUsage == null)
                    {
                        if (value == PdfOptionalContentGroupVisibilityState.AlwaysVisible || value == PdfOptionalContentGroupVisibilityState.NeverVisible)
                        {
                            pdfUsage = new PdfCosDictionary();
                            _cosOptionalContentGroup[PdfNames.Usage] = pdfUsage;
                        }
                    }

                    // Usage is never null at this point. If it were missing, the getter would
                    // already report VisibleWhenOn and the check above would have skipped this
                    // branch.
                    if (value == PdfOptionalContentGroupVisibilityState.VisibleWhenOn)
                    {
                        // Only the View entry is cleared; the Usage dictionary stays, together
                        // with any Print or Export entries.
                        pdfUsage[PdfNames.View] = null;
                        return;
                    }

                    var pdfView = pdfUsage[PdfNames.View] as PdfCosDictionary;
                    if (pdfView == null)
                    {
                        pdfView = new PdfCosDictionary();
                        pdfUsage[PdfNames.View] = pdfView;
                    }

                    // For example, NeverVisible gives /Usage << /View << /ViewState /OFF >> >>.
                    pdfView[PdfNames.ViewState] = (value == PdfOptionalContentGroupVisibilityState.AlwaysVisible ? PdfNames.ON : PdfNames.OFF);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the optional content group is always print, never print or print when referencing object enabled for printing.
        /// </summary>
        public PdfOptionalContentGroupPrintState PrintState
        {
            get
            {
                // The same rules as VisibilityState apply, using the Print entry and its
                // PrintState key.
                var state = PdfOptionalContentGroupPrintState.PrintWhenVisible;
                var pdfUsage = _cosOptionalContentGroup[PdfNames.Usage] as PdfCosDictionary;
                if (pdfUsage != null)
                {
                    var pdfPrint = pdfUsage[PdfNames.Print] as PdfCosDictionary;
                    if (pdfPrint != null)
                    {
                        var printState = pdfPrint.GetKeyValueAsString("/PrintState", "");

                        if (printState == "/ON")
                        {
                            state = PdfOptionalContentGroupPrintState.AlwaysPrint;
                        }
                        else if (printState == "/OFF")
                        {
                            state = PdfOptionalContentGroupPrintState.NeverPrint;
                        }
                    }
                }
                return state;
            }
            set
            {
                if (value != PrintState)
                {
                    var pdfUsage = _cosOptionalContentGroup[PdfNames.Usage] as PdfCosDictionary;

                    if (pdfUsage == null)
                    {
                        if (value == PdfOptionalContentGroupPrintState.AlwaysPrint || value == PdfOptionalContentGroupPrintState.NeverPrint)
                        {
                            pdfUsage = new PdfCosDictionary();
                            _cosOptionalContentGroup[PdfNames.Usage] = pdfUsage;
                        }
                    }

                    // As with visibility, a missing Usage already reads as PrintWhenVisible, so
                    // this branch only runs when Usage exists.
                    if (value == PdfOptionalContentGroupPrintState.PrintWhenVisible)
                    {
                        pdfUsage[PdfNames.Print] = null;
                        return;
                    }

                    var pdfPrint = pdfUsage[PdfNames.Print] as PdfCosDictionary;
                    if (pdfPrint == null)
                    {
                        pdfPrint = new PdfCosDictionary();
                        pdfUsage[PdfNames.Print] = pdfPrint;
                    }

                    // AlwaysPrint writes /ON and NeverPrint writes /OFF.
                    pdfPrint[PdfNames.PrintState] = (value == PdfOptionalContentGroupPrintState.AlwaysPrint ? PdfNames.ON : PdfNames.OFF);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the optional content group is always export, never export or export when referencing object enabled for export.
        /// </summary>
        public PdfOptionalContentGroupExportState ExportState
        {
            get
            {
                // The same rules apply again, using the Export entry and its ExportState key.
                var state = PdfOptionalContentGroupExportState.ExportWhenVisible;
                var pdfUsage = _cosOptionalContentGroup[PdfNames.Usage] as PdfCosDictionary;
                if (pdfUsage != null)
                {
                    // Despite their names, pdfPrint and printState hold the Export dictionary and
                    // its ExportState value in this getter.
                    var pdfPrint = pdfUsage[PdfNames.Export] as PdfCosDictionary;
                    if (pdfPrint != null)
                    {
                        var printState = pdfPrint.GetKeyValueAsString("/ExportState", "");

                        if (printState == "/ON")
                        {
                            state = PdfOptionalContentGroupExportState.AlwaysExport;
                        }
                        else if (printState == "/OFF")
                        {
                            state = PdfOptionalContentGroupExportState.NeverExport;
                        }
                    }
                }
                return state;
            }
            set
            {
                if (value != ExportState)
                {
                    var pdfUsage = _cosOptionalContentGroup[PdfNames.Usage] as PdfCosDictionary;

                    if (pdfUsage == null)
                    {
                        if (value == PdfOptionalContentGroupExportState.AlwaysExport || value == PdfOptionalContentGroupExportState.NeverExport)
                        {
                            pdfUsage = new PdfCosDictionary();
                            _cosOptionalContentGroup[PdfNames.Usage] = pdfUsage;
                        }
                    }

                    if (value == PdfOptionalContentGroupExportState.ExportWhenVisible)
                    {
                        // Usage exists here, because a missing Usage already reads as
                        // ExportWhenVisible.
                        pdfUsage[PdfNames.Export] = null;
                        return;
                    }

                    var pdfExport = pdfUsage[PdfNames.Export] as PdfCosDictionary;
                    if (pdfExport == null)
                    {
                        pdfExport = new PdfCosDictionary();
                        pdfUsage[PdfNames.Export] = pdfExport;
                    }

                    // AlwaysExport writes /ON and NeverExport writes /OFF.
                    pdfExport[PdfNames.ExportState] = (value == PdfOptionalContentGroupExportState.AlwaysExport ? PdfNames.ON : PdfNames.OFF);
                }
            }
        }
    }
}
