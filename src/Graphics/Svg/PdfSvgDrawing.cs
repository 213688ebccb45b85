/*
 * Turns an SVG document, read from a stream into an XML tree, into the drawing content of a PDF
 * form XObject. The constructor loads the XML and checks that the root is svg. RenderSvgDrawing
 * runs once: it reads the root's width, height and viewBox, sets the form's bounding box, and
 * walks the element tree recursively. Each element goes through three steps in order: an open step
 * that saves graphics state and applies its transform and clip, a render step that draws it, and a
 * close step that restores the state. Path data goes through a character-by-character tokenizer
 * whose numbers are fed to path-building calls one command at a time. Text uses four default
 * fonts, whose size and decorations are changed for each span and reset afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Svg
{

	/// <summary>
	/// Represents Adobe PDF Form XObject created from SVG (Scalable Vector Graphics) document.
	/// </summary>
	public class PdfSvgDrawing : PdfFormXObject
	{
		//------------------------------------------------------------
		//
		//  Public Constructors
		//
		//------------------------------------------------------------

		#region public PdfSvgDrawing(Stream stream)
		/// <summary>
		/// Initializes a new instance of the PdfSvgDrawing class.
		/// </summary>
		/// <param name="stream">The stream with source SVG data.</param>
		public PdfSvgDrawing(Stream stream) : base(1, 1) //default 1x1, width and height can be changed after RenderSvgDrawingis called
		{
			// Loading happens here, so an ArgumentException for a root that is not an svg element
			// is raised by the constructor. Nothing is drawn until RenderSvgDrawing is called.
			SetupFromStream(stream);
			// With this left null, CreateImg receives null as the base directory for every image
			// reference.
			_svgDrawingDocumentDirectory = null;
		}

		#endregion

		//------------------------------------------------------------
		//
		//  Internal Properties
		//
		//------------------------------------------------------------

		internal bool IsSvgDrawingRendered { get { return _isSvgDrawingRendered; } }

		//------------------------------------------------------------
		//
		//  Private Methods
		//
		//------------------------------------------------------------

		#region private void SetupFromStream(Stream stream)

		void SetupFromStream(Stream stream)
		{
			// The same four font objects are shared by every text span. RenderTextSpan sets Size,
			// Underline and Strikethrough on them while drawing and then puts Size back and clears
			// both decorations. A font assigned through the properties is changed the same way.
			_defaultRegularFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			_defaultBoldFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
			_defaultItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaItalic, 10);
			_defaultBoldItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBoldItalic, 10);

			// Stays false until RenderSvgDrawing runs, which lets that method render only once.
			_isSvgDrawingRendered = false;

			_svgDataSource = new XmlDocument();
			_svgDataSource.Load(stream);
			// Supplies the name objects used as keys for every attribute and style lookup below.
			_nameCache = new XmlNameCache();

			// Holds each element for which RenderTransformStreamFor saved graphics state, so that
			// CloseTransformStreamFor restores only for those elements and the saves and restores
			// stay balanced.
			_disabledClasses = new Dictionary<XmlNode, bool>();

			// Only the local name is compared, so a prefixed root such as svg:svg also passes.
			if (_svgDataSource.Root == null || _svgDataSource.Root.Name.LocalName != "svg")
			{
				throw new ArgumentException("<svg> root node is missing.");
			}
		}

		#endregion

		//------------------------------------------------------------
		//
		//  Public Properties
		//
		//------------------------------------------------------------

		#region  PdfFont DefaultRegularFont {get; set;}
		/// <summary>
		/// Gets or sets the default PdfFont for regular text.
		/// </summary>
		public PdfFont DefaultRegularFont { get { return _defaultRegularFont; } set { _defaultRegularFont = value; } }
		#endregion

		#region  PdfFont DefaultBoldFont {get; set;}
		/// <summary>
		/// Gets or sets the default PdfFont for bold text.
		/// </summary>
		public PdfFont DefaultBoldFont { get { return _defaultBoldFont; } set { _defaultBoldFont = value; } }
		#endregion

		#region PdfFont DefaultItalicFont {get; set;}
		/// <summary>
		/// Gets or sets the default PdfFont for italic text.
		/// </summary>
		public PdfFont DefaultItalicFont { get { return _defaultItalicFont; } set { _defaultItalicFont = value; } }
		#endregion

		#region PdfFont DefaultBoldItalicFont {get; set;}
		/// <summary>
		/// Gets or sets the default PdfFont for bold italic text.
		/// </summary>
		public PdfFont DefaultBoldItalicFont { get { return _defaultBoldItalicFont; } set { _defaultBoldItalicFont = value; } }
		#endregion

		//------------------------------------------------------------
		//
		//  Public Methods
		//
		//------------------------------------------------------------

		#region public void RenderSvgDrawing()
		/// <summary>
		/// Renders SVG drawing. Multiply calling of this methods has no effect.
		/// </summary>
		public void RenderSvgDrawing()
		{
			// Repeat calls return at once, because the flag never goes back to false.
			if (!_isSvgDrawingRendered)
			{
				// The flag is set before ReadSVG runs, so a second call does nothing even if the
				// first one threw partway through.
				_isSvgDrawingRendered = true;

				ReadSVG(_svgDataSource.Root);
			}
		}

		#endregion

		//-------------------------------------
		//
		//  PdfSvgDrawing
		//
		//-------------------------------------

		private XmlDocument _svgDataSource;
		/// <summary>
		/// Caches the attribute name objects, so each lookup reuses the same key instead of
		/// building a new one.
		/// </summary>
		private XmlNameCache _nameCache;
		private bool _isSvgDrawingRendered;
		/// <summary>
		/// Maps an element to true while its open step holds a saved graphics state that its close
		/// step must restore.
		/// </summary>
		private Dictionary<XmlNode, bool> _disabledClasses;
		/// <summary>
		/// Holds the elements on the current recursion path. A use element that points back at one
		/// of its own ancestors is then skipped instead of recursing without end.
		/// </summary>
		private HashSet<XmlNode> _renderingElements = new HashSet<XmlNode>();
		/// <summary>
		/// Never set to anything but null in this class.
		/// </summary>
		private string _svgDrawingDocumentDirectory    ;
		private PdfFont _defaultRegularFont;
		private PdfFont _defaultBoldFont;
		private PdfFont _defaultItalicFont;
		private PdfFont _defaultBoldItalicFont;


		/// <summary>
		/// Sizes the form from the root element and renders its children into it. The children go
		/// either straight into this form or into a nested form the size of the viewBox.
		/// </summary>
		private void ReadSVG(XmlNode cursor)
		{
			double width = 0;
			double height = 0;
			double viewboxOffsetX = 0;
			double viewboxOffsetY = 0;
			double viewboxWidth = 0;
			double viewboxHeight = 0;

			bool percentWidth = false;
			bool percentHeight = false;

			// The out flag reports whether the value was a percentage. In that case the number is
			// later taken as a percentage of the viewBox width or height.
			double svgWidth = SVGConverter.GetAttributeValue(cursor, _nameCache.GetName("width"), 0, out percentWidth);
			double svgHeight = SVGConverter.GetAttributeValue(cursor, _nameCache.GetName("height"), 0, out percentHeight);

			string viewBox = "";
			// A missing viewBox is expected to leave the string null, which skips parsing and
			// keeps all four viewBox values at 0.
			cursor.Attributes.TryGetValue(_nameCache.GetName("viewBox"), out viewBox);

			if (viewBox != null)
			{
				// Spaces and commas both separate the numbers. With fewer than four numbers all
				// viewBox values stay 0, and a number that fails to parse becomes 0, because
				// TryParse writes 0 on failure.
				string[] elements = viewBox.Split(new Char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
				if (elements.Length >= 4)
				{
					bool boo = double.TryParse(elements[0], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out viewboxOffsetX);
					boo = double.TryParse(elements[1], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out viewboxOffsetY);
					boo = double.TryParse(elements[2], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out viewboxWidth);
					boo = double.TryParse(elements[3], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out viewboxHeight);
				}
			}

			if (svgWidth <= 0)
			{
				// With no usable width, the drawing width comes from the viewBox. It is the third
				// viewBox number. For example, "10 10 100 50" gives 100.
				svgWidth = viewboxWidth;
			}
			else if (percentWidth)
			{
				// A percentage width is taken as a share of the viewBox width. For example,
				// width="50%" with a viewBox width of 200 gives 100, and with no viewBox the
				// result is 0.
				svgWidth = svgWidth * viewboxWidth / 100;
			}

			if (svgHeight <= 0)
			{
				// Same rule as the width: a missing, zero or negative height falls back to the
				// fourth viewBox number.
				svgHeight = viewboxHeight;
			}
			else if (percentHeight)
			{
				// Works like the width: height="25%" with a viewBox height of 80 gives 20.
				svgHeight = svgHeight * viewboxHeight / 100;
			}

			// If either size is still zero or negative, nothing is drawn and the form keeps the
			// 1x1 size from the constructor.
			if (svgWidth > 0 && svgHeight > 0)
			{
				// The bounding box matches the computed drawing size, so the form shows exactly
				// the area from 0,0 to width,height.
				PdfCosArray pdfBBox = new PdfCosArray(new double[] { 0, 0, svgWidth, svgHeight });
				contentStreamContainer[PdfNames.BBox] = pdfBBox;

				// The form content starts in a new block stream. WindowScope writes its transform
				// for the drawing size into it before any element is drawn.
				this.Graphics.CurrentStream.InternalStream = new PdfBlockStream();
				WindowScope.WritePageRotationTransform(this.Graphics.CurrentStream.InternalStream, 0, 0, svgWidth, svgHeight, 0);

				// g is the target for the children. It becomes the nested form's graphics when a
				// viewBox is present.
				PdfGraphics g = Graphics;
				PdfSize targetSize = new PdfSize(svgWidth, svgHeight);

				if (viewboxWidth > 0 && viewboxHeight > 0)
				{
					// The scale is uniform and fits the whole viewBox inside the drawing. For
					// example, a 200x100 drawing with viewBox 0 0 100 100 gives min(2, 1) = 1, so
					// the content is not centred and keeps its top-left position.
					double scale = Math.Min(svgWidth / viewboxWidth, svgHeight / viewboxHeight);
					Graphics.ScaleTransform(scale, scale);
					PdfFormXObject xo = new PdfFormXObject(viewboxWidth, viewboxHeight);
					// The nested form is placed in the outer form first. From here on, its
					// Graphics receives every child element in viewBox units.
					Graphics.DrawFormXObject(xo, 0, 0, xo.Width, xo.Height);
					g = xo.Graphics;
					// The viewBox origin is moved to the form's origin.
					g.TranslateTransform(-viewboxOffsetX, -viewboxOffsetY);
					// Percentage coordinates of the children then refer to the viewBox size, not
					// the outer drawing size.
					targetSize = new PdfSize(xo.Width, xo.Height);
				}

				// Text nodes among these children are skipped inside RenderElement.
				for (int i = 0; i < cursor.ChildNodes.Count; i++)
				{
					RenderElement(g, cursor.ChildNodes[i], targetSize);
				}
			}
		}

		/// <summary>
		/// Renders one node and its subtree. The open step, the render step, the children and the
		/// close step run in that order, and parentEnvSize carries the base for percentage values
		/// down the tree.
		/// </summary>
		void RenderElement(PdfGraphics g, XmlNode domElement, PdfSize parentEnvSize)
		{
			// Text content is read through Content by the text span code, so bare text nodes draw
			// nothing here.
			if (domElement.Type == XmlNodeType.Text)
			{
				return;
			}
			// Definitions and clip paths are never drawn where they appear. A clip path is used
			// only when SetupClipPath reads it for an element that references it.
			if (domElement.Name.Value == "defs" || domElement.Name.Value == "clipPath")
			{
				return;
			}
			else if (domElement.Name.Value == "use")
			{
				// The use element is replaced by the element it references, so only the target's
				// own attributes apply. If GetElementById returns null, nothing is drawn.
				domElement = SVGConverter.GetElementById(domElement, _nameCache.GetName("xlink:href"));
			}

			// Add returns false when the element is already being rendered higher up the path,
			// which stops self-referencing use chains.
			if (domElement != null && _renderingElements.Add(domElement))
			{
				OpenElement(g, domElement);
				// For a nested svg, this returns the new viewport size, so its children resolve
				// percentages against that viewport.
				parentEnvSize = StartElement(g, domElement, parentEnvSize);

				for (int i = 0; i < domElement.ChildNodes.Count; i++)
				{
					RenderElement(g, domElement.ChildNodes[i], parentEnvSize);
				}

				CloseElement(g, domElement);
				// Removing the element after its close step lets the same element be rendered
				// again elsewhere, for example through a second use.
				_renderingElements.Remove(domElement);
			}
		}

		/// <summary>
		/// Applies the element's state changes before it is drawn. Unknown element names do nothing
		/// here, but RenderElement still renders their children.
		/// </summary>
		void OpenElement(PdfGraphics g, XmlNode domElement)
		{
			string elementName = domElement.Name.LocalName;
			switch (elementName)
			{
				case "g":
					OpenElementGroup(g, domElement);
					break;

				case "rect":
					OpenElementRect(g, domElement);
					break;

				case "circle":
					OpenElementCircle(g, domElement);
					break;

				case "ellipse":
					OpenElementEllipse(g, domElement);
					break;

				case "line":
					OpenElementLine(g, domElement);
					break;

				case "polyline":
				case "polygon":
					OpenElementPolyline(g, domElement);
					break;

				case "path":
					OpenElementPath(g, domElement);
					break;

				case "image":
					OpenElementImage(g, domElement);
					break;

				case "svg":
					OpenElementSVG(g, domElement);
					break;

				case "text":
					OpenElementText(g, domElement);
					break;
			}
		}

		/// <summary>
		/// Draws the element itself. It returns the size for percentage values inside the element,
		/// which is unchanged for every element except a nested svg.
		/// </summary>
		PdfSize StartElement(PdfGraphics g, XmlNode domElement, PdfSize parentEnvSize)
		{

			string elementName = domElement.Name.LocalName;
			switch (elementName)
			{
				case "rect":
					RenderElementRect(g, domElement, parentEnvSize);
					break;

				case "circle":
					RenderElementCircle(g, domElement);
					break;

				case "ellipse":
					RenderElementEllipse(g, domElement);
					break;

				case "line":
					RenderElementLine(g, domElement);
					break;

				case "polyline":
				case "polygon":
					RenderElementPolyline(g, domElement, elementName == "polygon");
					break;

				case "path":
					RenderElementPath(g, domElement);
					break;

				case "image":
					RenderElementImage(g, domElement);
					break;

				case "svg":
					parentEnvSize = RenderElementSVG(g, domElement);
					break;

				case "text":
					RenderElementText(g, domElement, parentEnvSize);
					break;
			}

			return parentEnvSize;
		}

		/// <summary>
		/// Undoes what the open step did. A g or svg element always restores, while shapes restore
		/// only if their open step saved.
		/// </summary>
		void CloseElement(PdfGraphics g, XmlNode domElement)
		{
			string elementName = domElement.Name.LocalName;
			switch (elementName)
			{
				case "svg":
					CloseElementSVG(g, domElement);
					break;

				case "g":
					CloseElementGroup(g, domElement);
					break;

				case "rect":
					CloseElementRect(g, domElement);
					break;

				case "circle":
					CloseElementCircle(g, domElement);
					break;

				case "ellipse":
					CloseElementEllipse(g, domElement);
					break;

				case "line":
					CloseElementLine(g, domElement);
					break;

				case "polyline":
				case "polygon":
					CloseElementPolyline(g, domElement);
					break;

				case "path":
					CloseElementPath(g, domElement);
					break;

				case "image":
					CloseElementImage(g, domElement);
					break;

				case "text":
					CloseElementText(g, domElement);
					break;
			}
		}

		//--------------------------------------------------------
		//
		//  Group Elements
		//
		//---------------------------------------------------------

		void OpenElementGroup(PdfGraphics g, XmlNode domElement)
		{
			// This save is matched by an unconditional restore in CloseElementGroup, so it happens
			// even when there is no transform or clip.
			g.SaveGraphicsState();
			PdfMatrix tm = SVGConverter.GetTransform(domElement, _nameCache.GetName("transform"));
			if (tm != null)
			{
				// The group transform is combined with the current matrix, so it affects all
				// children until the group closes.
				g.MultiplyTransform(tm.M11, tm.M12, tm.M21, tm.M22, tm.TX, tm.TY);
			}
			XmlNode clipPathNode = SVGConverter.GetClipPathElement(domElement, _nameCache.GetName("clip-path"));
			if (clipPathNode != null)
			{
				// The clip is set after the transform, so its coordinates are read in the group's
				// transformed space.
				this.SetupClipPath(g, domElement, clipPathNode);
			}
		}

		void CloseElementGroup(PdfGraphics g, XmlNode domElement)
		{
			g.RestoreGraphicsState();
		}

		//--------------------------------------------------------
		//
		//  Graphical Elements
		//
		//---------------------------------------------------------

		void OpenElementSVG(PdfGraphics g, XmlNode domElement)
		{
			// Everything the nested viewport sets up, including the viewport clip and the viewBox
			// scale and offset from RenderElementSVG, is undone by the restore in CloseElementSVG.
			g.SaveGraphicsState();
			XmlNode clipPathNode = SVGConverter.GetClipPathElement(domElement, _nameCache.GetName("clip-path"));
			if (clipPathNode != null)
			{
				this.SetupClipPath(g, domElement, clipPathNode);
			}
		}

		/// <summary>
		/// Maps a nested svg viewport onto its viewBox. It clips to the viewport, then translates
		/// and scales according to preserveAspectRatio. Only width and height are read, so the
		/// viewport always starts at the current origin.
		/// </summary>
		PdfSize RenderElementSVG(PdfGraphics g, XmlNode domElement)
		{
			double w = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("width"), 0);
			double h = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("height"), 0);
			// clip the content to the viewport
			PdfPath clipPath = new PdfPath();
			clipPath.AddRectangle(0, 0, w, h);
			// With a missing width or height, both default to 0, and the clip rectangle then has
			// zero size.
			g.SetClip(clipPath);
			// scale the coordinates to fit the viewBox
			string viewBox = "";
			bool hasViewBox = domElement.Attributes.TryGetValue(_nameCache.GetName("viewBox"), out viewBox); //  default viewBox size matches size of the current svg viewport.

			if (viewBox != null)
			{
				string[] elements = viewBox.Split(new Char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
				// A viewBox with fewer than four numbers applies no scaling, and the viewport size
				// is returned as the base for percentages.
				if (elements.Length < 4)
				{
					return new PdfSize(w, h);
				}
				double offsetX = 0;
				bool boo = double.TryParse(elements[0], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out offsetX);
				double offsetY = 0;
				boo = double.TryParse(elements[1], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out offsetY);
				double viewBoxW = 0;
				boo = double.TryParse(elements[2], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out viewBoxW);
				double viewBoxH = 0;
				boo = double.TryParse(elements[3], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out viewBoxH);
				// A zero or negative viewBox size skips all scaling but keeps the viewport clip.
				if (viewBoxW > 0 && viewBoxH > 0)
				{
					double viewBoxWidth = viewBoxW;
					double viewBoxHeight = viewBoxH;
					// Stays true when no alignment is given or the alignment is none. The viewBox
					// is then stretched separately in x and y below.
					bool graphicsScaled = true;
					string align = "";
					bool hasPreserveAspectRatio = domElement.Attributes.TryGetValue(_nameCache.GetName("preserveAspectRatio"), out align);
					if (align != null)
					{
						// Splits on single spaces. Three tokens are read as defer, align,
						// meetOrSlice. Two tokens are read either as defer and align, or as align
						// and meetOrSlice. One token is the alignment alone, and meet is the
						// default.
						string[] alignComp = align.Split(new Char[] { ' ' });
						string alignCommand = "none";
						string meetOrSlice = "meet";
						if (alignComp.Length >= 3)
						{
							alignCommand = alignComp[1].Trim();
							meetOrSlice = alignComp[2].Trim();
						}
						else if (alignComp.Length == 2)
						{
							if (alignComp[0].Trim() == "defer")
							{
								alignCommand = alignComp[1].Trim();
							}
							else
							{
								alignCommand = alignComp[0].Trim();
								meetOrSlice = alignComp[1].Trim();
							}
						}
						else if (alignComp.Length == 1)
						{
							alignCommand = alignComp[0].Trim();
						}

						if (alignCommand != "none")
						{
							// An empty alignment string, such as one produced by doubled spaces,
							// falls through to the stretching path.
							if (alignCommand != "")
							{
								graphicsScaled = false;
								double viewRatio = w / h;
								double aspectRatio = viewBoxWidth / viewBoxHeight;
								// The scales that would fit the viewport exactly on each axis.
								// Uniform scaling below picks one of them for both axes.
								double scaleX = w / viewBoxWidth;
								double scaleY = h / viewBoxHeight;
								// The viewBox is relatively wider than the viewport. Meet then
								// fits the width and leaves vertical slack; slice fills the height
								// and lets the width overflow.
								if (aspectRatio > viewRatio)
								{
									if (meetOrSlice == "meet")
									{
										// Here minScale equals scaleX, so the content spans the
										// full width. Only the Y part of the alignment moves it:
										// Mid by half the slack, Max by all of it.
										double minScale = Math.Min(scaleX, scaleY);
										switch (alignCommand)
										{
											case "xMinYMin":
												break;
											case "xMidYMin":
												break;
											case "xMaxYMin":
												break;
											case "xMinYMid":
												g.TranslateTransform(0, (h - minScale * viewBoxHeight) / 2);
												break;
											case "xMidYMid":
												g.TranslateTransform(0, (h - minScale * viewBoxHeight) / 2);
												break;
											case "xMaxYMid":
												g.TranslateTransform(0, (h - minScale * viewBoxHeight) / 2);
												break;
											case "xMinYMax":
												g.TranslateTransform(0, h - minScale * viewBoxHeight);
												break;
											case "xMidYMax":
												g.TranslateTransform(0, h - minScale * viewBoxHeight);
												break;
											case "xMaxYMax":
												g.TranslateTransform(0, h - minScale * viewBoxHeight);
												break;
										}
										// The translation above comes before the scale, so the
										// offsets are in viewport units rather than viewBox units.
										g.ScaleTransform(minScale, minScale);
									}
									else
									{
										// With slice, maxScale equals scaleY. The overflow (w
										// minus maxScale times the viewBox width) is negative, so
										// the Mid and Max alignments shift the content left, and
										// the viewport clip cuts off the excess.
										double maxScale = Math.Max(scaleX, scaleY);
										switch (alignCommand)
										{
											case "xMinYMin":
												break;
											case "xMinYMid":
												break;
											case "xMinYMax":
												break;
											case "xMidYMin":
												g.TranslateTransform((w - maxScale * viewBoxWidth) / 2, 0);
												break;
											case "xMidYMid":
												g.TranslateTransform((w - maxScale * viewBoxWidth) / 2, 0);
												break;
											case "xMidYMax":
												g.TranslateTransform((w - maxScale * viewBoxWidth) / 2, 0);
												break;
											case "xMaxYMin":
												g.TranslateTransform(w - maxScale * viewBoxWidth, 0);
												break;
											case "xMaxYMid":
												g.TranslateTransform(w - maxScale * viewBoxWidth, 0);
												break;
											case "xMaxYMax":
												g.TranslateTransform(w - maxScale * viewBoxWidth, 0);
												break;
										}
										g.ScaleTransform(maxScale, maxScale);
									}
								}
								else
								{
									if (meetOrSlice == "meet")
									{
										// The viewBox is relatively taller, or has the same shape,
										// so minScale equals scaleY and the slack is horizontal.
										// For example, a 200x100 viewport with a 100x100 viewBox
										// gives scale 1, and xMidYMid shifts right by (200 - 100)
										// / 2 = 50.
										double minScale = Math.Min(scaleX, scaleY);
										switch (alignCommand)
										{
											case "xMinYMin":
												break;
											case "xMinYMid":
												break;
											case "xMinYMax":
												break;
											case "xMidYMin":
												g.TranslateTransform((w - minScale * viewBoxWidth) / 2, 0);
												break;
											case "xMidYMid":
												g.TranslateTransform((w - minScale * viewBoxWidth) / 2, 0);
												break;
											case "xMidYMax":
												g.TranslateTransform((w - minScale * viewBoxWidth) / 2, 0);
												break;
											case "xMaxYMin":
												g.TranslateTransform(w - minScale * viewBoxWidth, 0);
												break;
											case "xMaxYMid":
												g.TranslateTransform(w - minScale * viewBoxWidth, 0);
												break;
											case "xMaxYMax":
												g.TranslateTransform(w - minScale * viewBoxWidth, 0);
												break;
										}
										g.ScaleTransform(minScale, minScale);
									}
									else
									{
										// Slice on a taller viewBox fills the width with maxScale
										// equal to scaleX. Y alignments then shift the content up
										// by part or all of the vertical overflow.
										double maxScale = Math.Max(scaleX, scaleY);
										switch (alignCommand)
										{
											case "xMinYMin":
												break;
											case "xMidYMin":
												break;
											case "xMaxYMin":
												break;
											case "xMinYMid":
												g.TranslateTransform(0, (h - maxScale * viewBoxHeight) / 2);
												break;
											case "xMidYMid":
												g.TranslateTransform(0, (h - maxScale * viewBoxHeight) / 2);
												break;
											case "xMaxYMid":
												g.TranslateTransform(0, (h - maxScale * viewBoxHeight) / 2);
												break;
											case "xMinYMax":
												g.TranslateTransform(0, h - maxScale * viewBoxHeight);
												break;
											case "xMidYMax":
												g.TranslateTransform(0, h - maxScale * viewBoxHeight);
												break;
											case "xMaxYMax":
												g.TranslateTransform(0, h - maxScale * viewBoxHeight);
												break;
										}
										g.ScaleTransform(maxScale, maxScale);
									}
								}
							}
						}
					}

					if (graphicsScaled)
					{
						// Non-uniform stretch. For example, a 200x100 viewport with a 100x100
						// viewBox scales by 2 in x and 1 in y.
						g.ScaleTransform(w / viewBoxW, h / viewBoxH);
					}
					// The viewBox origin is moved to the viewport's origin.
					g.TranslateTransform(-offsetX, -offsetY);
				}
			}

			// The viewport size, not the viewBox size, is returned as the percentage base for the
			// children.
			return new PdfSize(w, h);
		}

		void CloseElementSVG(PdfGraphics g, XmlNode domElement)
		{
			g.RestoreGraphicsState();
		}

		void OpenElementRect(PdfGraphics g, XmlNode domElement)
		{
			// Rect, circle, ellipse, line, poly shapes, path, image and text all open and close
			// through the shared transform and clip helpers.
			RenderTransformStreamFor(g, domElement);
		}

		/// <summary>
		/// Draws a rectangle with optional rounded corners. x and width are taken as percentages of
		/// the parent width when marked, and y and height as percentages of the parent height.
		/// </summary>
		void RenderElementRect(PdfGraphics g, XmlNode domElement, PdfSize parentEnvSize)
		{
			bool pw = false;
			double x = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("x"), 0, out pw);
			if (pw)
			{
				// For example, x="10%" inside a parent 300 units wide gives 30.
				x = x * parentEnvSize.Width / 100;
			}
			bool ph = false;
			double y = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("y"), 0, out ph);
			if (ph)
			{
				y = y * parentEnvSize.Height / 100;
			}

			bool wp = false;
			double w = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("width"), 0, out wp);
			if (wp)
			{
				w = w * parentEnvSize.Width / 100;
			}
			bool hp = false;
			double h = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("height"), 0, out hp);
			if (hp)
			{
				h = h * parentEnvSize.Height / 100;
			}

			// Corner radii are read as plain numbers with no percentage handling.
			double rx = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("rx"), 0);
			double ry = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("ry"), 0);
			PdfPen pen = null;
			PdfBrush brush = null;
			// Pen and brush are resolved before the size check, so they are looked up even for a
			// rectangle that is then not drawn.
			SVGConverter.GetPenBrush(domElement, _nameCache.GetName("stroke"), _nameCache.GetName("fill"), new PdfVisualRectangle(x, y, w, h), out pen, out brush);

			// A width or height of zero or less draws nothing, whatever the radii.
			if (w > 0 && h > 0)
			{
				if (rx > 0 || ry > 0)
				{
					if (rx <= 0)
					{
						// A missing radius borrows the other one, and each is then capped at half
						// the side it rounds. For example, w 40, h 20, rx 15 and no ry give rx 15
						// and ry 10.
						rx = ry;
					}
					if (ry <= 0)
					{
						ry = rx;
					}

					if (rx > w / 2)
					{
						rx = w / 2;
					}
					if (ry > h / 2)
					{
						ry = h / 2;
					}
					// The radii are doubled because this call takes the full width and height of
					// the corner ellipse.
					g.DrawRoundRectangle(pen, brush, x, y, w, h, rx * 2, ry * 2);
				}
				else
				{
					g.DrawRectangle(pen, brush, x, y, w, h);
				}
			}
		}

		void CloseElementRect(PdfGraphics g, XmlNode domElement)
		{
			CloseTransformStreamFor(g, domElement);
		}

		void OpenElementCircle(PdfGraphics g, XmlNode domElement)
		{
			RenderTransformStreamFor(g, domElement);
		}

		void RenderElementCircle(PdfGraphics g, XmlNode domElement)
		{
			double cx = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("cx"), 0);
			double cy = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("cy"), 0);
			double r = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("r"), 0);

			PdfPen pen = null;
			PdfBrush brush = null;
			// The circle is described by its bounding square. For example, cx 50, cy 50, r 10 give
			// the square 40, 40, 20, 20.
			SVGConverter.GetPenBrush(domElement, _nameCache.GetName("stroke"), _nameCache.GetName("fill"), new PdfVisualRectangle(cx - r, cy - r, 2 * r, 2 * r), out pen, out brush);

			// A zero or negative radius, including a missing r, draws nothing.
			if (r > 0)
			{
				g.DrawEllipse(pen, brush, cx - r, cy - r, 2 * r, 2 * r);
			}
		}

		void CloseElementCircle(PdfGraphics g, XmlNode domElement)
		{
			CloseTransformStreamFor(g, domElement);
		}

		void OpenElementEllipse(PdfGraphics g, XmlNode domElement)
		{
			RenderTransformStreamFor(g, domElement);
		}

		void RenderElementEllipse(PdfGraphics g, XmlNode domElement)
		{
			double cx = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("cx"), 0);
			double cy = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("cy"), 0);
			double rx = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("rx"), 0);
			double ry = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("ry"), 0);

			PdfPen pen = null;
			PdfBrush brush = null;
			// As with the circle, the centre and radii are turned into the top-left corner and
			// full size of the bounding box.
			SVGConverter.GetPenBrush(domElement, _nameCache.GetName("stroke"), _nameCache.GetName("fill"), new PdfVisualRectangle(cx - rx, cy - ry, 2 * rx, 2 * ry), out pen, out brush);

			if (rx > 0)
			{
				g.DrawEllipse(pen, brush, cx - rx, cy - ry, 2 * rx, 2 * ry);
			}
		}

		void CloseElementEllipse(PdfGraphics g, XmlNode domElement)
		{
			CloseTransformStreamFor(g, domElement);
		}

		void OpenElementLine(PdfGraphics g, XmlNode domElement)
		{
			RenderTransformStreamFor(g, domElement);
		}

		void RenderElementLine(PdfGraphics g, XmlNode domElement)
		{
			double p1x = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("x1"), 0);
			double p1y = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("y1"), 0);
			double p2x = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("x2"), 0);
			double p2y = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("y2"), 0);
			// The bounds are normalised so that their width and height are never negative,
			// whichever end point comes first.
			double minx = Math.Min(p1x, p2x);
			double maxx = Math.Max(p1x, p2x);
			double miny = Math.Min(p1y, p2y);
			double maxy = Math.Max(p1y, p2y);
			PdfPen pen = null;
			PdfBrush brush = null;
			SVGConverter.GetPenBrush(domElement, _nameCache.GetName("stroke"), _nameCache.GetName("fill"), new PdfVisualRectangle(minx, miny, maxx - minx, maxy - miny), out pen, out brush);
			g.DrawLine(pen, p1x, p1y, p2x, p2y);
		}

		void CloseElementLine(PdfGraphics g, XmlNode domElement)
		{
			CloseTransformStreamFor(g, domElement);
		}

		void OpenElementPolyline(PdfGraphics g, XmlNode domElement)
		{
			RenderTransformStreamFor(g, domElement);
		}

		void CloseElementPolyline(PdfGraphics g, XmlNode domElement)
		{
			CloseTransformStreamFor(g, domElement);
		}

		/// <summary>
		/// Builds one subpath from the points attribute. Only a polygon is closed back to its first
		/// point; a polyline stays open.
		/// </summary>
		void RenderElementPolyline(PdfGraphics g, XmlNode domElement, bool closed)
		{
			PdfPath path = new PdfPath();
			string points = "";
			// A missing points attribute leaves the string empty, so an empty path is passed on to
			// DrawPath.
			if (domElement.Attributes.ContainsKey(_nameCache.GetName("points")))
			{
				points = domElement.Attributes[_nameCache.GetName("points")];
			}
			// The numbers are split on white space and commas and taken in pairs, so "10,20 30,40"
			// and "10 20 30 40" give the same two points; an odd last number is dropped.
			string[] arr = points.Split(new Char[] { ' ', '\t', '\n', '\r', ',' }, StringSplitOptions.RemoveEmptyEntries);
			// The first pair starts the subpath and each later pair adds a straight segment.
			bool firstMove = true;
			for (int i = 0; i + 1 < arr.Length; i += 2)
			{
				double x = 0;
				double.TryParse(arr[i], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out x);
				double y = 0;
				double.TryParse(arr[i + 1], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out y);
				if (firstMove)
				{
					path.StartSubpath(x, y);
					firstMove = false;
				}
				else
				{
					path.AddLineTo(x, y);
				}
			}
			if (closed)
			{
				path.CloseSubpath();
			}

			PdfPen pen = null;
			PdfBrush brush = null;
			// The bounds come from the finished path, so they cover every point that was parsed.
			SVGConverter.GetPenBrush(domElement, _nameCache.GetName("stroke"), _nameCache.GetName("fill"), path.PathBounds, out pen, out brush);
			g.DrawPath(pen, brush, path);
		}

		void OpenElementPath(PdfGraphics g, XmlNode domElement)
		{
			RenderTransformStreamFor(g, domElement);
		}

		/// <summary>
		/// Draws a path element from its d attribute. When a stroke or fill opacity below 1
		/// applies, it is wrapped in an extended graphics state.
		/// </summary>
		void RenderElementPath(PdfGraphics g, XmlNode domElement)
		{
			string stroke_opacity = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("stroke-opacity"));
			double strokeAlpha = 1;
			if (stroke_opacity.Length > 0)
			{
				bool isPercentValue = false;
				// When the value is flagged as a percentage, it is divided by 100, so a returned
				// 50 becomes 0.5.
				strokeAlpha = SVGConverter.GetAttributeOpacityValue(stroke_opacity, strokeAlpha, out isPercentValue);
				if (isPercentValue)
				{
					strokeAlpha = strokeAlpha / 100;
				}
			}
			string fill_opacity = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("fill-opacity"));
			double fillAlpha = 1;
			if (fill_opacity.Length > 0)
			{
				bool isPercentValue = false;
				fillAlpha = SVGConverter.GetAttributeOpacityValue(fill_opacity, fillAlpha, out isPercentValue);
				if (isPercentValue)
				{
					fillAlpha = fillAlpha / 100;
				}
			}

			PdfExtendedGraphicState egs = null;

			// An extended graphics state is created only when some opacity is below 1, so fully
			// opaque paths add no state to the PDF.
			if (strokeAlpha < 1 || fillAlpha < 1)
			{
				egs = new PdfExtendedGraphicState();
				egs.StrokeAlpha = strokeAlpha;
				egs.FillAlpha = fillAlpha;
			}

			string d = "";
			if (domElement.Attributes.ContainsKey(_nameCache.GetName("d")))
			{
				d = domElement.Attributes[_nameCache.GetName("d")];
			}

			// Without path data, nothing is drawn and the opacity values above go unused.
			if (d.Length == 0)
			{
				return;
			}

			PdfPath gPath = new PdfPath();
			parsePath(gPath, d);
			PdfPen pen = null;
			PdfBrush brush = null;
			SVGConverter.GetPenBrush(domElement, _nameCache.GetName("stroke"), _nameCache.GetName("fill"), gPath.PathBounds, out pen, out brush);

			if (egs != null)
			{
				// The save and restore keep this element's transparency from leaking into the
				// elements drawn after it.
				g.SaveGraphicsState();
				g.SetExtendedGraphicState(egs);
			}

			g.DrawPath(pen, brush, gPath);

			if (egs != null)
			{
				g.RestoreGraphicsState();
			}
		}

		/// <summary>
		/// Tokenizes SVG path data into numbers. Each command letter flushes the pending number,
		/// runs the previous command with the numbers collected so far, and starts collecting for
		/// the new one. Digits build an integer in singleNumber while fraction counts the decimal
		/// places, so "12.5" becomes 125 / 10. Path content is appended to p, which lets several
		/// calls add subpaths to one path.
		/// </summary>
		void parsePath(PdfPath p, string dString)
		{
			// parse the path string
			char command = (char)0;
			// Holds the arguments for the current command. The check at the top of each iteration
			// doubles it before a write could run past the end.
			double[] arr = new double[65536];
			int arrc = 0;

			bool hasNumber = false;
			bool exponentialMode = false;
			double eMul = 0;
			double singleNumber = 0;
			int sign = 1;
			bool decialMode = false;
			double fraction = 1;
			for (int i = 0; i < dString.Length; i++)
			{
				if (arrc >= arr.Length)
				{
					Array.Resize(ref arr, arr.Length * 2);
				}
				// Letters are checked before separators and digits, so a command directly followed
				// by a number, as in "M10", works.
				if (dString[i] == 'M' || dString[i] == 'm' ||
					dString[i] == 'L' || dString[i] == 'l' ||
					dString[i] == 'H' || dString[i] == 'h' ||
					dString[i] == 'V' || dString[i] == 'v' ||
					dString[i] == 'C' || dString[i] == 'c' ||
					dString[i] == 'S' || dString[i] == 's' ||
					dString[i] == 'Q' || dString[i] == 'q' ||
					dString[i] == 'T' || dString[i] == 't' ||
					dString[i] == 'A' || dString[i] == 'a')
				{
					// we found a "MmLlHhVvCcSsQqTtAa" command - so we execute the command and init the number again
					if (hasNumber)
					{
						singleNumber = (singleNumber * sign) / fraction;
						if (exponentialMode)
						{
							singleNumber = eMul * Math.Pow(10, singleNumber);
						}
						arr[arrc] = singleNumber;
						arrc++;
						singleNumber = 0;
						sign = 1;
						fraction = 1;
						decialMode = false;
					}
					hasNumber = false;
					exponentialMode = false;
					// Runs the command collected before this letter. On the first letter, command
					// is 0, which ExecPath ignores.
					ExecPath(p, command, arr, arrc);
					command = dString[i];
					arrc = 0;
				}

				// The pending command runs first so its last point is in place before the subpath
				// closes. Resetting command to 0 means any numbers after Z are collected and
				// ignored until the next letter.
				if (dString[i] == 'Z' || dString[i] == 'z')
				{
					// bam - immediate execution, because Z command has no arguments
					if (hasNumber)
					{
						singleNumber = (singleNumber * sign) / fraction;
						if (exponentialMode)
						{
							singleNumber = eMul * Math.Pow(10, singleNumber);
						}
						arr[arrc] = singleNumber;
						arrc++;
						singleNumber = 0;
						sign = 1;
						fraction = 1;
						decialMode = false;
					}
					hasNumber = false;
					exponentialMode = false;
					ExecPath(p, command, arr, arrc);
					arrc = 0;
					command = (char)0;
					p.CloseSubpath();
				}

				// Whitespace and commas end a number but leave the command unchanged, so repeated
				// argument groups build up in arr.
				if (dString[i] == ' ' || dString[i] == ',' || dString[i] == '\t' || dString[i] == '\n' || dString[i] == '\r')
				{
					if (hasNumber)
					{
						singleNumber = (singleNumber * sign) / fraction;
						if (exponentialMode)
						{
							singleNumber = eMul * Math.Pow(10, singleNumber);
						}
						arr[arrc] = singleNumber;
						arrc++;
						singleNumber = 0;
						sign = 1;
						fraction = 1;
						decialMode = false;
					}
					hasNumber = false;
					exponentialMode = false;
				}

				if (dString[i] >= '0' && dString[i] <= '9')
				{
					// integral part of a number
					hasNumber = true;
					// Digits after a decimal point also multiply fraction by 10, so the final
					// division puts the point back.
					singleNumber = singleNumber * 10 + (dString[i] - '0');
					if (decialMode)
					{
						fraction = fraction * 10;
					}
				}
				// A minus sign ends any number in progress and starts a negative one, so "10-5"
				// yields 10 and -5. After an 'e' it makes the exponent negative instead: "1e-2"
				// gives 1 times 10 to the power -2, which is 0.01.
				if (dString[i] == '-')
				{
					// negative number start
					if (hasNumber && !exponentialMode)
					{
						arr[arrc] = (sign * singleNumber) / fraction;
						arrc++;
						singleNumber = 0;
						sign = 1;
						fraction = 1;
						decialMode = false;
					}
					hasNumber = false;
					sign = -1;
				}
				// The value so far becomes the mantissa in eMul, and the following digits form the
				// exponent. For example, "1.5e2" gives 1.5 times 10 squared, which is 150.
				if (dString[i] == 'e')
				{
					if (hasNumber)
					{
						eMul = (sign * singleNumber) / fraction;
						singleNumber = 0;
						sign = 1;
						fraction = 1;
						decialMode = false;
					}
					hasNumber = false;
					exponentialMode = true;
				}
				// A second point inside one number ends it and starts a new fraction, so "0.5.5"
				// yields 0.5 and 0.5.
				if (dString[i] == '.')
				{
					if (hasNumber && !exponentialMode && decialMode)
					{
						arr[arrc] = (sign * singleNumber) / fraction;
						arrc++;
						singleNumber = 0;
						sign = 1;
						fraction = 1;
					}
					decialMode = true;
					hasNumber = false;
				}
			}

			// The last number has no delimiter after it, so it is flushed here.
			if (hasNumber)
			{
				if (arrc >= arr.Length)
				{
					Array.Resize(ref arr, arr.Length * 2);
				}
				singleNumber = (singleNumber * sign) / fraction;
				if (exponentialMode)
				{
					singleNumber = eMul * Math.Pow(10, singleNumber);
				}
				arr[arrc] = singleNumber;
				arrc++;
				singleNumber = 0;
				sign = 1;
				fraction = 1;
				decialMode = false;
			}

			// oh yes! one command is still fuming in the room, if we have numbers left...
			if (arrc > 0)
			{
				// Runs the final command, which has no following letter to trigger it.
				ExecPath(p, command, arr, arrc);
			}
		}

		/// <summary>
		/// Applies one command with its collected numbers. Each case consumes the numbers in
		/// fixed-size groups and ignores a trailing partial group.
		/// </summary>
		void ExecPath(PdfPath p, char command, double[] arr, int arrc)
		{
			switch (command)
			{
				case (char)0:
					break;

				case 'M':
					// This loop runs at most once, because its step is the whole count. Only the
					// first pair starts the subpath.
					for (int i = 0; i <= arrc - 2; i += arrc)
					{
						p.StartSubpath(arr[i], arr[i + 1]);
					}
					// polyline support
					for (int i = 2; i <= arrc - 2; i += 2)
					{
						p.AddLineTo(arr[i], arr[i + 1]);
					}
					break;

				case 'm':
					for (int i = 0; i <= arrc - 2; i += arrc)
					{
						p.StartRelativeSubpath(arr[i], arr[i + 1]);
					}
					// polyline support
					for (int i = 2; i <= arrc - 2; i += 2)
					{
						p.AddRelativeLineTo(arr[i], arr[i + 1]);
					}
					break;

				case 'L':
					for (int i = 0; i <= arrc - 2; i += 2)
					{
						p.AddLineTo(arr[i], arr[i + 1]);
					}
					break;

				case 'l':
					for (int i = 0; i <= arrc - 2; i += 2)
					{
						p.AddRelativeLineTo(arr[i], arr[i + 1]);
					}
					break;

				case 'H':
					for (int i = 0; i < arrc; i++)
					{
						// A horizontal line keeps the y of the current point; the vertical case
						// below keeps its x.
						p.AddLineTo(arr[i], p.LastPoint.Y);
					}
					break;

				case 'h':
					for (int i = 0; i < arrc; i++)
					{
						p.AddRelativeLineTo(arr[i], 0);
					}
					break;

				case 'V':
					for (int i = 0; i < arrc; i++)
					{
						p.AddLineTo(p.LastPoint.X, arr[i]);
					}
					break;

				case 'v':
					for (int i = 0; i < arrc; i++)
					{
						p.AddRelativeLineTo(0, arr[i]);
					}
					break;

				case 'C':
					// Each cubic curve takes two control points and an end point, six numbers in
					// all.
					for (int i = 0; i <= arrc - 6; i += 6)
					{
						p.AddBezierTo(arr[i], arr[i + 1], arr[i + 2], arr[i + 3], arr[i + 4], arr[i + 5]);
					}
					break;

				case 'c':
					for (int i = 0; i <= arrc - 6; i += 6)
					{
						p.AddRelativeBezierTo(arr[i], arr[i + 1], arr[i + 2], arr[i + 3], arr[i + 4], arr[i + 5]);
					}
					break;

				case 'S':
					for (int i = 0; i <= arrc - 4; i += 4)
					{
						p.AddShortHandBezierTo(arr[i], arr[i + 1], arr[i + 2], arr[i + 3]);
					}
					break;

				case 's':
					for (int i = 0; i <= arrc - 4; i += 4)
					{
						p.AddRelativeShortHandBezierTo(arr[i], arr[i + 1], arr[i + 2], arr[i + 3]);
					}
					break;

				case 'Q':
					for (int i = 0; i <= arrc - 4; i += 4)
					{
						p.AddQuadraticBezierTo(arr[i], arr[i + 1], arr[i + 2], arr[i + 3]);
					}
					break;

				case 'q':
					for (int i = 0; i <= arrc - 4; i += 4)
					{
						p.AddRelativeQuadraticBezierTo(arr[i], arr[i + 1], arr[i + 2], arr[i + 3]);
					}
					break;

				case 'T':
					for (int i = 0; i <= arrc - 2; i += 2)
					{
						p.AddQuadraticTBezierTo(arr[i], arr[i + 1]);
					}
					break;

				case 't':
					for (int i = 0; i <= arrc - 2; i += 2)
					{
						p.AddRelativeQuadraticTBezierTo(arr[i], arr[i + 1]);
					}
					break;

				case 'a':
				case 'A':
					// Each arc takes seven numbers: two radii, a rotation, two flags and an end
					// point. Any nonzero flag value counts as set.
					int eles = arrc / 7;
					for (int i = 0; i < eles; i++)
					{
						double rx = arr[7 * i + 0];
						double ry = arr[7 * i + 1];
						double theta = arr[7 * i + 2];
						bool largeArc = arr[7 * i + 3] != 0;
						bool sweepArc = arr[7 * i + 4] != 0;
						double x = arr[7 * i + 5];
						double y = arr[7 * i + 6];

						// A zero radius degenerates the arc into a straight line to the end point,
						// shifted by the current point for the relative 'a' form.
						if (rx == 0 || ry == 0)
						{
							// The relative form adds the current point, so "a 0 5 0 0 1 10 0"
							// draws a line ten units to the right.
							if (command == 'a')
								p.AddLineTo(p.LastPoint.X + x, p.LastPoint.Y + y);
							else
								p.AddLineTo(x, y);
							continue;
						}

						PdfPoint find1 = new PdfPoint(x, y);
						// The end point is made absolute before GetCoords, so both arc commands
						// share the rest of the work.
						if (command == 'a')
						{
							find1.X = p.LastPoint.X + find1.X;
							find1.Y = p.LastPoint.Y + find1.Y;
						}

						double[] s2 = SVGConverter.GetCoords(p.LastPoint, find1, rx, ry, theta, largeArc, sweepArc);
						x = s2[2] - s2[0];
						y = s2[3] - s2[1];
						double center_x = s2[0] * 2;
						double center_y = s2[1] * 2;
						double tulkintaRx = -s2[4];
						double tulkintaRy = -s2[5];

						// The six numbers from GetCoords are rearranged into the arguments of
						// GetArcBezierPoints.
						double[] s3 = WindowScope.GetArcBezierPoints(x, y, center_x, center_y, tulkintaRx, tulkintaRy);
						PdfMatrix m1 = new PdfMatrix();
						// The three matrices together rotate the curve points by theta about the
						// point (s2[2], s2[3]): they move that point to the origin, rotate, and
						// move it back.
						m1.Translate(-s2[2], -s2[3]);
						m1.TransformPoints(s3);
						PdfMatrix m2 = new PdfMatrix();
						m2.Rotate(theta);
						m2.TransformPoints(s3);
						PdfMatrix m3 = new PdfMatrix();
						m3.Translate(s2[2], s2[3]);
						m3.TransformPoints(s3);
						// The points come in groups of eight: a start point followed by the three
						// points of one cubic curve, and a line to the start joins each segment to
						// the path.
						for (int j = 0; j < s3.Length; j = j + 8)
						{
							p.AddLineTo(s3[j], s3[j + 1]);
							p.AddBezierTo(s3[j + 2], s3[j + 3], s3[j + 4], s3[j + 5], s3[j + 6], s3[j + 7]);
						}
					}
					break;
			}
		}

		void CloseElementPath(PdfGraphics g, XmlNode domElement)
		{
			CloseTransformStreamFor(g, domElement);
		}

		void OpenElementImage(PdfGraphics g, XmlNode domElement)
		{
			RenderTransformStreamFor(g, domElement);
		}

		/// <summary>
		/// Draws the referenced image into a viewport of width by height, both defaulting to 1,
		/// with preserveAspectRatio handled like the nested svg case. x and y are not read, so the
		/// image starts at the current origin.
		/// </summary>
		void RenderElementImage(PdfGraphics g, XmlNode domElement)
		{
			double w = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("width"), 1);
			double h = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("height"), 1);
			double emwidth = w;
			double emheight = h;
			// The save also matches the restore at the end when CreateImg returns null, so a
			// missing image changes no state.
			g.SaveGraphicsState();
			PdfPath clip = new PdfPath();
			clip.AddRectangle(0, 0, w, h);
			// The clip is set before any alignment shift, so it stays on the viewport while the
			// image moves inside it.
			g.SetClip(clip);

			PdfImage xo = SVGConverter.CreateImg(domElement, _nameCache.GetName("xlink:href"), _svgDrawingDocumentDirectory);
			if (xo != null)
			{
				double origW = xo.Width;
				double origH = xo.Height;
				String preserveAspectRatio = null;
				bool hasPreserveAspectRatio = domElement.Attributes.TryGetValue(_nameCache.GetName("preserveAspectRatio"), out preserveAspectRatio);
				if (preserveAspectRatio != null)
				{
					string[] alignComp = preserveAspectRatio.Split(new Char[] { ' ' });
					string alignCommand = "none";
					string meetOrSlice = "meet";
					if (alignComp.Length >= 3)
					{
						alignCommand = alignComp[1].Trim();
						meetOrSlice = alignComp[2].Trim();
					}
					else if (alignComp.Length == 2)
					{
						if (alignComp[0].Trim() == "defer")
						{
							alignCommand = alignComp[1].Trim();
						}
						else
						{
							alignCommand = alignComp[0].Trim();
							meetOrSlice = alignComp[1].Trim();
						}
					}
					else if (alignComp.Length == 1)
					{
						alignCommand = alignComp[0].Trim();
					}
					if (alignCommand != "none")
					{
						if (alignCommand != "")
						{
							// Compares the image's shape with the viewport's shape to decide which
							// side fits.
							double origRatio = origW / origH;
							double viewRatio = w / h;
							if (meetOrSlice == "meet")
							{
								// For meet, a viewport that is relatively wider fits the image's
								// height and leaves horizontal slack. For example, a 200x100
								// viewport with a 100x100 image draws it 100x100, and xMidYMid
								// shifts it right by 50.
								if (viewRatio > origRatio)
								{
									emheight = h;
									emwidth = emheight * origRatio;
									switch (alignCommand)
									{
										case "xMinYMin":
											break;
										case "xMinYMid":
											break;
										case "xMinYMax":
											break;
										case "xMidYMin":
											g.TranslateTransform((w - emwidth) / 2, 0);
											break;
										case "xMidYMid":
											g.TranslateTransform((w - emwidth) / 2, 0);
											break;
										case "xMidYMax":
											g.TranslateTransform((w - emwidth) / 2, 0);
											break;
										case "xMaxYMin":
											g.TranslateTransform(w - emwidth, 0);
											break;
										case "xMaxYMid":
											g.TranslateTransform(w - emwidth, 0);
											break;
										case "xMaxYMax":
											g.TranslateTransform(w - emwidth, 0);
											break;
									}
								}
								else
								{
									// The viewport is relatively taller, so the width fits and
									// only the Y alignments move the image.
									emwidth = w;
									emheight = emwidth / origRatio;
									switch (alignCommand)
									{
										case "xMinYMin":
											break;
										case "xMidYMin":
											break;
										case "xMaxYMin":
											break;
										case "xMinYMid":
											g.TranslateTransform(0, (h - emheight) / 2);
											break;
										case "xMidYMid":
											g.TranslateTransform(0, (h - emheight) / 2);
											break;
										case "xMaxYMid":
											g.TranslateTransform(0, (h - emheight) / 2);
											break;
										case "xMinYMax":
											g.TranslateTransform(0, h - emheight);
											break;
										case "xMidYMax":
											g.TranslateTransform(0, h - emheight);
											break;
										case "xMaxYMax":
											g.TranslateTransform(0, h - emheight);
											break;
									}
								}
							}
							else
							{
								// For slice, an image that is relatively wider fills the height
								// and overflows the width. X alignments then shift it left by a
								// negative offset, and the clip cuts the overflow.
								if (viewRatio < origRatio)
								{
									emheight = h;
									emwidth = emheight * origRatio;
									switch (alignCommand)
									{
										case "xMinYMin":
											break;
										case "xMinYMid":
											break;
										case "xMinYMax":
											break;
										case "xMidYMin":
											g.TranslateTransform((w - emwidth) / 2, 0);
											break;
										case "xMidYMid":
											g.TranslateTransform((w - emwidth) / 2, 0);
											break;
										case "xMidYMax":
											g.TranslateTransform((w - emwidth) / 2, 0);
											break;
										case "xMaxYMin":
											g.TranslateTransform(w - emwidth, 0);
											break;
										case "xMaxYMid":
											g.TranslateTransform(w - emwidth, 0);
											break;
										case "xMaxYMax":
											g.TranslateTransform(w - emwidth, 0);
											break;
									}
								}
								else
								{
									emwidth = w;
									emheight = emwidth / origRatio;
									switch (alignCommand)
									{
										case "xMinYMin":
											break;
										case "xMidYMin":
											break;
										case "xMaxYMin":
											break;
										case "xMinYMid":
											g.TranslateTransform(0, (h - emheight) / 2);
											break;
										case "xMidYMid":
											g.TranslateTransform(0, (h - emheight) / 2);
											break;
										case "xMaxYMid":
											g.TranslateTransform(0, (h - emheight) / 2);
											break;
										case "xMinYMax":
											g.TranslateTransform(0, h - emheight);
											break;
										case "xMidYMax":
											g.TranslateTransform(0, h - emheight);
											break;
										case "xMaxYMax":
											g.TranslateTransform(0, h - emheight);
											break;
									}
								}
							}
						}
					}
				}
				// Without an alignment, or with none, emwidth and emheight remain the viewport
				// size, so the image is stretched to fill it.
				PdfSize imgSize = g.DrawImage(xo, 0, 0, emwidth, emheight);
			}

			// Undoes the clip and any alignment translation, leaving the element's own transform
			// to CloseElementImage.
			g.RestoreGraphicsState();
		}

		void CloseElementImage(PdfGraphics g, XmlNode domElement)
		{
			CloseTransformStreamFor(g, domElement);
		}

		void OpenElementText(PdfGraphics g, XmlNode domElement)
		{
			RenderTransformStreamFor(g, domElement);
		}

		/// <summary>
		/// Lays out the children of a text element one after another from x and y. x and y may be
		/// percentages of the parent size.
		/// </summary>
		void RenderElementText(PdfGraphics g, XmlNode domElement, PdfSize parentEnvSize)
		{
			bool percentX = false;
			double x = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("x"), 0, out percentX);
			if (percentX)
			{
				x = x * parentEnvSize.Width / 100;
			}
			bool percentY = false;
			double y = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("y"), 0, out percentY);
			if (percentY)
			{
				y = y * parentEnvSize.Height / 100;
			}

			PdfSize spanSize = new PdfSize(0, 0);
			for (int i = 0; i < domElement.ChildNodes.Count; i++)
			{
				// Each child node, including plain text nodes, is drawn by RenderTextSpan. The
				// returned width already includes the span's dx, so the next span starts where
				// this one ends.
				spanSize = RenderTextSpan(g, domElement.ChildNodes[i], x, y);
				x += spanSize.Width;
				y += spanSize.Height;
			}
		}

		/// <summary>
		/// Draws one run of text at x and y, moved by its own x, y, dx and dy attributes. It
		/// returns the advance in x and y for the next span.
		/// </summary>
		PdfSize RenderTextSpan(PdfGraphics g, XmlNode domElement, double x, double y)
		{
			PdfMatrix tm = SVGConverter.GetTransform(domElement, _nameCache.GetName("transform"));
			if (tm != null)
			{
				g.SaveGraphicsState();
				g.MultiplyTransform(tm.M11, tm.M12, tm.M21, tm.M22, tm.TX, tm.TY);
			}

			PdfSize spanSize = new PdfSize(0, 0);
			// A span's own x or y attribute replaces the inherited position, and dx and dy are
			// then added on top.
			x = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("x"), x);
			y = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("y"), y);
			double dx = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("dx"), 0);
			double dy = SVGConverter.GetAttributeValue(domElement, _nameCache.GetName("dy"), 0);
			x += dx;
			y += dy;

			string font_size = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("font-size"));
			double fontsize = 0;
			if (font_size.Length > 0)
			{
				fontsize = SVGConverter.GetAttributeValue(font_size, fontsize);
			}

			// A missing or zero font size draws nothing and returns a zero advance, so the next
			// span starts at the same point.
			if (fontsize > 0)
			{

				PdfStringHorizontalAlign pdfHorizontalAlign = PdfStringHorizontalAlign.Left;
				string text_anchor_value = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("text-anchor"));
				
				// Unknown anchor values keep left alignment, which is the same as start.
				switch (text_anchor_value)
				{
					case "start":
						pdfHorizontalAlign = PdfStringHorizontalAlign.Left;
						break;

					case "middle":
						pdfHorizontalAlign = PdfStringHorizontalAlign.Center;
						break;

					case "end":
						pdfHorizontalAlign = PdfStringHorizontalAlign.Right;
						break;
				}

				PdfStringVerticalAlign pdfVerticalAlign = PdfStringVerticalAlign.Bottom;
				string dominant_baseline_value = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("dominant-baseline"));
				// alignment-baseline is consulted only when dominant-baseline is empty. Unknown
				// values keep bottom alignment, which is the same as baseline.
				if (dominant_baseline_value == "")
				{
					dominant_baseline_value = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("alignment-baseline"));
				}
				switch (dominant_baseline_value)
				{
					case "baseline":
						pdfVerticalAlign = PdfStringVerticalAlign.Bottom;
						break;

					case "middle":
						pdfVerticalAlign = PdfStringVerticalAlign.Middle;
						break;

					case "central":
						pdfVerticalAlign = PdfStringVerticalAlign.Middle;
						break;

					case "hanging":
						pdfVerticalAlign = PdfStringVerticalAlign.Top;
						break;
				}

				// find out which font the client wants this time....
				PdfFont font = _defaultRegularFont;

				string font_style = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("font-style"));
				bool italic = font_style == "italic" || font_style == "oblique";

				string font_weight = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("font-weight"));
				// Only the keywords bold and bolder and the numeric weights 600 through 900 select
				// a bold face.
				bool bold = font_weight == "bold" || font_weight == "bolder" || font_weight == "600" || font_weight == "700" || font_weight == "800" || font_weight == "900";

				if (bold && italic)
				{
					font = _defaultBoldItalicFont;
				}
				else if (bold)
				{
					font = _defaultBoldFont;
				}
				else if (italic)
				{
					font = _defaultItalicFont;
				}

				// The shared font's size is saved so it can be put back after this span is drawn.
				double tempFontSize = font.Size;
				font.Size = fontsize;

				string text_decoration = SVGConverter.GetStyleAttributeValue(domElement, _nameCache.GetName("text-decoration"));
				switch (text_decoration)
				{
					case "underline":
						font.Underline = true;
						break;

					case "line-through":
						font.Strikethrough = true;
						break;
				}

				PdfPen pen = null;
				PdfBrush brush = null;
				// The bounds are measured on the content without the trailing space that is added
				// when drawing.
				SVGConverter.GetPenBrush(domElement, _nameCache.GetName("stroke"), _nameCache.GetName("fill"), new PdfVisualRectangle(x, y, font.GetTextWidth(domElement.Content), fontsize), out pen, out brush);

				PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
				layoutOptions.X = x;
				layoutOptions.Y = y;
				layoutOptions.HorizontalAlign = pdfHorizontalAlign;
				layoutOptions.VerticalAlign = pdfVerticalAlign;
				PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();
				options.Font = font;
				options.Brush = brush;
				options.Pen = pen;
				// A space is added to each span and counted in the advance, which keeps
				// consecutive spans apart.
				g.DrawString(domElement.Content+" ", options, layoutOptions);
				double strLen = font.GetTextWidth(domElement.Content + " ");
				spanSize.Width = dx + strLen;
				spanSize.Height = dy;

				// Size is put back, but Underline and Strikethrough are always cleared rather than
				// restored to earlier values.
				font.Size = tempFontSize;
				font.Underline = false;
				font.Strikethrough = false;
			}

			// The restore depends on the transform attribute being present. It pairs with the save
			// above as long as GetTransform returns a matrix whenever that attribute exists.
			if (domElement.Attributes.ContainsKey(_nameCache.GetName("transform")))
			{
				g.RestoreGraphicsState();
			}

			return spanSize;
		}

		void CloseElementText(PdfGraphics g, XmlNode domElement)
		{
			CloseTransformStreamFor(g, domElement);
		}

		/// <summary>
		/// Saves graphics state once, whether the element has a transform, a clip or both. It
		/// records the element so that CloseTransformStreamFor restores exactly once.
		/// </summary>
		void RenderTransformStreamFor(PdfGraphics g, XmlNode domElement)
		{
			PdfMatrix tm = SVGConverter.GetTransform(domElement, _nameCache.GetName("transform"));
			XmlNode clipPathNode = SVGConverter.GetClipPathElement(domElement, _nameCache.GetName("clip-path"));
			if (tm != null || clipPathNode != null)
			{
				g.SaveGraphicsState();
				_disabledClasses[domElement] = true;
			}

			if (tm != null)
			{
				// The transform comes before the clip, so the clip path is read in the element's
				// own coordinates.
				g.MultiplyTransform(tm.M11, tm.M12, tm.M21, tm.M22, tm.TX, tm.TY);
			}
			if (clipPathNode != null)
			{
				this.SetupClipPath(g, domElement, clipPathNode);
			}
		}

		void CloseTransformStreamFor(PdfGraphics g, XmlNode domElement)
		{
			// Elements with neither a transform nor a clip were never recorded, so their close
			// step leaves the graphics state unchanged.
			if (_disabledClasses.ContainsKey(domElement))
			{
				g.RestoreGraphicsState();
				// Removing the entry lets a later render of the same element, for example through
				// another use, start without a stale record.
				bool r = _disabledClasses.Remove(domElement);
			}
		}

		/// <summary>
		/// Combines the path and rect children of a clip path into one path and sets it as the
		/// clip. Other child types are ignored.
		/// </summary>
		void SetupClipPath(PdfGraphics g, XmlNode parentDOMElement, XmlNode clipPath)
		{
			XmlNode clipPathElement = null;
			PdfPath gPath = new PdfPath();
			for (int i = 0; i < clipPath.ChildNodes.Count; i++)
			{
				clipPathElement = clipPath.ChildNodes[i];
				if (clipPathElement.Name.Value == "path")
				{
					string d = null;
					bool hasAttribute = clipPathElement.Attributes.TryGetValue(_nameCache.GetName("d"), out d);
					if (d != null)
					{
						// Each path child is parsed into the shared path, so several children add
						// up to one clip region.
						parsePath(gPath, d);
					}
				}
				if (clipPathElement.Name.Value == "rect")
				{
					double x = SVGConverter.GetAttributeValue(clipPathElement, _nameCache.GetName("x"), 0);
					double y = SVGConverter.GetAttributeValue(clipPathElement, _nameCache.GetName("y"), 0);
					double w = SVGConverter.GetAttributeValue(clipPathElement, _nameCache.GetName("width"), 0);
					double h = SVGConverter.GetAttributeValue(clipPathElement, _nameCache.GetName("height"), 0);
					double rx = SVGConverter.GetAttributeValue(clipPathElement, _nameCache.GetName("rx"), 0);
					double ry = SVGConverter.GetAttributeValue(clipPathElement, _nameCache.GetName("ry"), 0);

					// Rounded rectangles follow the same radius rules as RenderElementRect: a
					// missing radius borrows the other, each is capped at half the side, and both
					// are doubled for the corner ellipse.
					if (w > 0 && h > 0)
					{
						if (rx > 0 || ry > 0)
						{
							if (rx <= 0)
							{
								rx = ry;
							}
							if (ry <= 0)
							{
								ry = rx;
							}

							if (rx > w / 2)
							{
								rx = w / 2;
							}
							if (ry > h / 2)
							{
								ry = h / 2;
							}
							gPath.AddRoundRectangle(x, y, w, h, rx * 2, ry * 2);
						}
						else
						{
							gPath.AddRectangle(x, y, w, h);
						}
					}


				}
			}

			string style = null;
			// A clip-rule attribute on the clip path element wins. Otherwise the referencing
			// element's clip-rule style is used.
			bool hasClipRuleClipPath = clipPath.Attributes.TryGetValue(_nameCache.GetName("clip-rule"), out style);

			if (style == null)
			{
				style = SVGConverter.GetStyleAttributeValue(parentDOMElement, _nameCache.GetName("clip-rule"));
			}

			// Only evenodd selects the even-odd rule. Any other value, including none, uses the
			// winding rule.
			g.SetClip(gPath, style == "evenodd" ? PdfFillMode.EvenOdd : PdfFillMode.Winding);
		}
	}
}
