/*
 * Converts PDF form field dictionaries from the COS object layer into PdfField objects and
 * resolves the resources needed to draw them. SaveIcon walks an array of field dictionaries
 * recursively and hands each terminal field to UpdateDockingPane, which classifies it through
 * GetFieldType and constructs the matching PdfField subclass. Other helpers reshape the field
 * tree: BatchBuildGroup splits a widget annotation off a field, DeployIcon flattens a field with
 * its inherited entries and dotted full name, and ReduceTemplate rebuilds a parent chain from such
 * a name. ReduceStream and ProcessQueue resolve the inherited /DA string and a font dictionary.
 * PrintBitmap swaps a font for one suited to the given text and memoizes the results in a cache
 * the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Mivoza;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Forms;


namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Holds only static helpers; the constructor does nothing and the class keeps no instance
	/// state.
	/// </summary>
	class VectorToken
    {
        public VectorToken()
        {
        }

        // 静态方法区
        internal static PdfCosDictionary BatchBuildGroup(PdfCosDictionary field)
        {
            // When the dictionary has no /Kids, is a /Widget and has no /FT of its own, it is
            // already a plain widget annotation and is returned as is. Otherwise a new widget
            // dictionary is created under the field and the widget-level entries are moved onto
            // it, so field and widget become two objects linked through /Kids and /Parent.
            string subType = field.GetKeyValueAsString("/Subtype", "");
            string ft = field.GetKeyValueAsString("/FT", "");

            PdfCosDictionaryContainer widget = null;
            PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                if (subType == "/Widget")
                {
                    if (ft == "")
                    {
                       widget = field as PdfCosDictionaryContainer;
                       return widget;
                    }
               }
            }
            // Any existing /Kids array is kept and the new widget is appended to it.
            if (kids == null)
            {
                kids = new PdfCosArray();
                field[PdfNames.Kids] = kids;
            }
            // The widget points back at the field through /Parent. If the field has its own /Type
            // or /Subtype, MoveEntry below moves it onto the widget and overwrites the value set
            // here.
            widget = new PdfCosDictionaryContainer();
            widget[PdfNames.Type] = PdfNames.Annot;
            widget[PdfNames.Subtype] = PdfNames.Widget;
            widget[PdfNames.Parent] = field;

            kids.Add(widget);

            //移动widget字段
            MoveEntry("/Type", field, widget);
            // Only these widget-level keys move, so entries such as /FT, /T, /V and /DA stay on
            // the field. A key the field lacks leaves the widget unchanged.
            MoveEntry("/Subtype", field, widget);
            MoveEntry("/Rect", field, widget);
            MoveEntry("/AP", field, widget);
            MoveEntry("/AA", field, widget);
            MoveEntry("/AS", field, widget);
            MoveEntry("/F", field, widget);
            MoveEntry("/MK", field, widget);
            MoveEntry("/BS", field, widget);
            MoveEntry("/P", field, widget);
            return widget;
        }

        /// <summary>
        /// A null or absent value on the source does nothing, so a missing key never clears a value
        /// already on the target. The source entry is set to null before the value is stored on the
        /// target.
        /// </summary>
        private static void MoveEntry(string key, PdfCosDictionary source, PdfCosDictionary target)
        {
            PdfCosObject cosObject = source[key];
            if (cosObject != null)
            {
                source[key] = null;
                target[key] = cosObject;
            }
        }

        /// <summary>
        /// Resolves the inherited /DA string by starting at the field and climbing /Parent links
        /// until a non-empty value turns up, and returns "" when no ancestor has one. Example: for
        /// a widget without /DA whose parent has one, the parent's string is returned; a
        /// grandparent's value is used only when the parent also lacks it.
        /// </summary>
        internal static string ReduceStream(PdfCosDictionary field)
        {
            PdfCosDictionary parentField = field[PdfNames.Parent] as PdfCosDictionary;
            string da = field.GetKeyValueAsString("/DA", "");
            while (da == "" && parentField != null)
            {
                da = parentField.GetKeyValueAsString("/DA", "");
                parentField = parentField[PdfNames.Parent] as PdfCosDictionary;
            }
            return da;
        }
        /// <summary>
        /// Finds the font dictionary named by fontName in three stages: the font resources of the
        /// field's /AP /N appearance, then the /DR font resources of the field and its ancestors,
        /// then a built-in Type1 dictionary for a few standard names. Returns null when all three
        /// fail.
        /// </summary>
        internal static PdfCosDictionary ProcessQueue(PdfCosDictionary field, string fontName)
        {
            PdfCosDictionary font = null;

            PdfCosDictionary ap = field[PdfNames.AP] as PdfCosDictionary;

            if (ap != null)
            {
                PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;
                if (n != null)
                {
                    PdfCosDictionary resource = n[PdfNames.Resources] as PdfCosDictionary;

                    if (resource != null)
                    {
                        PdfCosDictionary resourceFonts = resource[PdfNames.Font] as PdfCosDictionary;
                        if (resourceFonts != null)
                        {
                            font = resourceFonts[fontName] as PdfCosDictionary;
                        }
                    }
                }
            }
            // The names are tried in this order, and each name is searched through the whole
            // ancestor chain before the next one is tried, so a /Helv two levels up wins over a
            // /Helvetica on the field itself. If fontName is already /Helv, that name is simply
            // searched twice.
            string[] fontDictNames = new string[] { fontName, "/Helv", "/Helvetica" };
            int i = 0;
            do
            {
                // The walk restarts from the field for every name. A /DR without a /Font
                // subdictionary, or one lacking the current name, moves the search on to the
                // parent.
                PdfCosDictionary resources = field;
                if (font == null)
                {
                    while (resources != null)
                    {
                        PdfCosDictionary dr = resources[PdfNames.DR] as PdfCosDictionary;
                        if (dr != null)
                        {
                            PdfCosDictionary fonts = dr[PdfNames.Font] as PdfCosDictionary;

                            if (fonts != null)
                                font = fonts.GetKeyValueAsDictionary(fontDictNames[i], null) as PdfCosDictionary;
                        }
                        if (font != null)
                            break;
           
                        resources = resources[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (font != null)
                    break;
                i ++;
            } while (i != fontDictNames.Length);

            // Nothing was found in any resources, so a minimal Type1 dictionary with
            // WinAnsiEncoding is built. Helvetica stands in for the Arial and Helvetica names and
            // Courier for the Courier names; any other name leaves font null. The new dictionary
            // is only returned and is not attached to any resources here.
            if (font == null)
            {
                if (fontName == "/Arial" || fontName == "/ArialMT" || fontName == "/Helv" || fontName == "/Helvetica")
                {
                    font = new PdfCosDictionaryContainer();
                    font[PdfNames.Type] = PdfNames.Font;
                    font[PdfNames.Subtype] = PdfNames.Type1;
                    font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    font[PdfNames.BaseFont] = PdfNames.Helvetica;
                }
                else if (fontName == "/Cour" || fontName == "/Courier")
                {
                    font = new PdfCosDictionaryContainer();
                    font[PdfNames.Type] = PdfNames.Font;
                    font[PdfNames.Subtype] = PdfNames.Type1;
                    font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    font[PdfNames.BaseFont] = PdfNames.Courier;

                }
            }

            return font;
        }

        /// <summary>
        /// Builds a standalone copy of a terminal field with its inherited entries merged in and /T
        /// replaced by the fully qualified name. Returns null when neither the field nor any
        /// visited ancestor defines /FT. Keys come from the nearest ancestor that has them, because
        /// a key already set on the copy is never overwritten.
        /// </summary>
        internal static PdfCosDictionary DeployIcon(PdfCosDictionary field)
        {
            if (field == null)
                return null;

            PdfCosDictionaryContainer new_info = new PdfCosDictionaryContainer(field);

            // The copy is detached from the tree, so its inherited values come only from what the
            // loop below copies into it.
            new_info[PdfNames.Parent] = null;

            string fieldName = field.GetKeyValueAsString("/T", "");
            string ft = field.GetKeyValueAsString("/FT", "");

            // Example: a field with /T "city" under /T "addr" under /T "form" yields
            // "form.addr.city". An ancestor with an empty /T stops the climb; its /FT is still
            // read first, but neither its keys nor those of higher ancestors are merged.
            PdfCosDictionary parentField = field[PdfNames.Parent] as PdfCosDictionary;
            while (parentField != null)
            {
                if (ft == "")
                    ft = parentField.GetKeyValueAsString("/FT", "");

                string part = parentField.GetKeyValueAsString("/T", "");
                if (part == "")
                {
                    break;
                }

                if (ft == "")
                    ft = parentField.GetKeyValueAsString("/FT", "");
                fieldName = fieldName != "" ? part + "." + fieldName : part;

                // /Kids and /Parent are skipped so the copy picks up no tree links. Every other
                // key missing on the copy is added through DeepClone.
                foreach (string key in parentField.Keys)
                {
                    if (key != "/Kids" && key != "/Parent")
                    {
                        if (new_info[key] == null)
                        {
                            new_info[key] = parentField[key].DeepClone();
                        }
                        else if (key == "/AA" || parentField[PdfNames.AA] != null)
                        {
                            // When a key already exists and this ancestor has /AA, the copy's
                            // current triggers are copied into a fresh dictionary and the
                            // ancestor's missing triggers are cloned in. Triggers already on the
                            // copy win.
                            PdfCosDictionary aa = new_info[PdfNames.AA] as PdfCosDictionary;
                            if (aa == null)
                            {
                                aa = new PdfCosDictionary();
                            }
                            else
                            {
                                // A dictionary's ShowContext returns the same object, so the
                                // entries are copied to leave the source field's /AA untouched.
                                PdfCosDictionary own = aa;
                                aa = new PdfCosDictionary();
                                foreach (string name in own.Keys)
                                    aa[name] = own[name];
                            }

                            PdfCosDictionary formsAA = parentField[PdfNames.AA] as PdfCosDictionary;
                            foreach (string name in formsAA.Keys)
                            {
                                if (aa[name] == null)
                                    aa[name] = formsAA[name].DeepClone();
                            }
                            // An empty merge result leaves the copy's /AA as it was.
                            if (aa.Count > 0)
                                new_info[PdfNames.AA] = aa;
                        }
                    }
                }
                parentField = parentField[PdfNames.Parent] as PdfCosDictionary;
            }

            // Without an inherited /FT the dictionary is not treated as a field, so the copy is
            // discarded. Otherwise /T holds the dotted name in place of the field's partial name.
            if (ft != "")
                new_info[PdfNames.T] = new PdfCosString(fieldName);
            else
                new_info = null;

            return new_info;
        }

        /// <summary>
        /// Walks an array of field dictionaries depth-first, skips entries that are not
        /// dictionaries, and attaches one PdfField per terminal field to fields in array order. A
        /// dictionary with non-empty /Kids is descended into, unless its first kid is a widget
        /// without /T; in that case the kids are its widget annotations and the dictionary itself
        /// is the terminal field.
        /// </summary>
        internal static void SaveIcon(PdfCosArray fieldsArray, PdfFieldCollection fields)
        {
            for (int i = 0; i < fieldsArray.Length; i++)
            {
                PdfCosDictionary fieldDictionary = fieldsArray[i] as PdfCosDictionary;

                if (fieldDictionary != null )
                {
                    PdfCosArray kids = fieldDictionary[PdfNames.Kids] as PdfCosArray;
                    bool hasChildFields = kids != null && kids.Length > 0;
                    if (hasChildFields)
                    {
                        // The decision for all kids rests on kids[0]. Example: a first kid that is
                        // a widget with /T "x" still counts as a child field, so the recursion
                        // descends.
                        PdfCosDictionary item = kids[0] as PdfCosDictionary;
                        string subType = item.GetKeyValueAsString("/Subtype", "");
                        string fieldName = item.GetKeyValueAsString("/T", "");
                        if (subType == "/Widget")
                        {
                            if (fieldName.Length == 0)
                                hasChildFields = false;
                        }
                    }

                    if (hasChildFields)
                    {
                        SaveIcon(kids, fields);
                    }
                    else
                    {
                        // 加工
                        PdfField f = UpdateDockingPane(fieldDictionary, false);
                        // Terminal fields are built with flag set to false before being attached.
                        fields.AttachField(f);
                    }
                }
            }
        }

        /// <summary>
        /// Splits /T at '.', keeps the last part as the field's own /T, and creates one new parent
        /// dictionary for each earlier part, each holding the level below as its only kid. Example:
        /// "form.addr.city" gives city under addr under form, and the new "form" dictionary is
        /// returned. Without a dot the loop does not run and the field itself is returned; a
        /// missing /T becomes an empty /T.
        /// </summary>
        internal static PdfCosDictionary ReduceTemplate(PdfCosDictionary field)
        {
            string[] parts = field.GetKeyValueAsString("/T", "").Split(new char[] { '.' });
            PdfCosDictionary parent = field;
            field[PdfNames.T] = new PdfCosString(parts[parts.Length - 1]);
            for (int i = parts.Length - 2; i >= 0; i--)
            {
                PdfCosDictionaryContainer newParent = new PdfCosDictionaryContainer();
                newParent[PdfNames.T] = new PdfCosString(parts[i]);
                parent[PdfNames.Parent] = newParent;
                PdfCosArray kids = new PdfCosArray();
                kids.Add(parent);
                newParent[PdfNames.Kids] = kids;
                parent = newParent;
            }
            return parent;
        }

        /// <summary>
        /// Builds the PdfField subclass that matches the dictionary's /FT and /Ff, with a missing
        /// /Ff counted as 0, and passes flag through to its constructor.
        /// </summary>
        internal static PdfField UpdateDockingPane(PdfCosDictionary fieldDictionary, bool flag)
        {
            string ft = fieldDictionary.GetKeyValueAsString("/FT", "");
            int ff = fieldDictionary.GetKeyValueAsInt("/Ff", 0);
            PdfFieldType type = GetFieldType(ft, ff);
            string fieldName = fieldDictionary.GetKeyValueAsString("/T", "");
            // A field without /T is named with a fresh GUID string, so nameless fields still get
            // distinct names.
            if (fieldName == "")
            {
                Guid guid = System.Guid.NewGuid();
                fieldName = guid.ToString();
            }
            PdfField field = null;
            switch (type)
            {
                case PdfFieldType.TextBox:
                    field = new PdfTextBoxField(fieldName, fieldDictionary, flag);
                    break;
                case PdfFieldType.PushButton:
                    field = new PdfPushButtonField(fieldName, fieldDictionary, flag);
                    break;
                case PdfFieldType.CheckBox:
                    field = new PdfCheckBoxField(fieldName, fieldDictionary, flag);
                    break;
                case PdfFieldType.RadioButton:
                    field = new PdfRadioButtonField(fieldName, fieldDictionary, flag);
                    break;
                case PdfFieldType.ComboBox:
                    field = new PdfComboBoxField(fieldName, fieldDictionary, flag);
                    break;
                case PdfFieldType.ListBox:
                    field = new PdfListBoxField(fieldName, fieldDictionary, flag);
                    break;
                case PdfFieldType.Signature:
                    field = new PdfSignatureField(fieldName, fieldDictionary, flag);
                    break;
                // Unknown types get a bare PdfField that carries only the name; the dictionary is
                // not passed on.
                case PdfFieldType.Unknown:
                    field = new PdfField(fieldName);
                    break;
            }
            return field;
        }

        /// <summary>
        /// Classifies by /FT and the /Ff bits. The tests exclude one another, so at most one
        /// assignment runs and any other /FT stays Unknown. For /Btn, 65536 selects a push button;
        /// otherwise 32768 separates radio buttons from check boxes. Example: for Ff 49152, 49152
        /// &amp; 65536 = 0 and 49152 &amp; 32768 = 32768, giving RadioButton. For /Ch, bit 131072
        /// selects ComboBox and its absence ListBox.
        /// </summary>
        private static PdfFieldType GetFieldType(string fieldType, int flags)
        {
            PdfFieldType type = PdfFieldType.Unknown;
            if (fieldType == "/Tx")
            {
                type = PdfFieldType.TextBox;
            }
            if ((fieldType == "/Btn") && (flags & 65536) == 65536)
            {
                type = PdfFieldType.PushButton;
            }
            if ((fieldType == "/Btn") && (flags & 65536) != 65536 && (flags & 32768) != 32768)
            {
                type = PdfFieldType.CheckBox;
            }
            if ((fieldType == "/Btn") && (flags & 65536) != 65536 && (flags & 32768) == 32768)
            {
                type = PdfFieldType.RadioButton;
            }
            if (fieldType == "/Ch" && (flags & 131072) == 131072)
            {
                type = PdfFieldType.ComboBox;
            }
            if (fieldType == "/Ch" && (flags & 131072) != 131072)
            {
                type = PdfFieldType.ListBox;
            }
            if (fieldType == "/Sig")
            {
                type = PdfFieldType.Signature;
            }

            return type;
        }
        /// <summary>
        /// Returns a font for drawing text, replacing font according to the category code
        /// SolutionEventArgs.BatchBuildGroup reports for the text. Null or empty text, or a code
        /// other than 1 to 4, returns font unchanged. Substitutes are stored in fontCache, so
        /// reusing one dictionary across calls builds each substitute only once.
        /// </summary>
        internal static PdfFont PrintBitmap(PdfFont font, string text, Dictionary<string, object> fontCache)
        {
            PdfFont pdfFont = font;
            if (!string.IsNullOrEmpty(text))
            {
                switch (SolutionEventArgs.BatchBuildGroup(text))
                {
                    case 1:
                        PdfStandardFont pdfStandardFont = font as PdfStandardFont;
                        if (pdfStandardFont != null)
                        {
                            // Each standard face maps to a system font name, and any face not
                            // listed keeps the Arial default.
                            string systemFontName = "Arial";
                            switch (pdfStandardFont.FontFace)
                            {
                                case PdfStandardFontFace.Helvetica:
                                    systemFontName = "Arial";
                                    break;
                                case PdfStandardFontFace.Courier:
                                    systemFontName = "Courier New";
                                    break;
                                case PdfStandardFontFace.TimesRoman:
                                    systemFontName = "Times New Roman";
                                    break;
                            }
                            // Cached fonts are keyed "Font:" plus the face name and size, so every
                            // field drawn with the same standard face and size shares one TrueType
                            // instance per fontCache.
                            string fontCacheKey = "Font:" + systemFontName + ":" + font.Size;
                            if (fontCache.ContainsKey(fontCacheKey))
                                pdfFont = fontCache[fontCacheKey] as PdfTrueTypeFont;
                            else
                            {
                                Stream stream = OpenTypeFontParser.OpenSystemFont(systemFontName, 0);
                                // If the system font can't be opened, pdfFont stays the original
                                // standard font and nothing is cached, so the next call tries
                                // again.
                                if (stream != null)
                                {
                                    pdfFont = new PdfTrueTypeFont(stream, 10, true, true);
                                    // The cached instance keeps the size of the font that
                                    // created it; only callers with that same size receive it.
                                    pdfFont.Size = font.Size;
                                    stream = null;
                                    fontCache[fontCacheKey] = pdfFont;
                                }
                            }
                        }
                        else
                        {
                            // A simple TrueType font is replaced by its parsed form and cached
                            // under its base font name. The key has no size, so every size of one
                            // base font shares a single entry; other fonts pass through unchanged.
                            PdfTrueTypeFont pdfTrueTypeFont = font as PdfTrueTypeFont;
                            if (pdfTrueTypeFont != null && pdfTrueTypeFont.IsSimpleFont == true)
                            {
                                if (fontCache.ContainsKey("Font:" + pdfTrueTypeFont.BaseFontNameWithoutSubset))
                                    pdfFont = fontCache["Font:" + pdfTrueTypeFont.BaseFontNameWithoutSubset] as PdfTrueTypeFont;
                                else
                                {
                                    pdfFont = pdfTrueTypeFont.CreateParsedFont();
                                    fontCache["Font:" + pdfTrueTypeFont.BaseFontNameWithoutSubset] = pdfFont;
                                }
                            }
                        }
                        break;
                    case 3:
                        // Cases 2 to 4 keep the font when its encoding is already a ToolbarList.
                        // Otherwise they share one DialogService per face name and size, for
                        // example under the key "Font:SinoTypeSongLight:12" for size 12.
                        if (font.FontEncoding != null && font.FontEncoding is ToolbarList)
                            pdfFont = font;
                        else
                        {
                            if (fontCache.ContainsKey("Font:SinoTypeSongLight:" + font.Size))
                                pdfFont = fontCache["Font:SinoTypeSongLight:" + font.Size] as DialogService;
                            else
                            {
                                pdfFont = new DialogService(PathOptions.versionLength, font.Size);
                                fontCache["Font:SinoTypeSongLight:" + font.Size] = pdfFont;
                            }
                        }
                        break;
                    case 4:
                        if (font.FontEncoding != null && font.FontEncoding is ToolbarList)
                            pdfFont = font;
                        else
                        {
                            if (fontCache.ContainsKey("Font:KozMinProVIRegular:" + font.Size))
                                pdfFont = fontCache["Font:KozMinProVIRegular:" + font.Size] as DialogService;
                            else
                            {
                                pdfFont = new DialogService(PathOptions.currentColor, font.Size);
                                fontCache["Font:KozMinProVIRegular:" + font.Size] = pdfFont;
                            }
                        }
                        break;
                    case 2:
                        if (font.FontEncoding != null && font.FontEncoding is ToolbarList)
                            pdfFont = font;
                        else
                        {
                            if (fontCache.ContainsKey("Font:HanyangSystemsGothicMedium:" + font.Size))
                                pdfFont = fontCache["Font:HanyangSystemsGothicMedium:" + font.Size] as DialogService;
                            else
                            {
                                pdfFont = new DialogService(PathOptions.syncObjectID, font.Size);
                                fontCache["Font:HanyangSystemsGothicMedium:" + font.Size] = pdfFont;
                            }
                        }
                        break;
                }
            }
            return pdfFont;
        }
    }
}
