/*
 * Builds a rubber stamp annotation whose stamp name, color and opacity live in the annotation
 * dictionary. For standard stamp names, any change to name, color, opacity or rectangle rebuilds
 * the normal appearance. CreateAppearanceStream draws the uppercased name into a small text form,
 * then wraps it in an outer form stream. That outer stream holds an optional opacity graphics
 * state, a rounded border and the text scaled into a box sized from the rectangle. Setters write
 * their new value before calling CreateAppearanceStream, because it reads them back through the
 * properties.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a rubber stamp annotation.
	/// </summary>
	public class PdfRubberStampAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRubberStampAnnotation"/> class.
		/// </summary>
		public PdfRubberStampAnnotation()
		{
			// New stamps start as a Draft stamp on a one-unit rectangle in red RGB; this
			// constructor builds no appearance itself.
			this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.Stamp;
			this.AnnotationDictionary[PdfNames.Name] = PdfNames.Draft;
			this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			this.annotationType = PdfAnnotationType.RubberStamp;
		}
                /// <summary>
                /// Initializes a new instance of the <see cref="PdfRubberStampAnnotation"/> class.
                /// </summary>
                internal PdfRubberStampAnnotation(Core.Cos.PdfCosDictionary currentUrl)
                                : base(currentUrl)
		{
			// A loaded dictionary keeps its own Subtype, Name, Rect and C entries; only the
			// annotation type is set here.
			this.annotationType = PdfAnnotationType.RubberStamp;
		}

        internal override void CreateAppearanceStream()
        {
            this.isStandardAppearance = true;

            // With no /Name entry the getter yields an empty string, which becomes a single space
            // so the text form gets a measurable width.
            string name = string.IsNullOrEmpty(this.StampName) ? " " : this.StampName;
            name = name.ToUpper();

            PdfStandardFont currentBaseUrl = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
            // The text form is exactly as wide as the text and as tall as the font size, 10 units.
            PdfFormXObject queryURL = new PdfFormXObject(currentBaseUrl.GetTextWidth(name), currentBaseUrl.Size);

            PdfStringAppearanceOptions classNames = new PdfStringAppearanceOptions();
            classNames.Font = currentBaseUrl;
            classNames.Brush = new PdfBrush(this.Color);
            PdfStringLayoutOptions parseObjectLiteral = new PdfStringLayoutOptions();
            // The centre point, combined with centre and middle alignment, places the string in
            // the middle of the text form.
            parseObjectLiteral.X = queryURL.Width / 2;
            parseObjectLiteral.Y = queryURL.Height / 2;
            parseObjectLiteral.HorizontalAlign = PdfStringHorizontalAlign.Center;
            parseObjectLiteral.VerticalAlign = PdfStringVerticalAlign.Middle;
            queryURL.Graphics.DrawString(name, classNames, parseObjectLiteral);

            queryURL.Graphics.CompressAndClose();

            PdfCosStream propValue = new PdfCosStream();

            propValue[PdfNames.Type] = PdfNames.XObject;
            propValue[PdfNames.Subtype] = PdfNames.Form;
            propValue[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosDictionary showMenu = new PdfCosDictionary();
            // The text form is registered under /StampText so the outer content stream can paint
            // it by that name.
            showMenu["/StampText"] = queryURL.ContentStreamContainer;

            PdfCosArray baseHtmlElement = new PdfCosArray();
            baseHtmlElement.Add(PdfNames.PDF);

            PdfCosDictionary element = new PdfCosDictionary();
            element[PdfNames.ProcSet] = baseHtmlElement;
            element[PdfNames.XObject] = showMenu;

            string loadInputStream = "";

            // Only opacities from 0 up to but not including 1 add a graphics state; for 1 or
            // out-of-range values the content starts empty.
            if (this.Opacity < 1.0 && this.Opacity >= 0.0)
            {
                PdfCosDictionaryContainer updateQueue = new PdfCosDictionaryContainer();
                updateQueue[PdfNames.Type] = PdfNames.ExtGState;
                updateQueue[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                updateQueue[PdfNames.ca] = new PdfCosNumber(this.Opacity);

                PdfCosDictionary normalizeKey = new PdfCosDictionary();
                normalizeKey["/Opacity"] = updateQueue;

                element[PdfNames.ExtGState] = normalizeKey;

                // This gs operator goes first in the stream, so the border and the text are both
                // drawn with the reduced stroke (CA) and fill (ca) alpha.
                loadInputStream = "/Opacity gs\r\n";
            }

            propValue[PdfNames.Resources] = element;

            propValue.InternalStream = new PdfBlockStream();

            FileHelper.BatchBuildStream(propValue.InternalStream, loadInputStream);

            double[] decodeBCE = this.RawRectangle.GetDoubleArray();
            // The box starts at the origin and uses absolute differences, so reversed corners
            // still give a positive size: for [100,200,40,250] it is 60 by 50.
            double[] offsetHeight = { 0, 0, Math.Abs(decodeBCE[2] - decodeBCE[0]), Math.Abs(decodeBCE[3] - decodeBCE[1]) };

            // For quarter turns the box sides swap, so 60 by 50 becomes 50 by 60; 180 or 0 keeps
            // them.
            if (this.Rotation == 90 || this.Rotation == -90 || this.Rotation == 270 || this.Rotation == -270)
            {
                double dp = offsetHeight[2];
                offsetHeight[2] = offsetHeight[3];
                offsetHeight[3] = dp;
            }

            propValue[PdfNames.BBox] = new PdfCosArray(offsetHeight);

            double[] normalizeOrResampleObj = WindowScope.GetRotationOffsetMatrix(offsetHeight, this.Rotation);
            propValue[PdfNames.Matrix] = new PdfCosArray(normalizeOrResampleObj);

            // All drawing lives here, so with no color the stream holds at most the gs line and is
            // neither deflated nor marked with a Filter.
            if (this.Color != null)
            {
                // k is the number of components written into doubleBuffer; the same values serve
                // both stroke and fill.
                int k = this.Color.WriteComponents(this.doubleBuffer, 0);
                WindowScope.WriteStrokeColorSpace(propValue.InternalStream, this.Color.ColorSpace.ColorSpaceName);
                WindowScope.WriteStrokeColor(propValue.InternalStream, this.Color.ColorSpace, this.doubleBuffer, 0, k);
                WindowScope.WriteFillColorSpace(propValue.InternalStream, this.Color.ColorSpace.ColorSpaceName);
                WindowScope.WriteFillColor(propValue.InternalStream, this.Color.ColorSpace, this.doubleBuffer, 0, k);

                WindowScope.WriteLineWidth(propValue.InternalStream, 1);
                // The border is inset 1 unit on each side with corner radii of 5, so its 1-unit
                // line stays inside the box.
                WindowScope.WriteCurvedCornerRectangle(propValue.InternalStream, 1, 1, offsetHeight[2] - 2, offsetHeight[3] - 2, 5, 5, 0);
                WindowScope.WriteStroke(propValue.InternalStream);
                // This flips the vertical axis and shifts it by 10, the text form's height.
                WindowScope.WriteTransform(propValue.InternalStream, 1, 0, 0, -1, 0, 10);
                // The text form is placed 4 units in and scaled to the box minus 8 across and the
                // full height. For a 60 by 50 box and 40-unit text, that gives scales of 1.3 and
                // 5.
                WindowScope.WriteImageXObject(propValue.InternalStream, "/StampText", 4, 0, queryURL.Width, queryURL.Height, 0, (offsetHeight[2] - 8) / queryURL.Width, offsetHeight[3] / queryURL.Height, 1, 1);

                // Compression comes after every write, and the Filter entry must accompany it so
                // readers inflate the data.
                propValue.InternalStream = PluginHelper.DeflateData((Stream)propValue.InternalStream);
                propValue[PdfNames.Filter] = PdfNames.FlateDecode;
            }

            PdfCosDictionary contextMenu = new PdfCosDictionary();
            // A new AP dictionary replaces any previous one, so only the normal (N) appearance
            // remains.
            contextMenu[PdfNames.N] = propValue;
            this.AnnotationDictionary[PdfNames.AP] = contextMenu;
            this.appearance = new PdfAnnotationAppearance(propValue);
        }

		/// <summary>
		/// Gets or sets name of the stamp.
		/// </summary>
		/// <remarks>
		/// <para>Name of the stamp can be changed only for standard stamps: Approved, AsIs, Confidential, Departmental, Draft, Experimental, Expired, Final, ForComment, ForPublicRelease, NotApproved, NotForPublicRelease, Sold, TopSecret.</para>
		/// <para>When changing name of the custom stamp stamp appearance will not be updated.</para>
		/// </remarks>
		public string StampName
		{
			get
			{
                // The stored name keeps its leading slash, which Substring(1) strips before
                // unescaping; a missing entry defaults to "/".
                return AssemblySerializer.UnescapeName(this.AnnotationDictionary.GetKeyValueAsString("/Name", "/").Substring(1));
			}

			set
			{
				// An empty string is rejected with the same exception as null.
				if (value == null || value == "")
				{
                    throw new ArgumentNullException("StampName cannot be null or empty.");
				}

                // Assigning the current name does nothing, so no rebuild happens.
                if (value != this.StampName)
                {
                    // Standard names are stored as they are and redrawn. Custom names are escaped
                    // and stored, but the existing appearance is left unchanged.
                    if (PdfRubberStampAnnotationName.IsStandardStampName(value))
                    {
                        this.AnnotationDictionary[PdfNames.Name] = PdfNames.GetMatchingName("/" + value);
                        this.CreateAppearanceStream();
                    }
                    else
                    {
                        this.AnnotationDictionary[PdfNames.Name] = PdfNames.GetMatchingName("/" + AssemblySerializer.EscapeName(value));
                    }
                }
			}
		}

		/// <summary>
		/// Gets or sets opacity of the markup annotation.
		/// </summary>
		public override double Opacity
		{
			get
			{
				return base.Opacity;
			}

			set
			{
				// An unchanged value skips both the write and the rebuild; custom stamps keep
				// their appearance.
				if (this.Opacity != value)
				{
					base.Opacity = value;

                    if (PdfRubberStampAnnotationName.IsStandardStampName(this.StampName))
                    {
                        this.CreateAppearanceStream();
                    }
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the annotation.
		/// </summary>
		/// <remarks>
		/// <para>That color is used as the background color for the annotation's icon or as the border color.</para>
		/// <para>Note that changing the color may not change the color of the annotation in the document because it may be drawn from its appearance stream.</para>
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException">Value being assigned have invalid color space.</exception>
		public PdfColor Color
		{
			get
			{
				PdfColor willCookValue = null;
				// The C array length picks the color type: 1 is gray, 3 is RGB and 4 is CMYK; any
				// other length, or no array, returns null.
				PdfCosArray jsObject = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;

				if (jsObject != null)
				{
					double[] modifyModuleName = jsObject.ToDoubleArray();

					switch (modifyModuleName.Length)
					{
						case 1:

							willCookValue = new PdfGrayColor(modifyModuleName[0]);
							break;

						case 3:
							// Components from 0 to 1 are scaled to bytes with rounding, so 0.5
							// gives 255 × 0.5 + 0.5 = 128.
							willCookValue = new PdfRgbColor((byte)(255 * modifyModuleName[0] + 0.5), (byte)(255 * modifyModuleName[1] + 0.5), (byte)(255 * modifyModuleName[2] + 0.5));
							break;

						case 4:
							willCookValue = new PdfCmykColor(modifyModuleName[0], modifyModuleName[1], modifyModuleName[2], modifyModuleName[3]);
							break;
					}
				}

				return willCookValue;
			}

			set
			{
				if (value != null)
				{
                    // Other color spaces throw before the dictionary is touched, so C keeps its
                    // old value.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("Color", "Color must be Gray, RGB or CMYK.");
					}

					double[] updateReference = value.ComponentArray;
					this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(updateReference);
				}
				else
				{
					// Clearing C makes a rebuilt standard appearance skip the border and text
					// drawing.
					this.AnnotationDictionary[PdfNames.C] = null;
				}

				// The appearance is rebuilt only for standard stamp names, like the Opacity and
				// rectangle setters.
				if (PdfRubberStampAnnotationName.IsStandardStampName(this.StampName))
				{
					this.CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets bounding box, in user space. Box contains annotation's visible rectangle after taking into account the <see cref="PdfStandardRectangle"/> array entries.
		/// </summary>
		internal override PdfStandardRectangle RawRectangle
		{
			get
			{
				return base.RawRectangle;
			}

			set
			{
				// The base value is set first because CreateAppearanceStream reads RawRectangle to
				// size the box.
				base.RawRectangle = value;

                if (PdfRubberStampAnnotationName.IsStandardStampName(this.StampName))
                {
                    this.CreateAppearanceStream();
                }
			}
		}
	}
}
