/*
 * Converts points and rectangles between PDF page space and screen space. Page space uses the crop
 * box, or the media box when there is none, with y growing upward. Screen space has y growing
 * downward from a box corner and its axes turned by the page rotation. The file also prepares
 * resource dictionaries: it embeds font programs from attached font parsers, recursing into form
 * XObjects, merges two resource sets into a new one, and looks up values inherited along /Parent
 * links.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    internal class PaneCollection
    {
        /// <summary>
        /// Works on a copy, so the caller's point is unchanged, unlike the overload below, which
        /// rewrites the point it receives.
        /// </summary>
        internal static PdfPoint PageToScreen(PdfPoint point, PdfPage page)
        {
            PdfStandardRectangle pdfStandardRectangle = page.CropBox;
            if (pdfStandardRectangle == null)
                pdfStandardRectangle = page.MediaBox;
            PdfPoint pdfPoint = new PdfPoint(point.X, point.Y);
            PaneCollection.PageToScreen(pdfPoint, pdfStandardRectangle.LLX, pdfStandardRectangle.LLY, pdfStandardRectangle.URX, pdfStandardRectangle.URY, page.Rotation);
            return pdfPoint;
        }

        internal static void PageToScreen(PdfPoint point, double left, double bottom, double right, double top, int rotation)
        {
            double num1 = 0.0;
            double num2 = 0.0;
            // Equivalent angles share formulas: 90 and -270, 180 and -180, 270 and -90. Any other
            // rotation, such as 360, sets the point to (0, 0). Example: box 0,0,612,792 and point
            // (100, 700) give (100, 92) at rotation 0 and (700, 100) at rotation 90.
            switch (rotation)
            {
                case -270:
                    num1 = point.Y - bottom;
                    num2 = point.X - left;
                    break;
                case -180:
                    num1 = right - point.X;
                    num2 = point.Y - bottom;
                    break;
                case -90:
                    num1 = top - point.Y;
                    num2 = right - point.X;
                    break;
                case 0:
                    num1 = point.X - left;
                    num2 = top - point.Y;
                    break;
                case 90:
                    num1 = point.Y - bottom;
                    num2 = point.X - left;
                    break;
                case 180:
                    num1 = right - point.X;
                    num2 = point.Y - bottom;
                    break;
                case 270:
                    num1 = top - point.Y;
                    num2 = right - point.X;
                    break;
            }
            point.X = num1;
            point.Y = num2;
        }

        internal static PdfPoint ScreenToPage(PdfPoint point, PdfPage page)
        {
            PdfStandardRectangle pdfStandardRectangle = page.CropBox;
            if (pdfStandardRectangle == null)
                pdfStandardRectangle = page.MediaBox;
            double left = pdfStandardRectangle.LLX;
            double bottom = pdfStandardRectangle.LLY;
            double right = pdfStandardRectangle.URX;
            double top = pdfStandardRectangle.URY;
            int rotation = page.Rotation;
            return PaneCollection.ScreenToPage(point, left, bottom, right, top, rotation);
        }

        internal static PdfPoint ScreenToPage(
          PdfPoint point,
          double left,
          double bottom,
          double right,
          double top,
          int rotation)
        {
            double x = 0.0;
            double y = 0.0;
            // Each case undoes the matching case of PageToScreen: with the same box, rotation 0
            // maps (100, 92) back to (100, 700). An unlisted rotation returns (0, 0). A new point
            // is returned and the input point is unchanged.
            switch (rotation)
            {
                case -270:
                    x = left + point.Y;
                    y = bottom + point.X;
                    break;
                case -180:
                    x = right - point.X;
                    y = bottom + point.Y;
                    break;
                case -90:
                    x = right - point.Y;
                    y = top - point.X;
                    break;
                case 0:
                    x = left + point.X;
                    y = top - point.Y;
                    break;
                case 90:
                    x = left + point.Y;
                    y = bottom + point.X;
                    break;
                case 180:
                    x = right - point.X;
                    y = bottom + point.Y;
                    break;
                case 270:
                    x = right - point.Y;
                    y = top - point.X;
                    break;
            }
            return new PdfPoint(x, y);
        }

        /// <summary>
        /// Rotation can swap or reverse the corners, so the top-left comes from the smaller
        /// coordinates and the size from absolute differences.
        /// </summary>
        internal static PdfVisualRectangle PageToScreenRectangle(PdfStandardRectangle rectangle, PdfPage page)
        {
            PdfPoint ll = PaneCollection.PageToScreen(rectangle.LL, page);
            PdfPoint ur = PaneCollection.PageToScreen(rectangle.UR, page);
            double left = Math.Min(ll.X, ur.X);
            double top = Math.Min(ll.Y, ur.Y);
            double width = Math.Abs(ur.X - ll.X);
            double height = Math.Abs(ur.Y - ll.Y);
            return new PdfVisualRectangle(left, top, width, height);
        }

        internal static PdfStandardRectangle ScreenToPageRectangle(PdfVisualRectangle rectangle, PdfPage page)
        {
            PdfPoint pdfPoint1 = PaneCollection.ScreenToPage(new PdfPoint(rectangle.Left, rectangle.Top), page);
            PdfPoint pdfPoint2 = PaneCollection.ScreenToPage(new PdfPoint(rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height), page);
            // The mapped corners can come out reversed, so LL and UR are rebuilt from the min and
            // max of the two.
            return new PdfStandardRectangle(Math.Min(pdfPoint1.X, pdfPoint2.X), Math.Min(pdfPoint1.Y, pdfPoint2.Y), Math.Max(pdfPoint1.X, pdfPoint2.X), Math.Max(pdfPoint1.Y, pdfPoint2.Y));
        }

        /// <summary>
        /// For each font carrying an attached OpenType parser, this writes the parser's program as
        /// a Flate-compressed /FontFile2, and /CIDSet when present, into the font descriptor. It
        /// adds /ToUnicode for Identity-H fonts, sets the font name and then clears the parser
        /// entry. Afterwards it does the same for the resources of each form XObject.
        /// </summary>
        internal static void EmbedFontSubsets(PdfCosDictionary resources)
        {
            // The marker makes a dictionary already in progress return at once, so a form whose
            // resources lead back to an enclosing dictionary does not recurse endlessly.
            if (resources["/SubsetInProgress"] != null)
                return;
            resources["/SubsetInProgress"] = new PdfCosBoolean(true);
            PdfCosDictionary cosDictionary1 = resources[PdfNames.Font] as PdfCosDictionary;
            if (cosDictionary1 != null)
            {
                foreach (string key in cosDictionary1.Keys)
                {
                    PdfCosName matchingName = PdfNames.GetMatchingName(key);
                    if (cosDictionary1[matchingName] is PdfCosDictionary cosDictionary2 && cosDictionary2[PdfCustomNames.trueTypeParserName] is OutlineAttribute paneManager)
                    {
                        OpenTypeFontParser converter = paneManager.WrappedValue as OpenTypeFontParser;
                        if (cosDictionary2.GetKeyValueAsString("/Encoding", "") == "/Identity-H")
                            cosDictionary2["/ToUnicode"] = converter.CreateToUnicodeStream();
                        PdfBlockStream blockStream1 = converter.CreateFontProgram();
                        bool orderStub = converter.IsSubset;
                        PdfBlockStream blockStream2 = converter.CidSetStream;
                        string str = cosDictionary2.GetKeyValueAsString("/BaseFont", "");
                        // When the parser reports a non-subset font, the tag is removed:
                        // Substring(8) skips '/' plus seven chars, so /ABCDEF+Arial becomes
                        // /Arial. The name, changed or not, also becomes the descriptor's
                        // /FontName.
                        if (!orderStub && str.IndexOf("+") != -1)
                        {
                            str = "/" + str.Substring(8);
                            cosDictionary2[PdfNames.BaseFont] = new PdfCosName(str);
                        }
                        PdfCosDictionary cosDictionary3 = cosDictionary2[PdfNames.FontDescriptor] as PdfCosDictionary;
                        // When the font has no descriptor of its own, the first descendant font's
                        // descriptor is used.
                        if (cosDictionary3 == null)
                        {
                            PdfCosArray pdfCosArray = cosDictionary2[PdfNames.DescendantFonts] as PdfCosArray;
                            if (pdfCosArray != null)
                            {
                                PdfCosDictionary cosDictionary4 = pdfCosArray[0] as PdfCosDictionary;
                                if (cosDictionary4 != null)
                                    cosDictionary3 = cosDictionary4[PdfNames.FontDescriptor] as PdfCosDictionary;
                            }
                        }
                        if (cosDictionary3 != null)
                        {
                            cosDictionary3[PdfNames.FontName] = new PdfCosName(str);
                            PdfCosStream pdfCosStream1 = new PdfCosStream();
                            pdfCosStream1.InternalStream = PluginHelper.DeflateData(blockStream1);
                            pdfCosStream1[PdfNames.Filter] = PdfNames.FlateDecode;
                            // /Length1 records the uncompressed program length.
                            pdfCosStream1[PdfNames.Length1] = new PdfCosNumber(blockStream1.Length);
                            cosDictionary3[PdfNames.FontFile2] = pdfCosStream1;
                            if (blockStream2 != null)
                            {
                                PdfCosStream pdfCosStream2 = new PdfCosStream();
                                pdfCosStream2.InternalStream = PluginHelper.DeflateData(blockStream2);
                                pdfCosStream2[PdfNames.Filter] = PdfNames.FlateDecode;
                                cosDictionary3[PdfNames.CIDSet] = pdfCosStream2;
                            }
                        }
                        // With the parser entry cleared, a later call no longer matches this font
                        // and does not embed it again.
                        cosDictionary2[PdfCustomNames.trueTypeParserName] = null;
                    }
                }
            }
            // Only XObjects with /Subtype /Form and a /Resources dictionary are visited.
            if (resources[PdfNames.XObject] is PdfCosDictionary cosDictionary5)
            {
                string[] keys = cosDictionary5.Keys;
                PdfCosName matchingName = null;
                for (int index = 0; index < keys.Length; ++index)
                {
                    matchingName = PdfNames.GetMatchingName(keys[index]);
                    if (cosDictionary5[matchingName] is PdfCosDictionary cosDictionary6 && cosDictionary6.GetKeyValueAsString("/Subtype", "") == "/Form" && cosDictionary6[PdfNames.Resources] is PdfCosDictionary formResources)
                        PaneCollection.EmbedFontSubsets(formResources);
                }
            }
            // Removing the marker lets a later call process this dictionary again.
            resources.RemoveKey("/SubsetInProgress");
            resources.IsModified = false;
        }

        /// <summary>
        /// Builds a new dictionary from the seven resource categories of both inputs. Second is
        /// copied after first, so an entry name present in both takes second's value: /F1 in both
        /// /Font dictionaries ends up as second's /F1. /ProcSet is set to the same four names
        /// whatever the inputs hold.
        /// </summary>
        internal static PdfCosDictionary MergeResources(PdfCosDictionary first, PdfCosDictionary second)
        {
            PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
            PaneCollection.MergeResources("/Font", pdfCosDictionary, first);
            PaneCollection.MergeResources("/XObject", pdfCosDictionary, first);
            PaneCollection.MergeResources("/ExtGState", pdfCosDictionary, first);
            PaneCollection.MergeResources("/Shading", pdfCosDictionary, first);
            PaneCollection.MergeResources("/Pattern", pdfCosDictionary, first);
            PaneCollection.MergeResources("/Properties", pdfCosDictionary, first);
            PaneCollection.MergeResources("/ColorSpace", pdfCosDictionary, first);
            PaneCollection.MergeResources("/Font", pdfCosDictionary, second);
            PaneCollection.MergeResources("/XObject", pdfCosDictionary, second);
            PaneCollection.MergeResources("/ExtGState", pdfCosDictionary, second);
            PaneCollection.MergeResources("/Shading", pdfCosDictionary, second);
            PaneCollection.MergeResources("/Pattern", pdfCosDictionary, second);
            PaneCollection.MergeResources("/Properties", pdfCosDictionary, second);
            PaneCollection.MergeResources("/ColorSpace", pdfCosDictionary, second);
            PdfCosArray pdfCosArray = new PdfCosArray();
            pdfCosArray.Add(new PdfCosName("/Pdf"));
            pdfCosArray.Add(new PdfCosName("/Text"));
            pdfCosArray.Add(new PdfCosName("/ImageB"));
            pdfCosArray.Add(new PdfCosName("/ImageC"));
            pdfCosDictionary["/ProcSet"] = pdfCosArray;
            return pdfCosDictionary;
        }

        /// <summary>
        /// Returns without change when the source is null or lacks the category. Otherwise it
        /// creates the category in target on first use and copies each entry over any same-named
        /// entry. A source category that is not a dictionary still leaves an empty category in
        /// target.
        /// </summary>
        private static void MergeResources(
          string key,
          PdfCosDictionary target,
          PdfCosDictionary source)
        {
            if (source == null || source[key] == null)
                return;
            PdfCosName matchingName = PdfNames.GetMatchingName(key);
            if (!(target[matchingName] is PdfCosDictionary cosDictionary1))
            {
                cosDictionary1 = new PdfCosDictionary();
                target[key] = cosDictionary1;
            }
            if (!(source[matchingName] is PdfCosDictionary cosDictionary2))
                return;
            foreach (string entryKey in cosDictionary2.Keys)
                cosDictionary1[entryKey] = cosDictionary2[entryKey];
        }

        /// <summary>
        /// Returns the key's value from the dictionary itself or from the nearest ancestor reached
        /// through /Parent, or null when none has it. A parent that names itself ends the walk.
        /// </summary>
        internal static PdfCosObject GetInheritedValue(
          PdfCosDictionary dictionary,
          PdfCosName key)
        {
            PdfCosDictionary parent = null;
            PdfCosObject pdfCosObject = dictionary[key];
            if (pdfCosObject == null)
            {
                parent = dictionary[PdfNames.Parent] as PdfCosDictionary;
                while (parent != null)
                {
                    pdfCosObject = parent[key];
                    if (pdfCosObject != null)
                        break;
                    PdfCosDictionary cosDictionary = parent[PdfNames.Parent] as PdfCosDictionary;
                    if (cosDictionary == parent)
                        break;
                    parent = cosDictionary;
                }
            }
            return pdfCosObject;
        }
    }
}
