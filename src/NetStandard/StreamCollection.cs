/*
 * Walks a PDF content stream one operator at a time, through the PdfContentParser base, and turns
 * painting operators into a flat, ordered list of visual objects: paths, images, shadings, text
 * runs and form groups. Each object records the current transform, clipping path, alphas,
 * ExtGState name and marked-content ID. Path operators build up a pending list of path items. A
 * later stroke, fill, clip or end-path operator converts those items to device space and emits
 * them. Text operators are passed to a GroupFactory, and the items it returns are wrapped. Form
 * XObjects are parsed by a child instance that shares the context. Parent links set on the form
 * streams stop a form from being parsed inside itself, and the child's objects are either grouped
 * or copied into this list.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.NetStandard
{
    internal class StreamCollection : PdfContentParser
    {
        #region Public Constructors

        /// <summary>
        /// Starts from a new default graphics state. The int is the marked-content ID to inherit,
        /// or -1 when none is active.
        /// </summary>
        internal StreamCollection(PdfContentStreamContainer currentUrl, int dataMap)
            : this(new PdfGraphicsState(), currentUrl, dataMap)
        {
        }

        #endregion Public Constructors

        #region Internal Constructors

        /// <summary>
        /// Used directly for nested forms, which need the caller's graphics state and
        /// marked-content ID. currentUrl becomes the base parser's starting state, and dataMap is
        /// the container passed to every visual object this instance creates.
        /// </summary>
        internal StreamCollection(PdfGraphicsState currentUrl, PdfContentStreamContainer dataMap, int addressPosition)
            : base(currentUrl)
        {
            dataDisposed = new List<PdfVisualObject>();
            manager = new GroupFactory(currentUrl);
            nameToken = new List<PdfPathItem>();
            fontSet = addressPosition;
            // An inherited ID counts as one marked-content level already open. A nested form's
            // objects therefore keep the caller's ID until the form closes more sections than it
            // opens.
            outputToken = addressPosition != -1 ? 1 : 0;
            currentFilter = dataMap;
        }

        #endregion Internal Constructors

        #region Internal Properties

        /// <summary>
        /// Returns the live list of emitted objects in content order, not a copy. A parent parser
        /// reads it right after ParseContent to collect a form's objects.
        /// </summary>
        internal List<PdfVisualObject> ExitWindow
        {
            get { return dataDisposed; }
        }

        #endregion Internal Properties

        #region Public Methods

        /// <summary>
        /// Each branch either updates the top graphics state, adds to the pending path, or emits
        /// visual objects into dataDisposed. Operand indices used here start at 1, so
        /// doubleOperands[0] is never read by this method.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // The context is a DatabaseScope that holds the current resources and the
            // InsertContext and TestFile switches. It is handed to the text manager on every call
            // so the manager sees the same resources.
            DatabaseScope ctx = context as DatabaseScope;

            manager.Context = ctx;

            // gs is the top of the stack and is changed in place by the state-setting branches, so
            // a change lasts until the matching restore pops it.
            PdfGraphicsState gs = graphicsState.Peek();

            // BDC records the first MCID seen while none is active, then counts a level. For
            // example, BDC with MCID 5 at depth 0 sets fontSet to 5 and the depth to 1. A nested
            // BDC with MCID 7 only raises the depth to 2 and keeps 5. A BDC with no MCID while
            // none is active is not counted.
            if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                PdfCosDictionary markedContent = null;
                if (objectOperands.Count > 1)
                {
                    markedContent = objectOperands[1] as PdfCosDictionary;
                }

                if (markedContent != null)
                {
                    int mcid = markedContent.GetKeyValueAsInt(PdfNames.MCID, -1);
                    if (mcid != -1 && fontSet == -1)
                    {
                        fontSet = mcid;
                    }
                }

                if (fontSet != -1)
                {
                    outputToken++;
                    return;
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                // BMC is counted only inside an active ID, so its EMC is balanced. Outside one,
                // BMC has no effect.
                if (outputToken > 0)
                {
                    outputToken++;
                    return;
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                // When the depth reaches zero the ID is cleared. Continuing the example, EMC takes
                // the depth from 2 to 1 and the ID 5 stays, then the next EMC takes it to 0 and
                // resets fontSet to -1. An EMC at depth 0 also leaves fontSet at -1.
                if (outputToken > 0)
                {
                    outputToken--;
                }

                if (outputToken == 0)
                {
                    fontSet = -1;
                    return;
                }
            }
            else if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes a state built from the current one, so later changes land on the new
                // top and disappear when Q pops it.
                graphicsState.Push(new PdfGraphicsState(gs));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // At least one state always stays on the stack so the Peek at the start of the
                // next call has something to return.
                if (graphicsState.Count > 1)
                {
                    PdfGraphicsState ret = graphicsState.Pop();
                }
            }
            else if (op == PdfContentStreamOperatorType.SetGraphicsState)
            {
                PdfCosName gsName = objectOperands[0] as PdfCosName;

                // The resource name is stored even when no matching ExtGState dictionary is found.
                // Every visual object built afterwards copies it as ExtGStateResourceName.
                gs.GraphicsStateName = gsName.Value;

                PdfCosDictionary gsDict = FindExtGStateInResources((context as DatabaseScope).CurrentResources, gsName);
                if (gsDict != null)
                {
                    // ca and CA fall back to the current fill and stroke alpha, so a dictionary
                    // without them leaves the alphas unchanged.
                    gs.FillAlpha = gsDict.GetKeyValueAsNumber(PdfNames.ca, gs.FillAlpha);
                    gs.StrokeAlpha = gsDict.GetKeyValueAsNumber(PdfNames.CA, gs.StrokeAlpha);
                    try
                    {
                        // The blend mode name, such as "/Multiply", loses its leading slash and is
                        // matched case-insensitively against PdfBlendMode. Any exception from
                        // reading or parsing leaves BlendMode as it was.
                        string mode = gsDict.GetKeyValueAsString(PdfNames.BM, "/Normal");
                        gs.BlendMode = (PdfBlendMode)Enum.Parse(typeof(PdfBlendMode), mode.Substring(1), true);
                    }
                    catch
                    {
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                HandleConcatenateMatrix(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                HandleSetLineWidth(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                HandleSetLineCap(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                HandleSetLineJoin(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineDashPattern)
            {
                HandleSetLineDashPattern(gs, doubleOperands, objectOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTo || op == PdfContentStreamOperatorType.LineTo)
            {
                // m and l each store one point in user space. Conversion to device space waits
                // until the path is painted, using the CTM in effect at that moment.
                PdfPathItem pathItem = new PdfPathItem((op == PdfContentStreamOperatorType.MoveTo) ? PdfPathItemType.MoveTo : PdfPathItemType.LineTo);
                pathItem.Points = new PdfPoint[] { new PdfPoint(doubleOperands[1], doubleOperands[2]) };
                nameToken.Add(pathItem);
            }
            else if (op == PdfContentStreamOperatorType.CCurveTo)
            {
                PdfPathItem ci = new PdfPathItem(PdfPathItemType.CCurveTo);
                // c stores both control points and the end point, in operand order.
                ci.Points = new PdfPoint[] {
                    new PdfPoint(doubleOperands[1], doubleOperands[2]),
                    new PdfPoint(doubleOperands[3], doubleOperands[4]),
                    new PdfPoint(doubleOperands[5], doubleOperands[6]) };
                nameToken.Add(ci);
            }
            else if (op == PdfContentStreamOperatorType.VCurveTo || op == PdfContentStreamOperatorType.YCurveTo)
            {
                // v and y store two points each, because one control point coincides with an end
                // point.
                PdfPathItem pathItem = new PdfPathItem((op == PdfContentStreamOperatorType.VCurveTo) ? PdfPathItemType.VCurveTo : PdfPathItemType.YCurveTo);
                pathItem.Points = new PdfPoint[] {
                    new PdfPoint(doubleOperands[1], doubleOperands[2]),
                    new PdfPoint(doubleOperands[3], doubleOperands[4])};
                nameToken.Add(pathItem);
            }
            else if (op == PdfContentStreamOperatorType.Rectangle)
            {
                PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.Rectangle);
                // re stores two opposite corners, the origin and the origin plus width and height.
                // For example, re 10 20 30 40 stores (10,20) and (40,60).
                pathItem.Points = new PdfPoint[] {
                    new PdfPoint(doubleOperands[1], doubleOperands[2]),
                    new PdfPoint(doubleOperands[1] + doubleOperands[3], doubleOperands[2] + doubleOperands[4])};
                nameToken.Add(pathItem);
            }
            else if (op == PdfContentStreamOperatorType.CloseSubpath)
            {
                PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
                nameToken.Add(pathItem);
            }
            else if (op == PdfContentStreamOperatorType.Stroke)
            {
                GenerateTreeNode(gs);
            }
            else if (op == PdfContentStreamOperatorType.CloseStroke)
            {
                // s and b/b* add an explicit close item before painting, so the emitted path ends
                // closed.
                PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
                nameToken.Add(pathItem);
                GenerateTreeNode(gs);
            }
            else if (op == PdfContentStreamOperatorType.FillNonZero || op == PdfContentStreamOperatorType.FillNonZero2 || op == PdfContentStreamOperatorType.FillOddEven)
            {
                // f, F and f* share one handler. Only f* selects even-odd filling.
                ToggleDialog(gs, op);
            }
            else if (op == PdfContentStreamOperatorType.FillNonZeroStroke || op == PdfContentStreamOperatorType.FillEvenOddStroke)
            {
                DisableStream(gs, op);
            }
            else if (op == PdfContentStreamOperatorType.CloseFillNonZeroStroke || op == PdfContentStreamOperatorType.CloseFillEvenOddStroke)
            {
                PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
                nameToken.Add(pathItem);
                DisableStream(gs, op);
            }
            else if (op == PdfContentStreamOperatorType.EndPath)
            {
                // n emits the pending path without pen or brush, unless a clip has just been
                // emitted for it.
                UpdateTextFile(gs);
            }
            else if (op == PdfContentStreamOperatorType.SetClipNonZero || op == PdfContentStreamOperatorType.SetClipEvenOdd)
            {
                // W and W* emit a clip path and make it the current clip. They leave the pending
                // path in place for the n, f or S that follows.
                ConnectPane(gs, op);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;
                // Do looks the name up in the current resources. An unknown name or an
                // unrecognised subtype adds nothing.
                Mivoza.Pdf.Core.Cos.PdfCosStream cosStream = FindXObjectInResources(ctx.CurrentResources, name);

                if (cosStream != null)
                {
                    string subType = cosStream.GetKeyValueAsString("/Subtype", String.Empty);

                    if (subType == "/Image")
                    {
                        // Pixel data is decoded only when InsertContext is set. Otherwise an empty
                        // image object carries just the metadata below.
                        PdfVisualImage image = ctx.InsertContext ? PdfImageDecoder.Decode(cosStream, false, true, null) : new PdfVisualImage();
                        image.ImageID = name.Value;
                        // The image occupies the unit square of its own space, so the CTM maps the
                        // four corners to the page. For example, with CTM [200 0 0 100 50 50] the
                        // corners become (50,50), (250,50), (250,150) and (50,150).
                        PdfPoint[] corners = new[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
                        gs.CTM.TransformPoints(corners);
                        image.ImageCorners = corners;
                        image.Width = cosStream.GetKeyValueAsInt(PdfNames.Width, 0);
                        image.Height = cosStream.GetKeyValueAsInt(PdfNames.Height, 0);

                        // Resolution is pixels times 72 over the displayed size, taking 72 units
                        // per inch. For example, 400 pixels shown across 200 units gives 144. A
                        // zero size skips the division and leaves the DPI unset.
                        if (image.DisplayWidth != 0)
                        {
                            image.DpiX = (image.Width * 72) / image.DisplayWidth;
                        }

                        if (image.DisplayHeight != 0)
                        {
                            image.DpiY = (image.Height * 72) / image.DisplayHeight;
                        }

                        image.BitsPerComponent = cosStream.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);

                        if (cosStream[PdfNames.ColorSpace] != null)
                        {
                            image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(cosStream[PdfNames.ColorSpace]);
                        }

                        // Every visual object gets its own copy of the CTM, taken through the
                        // PdfMatrix constructor, together with the current clip and alphas as they
                        // stand at this operator.
                        PdfVisualObject visualObject = new PdfImageVisualObject(image, currentFilter);
                        visualObject.CTM = new PdfMatrix(gs.CTM);
                        visualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                        visualObject.GraphicsState.ClippingPath = gs.PathVisualObject;
                        visualObject.GraphicsState.FillAlpha = gs.FillAlpha;
                        visualObject.GraphicsState.StrokeAlpha = gs.StrokeAlpha;
                        visualObject.GraphicsState.ExtGStateResourceName = gs.GraphicsStateName;
                        visualObject.MarkContentID = fontSet;

                        dataDisposed.Add(visualObject);
                    }
                    else if (subType == "/Form" && !IsFormInParseChain(ctx.CurrentResources, cosStream))
                    {
                        // A form's optional Matrix is multiplied into a new PdfGraphicsState built
                        // from the current one. That state, not the stack top, is what the child
                        // parser and the grouped object below use.
                        PdfCosArray matrixA = cosStream[PdfNames.Matrix] as PdfCosArray;
                        if (matrixA != null)
                        {
                            PdfMatrix m = new PdfMatrix(matrixA.ToDoubleArray());
                            gs = new PdfGraphicsState(gs);
                            gs.CTM.Multiply(m);
                        }

                        // The child parser inherits the active marked-content ID, so text and
                        // paths inside the form keep the caller's ID.
                        StreamCollection ResDownloader = new StreamCollection(gs, new PdfFormXObject(cosStream), fontSet);

                        // While the form is parsed, its stream becomes the current resources and
                        // its Parent points at the resources it was entered from. This chain of
                        // Parent links is what IsFormInParseChain walks to refuse a form that is
                        // already being parsed.
                        cosStream[PdfNames.Parent] = ctx.CurrentResources;
                        PdfCosDictionary oldRes = ctx.CurrentResources;
                        ctx.CurrentResources = cosStream;
                        ResDownloader.Context = ctx;
                        ResDownloader.ParseContent(cosStream.DecodedStream, true, true);
                        // The Parent link and the previous resources are restored once parsing
                        // returns, so sibling Do operators see the caller's resources again.
                        cosStream[PdfNames.Parent] = null;
                        ctx.CurrentResources = oldRes;

                        PdfPoint[] corners = null;
                        double minX = 0;
                        double minY = 0;
                        double maxX = 0;
                        double maxY = 0;

                        // When TestFile is set, the form is kept as one grouped object holding its
                        // children. Otherwise its children are copied straight into this list and
                        // the form itself leaves no object.
                        if (ctx.TestFile)
                        {
                            corners = null;
                            minX = 0;
                            minY = 0;
                            maxX = 0;
                            maxY = 0;

                            // BBox corners are normalised with Min and Max, then mapped through
                            // the CTM. For example, [100 0 0 50] gives x from 0 to 100 and y from
                            // 0 to 50. Without a BBox, the corners stay null and the width and
                            // height stay 0.
                            PdfCosArray bbox = cosStream[PdfNames.BBox] as PdfCosArray;
                            if (bbox != null)
                            {
                                double[] bboxArray = bbox.ToDoubleArray();
                                minX = Math.Min(bboxArray[0], bboxArray[2]);
                                minY = Math.Min(bboxArray[1], bboxArray[3]);
                                maxX = Math.Max(bboxArray[0], bboxArray[2]);
                                maxY = Math.Max(bboxArray[1], bboxArray[3]);

                                corners = new[] { new PdfPoint(minX, minY), new PdfPoint(maxX, minY), new PdfPoint(maxX, maxY), new PdfPoint(minX, maxY) };
                                gs.CTM.TransformPoints(corners);
                            }

                            // The child's objects are copied into a new list that backs the
                            // group's collection.
                            List<PdfVisualObject> visualObjects = new List<PdfVisualObject>();
                            for (int i = 0; i < ResDownloader.ExitWindow.Count; i++)
                            {
                                visualObjects.Add(ResDownloader.ExitWindow[i]);
                            }

                            PdfFormXObjectVisualObject formXObjectVisualObject = new PdfFormXObjectVisualObject(currentFilter);
                            formXObjectVisualObject.FormXObjectID = name.Value;
                            formXObjectVisualObject.VisualObjects = new PdfVisualObjectCollection(visualObjects);
                            formXObjectVisualObject.CTM = new PdfMatrix(gs.CTM);
                            formXObjectVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                            formXObjectVisualObject.GraphicsState.FillAlpha = gs.FillAlpha;
                            formXObjectVisualObject.GraphicsState.StrokeAlpha = gs.StrokeAlpha;
                            formXObjectVisualObject.GraphicsState.ClippingPath = gs.PathVisualObject;
                            formXObjectVisualObject.GraphicsState.ExtGStateResourceName = gs.GraphicsStateName;

                            formXObjectVisualObject.FormXObjectCorners = corners;

                            // Width and height are measured in the form's own space, before the
                            // CTM. In the example above they are 100 and 50.
                            formXObjectVisualObject.Width = maxX - minX;
                            formXObjectVisualObject.Height = maxY - minY;

                            // A Group entry, for example a transparency group, is kept on the
                            // object so that group can be recognised later.
                            PdfCosDictionary grp = cosStream[PdfNames.Group] as PdfCosDictionary;
                            if (grp != null)
                            {
                                formXObjectVisualObject.TransparencyGroup = PdfGroupXObject.CreateGroup(grp);
                            }

                            formXObjectVisualObject.MarkContentID = fontSet;

                            dataDisposed.Add(formXObjectVisualObject);
                        }
                        else
                        {
                            for (int i = 0; i < ResDownloader.ExitWindow.Count; i++)
                            {
                                dataDisposed.Add(ResDownloader.ExitWindow[i]);
                            }
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Reads the inline image dictionary that follows BI from the base parser's buffer.
                // Inline images have no resource name, so ImageID stays null.
                PdfCosDictionary imageDictionary = scanner.ReadDictionary(workBuffer, 0L, 0);

                PdfVisualImage retImage = new PdfVisualImage();

                retImage.ImageID = null;

                PdfPoint[] corners = new[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
                gs.CTM.TransformPoints(corners);
                retImage.ImageCorners = corners;
                // Each full key is tried first. When the value is 0, the abbreviated inline key
                // (/W or /H) is read instead.
                retImage.Width = imageDictionary.GetKeyValueAsInt("/Width", 0);

                if (retImage.Width == 0)
                {
                    retImage.Width = imageDictionary.GetKeyValueAsInt("/W", 0);
                }

                retImage.Height = imageDictionary.GetKeyValueAsInt("/Height", 0);

                if (retImage.Height == 0)
                {
                    retImage.Height = imageDictionary.GetKeyValueAsInt("/H", 0);
                }

                // Uses the same pixels-times-72 resolution rule as XObject images.
                if (retImage.DisplayWidth != 0)
                {
                    retImage.DpiX = (retImage.Width * 72) / retImage.DisplayWidth;
                }

                if (retImage.DisplayHeight != 0)
                {
                    retImage.DpiY = (retImage.Height * 72) / retImage.DisplayHeight;
                }

                // The current resources are wrapped so inline color spaces can be resolved against
                // them.
                PdfContentStreamContainer parentRes = new PdfContentStreamContainer(ctx.CurrentResources as PdfCosDictionaryContainer);

                // Image data, color space and bit depth are filled in only when the handler
                // returns an image. Otherwise the object keeps just its size, corners and state.
                PdfVisualImage inlineImage = HandleInlineImage(parentRes, imageDictionary, ctx.InsertContext);
                if (inlineImage != null)
                {
                    retImage.ImageStream = inlineImage.ImageStream;
                    retImage.ColorSpace = inlineImage.ColorSpace;
                    retImage.BitsPerComponent = inlineImage.BitsPerComponent;
                }

                // Wrapped exactly like an XObject image, with the current CTM, clip, alphas and
                // marked-content ID.
                PdfVisualObject visualObject = new PdfImageVisualObject(retImage, currentFilter);
                visualObject.CTM = new PdfMatrix(gs.CTM);
                visualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                visualObject.GraphicsState.ClippingPath = gs.PathVisualObject;
                visualObject.GraphicsState.FillAlpha = gs.FillAlpha;
                visualObject.GraphicsState.StrokeAlpha = gs.StrokeAlpha;
                visualObject.GraphicsState.ExtGStateResourceName = gs.GraphicsStateName;
                visualObject.MarkContentID = fontSet;

                dataDisposed.Add(visualObject);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                HandleSetStrokeColorSpace(gs, ctx.CurrentResources, objectOperands[0] as PdfCosName);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                HandleSetFillColorSpace(gs, ctx.CurrentResources, objectOperands[0] as PdfCosName);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColor)
            {
                HandleSetStrokeColor(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                HandleSetStrokeColor(gs, doubleOperands);
                // SCN with a name operand in a Pattern color space records the pattern name. The
                // stroke color space is then replaced by a PdfPatternColorSpace named after it, so
                // a pen built later can produce a pattern color.
                if (objectOperands.Count > 0)
                {
                    if (gs.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        PdfCosName nOri = objectOperands[0] as PdfCosName;
                        gs.StrokePatternColorID = nOri.Value;
                        gs.StrokeColorSpace = new PdfPatternColorSpace(null);
                        gs.StrokeColorSpace.ColorSpaceName = nOri.Value;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetFillColor)
            {
                HandleSetFillColor(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorN)
            {
                HandleSetFillColor(gs, doubleOperands);
                // Same handling as SCN, applied to the fill side.
                if (objectOperands.Count > 0)
                {
                    if (gs.FillColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        PdfCosName nOri = objectOperands[0] as PdfCosName;
                        gs.FillPatternColorID = nOri.Value;
                        gs.FillColorSpace = new PdfPatternColorSpace(null);
                        gs.FillColorSpace.ColorSpaceName = nOri.Value;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                HandleSetRgbStroke(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                HandleSetRgbFill(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                HandleSetCmykStroke(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                HandleSetCmykFill(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                HandleSetGrayStroke(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                HandleSetGrayFill(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetShading)
            {
                // sh paints a named shading on its own, with no pending path. It emits only when
                // the resource is found as a dictionary container.
                if (objectOperands.Count > 0)
                {
                    PdfCosName shadingName = objectOperands[0] as PdfCosName;
                    PdfCosDictionaryContainer shadingDict = FindShadingInResources(ctx.CurrentResources, shadingName) as PdfCosDictionaryContainer;
                    if (shadingDict != null)
                    {
                        PdfShading shading = PdfShading.CreateShading(shadingDict);
                        PdfShadingVisualObject shadingVisualObject = new PdfShadingVisualObject(currentFilter);
                        shadingVisualObject.Shading = shading;
                        shadingVisualObject.ShadingID = shadingName.Value;
                        shadingVisualObject.CTM = new PdfMatrix(gs.CTM);
                        shadingVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                        shadingVisualObject.GraphicsState.ClippingPath = gs.PathVisualObject;
                        shadingVisualObject.GraphicsState.FillAlpha = gs.FillAlpha;
                        shadingVisualObject.GraphicsState.StrokeAlpha = gs.StrokeAlpha;
                        shadingVisualObject.GraphicsState.ExtGStateResourceName = gs.GraphicsStateName;
                        shadingVisualObject.MarkContentID = fontSet;

                        dataDisposed.Add(shadingVisualObject);
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                HandleBeginText(gs);
            }
            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                HandleSetTextMatrix(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                HandleMoveTextPosition(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                HandleMoveTextPositionSetLeading(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                HandleMoveStartNextTextLine(gs);
            }
            else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
            {
                HandleSetCharacterSpacing(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetWordSpacing)
            {
                HandleSetWordSpacing(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
            {
                HandleSetTextHorizontalScaling(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextLeading)
            {
                HandleSetTextLeading(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                HandleSetTextRendering(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextRise)
            {
                HandleSetTextRise(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                // The font state lives in the manager, which is reset from the current graphics
                // state before each delegated operator so it reads the latest text settings.
                manager.ResetStateStack(gs);
                manager.HandleOperator(op, doubleOperands, objectOperands);
            }
            else if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText2 || op == PdfContentStreamOperatorType.ShowText3 || op == PdfContentStreamOperatorType.ShowText4)
            {
                manager.ResetStateStack(gs);
                manager.HandleOperator(op, doubleOperands, objectOperands);
                // One text object is made for each item the manager produced. Each one copies the
                // text matrix and text parameters as they stand after this show operator.
                for (int i = 0; i < manager.CleanVector.Count; i++)
                {
                    PdfTextVisualObject textVisualObject = new PdfTextVisualObject(manager.CleanVector[i], currentFilter);
                    textVisualObject.RenderingMode = gs.TextRenderingMode;
                    textVisualObject.CTM = new PdfMatrix(gs.CTM);
                    textVisualObject.TextMatrix = new PdfMatrix(gs.Tm);
                    textVisualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                    textVisualObject.GraphicsState.ClippingPath = gs.PathVisualObject;
                    textVisualObject.GraphicsState.FillAlpha = gs.FillAlpha;
                    textVisualObject.GraphicsState.StrokeAlpha = gs.StrokeAlpha;
                    textVisualObject.GraphicsState.ExtGStateResourceName = gs.GraphicsStateName;
                    textVisualObject.CharacterSpacing = gs.CharacterSpacing;
                    textVisualObject.WordSpacing = gs.WordSpacing;
                    textVisualObject.HorizontalScaling = gs.HorizontalScaling;
                    textVisualObject.TextLeading = gs.TextLeading;
                    textVisualObject.TextRise = gs.TextRise;
                    textVisualObject.CO_Dictionary = gs.FontDictionary;
                    textVisualObject.TK_Key = gs.FontDictionaryID;
                    textVisualObject.MarkContentID = fontSet;

                    dataDisposed.Add(textVisualObject);
                }

                // Clearing the manager's results keeps the next show operator from emitting these
                // items again.
                manager.CleanVector.Clear();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Walks Parent links, starting at the current resources, for as long as each link is a
        /// stream, meaning a form being parsed. It returns true when the given form appears among
        /// them, compared by reference. The walk stops at the first non-stream dictionary or at
        /// null.
        /// </summary>
        private static bool IsFormInParseChain(PdfCosDictionary resources, Mivoza.Pdf.Core.Cos.PdfCosStream form)
        {
            PdfCosDictionary current = resources;
            while (current is Mivoza.Pdf.Core.Cos.PdfCosStream)
            {
                if (ReferenceEquals(current, form))
                {
                    return true;
                }

                current = current[PdfNames.Parent] as PdfCosDictionary;
            }

            return false;
        }

        /// <summary>
        /// Builds the pen from the stroke color space, color, line width, cap, join, dash pattern
        /// and phase. Pattern color spaces get a PdfPatternPen around the created pattern color.
        /// </summary>
        private void QuoteOptions(PdfGraphicsState currentUrl, PdfPathVisualObject dataMap)
        {
            if (currentUrl.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                dataMap.Pen = new PdfPatternPen(currentUrl.StrokeColorSpace.CreateColor(currentUrl.StrokeColor) as PdfPatternColor, currentUrl.LineWidth);
            }
            else
            {
                dataMap.Pen = new PdfPen(currentUrl.StrokeColorSpace.CreateColor(currentUrl.StrokeColor), currentUrl.LineWidth);
            }

            dataMap.Pen.LineCap = currentUrl.LineCap;
            dataMap.Pen.LineJoin = currentUrl.LineJoin;
            dataMap.Pen.DashPattern = currentUrl.DashPattern;
            dataMap.Pen.DashOffset = currentUrl.DashPhase;
        }

        /// <summary>
        /// Builds new items from each pending item through the copy constructor, then maps their
        /// points through the given CTM to device space. Items without points, such as a close
        /// item, are copied unchanged.
        /// </summary>
        private List<PdfPathItem> DetachBitmap(PdfGraphicsState currentUrl)
        {
            List<PdfPathItem> ret = new List<PdfPathItem>();

            for (int i = 0; i < nameToken.Count; i++)
            {
                PdfPathItem pathItemClone = new PdfPathItem(nameToken[i]);

                if (pathItemClone.Points != null)
                {
                    for (int j = 0; j < pathItemClone.Points.Length; j++)
                    {
                        pathItemClone.Points[j] = currentUrl.CTM.TransformPoint(pathItemClone.Points[j]);
                    }
                }

                ret.Add(pathItemClone);
            }
            return ret;
        }

        /// <summary>
        /// Emits a stroked path with a pen but no brush, then starts a new empty pending path.
        /// </summary>
        private void GenerateTreeNode(PdfGraphicsState currentUrl)
        {
            List<PdfPathItem> pathItems = DetachBitmap(currentUrl);

            PdfPathVisualObject path = new PdfPathVisualObject(currentFilter);
            path.PathItems = new PdfPathItemCollection(pathItems);

            QuoteOptions(currentUrl, path);

            path.CTM = new PdfMatrix(currentUrl.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            path.GraphicsState.ClippingPath = currentUrl.PathVisualObject;
            path.GraphicsState.FillAlpha = currentUrl.FillAlpha;
            path.GraphicsState.StrokeAlpha = currentUrl.StrokeAlpha;
            path.GraphicsState.ExtGStateResourceName = currentUrl.GraphicsStateName;
            path.MarkContentID = fontSet;

            dataDisposed.Add(path);

            nameToken = new List<PdfPathItem>();
        }

        /// <summary>
        /// Emits a filled path with a brush but no pen. A Pattern fill space gets a PdfPatternBrush
        /// around the created pattern color.
        /// </summary>
        private void ToggleDialog(PdfGraphicsState currentUrl, PdfContentStreamOperatorType dataMap)
        {
            List<PdfPathItem> pathItems = DetachBitmap(currentUrl);

            PdfPathVisualObject path = new PdfPathVisualObject(currentFilter);
            path.PathItems = new PdfPathItemCollection(pathItems);
            path.FillMode = (dataMap == PdfContentStreamOperatorType.FillOddEven) ? PdfFillMode.EvenOdd : PdfFillMode.NonZero;

            if (currentUrl.FillColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                path.Brush = new PdfPatternBrush(currentUrl.FillColorSpace.CreateColor(currentUrl.FillColor) as PdfPatternColor);
            }
            else
            {
                path.Brush = new PdfBrush(currentUrl.FillColorSpace.CreateColor(currentUrl.FillColor));
            }

            path.CTM = new PdfMatrix(currentUrl.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            path.GraphicsState.ClippingPath = currentUrl.PathVisualObject;
            path.GraphicsState.FillAlpha = currentUrl.FillAlpha;
            path.GraphicsState.StrokeAlpha = currentUrl.StrokeAlpha;
            path.GraphicsState.ExtGStateResourceName = currentUrl.GraphicsStateName;
            path.MarkContentID = fontSet;

            dataDisposed.Add(path);

            nameToken = new List<PdfPathItem>();
        }

        /// <summary>
        /// Emits one path carrying both a pen and a brush, with the fill mode chosen from the
        /// operator. B* and b* select even-odd; every other operator uses nonzero.
        /// </summary>
        private void DisableStream(PdfGraphicsState currentUrl, PdfContentStreamOperatorType dataMap)
        {
            List<PdfPathItem> pathItems = DetachBitmap(currentUrl);

            PdfPathVisualObject path = new PdfPathVisualObject(currentFilter);
            path.PathItems = new PdfPathItemCollection(pathItems);
            path.FillMode = (dataMap == PdfContentStreamOperatorType.FillEvenOddStroke) ? PdfFillMode.EvenOdd : PdfFillMode.NonZero;

            QuoteOptions(currentUrl, path);

            if (currentUrl.FillColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                path.Brush = new PdfPatternBrush(currentUrl.FillColorSpace.CreateColor(currentUrl.FillColor) as PdfPatternColor);
            }
            else
            {
                path.Brush = new PdfBrush(currentUrl.FillColorSpace.CreateColor(currentUrl.FillColor));
            }

            path.CTM = new PdfMatrix(currentUrl.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            path.GraphicsState.ClippingPath = currentUrl.PathVisualObject;
            path.GraphicsState.FillAlpha = currentUrl.FillAlpha;
            path.GraphicsState.StrokeAlpha = currentUrl.StrokeAlpha;
            path.GraphicsState.ExtGStateResourceName = currentUrl.GraphicsStateName;
            path.MarkContentID = fontSet;

            dataDisposed.Add(path);

            nameToken = new List<PdfPathItem>();
        }

        /// <summary>
        /// Emits the clip path, which itself refers to the clip in force before it. It then becomes
        /// gs.PathVisualObject, so later objects in this state take it as their clip. The pending
        /// path is deliberately left in place.
        /// </summary>
        private void ConnectPane(PdfGraphicsState currentUrl, PdfContentStreamOperatorType dataMap)
        {
            List<PdfPathItem> pathItems = DetachBitmap(currentUrl);

            PdfPathVisualObject path = new PdfPathVisualObject(currentFilter);
            path.PathItems = new PdfPathItemCollection(pathItems);
            path.FillMode = (dataMap == PdfContentStreamOperatorType.SetClipEvenOdd) ? PdfFillMode.EvenOdd : PdfFillMode.NonZero;
            // Marks the object so UpdateTextFile can tell that the following n only ends a clip.
            path.IsClippingPath = true;

            path.CTM = new PdfMatrix(currentUrl.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            path.GraphicsState.ClippingPath = currentUrl.PathVisualObject;
            path.GraphicsState.FillAlpha = currentUrl.FillAlpha;
            path.GraphicsState.StrokeAlpha = currentUrl.StrokeAlpha;
            path.GraphicsState.ExtGStateResourceName = currentUrl.GraphicsStateName;
            path.MarkContentID = fontSet;

            dataDisposed.Add(path);

            currentUrl.PathVisualObject = path;
        }

        /// <summary>
        /// Handles n. With no pending items it does nothing.
        /// </summary>
        private void UpdateTextFile(PdfGraphicsState currentUrl)
        {
            if (nameToken.Count == 0)
            {
                return;
            }

            PdfPathVisualObject lastPathObject = null;
            if (dataDisposed.Count > 0)
            {
                lastPathObject = dataDisposed[dataDisposed.Count - 1] as PdfPathVisualObject;

                if (lastPathObject != null)
                {
                    // For "W n", the clip was already emitted by ConnectPane, so only the pending
                    // path is dropped. For example, "0 0 50 50 re W n" yields one clip object and
                    // no second path.
                    if (lastPathObject.IsClippingPath)
                    {
                        nameToken = new List<PdfPathItem>();
                        return;
                    }
                }
            }

            // Any other unpainted path is still recorded, with no pen or brush, so its geometry
            // and marked-content ID stay in the list.
            List<PdfPathItem> pathItems = DetachBitmap(currentUrl);

            lastPathObject = new PdfPathVisualObject(currentFilter);
            lastPathObject.PathItems = new PdfPathItemCollection(pathItems);
            lastPathObject.CTM = new PdfMatrix(currentUrl.CTM);
            lastPathObject.GraphicsState = new PdfVisualObjectGraphicsState();
            lastPathObject.GraphicsState.ClippingPath = currentUrl.PathVisualObject;
            lastPathObject.GraphicsState.FillAlpha = currentUrl.FillAlpha;
            lastPathObject.GraphicsState.StrokeAlpha = currentUrl.StrokeAlpha;
            lastPathObject.GraphicsState.ExtGStateResourceName = currentUrl.GraphicsStateName;
            lastPathObject.MarkContentID = fontSet;

            dataDisposed.Add(lastPathObject);

            nameToken = new List<PdfPathItem>();
        }

        #endregion Private Methods

        #region Private

        /// <summary>
        /// The container passed to every visual object created here. For a nested form it is a
        /// PdfFormXObject around the form stream.
        /// </summary>
        private PdfContentStreamContainer currentFilter;
        /// <summary>
        /// The GroupFactory that handles text operators. Its CleanVector results are drained after
        /// each show operator.
        /// </summary>
        private GroupFactory manager;
        /// <summary>
        /// Path items in user space since the last paint, clip or end-path operator. They are
        /// converted to device space only when emitted.
        /// </summary>
        private List<PdfPathItem> nameToken;
        /// <summary>
        /// The visual objects emitted so far, in content order, exposed through ExitWindow.
        /// </summary>
        private List<PdfVisualObject> dataDisposed;

        /// <summary>
        /// The marked-content ID given to each new object, or -1 when none is active.
        /// </summary>
        private int fontSet;
        /// <summary>
        /// The marked-content nesting depth counted while an ID is active. When it reaches 0,
        /// fontSet is cleared.
        /// </summary>
        private int outputToken;

        #endregion Private
    }
}
