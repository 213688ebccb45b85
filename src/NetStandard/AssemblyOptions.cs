/*
 * Converts points and rectangles between PDF page space and a rotated visual space measured from
 * the page's crop box, or its media box, and prepares fonts and resource dictionaries for output.
 * FinishFontSubsets walks a resources dictionary and, recursively, the resources of its form
 * XObjects. For each font that carries an attached parser, it writes a ToUnicode map, and for
 * embedded fonts it also writes a compressed FontFile2 stream and CIDSet, then removes the parser
 * entry. MergeResources combines two resource dictionaries category by category through
 * CopyResourceCategory. GetInheritedEntry looks a key up through a chain of Parent dictionaries.
 */
using System;
using System.Collections.Generic;

using System.Text;

using System.Security.Cryptography;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.NetStandard
{
    internal class AssemblyOptions
    {
        /// <summary>
        /// Uses the crop box as the reference frame, or the media box when the page has none, and
        /// converts a copy so the caller's point is left unchanged.
        /// </summary>
        internal static PdfPoint PageToVisualPoint(PdfPoint point, PdfPage page)
        {
            PdfStandardRectangle box = page.CropBox;

            if (box == null)
                box = page.MediaBox;

            PdfPoint result = new PdfPoint(point.X, point.Y);

            PageToVisualPoint(result, box.LLX,
                box.LLY, box.URX,
                box.URY, page.Rotation);

            return result;
        }

        /// <summary>
        /// Overwrites point in place. Rotation 0 flips y against the box top, so with box
        /// (0,0,612,792) the page point (100,700) becomes (100,92). 180 and -180 share one formula,
        /// as do 90 with -270 and -90 with 270. Any other rotation value leaves both coordinates at
        /// 0.
        /// </summary>
        internal static void PageToVisualPoint(PdfPoint point, double llx, double lly,
            double urx, double ury, int rotation)
        {
            double p_curX = 0, p_curY = 0;

            switch (rotation)
            {
                case 0:
                    p_curX = point.X - llx;
                    p_curY = ury - point.Y;
                    break;

                case 90:
                    p_curX = point.Y - lly;
                    p_curY = point.X - llx;
                    break;

                case -90:
                    p_curX = ury - point.Y;
                    p_curY = urx - point.X;
                    break;

                case 180:
                    p_curX = urx - point.X;
                    p_curY = point.Y - lly;
                    break;

                case -180:
                    p_curX = urx - point.X;
                    p_curY = point.Y - lly;
                    break;

                case 270:
                    p_curX = ury - point.Y;
                    p_curY = urx - point.X;
                    break;

                case -270:
                    p_curX = point.Y - lly;
                    p_curY = point.X - llx;
                    break;
            }

            point.X = p_curX;
            point.Y = p_curY;
        }

        /// <summary>
        /// Inverse of PageToVisualPoint, with the same choice of crop box before media box; the
        /// result is a new point.
        /// </summary>
        internal static PdfPoint VisualToPagePoint(PdfPoint point, PdfPage page)
        {
            PdfStandardRectangle box = page.CropBox;

            if (box == null)
                box = page.MediaBox;

            return VisualToPagePoint(point, box.LLX, box.LLY, box.URX, box.URY, page.Rotation);
        }

        /// <summary>
        /// Each case undoes the matching case of the in-place PageToVisualPoint overload. With box
        /// (0,0,612,792) and rotation 0, visual (100,92) maps back to (100,700). Rotation values
        /// not listed return (0,0).
        /// </summary>
        internal static PdfPoint VisualToPagePoint(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
        {
            double p_curX = 0;
            double p_curY = 0;

            switch (rotation)
            {
                case 0:
                    p_curX = llx + point.X;
                    p_curY = ury - point.Y;
                    break;

                case 90:
                    p_curX = llx + point.Y;
                    p_curY = lly + point.X;
                    break;

                case -90:
                    p_curX = urx - point.Y;
                    p_curY = ury - point.X;
                    break;

                case 180:
                    p_curX = urx - point.X;
                    p_curY = lly + point.Y;
                    break;

                case -180:
                    p_curX = urx - point.X;
                    p_curY = lly + point.Y;
                    break;

                case 270:
                    p_curX = urx - point.Y;
                    p_curY = ury - point.X;
                    break;

                case -270:
                    p_curX = llx + point.Y;
                    p_curY = lly + point.X;
                    break;
            }

            return new PdfPoint(p_curX, p_curY);
        }

        /// <summary>
        /// Rotation can swap which converted corner ends up left or top, so left and top take the
        /// smaller coordinates and width and height take the absolute differences.
        /// </summary>
        internal static PdfVisualRectangle PageToVisualRectangle(PdfStandardRectangle rectangle, PdfPage page)
        {
            PdfPoint ll = PageToVisualPoint(rectangle.LL, page);
            PdfPoint ur = PageToVisualPoint(rectangle.UR, page);

            double left = Math.Min(ll.X, ur.X);
            double top = Math.Min(ll.Y, ur.Y);
            double width = Math.Abs(ur.X - ll.X);
            double height = Math.Abs(ur.Y - ll.Y);

            return new PdfVisualRectangle(left, top, width, height);
        }

        /// <summary>
        /// The visual top-left corner is converted into the first coordinate pair and the
        /// bottom-right corner into the second, and both are passed to the constructor in that
        /// order.
        /// </summary>
        internal static PdfStandardRectangle VisualToPageRectangle(PdfVisualRectangle rectangle, PdfPage page)
        {
            PdfPoint ll = VisualToPagePoint(new PdfPoint(rectangle.Left, rectangle.Top), page);
            PdfPoint ur = VisualToPagePoint(new PdfPoint(rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height), page);

            return new PdfStandardRectangle(ll.X, ll.Y, ur.X, ur.Y);
        }

        /// <summary>
        /// processed records each resources dictionary already visited, so a dictionary shared by
        /// several forms, or reached through a cycle of form XObjects, is handled once. The caller
        /// supplies the map, and it keeps growing across recursive calls.
        /// </summary>
        internal static void FinishFontSubsets(PdfCosDictionary resources, Dictionary<PdfCosDictionary, PdfCosDictionary> processed)
        {
            if (processed.ContainsKey(resources))
                return;

            processed.Add(resources, resources);

            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

            if (fonts != null)
            {
                string[] fontNames = fonts.Keys;

                foreach (string fontName in fontNames)
                {
                    PdfCosName key = PdfNames.GetMatchingName(fontName);
                    PdfCosDictionary innerFont = fonts[key] as PdfCosDictionary;

                    if (innerFont != null)
                    {
                        // Only fonts that carry a parser under the custom entry are processed.
                        // That entry is cleared at the end, so a later call skips the font.
                        OutlineAttribute outlineAttribute = innerFont[PdfCustomNames.trueTypeParserName] as OutlineAttribute;

                        if (outlineAttribute != null)
                        {
                            OpenTypeFontParser fontSubset = outlineAttribute.WrappedValue as OpenTypeFontParser;

                            // Fonts with Identity-H encoding get a ToUnicode stream built by the
                            // parser, whether or not they are embedded.
                            if (innerFont.GetKeyValueAsString("/Encoding", "") == "/Identity-H")
                                innerFont["/ToUnicode"] = fontSubset.CreateToUnicodeStream();

                            // A font that is not embedded needs no more than its ToUnicode map.
                            if (!fontSubset.Embedded)
                            {
                                innerFont[PdfCustomNames.trueTypeParserName] = null;
                                continue;
                            }

                            PdfBlockStream fontData = fontSubset.CreateFontProgram();
                            bool isSubset = fontSubset.IsSubset;
                            PdfBlockStream cidSet = fontSubset.CidSetStream;

                            string fontNameStr = innerFont.GetKeyValueAsString("/BaseFont", "");

                            // When the font program is not a subset, a subset tag is stripped from
                            // the name: "/ABCDEF+Arial" loses its first 8 characters and becomes
                            // "/Arial".
                            if (false == isSubset)
                            {
                                if (-1 != fontNameStr.IndexOf("+"))
                                {
                                    fontNameStr = "/" + fontNameStr.Substring(8);
                                    innerFont[PdfNames.BaseFont] = new PdfCosName(fontNameStr);
                                }
                            }

                            PdfCosDictionary fontDescriptor = innerFont[PdfNames.FontDescriptor] as PdfCosDictionary;
                            // Composite fonts keep the descriptor on the first descendant font.
                            if (fontDescriptor == null)
                            {
                                PdfCosArray arrDescendantFonts = innerFont[PdfNames.DescendantFonts] as PdfCosArray;
                                if (arrDescendantFonts != null)
                                {
                                    PdfCosDictionary descendantFont = arrDescendantFonts[0] as PdfCosDictionary;

                                    if (descendantFont != null)
                                        fontDescriptor = descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary;
                                }
                            }

                            if (fontDescriptor != null)
                            {
                                // The descriptor's FontName is set to the BaseFont name, renamed
                                // or not, so both entries agree.
                                fontDescriptor[PdfNames.FontName] = new PdfCosName(fontNameStr);

                                PdfCosStream streamFontFile2 = new PdfCosStream();

                                // The program is stored Flate-compressed, and Length1 holds the
                                // length of the data before compression.
                                streamFontFile2.InternalStream = PluginHelper.DeflateData(fontData);
                                streamFontFile2[PdfNames.Filter] = PdfNames.FlateDecode;
                                streamFontFile2[PdfNames.Length1] = new PdfCosNumber(fontData.Length);

                                fontDescriptor[PdfNames.FontFile2] = streamFontFile2;

                                if (cidSet != null)
                                {
                                    PdfCosStream cidSetStreamNew = new PdfCosStream();

                                    // A CIDSet stream is written only when the parser provides
                                    // one.
                                    cidSetStreamNew.InternalStream = PluginHelper.DeflateData(cidSet);
                                    cidSetStreamNew[PdfNames.Filter] = PdfNames.FlateDecode;

                                    fontDescriptor[PdfNames.CIDSet] = cidSetStreamNew;
                                }
                            }

                            // Clearing the entry marks the font as finished.
                            innerFont[PdfCustomNames.trueTypeParserName] = null;
                        }
                    }
                }
            }

            // Form XObjects carry their own resources, so their fonts are finished by a recursive
            // call that shares the same processed map. The Subtype check skips XObjects of other
            // subtypes.
            PdfCosDictionary innerResources = resources[PdfNames.XObject] as PdfCosDictionary;

            if (innerResources != null)
            {
                string[] keys = innerResources.Keys;
                PdfCosName keyName = null;

                for (int i = 0; i < keys.Length; ++i)
                {
                    keyName = PdfNames.GetMatchingName(keys[i]);

                    PdfCosDictionary innerInnerResources = innerResources[keyName] as PdfCosDictionary;

                    if (innerInnerResources != null)
                        if ("/Form" == innerInnerResources.GetKeyValueAsString("/Subtype", ""))
                        {
                            PdfCosDictionary fileResources = innerInnerResources[PdfNames.Resources] as PdfCosDictionary;

                            if (fileResources != null)
                                FinishFontSubsets(fileResources, processed);
                        }
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary from both sources. The second source is copied after the first,
        /// so its entries replace the first's under the same category and key; for example, a /F1
        /// font present in both ends up as the second's. Either source may be null. ProcSet is set
        /// to the same fixed four-name array whatever the inputs.
        /// </summary>
        internal static PdfCosDictionary MergeResources(PdfCosDictionary firstResources, PdfCosDictionary secondResources)
        {
            PdfCosDictionary resources = new PdfCosDictionary();
            CopyResourceCategory("/Font", resources, firstResources);
            CopyResourceCategory("/XObject", resources, firstResources);
            CopyResourceCategory("/ExtGState", resources, firstResources);
            CopyResourceCategory("/Shading", resources, firstResources);
            CopyResourceCategory("/Pattern", resources, firstResources);
            CopyResourceCategory("/Properties", resources, firstResources);
            CopyResourceCategory("/ColorSpace", resources, firstResources);

            CopyResourceCategory("/Font", resources, secondResources);
            CopyResourceCategory("/XObject", resources, secondResources);
            CopyResourceCategory("/ExtGState", resources, secondResources);
            CopyResourceCategory("/Shading", resources, secondResources);
            CopyResourceCategory("/Pattern", resources, secondResources);
            CopyResourceCategory("/Properties", resources, secondResources);
            CopyResourceCategory("/ColorSpace", resources, secondResources);

            PdfCosArray arProcSet = new PdfCosArray();

            arProcSet.Add(new PdfCosName("/Pdf"));
            arProcSet.Add(new PdfCosName("/Text"));
            arProcSet.Add(new PdfCosName("/ImageB"));
            arProcSet.Add(new PdfCosName("/ImageC"));

            resources["/ProcSet"] = arProcSet;

            return resources;
        }

        /// <summary>
        /// Returns the dictionary's own value for the key, otherwise the first value found walking
        /// up the Parent links, or null when no ancestor has it.
        /// </summary>
        internal static PdfCosObject GetInheritedEntry(PdfCosDictionary dictionary, PdfCosName fontNameObj)
        {
            PdfCosDictionary innerInnerResources = null;
            PdfCosObject objFontDict = dictionary[fontNameObj];

            if (objFontDict == null)
            {
                innerInnerResources = dictionary[PdfNames.Parent] as PdfCosDictionary;

                while (innerInnerResources != null)
                {
                    objFontDict = innerInnerResources[fontNameObj];

                    if (objFontDict != null)
                        break;

                    PdfCosDictionary parentParent = innerInnerResources[PdfNames.Parent] as PdfCosDictionary;

                    // A Parent that points to itself would make the walk repeat without end, so
                    // the walk stops there and reports no value.
                    if (parentParent == innerInnerResources)
                    {
                        objFontDict = null;
                        break;
                    }

                    innerInnerResources = parentParent;
                }
            }
            return objFontDict;
        }
        /// <summary>
        /// Copies every entry of one category from source into the same category of resources, and
        /// creates that category when it is absent. Keys already in resources are overwritten.
        /// </summary>
        private static void CopyResourceCategory(string resourceType, PdfCosDictionary resources, PdfCosDictionary source)
        {
            if (source == null)
                return;

            // A category missing from the source leaves resources unchanged, so no empty category
            // is created.
            if (source[resourceType] == null)
                return;

            PdfCosName fontName = PdfNames.GetMatchingName(resourceType);

            PdfCosDictionary innerResources = resources[fontName] as PdfCosDictionary;

            if (innerResources == null)
            {
                innerResources = new PdfCosDictionary();
                resources[resourceType] = innerResources;
            }

            source = source[fontName] as PdfCosDictionary;

            if (source != null)
                foreach (string key in source.Keys)
                    innerResources[key] = source[key];
        }
    }
}
