/*
 * Parses a form XObject's content for text extraction, adding tracking of colour spaces, colours,
 * line width, cap, join and the CTM to what StoreResolver already handles. HandleOperator deals
 * with those operators itself and passes every other operator, including text, font, save, restore
 * and XObject operators, to StoreResolver.HandleOperator. When StoreResolver builds a text
 * fragment it calls RegisterBuilder, which this class overrides to attach a brush and pen from
 * that tracked state, so fragments found through this parser carry fill and stroke settings.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
    internal class GroupFactory : StoreResolver
    {
        public GroupFactory() : base()
        {

        }

        /// <summary>
        /// StoreResolver calls this for a form XObject, passing either the state in force at the Do
        /// operator or a new state whose CTM already includes the form's /Matrix.
        /// </summary>
        internal GroupFactory(PdfGraphicsState state) : base(state)
        {

        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Operators that fail the base operand check are dropped without touching any state.
            if (!IsValidOperator(op, doubleOperands, objectOperands))
            {
                return;
            }

            // When StoreResolver created this parser for a form, this is its shared provider, and
            // CurrentResources is the form dictionary until parsing ends.
            ResourceProvider provider = context as ResourceProvider;
            PdfGraphicsState state = graphicsState.Peek();
            if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                HandleSetStrokeColorSpace(state, provider.CurrentResources, objectOperands[0] as PdfCosName);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                HandleSetFillColorSpace(state, provider.CurrentResources, objectOperands[0] as PdfCosName);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColor || op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                HandleSetStrokeColor(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColor || op == PdfContentStreamOperatorType.SetFillColorN)
            {
                HandleSetFillColor(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                HandleSetRgbStroke(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                HandleSetRgbFill(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                HandleSetCmykStroke(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                HandleSetCmykFill(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                HandleSetGrayStroke(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                HandleSetGrayFill(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                // Handled here without calling the base, so the matrix is multiplied into the CTM
                // only once.
                HandleConcatenateMatrix(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                HandleSetLineWidth(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                HandleSetLineCap(state, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                HandleSetLineJoin(state, doubleOperands);
            }
            else
            {
                // Text, font, state stack, XObject and inline image operators fall through, so
                // nested forms and fragment building work as in StoreResolver.
                base.HandleOperator(op, doubleOperands, objectOperands);
            }
        }

        /// <summary>
        /// Fill modes (fill, fill+clip, fill+stroke, fill+stroke+clip) get a Brush and stroke modes
        /// get a Pen, so the two fill-and-stroke modes get both and any other mode gets neither.
        /// Nothing is set while the matching colour space or colour is still null.
        /// </summary>
        protected override void RegisterBuilder(PdfTextFragment fragment, PdfGraphicsState state)
        {
            if (state.TextRenderingMode == PdfTextRenderingMode.FillText || state.TextRenderingMode == PdfTextRenderingMode.FillAndClipText ||
                state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
            {
                if (state.FillColorSpace != null && state.FillColor != null)
                {
                    if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        // A pattern colour space yields a pattern brush; any other space yields a
                        // solid brush built from the created colour.
                        fragment.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
                    }
                    else
                    {
                        fragment.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
                    }
                }
            }

            if (state.TextRenderingMode == PdfTextRenderingMode.StrokeText || state.TextRenderingMode == PdfTextRenderingMode.StrokeAndClipText ||
                state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
            {
                if (state.StrokeColorSpace != null)
                {
                    if (state.StrokeColor != null)
                    {
                        if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
                        {
                            fragment.Pen = new PdfPatternPen(state.StrokeColorSpace.CreateColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
                        }
                        else
                        {
                            fragment.Pen = new PdfPen(state.StrokeColorSpace.CreateColor(state.StrokeColor), state.LineWidth);
                        }

                        // These sit inside the same check that created the pen, so Pen is set
                        // before cap and join are copied.
                        fragment.Pen.LineCap = state.LineCap;
                        fragment.Pen.LineJoin = state.LineJoin;
                    }
                }
            }
        }

    }
}
