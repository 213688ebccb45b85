/*
 * Turns parsed SVG element data into PDF drawing objects: colours, gradient shadings, pens and
 * brushes, images with soft masks, transform matrices and arc geometry. Most lookups start from a
 * node and climb its ParentNode chain. Some climb to resolve a style property (SearchEmulator,
 * which merges attributes, inline style and document CSS); others climb to find a definition by id
 * among an ancestor's children and their defs children. The resolved text then feeds small
 * parsers: AttachConnection for colours, CloneAssistant for lengths and TestFile for transform
 * lists. ReduceContext combines these into the pen and brush for an element, sending url() paints
 * through ReduceTemplate to the gradient builders, which share PrintBitmap for the stop function.
 * Several lookups write attributes from the referencing node onto the definition node they find,
 * so definitions are modified in place.
 */
using Mivoza.Pdf;
 using System;
 using System.Collections.Generic;
 using System.Globalization;
 using System.IO;
 using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Every member is static and there are no fields, so calls can come in any order; the only
    /// shared state is the XmlNode tree, which some methods modify.
    /// </summary>
    class PaneTable
    {
        /// <summary>
        /// Resolves a reference such as url(#id), held directly in attribute dataMap, to an element
        /// with that id inside a defs child of the nearest ancestor that has one. Returns null when
        /// the attribute is missing or nothing matches. Elements outside defs are not considered.
        /// On success, the caller's mask and transform attributes are written onto the found node.
        /// </summary>
        internal static XmlNode BatchBuildGroup(XmlNode currentUrl, XmlName dataMap)
        {
            XmlNode response = null;
            XmlName cIdName = new Core.Xml.XmlName("id");
            String styleName = null;
            // TryGetValue reads only this node's own attribute; inherited or CSS values are not
            // seen here, unlike the SearchEmulator-based lookups further down.
            if (currentUrl.Attributes.TryGetValue(dataMap, out styleName))
            {
                if (styleName.StartsWith("url("))
                {
                    // Strips the url( prefix and the final character, taken to be the closing
                    // parenthesis: "url(#a)" has length 7, so Substring(4, 2) gives "#a".
                    styleName = styleName.Substring(4, styleName.Length - 5);
                }
                if (styleName.StartsWith("#"))
                {
                    // A leading # marks a same-document fragment; removing it leaves the bare id,
                    // which is compared with each candidate's id attribute.
                    styleName = styleName.Substring(1);
                }

                // The search starts at the parent, not the node itself, and climbs one level per
                // iteration until a match is found or the root's null ParentNode ends the loop, so
                // the nearest ancestor with a match wins.
                XmlNode mNode = currentUrl.ParentNode;
                while (mNode != null)
                {
                    for (int i = 0; i < mNode.ChildNodes.Count; i++)
                    {
                        if (mNode.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode definitions = mNode.ChildNodes[i];
                            for (int j = 0; j < definitions.ChildNodes.Count; j++)
                            {
                                String id = null;
                                // A child without an id leaves id null, which never equals the
                                // non-null styleName taken from the attribute.
                                definitions.ChildNodes[j].Attributes.TryGetValue(cIdName, out id);
                                if (id == styleName)
                                {
                                    response = definitions.ChildNodes[j];
                                    // This break leaves only the inner loop; the scan of mNode's
                                    // remaining children goes on, so a match in a later defs
                                    // sibling at the same level replaces this one.
                                    break;
                                }
                            }
                        }
                    }
                    // The climb stops at the first ancestor level that produced a match.
                    if (response != null)
                    {
                        break;
                    }
                    mNode = mNode.ParentNode;
                }
            }
            // This block and the next copy mask and transform from the referencing node onto the
            // shared definition node, overwriting its own values; the change stays on that node
            // for every later use of the same definition.
            XmlName maskName = new XmlName("mask");
            if (response != null && currentUrl.Attributes.ContainsKey(maskName))
            {
                response.Attributes[maskName] = currentUrl.Attributes[maskName];
            }
            XmlName transformName = new XmlName("transform");
            if (response != null && currentUrl.Attributes.ContainsKey(transformName))
            {
                response.Attributes[transformName] = currentUrl.Attributes[transformName];
            }
            return response;
        }
        /// <summary>
        /// Works like BatchBuildGroup, but the reference comes through SearchEmulator, so it may be
        /// inherited from an ancestor or come from CSS. The target must be an element named
        /// addressPosition, either a direct child of an ancestor or a child of an ancestor's defs.
        /// ProcessQueue calls it with mask as both the property and the element name. Returns null
        /// when the property is empty or no element matches, and copies nothing onto the result.
        /// </summary>
        internal static XmlNode BatchBuildStream(XmlNode currentUrl, XmlName dataMap, String addressPosition)
        {
            XmlNode response = null;
            XmlName cIdName = new Core.Xml.XmlName("id");
            // SearchEmulator returns an empty string, never null, when the property is found
            // nowhere; the IsNullOrEmpty guard then skips the search.
            String pathToImageFile = SearchEmulator(currentUrl, dataMap);
            if (!String.IsNullOrEmpty(pathToImageFile))
            {
                if (pathToImageFile.StartsWith("url("))
                {
                    pathToImageFile = pathToImageFile.Substring(4, pathToImageFile.Length - 5);
                }
                if (pathToImageFile.StartsWith("#"))
                {
                    pathToImageFile = pathToImageFile.Substring(1);
                }

                XmlNode mNode = currentUrl.ParentNode;
                while (mNode != null)
                {
                    for (int i = 0; i < mNode.ChildNodes.Count; i++)
                    {
                        // A direct child with the wanted element name and id matches. The break
                        // below ends the child scan at this level, whereas the break inside the
                        // defs loop ends only that inner loop.
                        if (mNode.ChildNodes[i].Name.Value == addressPosition)
                        {
                            String id = null;
                            mNode.ChildNodes[i].Attributes.TryGetValue(cIdName, out id);
                            if (id == pathToImageFile)
                            {
                                response = mNode.ChildNodes[i];
                                break;
                            }
                        }
                        if (mNode.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode mm = mNode.ChildNodes[i];
                            for (int j = 0; j < mm.ChildNodes.Count; j++)
                            {
                                String id = null;
                                // success is not used; a missing id leaves id null and fails the
                                // comparison.
                                Boolean success = mm.ChildNodes[j].Attributes.TryGetValue(cIdName, out id);
                                if (mm.ChildNodes[j].Name.Value == addressPosition)
                                {
                                    if (id == pathToImageFile)
                                    {
                                        response = mm.ChildNodes[j];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (response != null)
                    {
                        break;
                    }
                    mNode = mNode.ParentNode;
                }
            }
            return response;
        }
        /// <summary>
        /// Resolves a reference read directly from attribute dataMap to a clipPath element with the
        /// matching id, searching each ancestor's direct children and its defs children. It differs
        /// from BatchBuildStream only in two ways: it reads the attribute without the
        /// SearchEmulator cascade, and the element name is fixed. Returns null when the attribute
        /// is absent or no clipPath matches.
        /// </summary>
        internal static XmlNode ReduceStream(XmlNode currentUrl, XmlName dataMap)
        {
            XmlNode response = null;
            XmlName cIdName = new Core.Xml.XmlName("id");
            String pathToImageFile = null;
            if (currentUrl.Attributes.TryGetValue(dataMap, out pathToImageFile))
            {
                if (pathToImageFile.StartsWith("url("))
                {
                    pathToImageFile = pathToImageFile.Substring(4, pathToImageFile.Length - 5);
                }
                if (pathToImageFile.StartsWith("#"))
                {
                    pathToImageFile = pathToImageFile.Substring(1);
                }

                // Same ancestor climb as BatchBuildStream: a direct clipPath child ends the scan
                // at its level, while a match inside defs ends only the defs loop.
                XmlNode mNode = currentUrl.ParentNode;
                while (mNode != null)
                {
                    for (int i = 0; i < mNode.ChildNodes.Count; i++)
                    {
                        if (mNode.ChildNodes[i].Name.Value == "clipPath")
                        {
                            String id = null;
                            Boolean success = mNode.ChildNodes[i].Attributes.TryGetValue(cIdName, out id);
                            // The element name is checked before the id here; in the defs loop
                            // below the id is read before the name check, with the same outcome.
                            if (id == pathToImageFile)
                            {
                                response = mNode.ChildNodes[i];
                                break;
                            }
                        }
                        if (mNode.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode mm = mNode.ChildNodes[i];
                            for (int j = 0; j < mm.ChildNodes.Count; j++)
                            {
                                String id = null;
                                Boolean success = mm.ChildNodes[j].Attributes.TryGetValue(cIdName, out id);
                                if (mm.ChildNodes[j].Name.Value == "clipPath")
                                {
                                    if (id == pathToImageFile)
                                    {
                                        response = mm.ChildNodes[j];
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (response != null)
                    {
                        break;
                    }

                    mNode = mNode.ParentNode;
                }
            }
            return response;
        }
        /// <summary>
        /// Loads the image named by attribute dataMap as a PdfImage. A base64 data URI is decoded
        /// in memory; any other value not starting with http is read as a local file, with
        /// addressPosition prepended. Only PNG and JPEG are recognised, and every other case
        /// returns null. An image that loads then gets a soft mask when a referenced mask element's
        /// first child is an 8-bit single-component image, which is loaded by a recursive call.
        /// </summary>
        internal static PdfImage ProcessQueue(XmlNode currentUrl, XmlName dataMap, String addressPosition)
        {
            PdfImage batch = null;
            XmlName xlinkname = new Core.Xml.XmlName("id");
            String path = null;
            if (currentUrl.Attributes.TryGetValue(dataMap, out path))
            {
                // In a data URI, the text before the first comma is the media type and encoding
                // header and the text after it is the payload. Example:
                // "data:image/png;base64,..." gives the type "data:image/png;base64", which
                // contains both base64 and image/png.
                if (path.StartsWith("data"))
                {
                    Int32 ii = path.IndexOf(',');
                    if (ii != -1)
                    {
                        String type = path.Substring(0, ii);
                        String content = path.Substring(ii + 1);
                        // Only base64 payloads are decoded; a data URI without base64 in its
                        // header leaves batch null.
                        if (type.IndexOf("base64") != -1)
                        {
                            MemoryStream fileContent = new MemoryStream ( System.Convert.FromBase64String ( content ) );
                            // The media type is matched by substring; a header with none of these
                            // types leaves batch null and the decoded stream unused.
                            if (type.IndexOf("image/png") != -1)
                            {
                                batch = new PdfPngImage(fileContent);
                            }
                            if (type.IndexOf("image/jpg") != -1 || type.IndexOf("image/jpeg") != -1)
                            {
                                batch = new PdfJpegImage(fileContent);
                            }
                        }
                    }
                }
                else if (!path.StartsWith("http"))
                {
                    // Values starting with http are never fetched and give null. Otherwise
                    // addressPosition is joined by plain string concatenation, so it needs a
                    // trailing separator: base "img/" and "a.png" give "img/a.png". A null
                    // addressPosition leaves the path as given.
                    if (addressPosition != null)
                    {
                        path = addressPosition + path;
                    }
                    // A missing file yields null rather than an exception; the whole file is read
                    // into memory before the format is chosen.
                    if (File.Exists(path))
                    {
                        var fileContent = new MemoryStream(File.ReadAllBytes(path));
                        // The format comes from the extension alone, and the test is
                        // case-sensitive, so a file ending in .PNG is read but produces no image.
                        if (path.EndsWith(".png"))
                        {
                            batch = new PdfPngImage(fileContent);

                        }
                        if (path.EndsWith(".jpg") || path.EndsWith(".jpeg"))
                        {
                            batch = new PdfJpegImage(fileContent);
                        }
                    }
                }
            }
            if (batch != null)
            {
                // The mask lookup runs only for an image that loaded; it resolves the mask
                // property through the style cascade to a mask element by id.
                XmlNode namesMask = BatchBuildStream(currentUrl, new XmlName("mask"), "mask");
                if (namesMask != null)
                {
                    if (namesMask.ChildNodes.Count > 0)
                    {
                        // Only the first child of the mask is examined, and only when it is an
                        // image element; any other mask content is ignored.
                        if (namesMask.ChildNodes[0].Name.Value == "image")
                        {
                            // The recursive call uses the same attribute name and base path, so
                            // the mask image is located the same way as the main image; it may in
                            // turn pick up its own mask.
                            PdfImage maskImage = ProcessQueue(namesMask.ChildNodes[0], dataMap, addressPosition);
                            if (maskImage != null)
                            {
                                // The soft mask is attached only for 8 bits per component and one
                                // colour component, i.e. a grayscale image; other masks are
                                // dropped without notice.
                                if (maskImage.BitsPerComponent == 8)
                                {
                                    if (maskImage.ColorSpace.ColorComponentCount == 1)
                                    {
                                        batch.Mask = new PdfSoftMask(maskImage);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return batch;
        }
        /// <summary>
        /// Resolves a paint reference such as url(#g) in property dataMap, found through
        /// SearchEmulator, to the nearest linearGradient or radialGradient with that id, looking at
        /// ancestors' direct children and their defs children. If that gradient has xlink:href, the
        /// method recurses to the target and returns it instead, after copying the referencing
        /// gradient's geometry attributes onto it. Returns null when no gradient matches or an href
        /// target cannot be found.
        /// </summary>
        internal static XmlNode DeployIcon(XmlNode currentUrl, XmlName dataMap)
        {
            XmlNode response = null;
            XmlName cIdName = new XmlName("id");
            String styleName = SearchEmulator(currentUrl, dataMap);
            if (!String.IsNullOrEmpty(styleName))
            {
                if (styleName.StartsWith("url("))
                {
                    styleName = styleName.Substring(4, styleName.Length - 5);
                }
                if (styleName.StartsWith("#"))
                {
                    styleName = styleName.Substring(1);
                }

                XmlNode mNode = currentUrl.ParentNode;
                while (mNode != null)
                {
                    for (int i = 0; i < mNode.ChildNodes.Count; i++)
                    {
                        if (mNode.ChildNodes[i].Name.Value == "linearGradient" || mNode.ChildNodes[i].Name.Value == "radialGradient")
                        {
                            String id = null;
                            mNode.ChildNodes[i].Attributes.TryGetValue(cIdName, out id);
                            if (id == styleName)
                            {
                                response = mNode.ChildNodes[i];
                                break;
                            }
                        }
                        if (mNode.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode mm = mNode.ChildNodes[i];
                            for (int j = 0; j < mm.ChildNodes.Count; j++ )
                            {
                                String id = null;
                                Boolean success = mm.ChildNodes[j].Attributes.TryGetValue(cIdName, out id);
                                if (mm.ChildNodes[j].Name.Value == "linearGradient" || mm.ChildNodes[j].Name.Value == "radialGradient")
                                {
                                    if (id == styleName)
                                    {
                                        response = mm.ChildNodes[j];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (response != null)
                    {
                        break;
                    }
                    mNode = mNode.ParentNode;
                }
            }

            if (response != null)
            {
                // Chain example: A links to B, which links to C. The innermost call returns C. On
                // unwinding, B's listed attributes are copied onto C, then A's, so the nearest
                // referencer's values win. The stops used later are C's own children, because
                // PrintBitmap reads the returned node.
                XmlName hrefName = new XmlName("xlink:href");
                if (response.Attributes.ContainsKey(hrefName))
                {
                    // The href text is read through SearchEmulator on the gradient node and parsed
                    // like a url() value, so #id is accepted; the search for the target starts at
                    // the gradient's parent.
                    XmlNode inheriteShading = DeployIcon(response, hrefName);
                    if (inheriteShading != null)
                    {
                        // Only these geometry attributes are carried over; others, such as
                        // gradientTransform or spreadMethod, are not. The copy modifies the target
                        // node in place, so it keeps these values afterwards.
                        SaveIcon(response, inheriteShading, new String[] { "gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy" });
                    }
                    // This assignment runs even when inheriteShading is null, so an unresolved
                    // href makes the whole lookup return null.
                    response = inheriteShading;
                }
            }
            return response;
        }
        /// <summary>
        /// Copies each named attribute that currentUrl has onto dataMap, overwriting any existing
        /// value; names absent on currentUrl leave dataMap's value untouched.
        /// </summary>
        static private void SaveIcon(XmlNode currentUrl, XmlNode dataMap, String[] addressPosition)
        {
            for (int i = 0; i < addressPosition.Length; i++)
            {
                XmlName properyName = new XmlName(addressPosition[i]);
                if (currentUrl.Attributes.ContainsKey(properyName))
                {
                    dataMap.Attributes[properyName] = currentUrl.Attributes[properyName];
                }
            }
        }
        /// <summary>
        /// Builds a PDF pattern colour for the gradient referenced by property dataMap, using
        /// addressPosition as the bounding box for objectBoundingBox units. windowDisposed is
        /// returned unchanged when no gradient resolves. ReduceContext passes null, so an
        /// unresolved url() paint leaves nothing to draw with.
        /// </summary>
        internal static PdfColor ReduceTemplate(XmlNode currentUrl, XmlName dataMap, PdfVisualRectangle addressPosition, PdfColor windowDisposed)
        {
            PdfColor response = windowDisposed;
            XmlNode shading = DeployIcon(currentUrl, dataMap);
            if (shading != null)
            {
                if (shading.Name.Value == "linearGradient")
                {
                    response = UpdateDockingPane(shading, addressPosition);
                }
                if (shading.Name.Value == "radialGradient")
                {
                    response = ReplaceDeployment(shading, addressPosition);
                }
            }
            return response;
        }
        /// <summary>
        /// Produces an axial (linear) shading pattern. The defaults x1=0, y1=0, x2=1, y2=0 give a
        /// left-to-right gradient across the box. Coordinates go through CloneAssistant, so unit
        /// suffixes are converted; a % sign is stripped, but its flag is not used here.
        /// </summary>
        private static PdfColor UpdateDockingPane(XmlNode currentUrl, PdfVisualRectangle dataMap)
        {
            Double x1 = ReplacePackage(currentUrl, new XmlName("x1"), 0.0);
            Double y1 = ReplacePackage(currentUrl, new XmlName("y1"), 0.0);
            Double x2 = ReplacePackage(currentUrl, new XmlName("x2"), 1.0);
            Double y2 = ReplacePackage(currentUrl, new XmlName("y2"), 0.0);
            String units = "objectBoundingBox";
            // TryGetValue sets units to null when the attribute is missing, so the default has to
            // be restored afterwards.
            if (!currentUrl.Attributes.TryGetValue(new XmlName("gradientUnits"), out units))
            {
                units = "objectBoundingBox";
            }
            // Bounding-box units are fractions of the box: with Left=10, Width=200 and x1=0.25, x1
            // becomes 10 + 200*0.25 = 60. Any other unit value leaves the coordinates as given, in
            // user space.
            if (units == "objectBoundingBox")
            {
                x1 = dataMap.Left + dataMap.Width * x1;
                y1 = dataMap.Top + dataMap.Height * y1;
                x2 = dataMap.Left + dataMap.Width * x2;
                y2 = dataMap.Top + dataMap.Height * y2;
            }
            var colorchain = PrintBitmap(currentUrl);
            // ExtendStart and ExtendEnd continue the end colours beyond the axis endpoints. The
            // shading is wrapped in a pattern, a pattern colour space and a pattern colour;
            // ReduceContext checks the colour space type to choose a pattern pen or brush.
            return new PdfPatternColor(new PdfPatternColorSpace(new PdfShadingPattern(new PdfAxialShading()
            {
                ExtendStart = true,
                ExtendEnd = true,
                ColorSpace = new PdfRgbColorSpace(),
                Function = colorchain,
                StartPoint = new PdfPoint(x1, y1),
                EndPoint = new PdfPoint(x2, y2)
            })));
        }
        /// <summary>
        /// Produces a radial shading pattern whose defaults put the centre in the middle of the
        /// box, with a radius of half its width. The focus fx,fy defaults to the centre values just
        /// read, so without them both circles share a centre. The start circle has radius 0 at the
        /// focus, and the end circle has radius r at the centre.
        /// </summary>
        private static PdfColor ReplaceDeployment(XmlNode currentUrl, PdfVisualRectangle dataMap)
        {
            Double cx = ReplacePackage(currentUrl, new XmlName("cx"), 0.5);
            Double cy = ReplacePackage(currentUrl, new XmlName("cy"), 0.5);
            Double r = ReplacePackage(currentUrl, new XmlName("r"), 0.5);
            Double fx = ReplacePackage(currentUrl, new XmlName("fx"), cx);
            Double fy = ReplacePackage(currentUrl, new XmlName("fy"), cy);
            String units = "objectBoundingBox";
            if (!currentUrl.Attributes.TryGetValue(new XmlName("gradientUnits"), out units))
            {
                units = "objectBoundingBox";
            }
            // Example with Left=0, Top=0, Width=100, Height=50 and all defaults: cx=50, cy=25,
            // r=100*0.5=50, fx=50, fy=25. The radius scales by width only, so on a non-square box
            // the circle is not stretched into an ellipse.
            if (units == "objectBoundingBox")
            {
                cx = dataMap.Left + dataMap.Width * cx;
                cy = dataMap.Top + dataMap.Height * cy;
                r = dataMap.Width * r;
                fx = dataMap.Left + dataMap.Width * fx;
                fy = dataMap.Top + dataMap.Height * fy;
            }
            var colorchain = PrintBitmap(currentUrl);
            return new PdfPatternColor(new PdfPatternColorSpace(new PdfShadingPattern(new PdfRadialShading()
            {
                ExtendStart = true,
                ExtendEnd = true,
                ColorSpace = new PdfRgbColorSpace(),
                Function = colorchain,
                StartCircleCenter = new PdfPoint(fx, fy),
                StartCircleRadius = 0,
                EndCircleCenter = new PdfPoint(cx, cy),
                EndCircleRadius = r
            })));
        }
        /// <summary>
        /// Builds the PDF colour function over the domain 0 to 1 from the gradient's children.
        /// Every child node is read as a stop: its offset (a % value is divided by 100) and its
        /// stop-color attribute, defaulting to black. Open ends are padded so the stops cover 0 to
        /// 1. Two locations give one linear interpolation function; more give a stitching function
        /// of linear pieces. The gradient needs at least one child, since locations[0] is read
        /// unconditionally.
        /// </summary>
        private static PdfFunctions.PdfFunction PrintBitmap(XmlNode currentUrl)
        {
            PdfFunctions.PdfFunction response = null;
            List<Double> locations = new List<Double>();
            List<PdfColor> stopcolors = new List<PdfColor>();

            bool hasPercentage = false;
            for (int i = 0; i < currentUrl.ChildNodes.Count; i++)
            {
                XmlNode mm = currentUrl.ChildNodes[i];
                // hasPercentage is reset by each call, so it reflects only this stop's offset.
                // Example: offset="40%" parses to 40 with the flag set and becomes 0.4, while
                // offset="0.4" stays 0.4.
                double startTime = ReplacePackage(mm, new XmlName("offset"), 0.0, out hasPercentage);
                if (hasPercentage)
                {
                    startTime = startTime / 100;
                }
                locations.Add(startTime);
                // Only the stop-color attribute is read, not the style attribute or stop-opacity;
                // a missing attribute gives black.
                PdfColor stopcolor = OpenComponent(mm, new XmlName("stop-color"), PdfRgbColor.Black);
                stopcolors.Add(stopcolor);
            }


            //calcuate begin end
            if (locations[0] > 0)
            {
                // Padding duplicates the edge colour, so the function is flat before the first
                // stop and after the last. Example: offsets 0.2 and 0.8 with colours A and B
                // become 0, 0.2, 0.8, 1 with A, A, B, B.
                locations.Insert(0, 0.0);
                stopcolors.Insert(0, stopcolors[0]);
            }
            if (locations[locations.Count - 1] < 1)
            {
                locations.Add(1.0);
                stopcolors.Add(stopcolors[stopcolors.Count - 1]);
            }
            // With exactly two locations, a single exponential function with exponent 1
            // interpolates straight from C0 at 0 to C1 at 1. A single stop at offset 0 also lands
            // here, as locations 0 and 1 with the same colour.
            if (locations.Count == 2)
            {
                var exponential = new PdfFunctions.PdfExponentialFunction();
                exponential.Exponent = 1;
                exponential.Domain = new double[] { 0, 1 };
                exponential.C0 = stopcolors[0].ComponentArray;
                exponential.C1 = stopcolors[1].ComponentArray;
                response = exponential;
            }
            else
            {
                // Stitching uses one linear piece per adjacent pair of stops, each encoded onto
                // its full 0 to 1 input. Continuing the padding example, 4 locations give 3
                // pieces, Encode 0,1,0,1,0,1 and Bounds 0.2, 0.8.
                var stichingresult = new PdfFunctions.PdfStitchingFunction();
                stichingresult.Domain = new double[] { 0, 1 };
                List<double> encodes = new List<double>();
                for (int i = 0; i < stopcolors.Count - 1; i++)
                {
                    var exponential = new PdfFunctions.PdfExponentialFunction();
                    exponential.Exponent = 1;
                    exponential.Domain = new double[] { 0, 1 };
                    exponential.C0 = stopcolors[i].ComponentArray;
                    exponential.C1 = stopcolors[i + 1].ComponentArray;
                    stichingresult.Functions.Add(exponential);
                    encodes.Add(0);
                    encodes.Add(1);
                }
                stichingresult.Encode = encodes.ToArray();

                // Bounds holds only the interior break points, so the outer locations 0 and 1 are
                // removed after the pieces have been built.
                locations.RemoveAt(locations.Count - 1);
                locations.RemoveAt(0);
                stichingresult.Bounds = locations.ToArray();

                response = stichingresult;
            }
            return response;
        }
        /// <summary>
        /// Resolves the stroke property named dataMap and the fill property named addressPosition
        /// into a pen and a brush, either of which may come out null. windowDisposed is the
        /// bounding box used for gradient paints. Stroke width, cap, join, dash offset and dash
        /// array are read through SearchEmulator, so inherited and CSS values count. A pattern
        /// colour from a gradient produces the pattern pen or brush variant.
        /// </summary>
        internal static void ReduceContext(XmlNode currentUrl, XmlName dataMap, XmlName addressPosition, PdfVisualRectangle windowDisposed, out PdfPen namesInstance, out PdfBrush lastCaption)
        {
            PdfColor pen = null;
            string firstTimer = SearchEmulator(currentUrl, dataMap);
            // A url(...) stroke goes to the gradient builder with a null fallback, and a plain
            // value goes to the colour parser with a null default. Either way, an empty, none or
            // unresolved stroke leaves pen null, and no pen is made.
            if (firstTimer.StartsWith("url"))
            {
                pen = ReduceTemplate(currentUrl, dataMap, windowDisposed, null);
            }
            else
            {
                pen = AttachConnection(firstTimer, null);
            }

            var strokeWidth = SearchEmulator(currentUrl, new XmlName("stroke-width"));
            // The stroke width defaults to 1. A value that does not parse becomes 0 through
            // CloneAssistant, and a zero width suppresses the pen at the end. Units are converted:
            // "2mm" gives about 5.67.
            double lineCapWidth = 1;
            // SearchEmulator never returns null, so only the length check has an effect.
            if (strokeWidth != null)
            {
                if (strokeWidth.Length > 0)
                {
                    lineCapWidth = CloneAssistant(strokeWidth, lineCapWidth);
                }
            }
            string strokeLinecapValue = SearchEmulator(currentUrl, new XmlName("stroke-linecap"));
            // Unrecognised cap names keep the Flat default, because AllocateStream returns its
            // second argument unchanged.
            PdfLineCap lineCap = PdfLineCap.Flat;
            if (strokeLinecapValue.Length > 0)
            {
                lineCap = AllocateStream(strokeLinecapValue, lineCap);
            }

            string strokeLinejoinValue = SearchEmulator(currentUrl, new XmlName("stroke-linejoin"));
            PdfLineJoin lineJoin = PdfLineJoin.Miter;
            if (strokeLinejoinValue.Length > 0)
            {
                lineJoin = ReduceAction(strokeLinejoinValue, lineJoin);
            }

            string dashOffsetValue = SearchEmulator(currentUrl, new XmlName("stroke-dashoffset"));
            double dashOffset = 0;
            if (dashOffsetValue.Length > 0)
            {
                // Only a plain number is accepted here, with no unit stripping; a failed parse
                // leaves dashOffset 0, because TryParse writes 0 on failure.
                var hash = Double.TryParse(dashOffsetValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dashOffset);
            }

            string dashArrayValue = SearchEmulator(currentUrl, new XmlName("stroke-dasharray"));
            Double[] dashArray = null;
            if (dashArrayValue.Length > 0)
            {
                List<double> cls = new List<double>(8);
                // Entries are split on commas only, and unparseable entries are dropped. "5,3"
                // gives {5, 3}. "5 3" is one token that does not parse, giving an empty array;
                // "none" also gives an empty array rather than null.
                String[] fkl = dashArrayValue.Split(new char[] { ',' });
                double tl;
                for (int i = 0; i < fkl.Length; i++)
                {
                    if (double.TryParse(fkl[i], NumberStyles.Float, CultureInfo.InvariantCulture, out tl))
                    {
                        cls.Add(tl);
                    }
                }

                dashArray = cls.ToArray();
            }

            // Fill defaults to black. An empty fill value keeps black through AttachConnection's
            // default, "none" gives null, and an unresolved url() gives null through
            // ReduceTemplate's null fallback.
            PdfColor nameColor = PdfRgbColor.Black;
            string lastCaptionValue = SearchEmulator(currentUrl, addressPosition);
            if (lastCaptionValue.StartsWith("url"))
            {
                nameColor = ReduceTemplate(currentUrl, addressPosition, windowDisposed, null);
            }
            else
            {
                nameColor = AttachConnection(lastCaptionValue, PdfRgbColor.Black);
            }

            // fill-opacity is used only to drop the fill. Exactly 0 removes it; any other value,
            // including one that fails to parse and is reset to 1, does not reach the brush.
            string opacityValue = SearchEmulator(currentUrl, new XmlName("fill-opacity"));
            double opacity = 1;
            if (opacityValue != null)
            {
                if (opacityValue.Length > 0)
                {
                    if (!Double.TryParse(opacityValue, NumberStyles.Float, CultureInfo.InvariantCulture, out opacity))
                    {
                        opacity = 1;
                    }
                }
            }
            if (opacity == 0)
            {
                nameColor = null;
            }

            // A pattern colour space needs the pattern-specific brush; every other colour uses
            // PdfBrush.
            lastCaption = nameColor != null ? (nameColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(nameColor) : new PdfPatternBrush(nameColor as Graphics.PdfPatternColor)) : null;

            // The pen requires both a colour and a non-zero width; only then are the cap, join and
            // dash settings applied to it.
            namesInstance = pen != null && lineCapWidth != 0 ? (pen.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(pen, lineCapWidth) : new PdfPatternPen(pen as PdfPatternColor, lineCapWidth)) : null;
            if (namesInstance != null)
            {
                namesInstance.LineCap = lineCap;
                namesInstance.LineJoin = lineJoin;
                namesInstance.DashOffset = dashOffset;
                namesInstance.DashPattern = dashArray;
            }
        }
        /// <summary>
        /// Maps a stroke-linecap keyword to PdfLineCap: butt to Flat, round to Round and square to
        /// Square. Matching is exact and case-sensitive; anything else returns dataMap.
        /// </summary>
        internal static PdfLineCap AllocateStream(string currentUrl, PdfLineCap dataMap)
        {
            if (currentUrl == "butt")
            {
                dataMap = PdfLineCap.Flat;
            }
            else if (currentUrl == "round")
            {
                dataMap = PdfLineCap.Round;
            }
            else if (currentUrl == "square")
            {
                dataMap = PdfLineCap.Square;
            }
            return dataMap;
        }
        /// <summary>
        /// Maps a stroke-linejoin keyword: round and bevel set the matching join. miter and unknown
        /// keywords return dataMap as passed, so miter yields Miter only when the caller's default
        /// is Miter, as it is in ReduceContext.
        /// </summary>
        internal static PdfLineJoin ReduceAction(string currentUrl, PdfLineJoin dataMap)
        {
            switch (currentUrl)
            {
                case "miter":
                    break;
                case "round":
                    dataMap = PdfLineJoin.Round;
                    break;
                case "bevel":
                    dataMap = PdfLineJoin.Bevel;
                    break;
            }
            return dataMap;
        }
        /// <summary>
        /// Overload that discards the percentage flag. It passes 0.0 rather than dataMap to the
        /// full overload, so the dataMap argument does not affect the result.
        /// </summary>
        internal static Double CloneAssistant(string currentUrl, Double dataMap)
        {
            bool result = false;
            return CloneAssistant(currentUrl, 0.0, out result);
        }
        /// <summary>
        /// Parses a length into points. The text is trimmed, and a trailing % is removed and
        /// reported through addressPosition. Then one unit suffix is converted: cm at 72/2.54, mm
        /// at 72/25.4, in at 72, while pt, px and em are stripped with ratio 1. Examples: "1in"
        /// gives 72, "10mm" about 28.35, "12px" 12. TryParse writes 0 on failure, so unparseable
        /// text returns 0, not dataMap.
        /// </summary>
        internal static Double CloneAssistant(string currentUrl, Double dataMap, out bool addressPosition)
        {
            addressPosition = false;
            Double result = dataMap;
            Double ratio = 1;
            currentUrl = currentUrl.Trim();
            // The % check runs before the unit checks, so "50%" reaches the parser as "50" with
            // the flag set; callers divide by 100 when they need a fraction.
            if (currentUrl.EndsWith("%"))
            {
                addressPosition = true;
                currentUrl = currentUrl.Substring(0, currentUrl.Length - 1);
            }
            if (currentUrl.EndsWith("cm"))
            {
                ratio = 72.0 / 2.54;
                currentUrl = currentUrl.Substring(0, currentUrl.Length - 2);
            }
            else if (currentUrl.EndsWith("mm"))
            {
                ratio = 72.0 / 25.4;
                currentUrl = currentUrl.Substring(0, currentUrl.Length - 2);
            }
            else if (currentUrl.EndsWith("in"))
            {
                ratio = 72.0;
                currentUrl = currentUrl.Substring(0, currentUrl.Length - 2);
            }
            else if (currentUrl.EndsWith("pt") || currentUrl.EndsWith("px") || currentUrl.EndsWith("em"))
            {
                currentUrl = currentUrl.Substring(0, currentUrl.Length - 2);
            }

            // dockResult is ignored; the returned value is whatever TryParse wrote into result,
            // times the unit ratio.
            var dockResult = Double.TryParse(currentUrl, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result * ratio;
        }
        /// <summary>
        /// Reads an attribute of the node itself as a length, returning addressPosition when the
        /// attribute is missing. The percentage flag is dropped, so "50%" returns 50.
        /// </summary>
        internal static Double ReplacePackage(XmlNode currentUrl, XmlName dataMap, Double addressPosition)
        {
            bool addressPercentage = false;
            return ReplacePackage(currentUrl, dataMap, addressPosition, out addressPercentage);
        }
        /// <summary>
        /// Same as the overload above, but it reports whether the value ended in %; the flag is
        /// false when the attribute is missing. A present but unparseable value returns 0 through
        /// CloneAssistant.
        /// </summary>
        internal static Double ReplacePackage(XmlNode currentUrl, XmlName dataMap, Double addressPosition, out bool windowDisposed)
        {
            windowDisposed = false;
            Double result = addressPosition;
            String nodaValue = null;
            if (currentUrl.Attributes.TryGetValue ( dataMap, out nodaValue ))
            {
                result = CloneAssistant(nodaValue, addressPosition, out windowDisposed);
            }
            return result;
        }
        /// <summary>
        /// Reads attribute dataMap of the node itself as a colour, without inheritance or CSS. A
        /// missing attribute returns addressPosition, an empty one also returns it through
        /// AttachConnection, and none returns null.
        /// </summary>
        internal static PdfColor OpenComponent(XmlNode currentUrl, XmlName dataMap, PdfColor addressPosition)
        {
            PdfColor result = addressPosition;
            String chainValue = null;
            if (currentUrl.Attributes.TryGetValue(dataMap, out chainValue))
            {
                result = AttachConnection(chainValue, result);
            }
            return result;
        }
        /// <summary>
        /// Parses colour text into a PdfRgbColor. The recognised forms are none (giving null), #rgb
        /// and #rrggbb hex, rgb(r,g,b) with integer components, and lower-case named colours; empty
        /// or unrecognised text returns dataMap. Names are matched exactly after trimming, so
        /// upper-case names fall through to dataMap.
        /// </summary>
        internal static PdfColor AttachConnection(string currentUrl, PdfColor dataMap)
        {
            PdfColor resource = dataMap;
            currentUrl = currentUrl.Trim();
            if (currentUrl == "none")
            {
                resource = null;
            }
            else if (currentUrl != "")
            {
                if (currentUrl.StartsWith("#"))
                {
                    Int32 r = 0;
                    Int32 g = 0;
                    Int32 b = 0;

                    // Seven characters (# plus six digits) use two digits per channel; any other
                    // length is read as one digit per channel from the first three digits after
                    // the #.
                    int step = (currentUrl.Length == 7)?2:1;
            
                    // A failed hex parse leaves its channel at 0, since TryParse writes 0 on
                    // failure; the isNumeric results are not checked.
                    bool isNumeric = Int32.TryParse(currentUrl.Substring(1, step), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
                    isNumeric = Int32.TryParse(currentUrl.Substring(1 + step, step), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
                    isNumeric = Int32.TryParse(currentUrl.Substring(1 + 2 * step, step), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);
                    
                    //excpet case like #eee
                    if (step == 1) 
                    {
                        // The short form doubles each digit: in "#e80", e=14 gives 14*16+14 = 238,
                        // 8 gives 136 and 0 gives 0, the same as "#ee8800".
                        r = r * 16 + r;
                        g = g * 16 + g;
                        b = b * 16 + b;
                    }
                    resource = new PdfRgbColor((Byte)r, (Byte)g, (Byte)b);
                }
                else if (currentUrl.StartsWith("rgb"))
                {
                    // The rgb prefix and all parentheses are removed before splitting on commas:
                    // "rgb(10, 20, 30)" gives "10", " 20" and " 30", and NumberStyles.Integer
                    // accepts the surrounding spaces. rgba values split into four parts and fall
                    // back to dataMap.
                    currentUrl = currentUrl.Substring(3);
                    currentUrl = currentUrl.Replace("(", "");
                    currentUrl = currentUrl.Replace(")", "");
                    String[] colorChain = currentUrl.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (colorChain.Length == 3)
                    {
                        Int32 r = 0;
                        Int32 g = 0;
                        Int32 b = 0;
                        Boolean hash = Int32.TryParse(colorChain[0], System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out r);
                        hash = Int32.TryParse(colorChain[1], System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out g);
                        hash = Int32.TryParse(colorChain[2], System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out b);
                        // Components outside 0 to 255 are not clamped before the Byte cast, and
                        // components written as percentages fail to parse and become 0.
                        resource = new PdfRgbColor((Byte)r, (Byte)g, (Byte)b);
                    }
                }
                else if (currentUrl == "aliceblue")
                {
                    // The named colours form a fixed keyword table, each mapped to one RGB triple;
                    // synonyms such as gray and grey, or aqua and cyan, give the same colour.
                    resource = new PdfRgbColor(0xF0, 0xF8, 0xFF);
                }
                else if (currentUrl == "antiquewhite")
                {
                    resource = new PdfRgbColor(0xFA, 0xEB, 0xD7);
                }
                else if (currentUrl == "aqua")
                {
                    resource = new PdfRgbColor(0x00, 0xFF, 0xFF);
                }
                else if (currentUrl == "aquamarine")
                {
                    resource = new PdfRgbColor(0x7F, 0xFF, 0xD4);
                }
                else if (currentUrl == "azure")
                {
                    resource = new PdfRgbColor(0xF0, 0xFF, 0xFF);
                }
                else if (currentUrl == "beige")
                {
                    resource = new PdfRgbColor(0xF5, 0xF5, 0xDC);
                }
                else if (currentUrl == "bisque")
                {
                    resource = new PdfRgbColor(0xFF, 0xE4, 0xC4);
                }
                else if (currentUrl == "black")
                {
                    resource = new PdfRgbColor(0x00, 0x00, 0x00);
                }
                else if (currentUrl == "blanchedalmond")
                {
                    resource = new PdfRgbColor(0xFF, 0xEB, 0xCD);
                }
                else if (currentUrl == "blue")
                {
                    resource = new PdfRgbColor(0x00, 0x00, 0xFF);
                }
                else if (currentUrl == "blueviolet")
                {
                    resource = new PdfRgbColor(0x8A, 0x2B, 0xE2);
                }
                else if (currentUrl == "brown")
                {
                    resource = new PdfRgbColor(0xA5, 0x2A, 0x2A);
                }
                else if (currentUrl == "burlywood")
                {
                    resource = new PdfRgbColor(0xDE, 0xB8, 0x87);
                }
                else if (currentUrl == "cadetblue")
                {
                    resource = new PdfRgbColor(0x5F, 0x9E, 0xA0);
                }
                else if (currentUrl == "chartreuse")
                {
                    resource = new PdfRgbColor(0x7F, 0xFF, 0x00);
                }
                else if (currentUrl == "chocolate")
                {
                    resource = new PdfRgbColor(0xD2, 0x69, 0x1E);
                }
                else if (currentUrl == "coral")
                {
                    resource = new PdfRgbColor(0xFF, 0x7F, 0x50);
                }
                else if (currentUrl == "cornflowerblue")
                {
                    resource = new PdfRgbColor(0x64, 0x95, 0xED);
                }
                else if (currentUrl == "cornsilk")
                {
                    resource = new PdfRgbColor(0xFF, 0xF8, 0xDC);
                }
                else if (currentUrl == "crimson")
                {
                    resource = new PdfRgbColor(0xDC, 0x14, 0x3C);
                }
                else if (currentUrl == "cyan")
                {
                    resource = new PdfRgbColor(0x00, 0xFF, 0xFF);
                }
                else if (currentUrl == "darkblue")
                {
                    resource = new PdfRgbColor(0x00, 0x00, 0x8B);
                }
                else if (currentUrl == "darkcyan")
                {
                    resource = new PdfRgbColor(0x00, 0x8B, 0x8B);
                }
                else if (currentUrl == "darkgoldenrod")
                {
                    resource = new PdfRgbColor(0xB8, 0x86, 0x0B);
                }
                else if (currentUrl == "darkgray")
                {
                    resource = new PdfRgbColor(0xA9, 0xA9, 0xA9);
                }
                else if (currentUrl == "darkgreen")
                {
                    resource = new PdfRgbColor(0x00, 0x64, 0x00);
                }
                else if (currentUrl == "darkgrey")
                {
                    resource = new PdfRgbColor(0xA9, 0xA9, 0xA9);
                }
                else if (currentUrl == "darkkhaki")
                {
                    resource = new PdfRgbColor(0xBD, 0xB7, 0x6B);
                }
                else if (currentUrl == "darkmagenta")
                {
                    resource = new PdfRgbColor(0x8B, 0x00, 0x8B);
                }
                else if (currentUrl == "darkolivegreen")
                {
                    resource = new PdfRgbColor(0x55, 0x6B, 0x2F);
                }
                else if (currentUrl == "darkorange")
                {
                    resource = new PdfRgbColor(0xFF, 0x8C, 0x00);
                }
                else if (currentUrl == "darkorchid")
                {
                    resource = new PdfRgbColor(0x99, 0x32, 0xCC);
                }
                else if (currentUrl == "darkred")
                {
                    resource = new PdfRgbColor(0x8B, 0x00, 0x00);
                }
                else if (currentUrl == "darksalmon")
                {
                    resource = new PdfRgbColor(0xE9, 0x96, 0x7A);
                }
                else if (currentUrl == "darkseagreen")
                {
                    resource = new PdfRgbColor(0x8F, 0xBC, 0x8F);
                }
                else if (currentUrl == "darkslateblue")
                {
                    resource = new PdfRgbColor(0x48, 0x3D, 0x8B);
                }
                else if (currentUrl == "darkslategray")
                {
                    resource = new PdfRgbColor(0x2F, 0x4F, 0x4F);
                }
                else if (currentUrl == "darkslategrey")
                {
                    resource = new PdfRgbColor(0x2F, 0x4F, 0x4F);
                }
                else if (currentUrl == "darkturquoise")
                {
                    resource = new PdfRgbColor(0x00, 0xCE, 0xD1);
                }
                else if (currentUrl == "darkviolet")
                {
                    resource = new PdfRgbColor(0x94, 0x00, 0xD3);
                }
                else if (currentUrl == "deeppink")
                {
                    resource = new PdfRgbColor(0xFF, 0x14, 0x93);
                }
                else if (currentUrl == "deepskyblue")
                {
                    resource = new PdfRgbColor(0x00, 0xBF, 0xFF);
                }
                else if (currentUrl == "dimgray")
                {
                    resource = new PdfRgbColor(0x69, 0x69, 0x69);
                }
                else if (currentUrl == "dimgrey")
                {
                    resource = new PdfRgbColor(0x69, 0x69, 0x69);
                }
                else if (currentUrl == "dodgerblue")
                {
                    resource = new PdfRgbColor(0x1E, 0x90, 0xFF);
                }
                else if (currentUrl == "firebrick")
                {
                    resource = new PdfRgbColor(0xB2, 0x22, 0x22);
                }
                else if (currentUrl == "floralwhite")
                {
                    resource = new PdfRgbColor(0xFF, 0xFA, 0xF0);
                }
                else if (currentUrl == "forestgreen")
                {
                    resource = new PdfRgbColor(0x22, 0x8B, 0x22);
                }
                else if (currentUrl == "fuchsia")
                {
                    resource = new PdfRgbColor(0xFF, 0x00, 0xFF);
                }
                else if (currentUrl == "gainsboro")
                {
                    resource = new PdfRgbColor(0xDC, 0xDC, 0xDC);
                }
                else if (currentUrl == "ghostwhite")
                {
                    resource = new PdfRgbColor(0xF8, 0xF8, 0xFF);
                }
                else if (currentUrl == "gold")
                {
                    resource = new PdfRgbColor(0xFF, 0xD7, 0x00);
                }
                else if (currentUrl == "goldenrod")
                {
                    resource = new PdfRgbColor(0xDA, 0xA5, 0x20);
                }
                else if (currentUrl == "gray")
                {
                    resource = new PdfRgbColor(0x80, 0x80, 0x80);
                }
                else if (currentUrl == "green")
                {
                    resource = new PdfRgbColor(0x00, 0x80, 0x00);
                }
                else if (currentUrl == "greenyellow")
                {
                    resource = new PdfRgbColor(0xAD, 0xFF, 0x2F);
                }
                else if (currentUrl == "grey")
                {
                    resource = new PdfRgbColor(0x80, 0x80, 0x80);
                }
                else if (currentUrl == "honeydew")
                {
                    resource = new PdfRgbColor(0xF0, 0xFF, 0xF0);
                }
                else if (currentUrl == "hotpink")
                {
                    resource = new PdfRgbColor(0xFF, 0x69, 0xB4);
                }
                else if (currentUrl == "indianred")
                {
                    resource = new PdfRgbColor(0xCD, 0x5C, 0x5C);
                }
                else if (currentUrl == "indigo")
                {
                    resource = new PdfRgbColor(0x4B, 0x00, 0x82);
                }
                else if (currentUrl == "ivory")
                {
                    resource = new PdfRgbColor(0xFF, 0xFF, 0xF0);
                }
                else if (currentUrl == "khaki")
                {
                    resource = new PdfRgbColor(0xF0, 0xE6, 0x8C);
                }
                else if (currentUrl == "lavender")
                {
                    resource = new PdfRgbColor(0xE6, 0xE6, 0xFA);
                }
                else if (currentUrl == "lavenderblush")
                {
                    resource = new PdfRgbColor(0xFF, 0xF0, 0xF5);
                }
                else if (currentUrl == "lawngreen")
                {
                    resource = new PdfRgbColor(0x7C, 0xFC, 0x00);
                }
                else if (currentUrl == "lemonchiffon")
                {
                    resource = new PdfRgbColor(0xFF, 0xFA, 0xCD);
                }
                else if (currentUrl == "lightblue")
                {
                    resource = new PdfRgbColor(0xAD, 0xD8, 0xE6);
                }
                else if (currentUrl == "lightcoral")
                {
                    resource = new PdfRgbColor(0xF0, 0x80, 0x80);
                }
                else if (currentUrl == "lightcyan")
                {
                    resource = new PdfRgbColor(0xE0, 0xFF, 0xFF);
                }
                else if (currentUrl == "lightgoldenrodyellow")
                {
                    resource = new PdfRgbColor(0xFA, 0xFA, 0xD2);
                }
                else if (currentUrl == "lightgray")
                {
                    resource = new PdfRgbColor(0xD3, 0xD3, 0xD3);
                }
                else if (currentUrl == "lightgreen")
                {
                    resource = new PdfRgbColor(0x90, 0xEE, 0x90);
                }
                else if (currentUrl == "lightgrey")
                {
                    resource = new PdfRgbColor(0xD3, 0xD3, 0xD3);
                }
                else if (currentUrl == "lightpink")
                {
                    resource = new PdfRgbColor(0xFF, 0xB6, 0xC1);
                }
                else if (currentUrl == "lightsalmon")
                {
                    resource = new PdfRgbColor(0xFF, 0xA0, 0x7A);
                }
                else if (currentUrl == "lightseagreen")
                {
                    resource = new PdfRgbColor(0x20, 0xB2, 0xAA);
                }
                else if (currentUrl == "lightskyblue")
                {
                    resource = new PdfRgbColor(0x87, 0xCE, 0xFA);
                }
                else if (currentUrl == "lightslategray")
                {
                    resource = new PdfRgbColor(0x77, 0x88, 0x99);
                }
                else if (currentUrl == "lightslategrey")
                {
                    resource = new PdfRgbColor(0x77, 0x88, 0x99);
                }
                else if (currentUrl == "lightsteelblue")
                {
                    resource = new PdfRgbColor(0xB0, 0xC4, 0xDE);
                }
                else if (currentUrl == "lightyellow")
                {
                    resource = new PdfRgbColor(0xFF, 0xFF, 0xE0);
                }
                else if (currentUrl == "lime")
                {
                    resource = new PdfRgbColor(0x00, 0xFF, 0x00);
                }
                else if (currentUrl == "limegreen")
                {
                    resource = new PdfRgbColor(0x32, 0xCD, 0x32);
                }
                else if (currentUrl == "linen")
                {
                    resource = new PdfRgbColor(0xFA, 0xF0, 0xE6);
                }
                else if (currentUrl == "magenta")
                {
                    resource = new PdfRgbColor(0xFF, 0x00, 0xFF);
                }
                else if (currentUrl == "maroon")
                {
                    resource = new PdfRgbColor(0x80, 0x00, 0x00);
                }
                else if (currentUrl == "mediumaquamarine")
                {
                    resource = new PdfRgbColor(0x66, 0xCD, 0xAA);
                }
                else if (currentUrl == "mediumblue")
                {
                    resource = new PdfRgbColor(0x00, 0x00, 0xCD);
                }
                else if (currentUrl == "mediumorchid")
                {
                    resource = new PdfRgbColor(0xBA, 0x55, 0xD3);
                }
                else if (currentUrl == "mediumpurple")
                {
                    resource = new PdfRgbColor(0x93, 0x70, 0xDB);
                }
                else if (currentUrl == "mediumseagreen")
                {
                    resource = new PdfRgbColor(0x3C, 0xB3, 0x71);
                }
                else if (currentUrl == "mediumslateblue")
                {
                    resource = new PdfRgbColor(0x7B, 0x68, 0xEE);
                }
                else if (currentUrl == "mediumspringgreen")
                {
                    resource = new PdfRgbColor(0x00, 0xFA, 0x9A);
                }
                else if (currentUrl == "mediumturquoise")
                {
                    resource = new PdfRgbColor(0x48, 0xD1, 0xCC);
                }
                else if (currentUrl == "mediumvioletred")
                {
                    resource = new PdfRgbColor(0xC7, 0x15, 0x85);
                }
                else if (currentUrl == "midnightblue")
                {
                    resource = new PdfRgbColor(0x19, 0x19, 0x70);
                }
                else if (currentUrl == "mintcream")
                {
                    resource = new PdfRgbColor(0xF5, 0xFF, 0xFA);
                }
                else if (currentUrl == "mistyrose")
                {
                    resource = new PdfRgbColor(0xFF, 0xE4, 0xE1);
                }
                else if (currentUrl == "moccasin")
                {
                    resource = new PdfRgbColor(0xFF, 0xE4, 0xB5);
                }
                else if (currentUrl == "navajowhite")
                {
                    resource = new PdfRgbColor(0xFF, 0xDE, 0xAD);
                }
                else if (currentUrl == "navy")
                {
                    resource = new PdfRgbColor(0x00, 0x00, 0x80);
                }
                else if (currentUrl == "oldlace")
                {
                    resource = new PdfRgbColor(0xFD, 0xF5, 0xE6);
                }
                else if (currentUrl == "olive")
                {
                    resource = new PdfRgbColor(0x80, 0x80, 0x00);
                }
                else if (currentUrl == "olivedrab")
                {
                    resource = new PdfRgbColor(0x6B, 0x8E, 0x23);
                }
                else if (currentUrl == "orange")
                {
                    resource = new PdfRgbColor(0xFF, 0xA5, 0x00);
                }
                else if (currentUrl == "orangered")
                {
                    resource = new PdfRgbColor(0xFF, 0x45, 0x00);
                }
                else if (currentUrl == "orchid")
                {
                    resource = new PdfRgbColor(0xDA, 0x70, 0xD6);
                }
                else if (currentUrl == "palegoldenrod")
                {
                    resource = new PdfRgbColor(0xEE, 0xE8, 0xAA);
                }
                else if (currentUrl == "palegreen")
                {
                    resource = new PdfRgbColor(0x98, 0xFB, 0x98);
                }
                else if (currentUrl == "paleturquoise")
                {
                    resource = new PdfRgbColor(0xAF, 0xEE, 0xEE);
                }
                else if (currentUrl == "palevioletred")
                {
                    resource = new PdfRgbColor(0xDB, 0x70, 0x93);
                }
                else if (currentUrl == "papayawhip")
                {
                    resource = new PdfRgbColor(0xFF, 0xEF, 0xD5);
                }
                else if (currentUrl == "peachpuff")
                {
                    resource = new PdfRgbColor(0xFF, 0xDA, 0xB9);
                }
                else if (currentUrl == "peru")
                {
                    resource = new PdfRgbColor(0xCD, 0x85, 0x3F);
                }
                else if (currentUrl == "pink")
                {
                    resource = new PdfRgbColor(0xFF, 0xC0, 0xCB);
                }
                else if (currentUrl == "plum")
                {
                    resource = new PdfRgbColor(0xDD, 0xA0, 0xDD);
                }
                else if (currentUrl == "powderblue")
                {
                    resource = new PdfRgbColor(0xB0, 0xE0, 0xE6);
                }
                else if (currentUrl == "purple")
                {
                    resource = new PdfRgbColor(0x80, 0x00, 0x80);
                }
                else if (currentUrl == "red")
                {
                    resource = new PdfRgbColor(0xFF, 0x00, 0x00);
                }
                else if (currentUrl == "rosybrown")
                {
                    resource = new PdfRgbColor(0xBC, 0x8F, 0x8F);
                }
                else if (currentUrl == "royalblue")
                {
                    resource = new PdfRgbColor(0x41, 0x69, 0xE1);
                }
                else if (currentUrl == "saddlebrown")
                {
                    resource = new PdfRgbColor(0x8B, 0x45, 0x13);
                }
                else if (currentUrl == "salmon")
                {
                    resource = new PdfRgbColor(0xFA, 0x80, 0x72);
                }
                else if (currentUrl == "sandybrown")
                {
                    resource = new PdfRgbColor(0xF4, 0xA4, 0x60);
                }
                else if (currentUrl == "seagreen")
                {
                    resource = new PdfRgbColor(0x2E, 0x8B, 0x57);
                }
                else if (currentUrl == "seashell")
                {
                    resource = new PdfRgbColor(0xFF, 0xF5, 0xEE);
                }
                else if (currentUrl == "sienna")
                {
                    resource = new PdfRgbColor(0xA0, 0x52, 0x2D);
                }
                else if (currentUrl == "silver")
                {
                    resource = new PdfRgbColor(0xC0, 0xC0, 0xC0);
                }
                else if (currentUrl == "skyblue")
                {
                    resource = new PdfRgbColor(0x87, 0xCE, 0xEB);
                }
                else if (currentUrl == "slateblue")
                {
                    resource = new PdfRgbColor(0x6A, 0x5A, 0xCD);
                }
                else if (currentUrl == "slategray")
                {
                    resource = new PdfRgbColor(0x70, 0x80, 0x90);
                }
                else if (currentUrl == "slategrey")
                {
                    resource = new PdfRgbColor(0x70, 0x80, 0x90);
                }
                else if (currentUrl == "snow")
                {
                    resource = new PdfRgbColor(0xFF, 0xFA, 0xFA);
                }
                else if (currentUrl == "springgreen")
                {
                    resource = new PdfRgbColor(0x00, 0xFF, 0x7F);
                }
                else if (currentUrl == "steelblue")
                {
                    resource = new PdfRgbColor(0x46, 0x82, 0xB4);
                }
                else if (currentUrl == "tan")
                {
                    resource = new PdfRgbColor(0xD2, 0xB4, 0x8C);
                }
                else if (currentUrl == "teal")
                {
                    resource = new PdfRgbColor(0x00, 0x80, 0x80);
                }
                else if (currentUrl == "thistle")
                {
                    resource = new PdfRgbColor(0xD8, 0xBF, 0xD8);
                }
                else if (currentUrl == "tomato")
                {
                    resource = new PdfRgbColor(0xFF, 0x63, 0x47);
                }
                else if (currentUrl == "turquoise")
                {
                    resource = new PdfRgbColor(0x40, 0xE0, 0xD0);
                }
                else if (currentUrl == "violet")
                {
                    resource = new PdfRgbColor(0xEE, 0x82, 0xEE);
                }
                else if (currentUrl == "wheat")
                {
                    resource = new PdfRgbColor(0xF5, 0xDE, 0xB3);
                }
                else if (currentUrl == "white")
                {
                    resource = new PdfRgbColor(0xFF, 0xFF, 0xFF);
                }
                else if (currentUrl == "whitesmoke")
                {
                    resource = new PdfRgbColor(0xF5, 0xF5, 0xF5);
                }
                else if (currentUrl == "yellow")
                {
                    resource = new PdfRgbColor(0xFF, 0xFF, 0x00);
                }
                else if (currentUrl == "yellowgreen")
                {
                    resource = new PdfRgbColor(0x9A, 0xCD, 0x32);
                }
            }
            // dataMap is returned here unless one of the branches above replaced it.
            return resource;
        }
        /// <summary>
        /// Parses an inline declaration list into a property dictionary by splitting on ; and then
        /// on :, trimming key and value. Example: "fill:red; stroke : blue;" gives fill=red and
        /// stroke=blue, and the empty segment after the last ; is skipped. A repeated key keeps its
        /// last value.
        /// </summary>
        internal static Dictionary<String, String> InsertContext(string currentUrl)
        {
            Dictionary<String, String> resource = new Dictionary<String, String>();
            String[] externalUrl = currentUrl.Split(new char[] { ';' });
            String noda = "";
            for (int i = 0; i < externalUrl.Length; i++)
            {
                String[] put = externalUrl[i].Split(new char[] { ':' });
                noda = put[0].Trim();
                if (noda != "")
                {
                    // Only the text between the first and second colon is kept as the value, and a
                    // non-blank segment without a colon makes put[1] throw
                    // IndexOutOfRangeException.
                    resource[noda] = put[1].Trim();
                }
            }
            return resource;
        }
        /// <summary>
        /// Parses the transform list in attribute dataMap into a PdfMatrix, applying translate,
        /// rotate, scale and matrix operations in the order written. Returns null when the
        /// attribute is missing; other operation names are skipped.
        /// </summary>
        internal static Graphics.PdfMatrix TestFile(XmlNode currentUrl, XmlName dataMap)
        {
            Graphics.PdfMatrix response = null;
            String responseValue = null;
            if ( currentUrl.Attributes.TryGetValue ( dataMap, out responseValue ) )
            {
                response = new Graphics.PdfMatrix();
                // Splitting on both parentheses alternates names and argument lists:
                // "translate(10,20) rotate(45)" gives "translate", "10,20", " rotate", "45". So i
                // steps by 2 and names are trimmed, and the bound Length - 1 guarantees an
                // argument entry for each name read.
                String[] visualUrl = responseValue.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < visualUrl.Length - 1; i += 2)
                {
                    String chain = visualUrl[i].Trim();
                    if (chain == "translate")
                    {
                        // translate: ty defaults to 0 when only one number is given; numbers may
                        // be separated by spaces or commas.
                        String[] setValue = visualUrl[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        Double tx = 0;
                        bool hash = Double.TryParse(setValue[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tx);
                        Double ty = 0;
                        if (setValue.Length > 1)
                        {
                            hash = Double.TryParse(setValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out ty);
                        }
                        response.Translate(tx, ty);
                    }
                    else if (chain == "rotate")
                    {
                        String[] setValue = visualUrl[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        double alpha = 0;
                        // rotate: only the angle is read; any centre point given as further
                        // numbers is ignored.
                        Double.TryParse(setValue[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out alpha);
                        response.Rotate(alpha);
                    }
                    else if (chain == "scale")
                    {
                        String[] setNumberValue = visualUrl[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        Double sx = 0;
                        bool hash = Double.TryParse(setNumberValue[0], NumberStyles.Float, CultureInfo.InvariantCulture, out sx);
                        // scale: a single number scales both axes equally, e.g. scale(2) gives sx
                        // = sy = 2.
                        Double sy = sx;
                        if (setNumberValue.Length > 1)
                        {
                            hash = Double.TryParse(setNumberValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out sy);
                        }
                        response.Scale(sx, sy);
                    }
                    else if (chain == "matrix")
                    {
                        // matrix: six numbers a b c d e f are read by index and passed to
                        // PdfMatrix in that order, so fewer than six make the indexing throw.
                        String[] setNumberValue = visualUrl[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        Double m11 = 0;
                        Boolean hash = Double.TryParse(setNumberValue[0], NumberStyles.Float, CultureInfo.InvariantCulture, out m11);
                        Double m12 = 0;
                        hash = Double.TryParse(setNumberValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m12);
                        Double m21 = 0;
                        hash = Double.TryParse(setNumberValue[2], NumberStyles.Float, CultureInfo.InvariantCulture, out m21);
                        Double m22 = 0;
                        hash = Double.TryParse(setNumberValue[3], NumberStyles.Float, CultureInfo.InvariantCulture, out m22);
                        Double dx = 0;
                        hash = Double.TryParse(setNumberValue[4], NumberStyles.Float, CultureInfo.InvariantCulture, out dx);
                        Double dy = 0;
                        hash = Double.TryParse(setNumberValue[5], NumberStyles.Float, CultureInfo.InvariantCulture, out dy);
                        response.Multiply(new PdfMatrix(m11, m12, m21, m22, dx, dy));
                    }
                }
            }
            return response;
        }
        /// <summary>
        /// Finds the effective value of property dataMap for a node by climbing from the node to
        /// the root. At each level, sources merge with the first one found winning: the node's own
        /// attribute, then its inline Style, then the document CSS rule for "." plus its class
        /// attribute, then the CSS rule for its element name. The climb stops at the first level
        /// that supplies the property; if none does, an empty string is returned, never null.
        /// </summary>
        internal static String SearchEmulator(XmlNode currentUrl, XmlName dataMap)
        {
            String style = "";
            Dictionary<String, String> local = new Dictionary<String, String>();
            var classValue = new Core.Xml.XmlName ( "class" );
            for (XmlNode parent = currentUrl; parent != null; parent = parent.ParentNode)
            {
                // The attribute is written unconditionally, but because the loop exits as soon as
                // the property is known, it can only fill a slot no nearer level filled. Within
                // one level it outranks style and CSS, which add keys only when absent.
                if (parent.Attributes.TryGetValue(dataMap, out style))
                {
                    local[dataMap.Value] = style;
                }
                // local also collects unrelated properties from each level; only the entry for
                // dataMap.Value is checked at the end of each iteration.
                Dictionary<String, String> parentStyle = parent.Style;
                if (parentStyle != null)
                {
                    foreach (KeyValuePair<String, String> line in parentStyle)
                    {
                        if (!local.ContainsKey(line.Key))
                        {
                            local[line.Key] = line.Value;
                        }
                    }
                }
                if (parent.Document.Css != null)
                {
                    string fileClassName = null;
                    // The whole class attribute is used as one selector, so class="a b" looks up
                    // ".a b", not ".a" and ".b".
                    if ( parent.Attributes.TryGetValue ( classValue, out fileClassName ) )
                    {
                        if ( parent.Document.Css.ContainsKey ( "." + fileClassName ) ) 
                        {
                            foreach ( var keyValue in parent.Document.Css[ "." + fileClassName ] )
                            {
                                if ( !local.ContainsKey ( keyValue.Key ) )
                                {
                                    local[ keyValue.Key ] = keyValue.Value;
                                }
                            }
                        }
                    }
                    // Element-name rules, e.g. a CSS entry keyed "path", rank below class rules
                    // for the same node.
                    if (parent.Document.Css.ContainsKey(parent.Name.Value))
                    {
                        foreach (KeyValuePair<String, String> line in parent.Document.Css[parent.Name.Value])
                        {
                            if (!local.ContainsKey(line.Key))
                            {
                                local[line.Key] = line.Value;
                            }
                        }
                    }
                }
                // Example: for <g fill="red"><path style="stroke:blue"/></g>, looking up fill on
                // the path finds nothing at the path level (only stroke is added), then takes red
                // from the g attribute and stops.
                if ( local.TryGetValue ( dataMap.Value, out style ) )
                {
                    break;
                }
            }

            // When the loop ends without a match, the last TryGetValue has set style to null; it
            // becomes an empty string, so callers can test Length and StartsWith without null
            // checks.
            if (style == null)
            {
                style = "";
            }

            return style;
        }
        /// <summary>
        /// Converts an elliptical arc from SVG endpoint form to centre form. The inputs are start
        /// point currentUrl, end point dataMap, radii addressPosition and windowDisposed, x-axis
        /// rotation namesInstance in degrees, large-arc flag lastCaption and sweep flag firstTimer.
        /// Returns six values: the possibly enlarged radii, the centre x and y, the start angle and
        /// the sweep angle, both angles in degrees.
        /// </summary>
        internal static double[] EditAddin(Graphics.PdfPoint currentUrl, Graphics.PdfPoint dataMap, double addressPosition, double windowDisposed, double namesInstance, bool lastCaption, bool firstTimer)
        {
            double[] result = new double[6];
            
            double x1 = currentUrl.X;
            double y1 = currentUrl.Y;
            double x2 = dataMap.X;
            double y2 = dataMap.Y;
            
            // Half the chord vector, rotated by minus the ellipse rotation in the next steps,
            // places the start point in a frame where the ellipse axes are aligned and the chord
            // midpoint is the origin.
            var newx1 = (x1 - x2) / 2.0;
            var newy1 = (y1 - y2) / 2.0;

            // The rotation is converted from degrees to radians for Math.Cos and Math.Sin.
            var tetaValue = namesInstance * Math.PI / 180.0;
            var cosValue = Math.Cos(tetaValue);
            var sinValue = Math.Sin(tetaValue);

            var x1b = cosValue * newx1 + sinValue * newy1;
            var y1b = -sinValue * newx1 + cosValue * newy1;

            // Negative radii are treated as their absolute values; rx and ry below hold the
            // squared radii, not the radii.
            addressPosition = Math.Abs(addressPosition);
            windowDisposed = Math.Abs(windowDisposed);
            
            var rx = addressPosition * addressPosition;
            var ry = windowDisposed * windowDisposed;

            var x1bSqlr = x1b * x1b;
            var y1bSqrt = y1b * y1b;

            // Lambda above 1 means the radii are too small for the ellipse to reach both
            // endpoints. Both radii are then scaled by sqrt(Lambda), which makes Lambda exactly 1
            // and puts the centre on the chord midpoint.
            var Lambda = x1bSqlr / rx + y1bSqrt / ry;

            if (Lambda > 1)
            {
                addressPosition = Math.Sqrt(Lambda) * addressPosition;
                windowDisposed = Math.Sqrt(Lambda) * windowDisposed;
                rx = addressPosition * addressPosition;
                ry = windowDisposed * windowDisposed;
            }

            // The centre can lie on either side of the chord; the sign is negative when the
            // large-arc and sweep flags are equal.
            double fi_react = (lastCaption == firstTimer) ? -1 : 1;

            
            // Squared factor for the centre offset, with rx and ry already squared. Clamping
            // negatives to 0 keeps the square root defined when rounding after the scaling above
            // gives a tiny negative value.
            double br = (((rx * ry) - (rx * y1bSqrt) - (ry * x1bSqlr)) / ((rx * y1bSqrt) + (ry * x1bSqlr)));
            double br_dash = (br >= 0) ? br : 0;

            var rr = fi_react * Math.Sqrt(br_dash);

            // The centre in the rotated frame; it is then rotated back by the ellipse angle and
            // shifted by the chord midpoint to give cx and cy.
            var cx_dash = rr * (addressPosition * y1b / windowDisposed);
            var cy_dash = rr * -(windowDisposed * x1b / addressPosition);

            var centerX = (x1 + x2) / 2.0;
            var centerY = (y1 + y2) / 2.0;

            var cx = centerX + (cosValue * cx_dash - sinValue * cy_dash);
            var cy = centerY + (sinValue * cx_dash + cosValue * cy_dash);


            //compute angle
            var zz = x1b - cx_dash;
            // zz, zx run from the rotated-frame centre to the start point, and xx, xz run to the
            // end point, which is the negated start point in this frame.
            var zx = y1b - cy_dash;
            var xx = -x1b - cx_dash;
            var xz = -y1b - cy_dash;
            var kk = Math.Sqrt(zz * zz + zx * zx);
            var id = zz;
            // Start angle: the acos of the x component over the length gives 0 to 180 degrees, and
            // the sign of zx selects the lower half-plane.
            var y = ((zx < 0) ? -1.0 : 1.0) * Math.Acos(id / kk);
            y = y * 180.0 / Math.PI;
            kk = Math.Sqrt((zz * zz + zx * zx) * (xx * xx + xz * xz));
            id = zz * xx + zx * xz;
            // The sweep angle between the two vectors comes from the acos of their dot product
            // over the product of their lengths; the sign of their cross product gives the
            // direction.
            double nu = ((zz * xz - zx * xx < 0) ? -1.0 : 1.0) * Math.Acos(id / kk);
            nu = nu * 180.0 / Math.PI;
            // The sweep flag fixes the direction: without it the sweep is made negative, and with
            // it positive, by subtracting or adding a full turn.
            if (!firstTimer && nu > 0)
            {
                nu -= 360;
            }
            else if (firstTimer && nu < 0)
            {
                nu += 360;
            }
            
            // modulus;
            nu %= 360.0;
            // C#'s % keeps the sign of the left operand, so negative angles stay negative after
            // the reduction.
            y %= 360.0;
            
            // Worked example: start (0,0), end (10,0), radii 5 and 5, rotation 0, large-arc false,
            // sweep true. This gives half chord (-5,0), Lambda 1, factor 0, centre (5,0), start
            // angle 180 and sweep 180, so the result is {5, 5, 5, 0, 180, 180}.
            result[0] = addressPosition;
            result[1] = windowDisposed;
            result[2] = cx;
            result[3] = cy;
            result[4] = y;
            result[5] = nu;

            return result;
        }
    }
}
