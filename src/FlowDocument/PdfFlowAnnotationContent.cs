/*
 * Places a PDF annotation as one block in flowing content. LayoutContent works out the
 * annotation's size from its own rectangle, from fixed dimensions or from percentages of the
 * available area. It then positions the annotation by the alignment settings and fills three
 * rectangles: the annotation box, the box with inner margins and the box with outer margins.
 * GetContentHeight and SplitContent run that layout after ResetLayout and read its result.
 * DrawContent later takes the same rectangles, attaches the annotation to the page and links it
 * into the structure element made by AddStructureElements.
 */
using System;



using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowAnnotationContent : PdfFlowContent
    {
        private PdfAnnotation annotation;
        /// <summary>
        /// Result of the last LayoutContent call: 1 when the annotation is placed, -1 when it
        /// overflows on the first pass after ResetLayout.
        /// </summary>
        private int layoutResult;
        /// <summary>
        /// Counts LayoutContent calls since ResetLayout; GetContentHeight and SplitContent set it
        /// back to 0 after their own measuring pass.
        /// </summary>
        private int layoutPassCount;
        /// <summary>
        /// When true, AnnotationWidth and AnnotationHeight are percentages of the width and height
        /// passed to LayoutContent rather than absolute sizes.
        /// </summary>
        private bool sizeIsRelative;

        /// <summary>
        /// A value of 0 means the dimension is derived. If both are 0 the annotation keeps its own
        /// rectangle size; if only one is 0, it follows from the other through the annotation's
        /// aspect ratio.
        /// </summary>
        private double annotationWidth;
        private double annotationHeight;
        private PdfGraphicAlign horizontalAlign;
        private PdfGraphicAlign verticalAlign;

        /// <summary>
        /// Both dimensions are 0, so layout uses the size of the annotation's current visual
        /// rectangle.
        /// </summary>
        public PdfFlowAnnotationContent(PdfAnnotation annotation):this(annotation,0.0, 0.0)
        {
        }

        public PdfFlowAnnotationContent(PdfAnnotation annotation,double width,double height)
        {
            if (annotation == null)
            {
                throw new ArgumentNullException("annotation");
            }
            this.annotation = annotation;
            this.annotationWidth = width;
            this.annotationHeight = height;
            this.layoutPassCount = 0;
            this.sizeIsRelative = false;
            this.horizontalAlign = PdfGraphicAlign.Near;
            this.verticalAlign = PdfGraphicAlign.Near;
        }


        public bool SizeIsRelativeToAvailableSpace
        {
            get
            {
                return sizeIsRelative;
            }
            set
            {
                sizeIsRelative = value;
            }
        }


        public double AnnotationWidth
        {
            get
            {
                return annotationWidth;
            }
            set
            {
                // Negative sizes are rejected; 0 is allowed and makes the dimension derived, as
                // described for the fields.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("AnnotationWidth");
                }
                annotationWidth = value;
            }
        }

        public double AnnotationHeight
        {
            get
            {
                return annotationHeight;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("AnnotationHeight");
                }
                annotationHeight = value;
            }
        }

        public PdfGraphicAlign HorizontalAlign
        {
            get
            {
                return horizontalAlign;
            }
            set
            {
                horizontalAlign = value;
            }
        }

        public PdfGraphicAlign VerticalAlign
        {
            get
            {
                return verticalAlign;
            }
            set
            {
                verticalAlign = value;
            }
        }

        public override double GetContentHeight(double width)
        {
            // The measured height is cached per width: a repeated call with the same width returns
            // contentHeight without laying out again.
            if (widthForContentHeight != width)
            {
                widthForContentHeight = width;
                double offsetY = 0.0;
                PdfVisualRectangle[] rarray = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
                this.ResetLayout();
                // The near-unlimited height keeps the absolute-size height check from failing, so
                // width is what decides an overflow here.
                this.LayoutContent(0.0, 0.0, width, 999999999.0, rarray, ref offsetY);
                layoutPassCount = 0;
                // The third rectangle includes the outer margins, so the reported height covers
                // the annotation and all margins. When layout returns -1 the padding size stays
                // zero, and this height is only the top and bottom outer margins.
                contentHeight = rarray[2].Height;
            }
            return contentHeight;
        }


        /// <summary>
        /// An annotation is never divided. It goes whole into the first slot, meaning it is placed
        /// in this area, or whole into the second slot, meaning it moves on to the next area.
        /// </summary>
        internal override PdfFlowContent[] SplitContent(double width, double height)
        {
            PdfFlowContent[] rarray = new PdfFlowContent[2];
            double offsetY = 0;
            PdfVisualRectangle[] rarray_ = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
            // Resetting first makes this call the first pass, so an overflow comes back as -1
            // instead of being placed anyway.
            this.ResetLayout();
            int flag_ = this.LayoutContent(0.0, 0.0, width, height, rarray_, ref offsetY);
            layoutPassCount = 0;
            if (flag_ == 1)
            {
                rarray[0] = this;
                rarray[1] = null;
            }
            else
            {
                rarray[0] = null;
                rarray[1] = this;
            }
            return rarray;

        }

        internal override void ResetLayout()
        {
            layoutPassCount = 0;
        }

        /// <summary>
        /// Returns 1 when the content is placed and -1 on overflow at the first pass; offsetY
        /// receives the vertical space consumed. The three entries of rarry are overwritten with
        /// the annotation box, the inner-margin box and the outer-margin box, all offset by x and
        /// y.
        /// </summary>
        internal override int LayoutContent(double x, double y, double width, double height, PdfVisualRectangle[] rarry, ref double offsetY)
        {
            PdfPoint offset_ = new PdfPoint();
            PdfSize size_ = new PdfSize();

            PdfPoint paddingOffset_ = new PdfPoint();
            PdfSize paddingSize_ = new PdfSize();

            offsetY = 0.0;
            // layoutPassCount is 1 only on the first attempt after ResetLayout, so overflow is marked
            // -1 only there; later passes keep 1.
            layoutPassCount++;
            // 获取注释大小
            double imageWidth_ = annotation.VisualRectangle.Width;
            double imageHeight_ = annotation.VisualRectangle.Height;
            // Aspect ratio of the annotation's own rectangle; for example, a 200 by 100 rectangle
            // gives 2.
            double imageRatio = imageWidth_*1.0f / imageHeight_;
            if ((this.annotationWidth == 0.0) && (this.annotationHeight == 0.0))
            {
                size_.Width = imageWidth_;
                size_.Height = imageHeight_;
            }
            else
            {
                
                // Relative sizes are percentages: with an available width of 400 and
                // AnnotationWidth 25, the width is 100.
                if (this.sizeIsRelative)
                {// 相对
                    size_.Width = width * this.annotationWidth / 100;
                    size_.Height = height * this.annotationHeight / 100;
                }
                else
                {
                    size_.Width = this.annotationWidth;
                    size_.Height = this.annotationHeight;
                }
                // A zero height follows from the width: width 100 with ratio 2 gives height 50. A
                // zero width likewise becomes height times ratio.
                if (this.annotationHeight == 0)
                {
                    size_.Height = size_.Width / (imageRatio);
                }
                else if (this.annotationWidth == 0)
                {
                    size_.Width = size_.Height * imageRatio;
                }
            }

            // Starts as placed; only the first-pass overflow checks below change it.
            layoutResult = 1;

            // The width must fit together with both inner and outer margins on left and right; the
            // height test that follows adds only the top margins.
            if ((size_.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right) > width)
            {// 宽度超出
                if (layoutPassCount == 1)
                {// 位于区域的开始处
                    layoutResult = -1;
                }
            }
            else if ((size_.Height + InnerMargins.Top + OuterMargins.Top) > height)
            {// 高度超出
                if (layoutPassCount == 1)
                {// 位于区域的开始处
                    layoutResult = -1;
                }
            }
            // On overflow the offsets and padding size stay zero, so the rectangles below keep the
            // computed size but sit at x and y with an empty padding box.
            if (layoutResult == 1)
            {
                paddingSize_.Width = size_.Width + InnerMargins.Left + InnerMargins.Right;
                paddingSize_.Height = (size_.Height + InnerMargins.Top + InnerMargins.Bottom);

                switch (horizontalAlign)
                {
                    case PdfGraphicAlign.Near:
                        offset_.X = OuterMargins.Left + InnerMargins.Left;
                        break;
                    // Centred placement is clamped so the annotation never starts left of its
                    // inner and outer left margins; for example, width 300 and size 100 give an
                    // offset of 100.
                    case PdfGraphicAlign.Center:
                        offset_.X = (width - size_.Width) / 2;
                        if (offset_.X < InnerMargins.Left + OuterMargins.Left)
                        {
                            offset_.X = InnerMargins.Left + OuterMargins.Left;
                        }
                        break;
                    // Far alignment measures from the full available width and keeps the right
                    // edge inside the right inner and outer margins.
                    case PdfGraphicAlign.Far:
                        offset_.X = width - size_.Width - InnerMargins.Right - OuterMargins.Right;
                        break;
                }

                switch (verticalAlign)
                {
                    case PdfGraphicAlign.Near:
                        offset_.Y = OuterMargins.Top + InnerMargins.Top;
                        // Near vertical alignment consumes only the annotation height plus all
                        // four vertical margins, while Center and Far consume the whole available
                        // height.
                        offsetY = size_.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
                        break;
                    case PdfGraphicAlign.Center:
                        offset_.Y = (height - size_.Height) / 2;
                        if (offset_.Y < InnerMargins.Top + OuterMargins.Top)
                        {
                            offset_.Y = InnerMargins.Top + OuterMargins.Top;
                        }
                        offsetY = height;
                        break;
                    case PdfGraphicAlign.Far:
                        offset_.Y = height - size_.Height - InnerMargins.Bottom - OuterMargins.Bottom;
                        offsetY = height;
                        break;
                }
                // The padding box starts one inner margin before the annotation box, both
                // horizontally and vertically.
                paddingOffset_.X = offset_.X - InnerMargins.Left;
                paddingOffset_.Y = offset_.Y - InnerMargins.Top;
            }

            // 输出情况
            rarry[0].Left = x + offset_.X;
            rarry[0].Top = y + offset_.Y;
            rarry[0].Width = size_.Width;
            rarry[0].Height = size_.Height;

            rarry[1].Left = x + paddingOffset_.X;
            rarry[1].Top = y + paddingOffset_.Y;
            rarry[1].Width = paddingSize_.Width;
            rarry[1].Height = paddingSize_.Height;

            // 外边距信息
            rarry[2].Left = x + paddingOffset_.X - OuterMargins.Left;
            rarry[2].Top = y + paddingOffset_.Y - OuterMargins.Top;
            rarry[2].Width = paddingSize_.Width + OuterMargins.Left + OuterMargins.Right;
            rarry[2].Height = paddingSize_.Height + OuterMargins.Top + OuterMargins.Bottom;

            return layoutResult;
        }

        /// <summary>
        /// Expects the rectangles LayoutContent filled: rarry[1] bounds the background and rarry[0]
        /// gives the annotation's position.
        /// </summary>
        internal override void DrawContent(PdfGraphics graphics, double x, double y, double width, double height, PdfVisualRectangle[] rarry)
        {
            OnBeforeContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, rarry);
            // 绘制背景
            if (Background != null)
            {
                // The background is marked as an artifact, which keeps it out of the tagged
                // structure.
                graphics.BeginArtifactMarkedContent();
                graphics.DrawRectangle(Background, rarry[1].Left, rarry[1].Top, rarry[1].Width, rarry[1].Height);
                graphics.EndMarkedContent();
            }

            PdfPage page_ = graphics.GraphicsContainer as PdfPage;
            if (page_ != null)
            {

                // The annotation object itself is added to the page and then positioned.
                page_.Annotations.Add(annotation);
                // Text and file attachment annotations take only the top-left corner of the layout
                // box as their Location. Every other annotation is given the whole box as its
                // visual rectangle.
                if (annotation is PdfTextAnnotation)
                {
                    (annotation as PdfTextAnnotation).Location = new PdfPoint(rarry[0].Left, rarry[0].Top);
                }
                else if (annotation is PdfFileAttachmentAnnotation)
                {
                    (annotation as PdfFileAttachmentAnnotation).Location = new PdfPoint(rarry[0].Left, rarry[0].Top);
                }
                else
                {
                    annotation.VisualRectangle = rarry[0];
                }
                // structureElement exists only after AddStructureElements, so the link to the
                // annotation on this page is recorded only if that ran before drawing.
                if (structureElement != null)
                {
                    PdfObjectReference ref_ = new PdfObjectReference();
                    ref_.Page = page_;
                    ref_.Stream = annotation.CosDictionary as PdfCosDictionaryContainer;
                    structureElement.AppendChild(ref_);
                }
            }
            OnAfterContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, rarry);
        }
        /// <summary>
        /// Creates the Annot element once and reuses it on later calls, appending it under the
        /// given parent each time.
        /// </summary>
        internal override void AddStructureElements(PdfStructureElement parent)
        {
            if (structureElement == null)
            {
                structureElement = new PdfStructureElement("Annot");
            }
            parent.AppendChild(structureElement);
        }
    }
}
