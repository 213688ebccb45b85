/*
 * Tracks the current PDF graphics and text state of a content stream and writes only the operators
 * needed to move from that state to a pen's or brush's settings. The two WriteStateChanges
 * overloads compare a pen or brush with the stored stroke or fill values, register color space and
 * pattern resources through the container, and write operators through WindowScope. They then
 * store the new values, so later calls skip anything unchanged. The copy constructor snapshots a
 * state: it clones arrays and builds new matrices, but shares color spaces, the font dictionary
 * and the path visual object with the source. GetFontNameWithoutSubset derives a plain font name
 * from the stored font dictionary.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Class representing PDF graphics state.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfGraphicsState
	{
		#region Private members

		/// <summary>
		/// Carried along with the state but never read by the shown methods; the copy constructor
		/// shares the source's object instead of creating a new one.
		/// </summary>
		private Mivoza.Pdf.Content.PdfPathVisualObject pathVisualObject;

		private string graphicsStateName;

		/// <summary>
		/// Current stroke color components in the units of strokeColorSpace; WriteStateChanges
		/// compares a pen's components with this array to decide whether any stroke color operator
		/// is needed.
		/// </summary>
		private double[] strokeColor;

		private PdfColorSpace strokeColorSpace;

		private string strokePatternColorID;

		/// <summary>
		/// Resource names kept beside the color spaces; the constructor starts both color space IDs
		/// at /DeviceGray and both pattern IDs empty, and the copy constructor copies them as they
		/// are.
		/// </summary>
		private string strokeColorSpaceID;

		private double[] fillColor;

		private PdfColorSpace fillColorSpace;

		private string fillPatternColorID;

		private string fillColorSpaceID;

		private double lineWidth;

		private double miterLimit;

		private PdfLineCap lineCap;

		private PdfLineJoin lineJoin;

		private PdfBlendMode blendMode;

		private double strokeAlpha;

		private double fillAlpha;

		private double dashPhase;

		private double[] dashPattern;

		/// <summary>
		/// Besides being copied, the CTM is passed to AddPatternResource, so each pattern is
		/// registered with the transform in effect at the time of the write.
		/// </summary>
		private PdfMatrix ctm;

		private PdfCosDictionary fontDictionary;

		private double fontSize;

		private string fontDictionaryID;

		/// <summary>
		/// Text matrix and text line matrix; each state owns its own PdfMatrix instances for these
		/// and for the CTM.
		/// </summary>
		private PdfMatrix tm;

		private PdfMatrix tlm;

		private double characterSpacing;

		private double wordSpacing;

		private double horizontalScaling;

		private double textLeading;

		private PdfTextRenderingMode textRenderingMode;

		private double textRise;

		/// <summary>
		/// Starts at 0 and is only stored and copied here; nothing in the shown code raises or
		/// lowers it.
		/// </summary>
		private int clipDepth;

		#endregion

		#region Constructors

		/// <summary>Initializes new instance of the <see cref="T:Mivoza.Pdf.Graphics.PdfGraphicsState" /> class.</summary>
		public PdfGraphicsState()
		{
			// Stroke and fill both start in DeviceGray with one zero component, which is black in
			// that space. A pen or brush using that same color therefore writes no color operator
			// on its first use.
			strokeColorSpace = new PdfGrayColorSpace();
			strokeColorSpaceID = "/DeviceGray";
			strokePatternColorID = "";
			strokeColor = new double[1];
			fillColorSpace = new PdfGrayColorSpace();
			fillColorSpaceID = "/DeviceGray";
			fillPatternColorID = "";
			fillColor = new double[1];
			strokeAlpha = 1.0;
			fillAlpha = 1.0;
			// Line width 1 and miter limit 10 match the initial graphics state values in the PDF
			// standard, so no operator is written for them until a pen differs.
			lineWidth = 1.0;
			lineCap = PdfLineCap.Flat;
			lineJoin = PdfLineJoin.Miter;
			dashPhase = 0.0;
			// A null dash pattern means a solid line; WriteStateChanges compares against it and clones
			// the pen's array when it changes.
			dashPattern = null;
			miterLimit = 10.0;
			ctm = new PdfMatrix();
			tm = new PdfMatrix();
			tlm = new PdfMatrix();
			// fontSize, fontDictionaryID and fontDictionary are not set, so a fresh state has size
			// 0 and no font until one is assigned.
			characterSpacing = 0.0;
			wordSpacing = 0.0;
			horizontalScaling = 1.0;
			textLeading = 0.0;
			textRenderingMode = PdfTextRenderingMode.FillText;
			textRise = 0.0;
			clipDepth = 0;
			blendMode = PdfBlendMode.Normal;
			graphicsStateName = "";
			this.pathVisualObject = null;
		}

		/// <summary>Initializes new instance of the <see cref="T:Mivoza.Pdf.Graphics.PdfGraphicsState" /> class.</summary>
		public PdfGraphicsState(PdfGraphicsState source)
		{
			// Color space objects are shared with the source. Component arrays are cloned only
			// when the source's array is non-null, and otherwise stay null, so later edits to one
			// state's arrays don't reach the other.
			strokeColorSpace = source.StrokeColorSpace;
			strokeColorSpaceID = source.StrokeColorSpaceID;
			strokePatternColorID = source.StrokePatternColorID;
			if (source.StrokeColor != null)
				strokeColor = (double[])source.StrokeColor.Clone();

			fillColorSpace = source.FillColorSpace;
			fillColorSpaceID = source.FillColorSpaceID;
			fillPatternColorID = source.FillPatternColorID;
			if (source.FillColor != null)
				fillColor = (double[])source.FillColor.Clone();

			strokeAlpha = source.StrokeAlpha;
			fillAlpha = source.FillAlpha;
			lineWidth = source.LineWidth;
			lineCap = source.LineCap;
			lineJoin = source.LineJoin;
			dashPhase = source.DashPhase;
			if (source.DashPattern != null)
				dashPattern = (double[])source.DashPattern.Clone();

			miterLimit = source.MiterLimit;
			// Each matrix is a new PdfMatrix built from the source's matrix, so this state does
			// not hold the source's matrix objects.
			ctm = new PdfMatrix(source.CTM);
			tm = new PdfMatrix(source.Tm);
			tlm = new PdfMatrix(source.Tlm);
			characterSpacing = source.CharacterSpacing;
			wordSpacing = source.WordSpacing;
			horizontalScaling = source.HorizontalScaling;
			textLeading = source.TextLeading;
			textRenderingMode = source.TextRenderingMode;
			textRise = source.TextRise;
			// Font fields, the clip depth, the blend mode and the path visual object are assigned
			// directly; the font dictionary and path object are therefore shared, not cloned.
			fontSize = source.FontSize;
			fontDictionaryID = source.FontDictionaryID;
			fontDictionary = source.FontDictionary;
			clipDepth = source.ClipDepth;
			blendMode = source.BlendMode;
			graphicsStateName = source.GraphicsStateName;
			pathVisualObject = source.pathVisualObject;
		}
		#endregion

		#region Internal properties

		internal Mivoza.Pdf.Content.PdfPathVisualObject PathVisualObject
		{
			get
			{
				return pathVisualObject;
			}
			set
			{
				pathVisualObject = value;
			}
		}

		internal string GraphicsStateName
		{
			get
			{
				return graphicsStateName;
			}
			set
			{
				graphicsStateName = value;
			}
		}

		#endregion

		#region Public properties

		/// <summary>Gets or sets stroke color.</summary>
		public virtual double[] StrokeColor
		{
			get
			{
				return strokeColor;
			}
			set
			{
				strokeColor = value;
			}
		}

		/// <summary>Gets or sets stroke color space.</summary>
		public PdfColorSpace StrokeColorSpace
		{
			get
			{
				return strokeColorSpace;
			}
			set
			{
				strokeColorSpace = value;
			}
		}

		/// <summary>Gets of sets stroke pattern color.</summary>
		public string StrokePatternColorID
		{
			get
			{
				return strokePatternColorID;
			}
			set
			{
				strokePatternColorID = value;
			}
		}

		/// <summary>Gets of sets stroke color space.</summary>
		public string StrokeColorSpaceID
		{
			get
			{
				return strokeColorSpaceID;
			}
			set
			{
				strokeColorSpaceID = value;
			}
		}

		/// <summary>Gets or sets fill color.</summary>
		public virtual double[] FillColor
		{
			get
			{
				return fillColor;
			}
			set
			{
				fillColor = value;
			}
		}

		/// <summary>Gets or sets fill color space.</summary>
		public PdfColorSpace FillColorSpace
		{
			get
			{
				return fillColorSpace;
			}
			set
			{
				fillColorSpace = value;
			}
		}

		/// <summary>Gets of sets fill pattern color.</summary>
		public string FillPatternColorID
		{
			get
			{
				return fillPatternColorID;
			}
			set
			{
				fillPatternColorID = value;
			}
		}

		/// <summary>Gets of sets fill color space.</summary>
		public string FillColorSpaceID
		{
			get
			{
				return fillColorSpaceID;
			}
			set
			{
				fillColorSpaceID = value;
			}
		}

		/// <summary>Gets or sets line width.</summary>
		public double LineWidth
		{
			get
			{
				return lineWidth;
			}
			set
			{
				lineWidth = value;
			}
		}

		/// <summary>Gets or sets miter limit.</summary>
		public double MiterLimit
		{
			get
			{
				return miterLimit;
			}
			set
			{
				miterLimit = value;
			}
		}

		/// <summary>Gets or sets line cap.</summary>
		public PdfLineCap LineCap
		{
			get
			{
				return lineCap;
			}
			set
			{
				lineCap = value;
			}
		}

		/// <summary>Gets or sets line join.</summary>
		public PdfLineJoin LineJoin
		{
			get
			{
				return lineJoin;
			}
			set
			{
				lineJoin = value;
			}
		}

		/// <summary>Gets or sets blend mode.</summary>
		public PdfBlendMode BlendMode
		{
			get
			{
				return blendMode;
			}
			set
			{
				blendMode = value;
			}
		}

		/// <summary>Gets or sets stroking alpha.</summary>
		public double StrokeAlpha
		{
			get
			{
				return strokeAlpha;
			}
			set
			{
				strokeAlpha = value;
			}
		}

		/// <summary>Gets or sets fill alpha.</summary>
		public double FillAlpha
		{
			get
			{
				return fillAlpha;
			}
			set
			{
				fillAlpha = value;
			}
		}

		/// <summary>Gets or sets dash phase.</summary>
		public double DashPhase
		{
			get
			{
				return dashPhase;
			}
			set
			{
				dashPhase = value;
			}
		}

		/// <summary>Gets or sets dash pattern.</summary>
		public double[] DashPattern
		{
			get
			{
				return dashPattern;
			}
			set
			{
				dashPattern = value;
			}
		}

		/// <summary>Gets or sets current transformation matrix.</summary>
		public PdfMatrix CTM
		{
			get
			{
				return ctm;
			}
			set
			{
				ctm = value;
			}
		}

		/// <summary>Gets or sets font dictionary state.</summary>
		public PdfCosDictionary FontDictionary
		{
			get
			{
				return fontDictionary;
			}
			set
			{
				fontDictionary = value;
			}
		}

		/// <summary>Gets or sets font size state.</summary>
		public double FontSize
		{
			get
			{
				return fontSize;
			}
			set
			{
				fontSize = value;
			}
		}

		/// <summary>Gets or sets last selected font dictionary resource ID.</summary>
		public string FontDictionaryID
		{
			get
			{
				return fontDictionaryID;
			}
			set
			{
				fontDictionaryID = value;
			}
		}

		/// <summary>Gets or sets text matrix.</summary>
		public PdfMatrix Tm
		{
			get
			{
				return tm;
			}
			set
			{
				tm = value;
			}
		}

		/// <summary>Gets or sets text line matrix.</summary>
		public PdfMatrix Tlm
		{
			get
			{
				return tlm;
			}
			set
			{
				tlm = value;
			}
		}

		/// <summary>Gets or sets character spacing.</summary>
		public double CharacterSpacing
		{
			get
			{
				return characterSpacing;
			}
			set
			{
				characterSpacing = value;
			}
		}

		/// <summary>Gets or sets word spacing.</summary>
		public double WordSpacing
		{
			get
			{
				return wordSpacing;
			}
			set
			{
				wordSpacing = value;
			}
		}

		/// <summary>Gets of sets horizontal scaling.</summary>
		public double HorizontalScaling
		{
			get
			{
				return horizontalScaling;
			}
			set
			{
				horizontalScaling = value;
			}
		}

		/// <summary>Gets or sets text leading.</summary>
		public double TextLeading
		{
			get
			{
				return textLeading;
			}
			set
			{
				textLeading = value;
			}
		}

		/// <summary>Gets or sets text rendering mode.</summary>
		public PdfTextRenderingMode TextRenderingMode
		{
			get
			{
				return textRenderingMode;
			}
			set
			{
				textRenderingMode = value;
			}
		}

		/// <summary>Gets or sets text rise.</summary>
		public double TextRise
		{
			get
			{
				return textRise;
			}
			set
			{
				textRise = value;
			}
		}

		/// <summary>Gets or sets clipping depth state.</summary>
		public int ClipDepth
		{
			get
			{
				return clipDepth;
			}
			set
			{
				clipDepth = value;
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Brings the stroke state in line with the pen: it writes an operator only for each value
		/// that differs and then records the pen's value. A null pen writes nothing, while a pen
		/// with a null color still updates width, cap, join and dash.
		/// </summary>
		internal void WriteStateChanges(System.IO.Stream stream, PdfPen pen, PdfContentStreamContainer container)
		{
			if (pen == null)
				return;

			if (pen.Color != null)
			{
				string colorSpaceName = "";
				string patternName = null;
				double[] paintColor = null;
				// Pattern colors take one of two paths. An uncolored tiling pattern needs a
				// separate paint color and a pattern color space whose base is that color's space.
				// Any other pattern is written with the plain /Pattern space name. In both cases
				// the pattern is registered with the current CTM.
				if (pen.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					PdfPattern pdfPattern = ((PdfPatternColorSpace)pen.Color.ColorSpace).Pattern;
					if (pdfPattern is PdfUncoloredTilingPattern)
					{
						// An uncolored pattern pen must supply a paint color; without one an
						// ArgumentException is raised before anything is written to the stream.
						PdfPatternPen patternPen = pen as PdfPatternPen;
						if (patternPen.UncoloredPatternPaintColor == null)
							throw new ArgumentException("The pattern pen uses an uncolored pattern but it does not specify a color for painting the pattern.");

						paintColor = patternPen.UncoloredPatternPaintColor.ComponentArray;
						// The paint color's space is registered first so that its resource name
						// can be stored as element 1 of the pattern color space's array.
						string paintColorSpacePath = container.AddColorSpaceResource(patternPen.UncoloredPatternPaintColor.ColorSpace);
						colorSpaceName = container.AddColorSpaceResource(pen.Color.ColorSpace);
						((PdfPatternColorSpace)pen.Color.ColorSpace).PatternArray[1] = new PdfCosName(paintColorSpacePath);
					}
					else
					{
						colorSpaceName = "/Pattern";
					}
					patternName = container.AddPatternResource(pdfPattern, ctm);
				}
				else
				{
					// Resources are registered even when the color turns out to be unchanged and
					// nothing is written.
					colorSpaceName = container.AddColorSpaceResource(pen.Color.ColorSpace);
				}

				// Only a change in components triggers output. The color space operator is added
				// only when the space also differs. For example, going from gray 0 to gray 0.5
				// writes a color operator but no color space operator.
				if (!pen.Color.EqualsComponents(strokeColor))
				{
					if (!pen.Color.ColorSpace.Equals(strokeColorSpace))
						Mivoza.Pdf.NetStandard.WindowScope.WriteStrokeColorSpace(stream, colorSpaceName);

					strokeColor = pen.Color.ComponentArray;
					strokeColorSpace = pen.Color.ColorSpace;
					// The operator is chosen by case: with no pattern the component values are
					// written; a colored pattern writes only its name; an uncolored pattern writes
					// its name plus the paint color components.
					if (patternName == null)
						Mivoza.Pdf.NetStandard.WindowScope.WriteStrokeColor(stream, strokeColorSpace, strokeColor, 0, strokeColor.Length);
					else if (paintColor == null)
						Mivoza.Pdf.NetStandard.WindowScope.WriteStrokePatternColor(stream, strokeColorSpace, patternName, null, 0, 0);
					else
						Mivoza.Pdf.NetStandard.WindowScope.WriteStrokePatternColor(stream, strokeColorSpace, patternName, paintColor, 0, paintColor.Length);
				}
			}

			// Width, cap and join are compared by value, and each is written and stored only when
			// the pen's value differs.
			if (pen.Width != lineWidth)
			{
				lineWidth = pen.Width;
				Mivoza.Pdf.NetStandard.WindowScope.WriteLineWidth(stream, lineWidth);
			}

			if (pen.LineCap != lineCap)
			{
				lineCap = pen.LineCap;
				Mivoza.Pdf.NetStandard.WindowScope.WriteLineCap(stream, (int)lineCap);
			}

			if (pen.LineJoin != lineJoin)
			{
				lineJoin = pen.LineJoin;
				Mivoza.Pdf.NetStandard.WindowScope.WriteLineJoin(stream, (int)lineJoin);
			}

			// The stored dash pattern is a clone of the pen's array, so later edits to the pen's
			// array don't alter what this state recorded.
			if (pen.DashOffset != dashPhase || pen.DashPattern != dashPattern)
			{
				dashPhase = pen.DashOffset;
				dashPattern = pen.DashPattern != null ? (double[])pen.DashPattern.Clone() : null;
				Mivoza.Pdf.NetStandard.WindowScope.WriteDashPattern(stream, dashPattern, dashPhase);
			}
		}

		/// <summary>
		/// Fill counterpart of the pen overload, with the same pattern handling and change rules
		/// but no line settings. It returns without writing when the brush or its color is null.
		/// </summary>
		internal void WriteStateChanges(System.IO.Stream stream, PdfBrush brush, PdfContentStreamContainer container)
		{
			if (brush == null || brush.Color == null)
				return;

			string colorSpaceName = "";
			string patternName = null;
			double[] paintColor = null;
			if (brush.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				PdfPattern pdfPattern = ((PdfPatternColorSpace)brush.Color.ColorSpace).Pattern;
				if (pdfPattern is PdfUncoloredTilingPattern)
				{
					PdfPatternBrush patternBrush = brush as PdfPatternBrush;
					// As for pens, an uncolored pattern brush without a paint color raises an
					// ArgumentException before any output.
					if (patternBrush.UncoloredPatternPaintColor == null)
						throw new ArgumentException("The pattern brush uses an uncolored pattern but it does not specify a color for painting the pattern.");

					paintColor = patternBrush.UncoloredPatternPaintColor.ComponentArray;
					string paintColorSpacePath = container.AddColorSpaceResource(patternBrush.UncoloredPatternPaintColor.ColorSpace);
					colorSpaceName = container.AddColorSpaceResource(brush.Color.ColorSpace);
					((PdfPatternColorSpace)brush.Color.ColorSpace).PatternArray[1] = new PdfCosName(paintColorSpacePath);
				}
				else
				{
					colorSpaceName = "/Pattern";
				}
				patternName = container.AddPatternResource(pdfPattern, ctm);
			}
			else
			{
				colorSpaceName = container.AddColorSpaceResource(brush.Color.ColorSpace);
			}

			// Compared against fillColor and fillColorSpace. The fill space operator is written
			// only when the components and the space both differ.
			if (!brush.Color.EqualsComponents(fillColor))
			{
				if (!brush.Color.ColorSpace.Equals(fillColorSpace))
					Mivoza.Pdf.NetStandard.WindowScope.WriteFillColorSpace(stream, colorSpaceName);

				fillColor = brush.Color.ComponentArray;
				fillColorSpace = brush.Color.ColorSpace;
				if (patternName == null)
					Mivoza.Pdf.NetStandard.WindowScope.WriteFillColor(stream, fillColorSpace, fillColor, 0, fillColor.Length);
				else if (paintColor == null)
					Mivoza.Pdf.NetStandard.WindowScope.WriteFillPatternColor(stream, fillColorSpace, patternName, null, 0, 0);
				else
					Mivoza.Pdf.NetStandard.WindowScope.WriteFillPatternColor(stream, fillColorSpace, patternName, paintColor, 0, paintColor.Length);
			}
		}

		/// <summary>
		/// Reads /BaseFont from the current font dictionary and removes a subset prefix or a
		/// leading slash. "/ABCDEF+Name" becomes "Name", because everything through the first "+",
		/// slash included, is dropped. "/Name" also becomes "Name". Returns "" when no font
		/// dictionary is set or /BaseFont is absent.
		/// </summary>
		internal string GetFontNameWithoutSubset()
		{
			string name = "";
			if (fontDictionary != null)
			{
				name = fontDictionary.GetKeyValueAsString("/BaseFont", "");
				int startIndex = name.IndexOf("+");
				if (startIndex >= 0)
					name = name.Substring(startIndex + 1);
				else if (name.StartsWith("/"))
					name = name.Substring(1);
			}
			return name;
		}
		#endregion
	}
}
