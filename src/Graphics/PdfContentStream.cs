using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents content stream and enables populating content stream.
	/// </summary>
	public class PdfContentStream
	{
		#region Fields

		/// <summary>
		/// The owning graphics object; every write goes through it to reach the page content
		/// stream.
		/// </summary>
		PdfGraphics graphics;

		#endregion // Fields
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfContentStream"/> class.
		/// </summary>
		/// <param name="graphics">Graphics object which owns content stream.</param>
		public PdfContentStream(PdfGraphics graphics)
		{
			// Every method dereferences the owning graphics object, so it is required up front.
			if (graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}

			this.graphics = graphics;
		}

		#endregion // Constructors
		#region Methods

		/// <summary>
		/// Writes one byte to the content stream.
		/// </summary>
		/// <param name="b">Byte to write to content stream.</param>
		public void WriteByte(byte b)
		{
			// Every write goes to the internal stream of the owning graphics object's template, so
			// this class keeps no buffer of its own.
			this.graphics.CurrentStream.InternalStream.WriteByte(b);
		}

		/// <summary>
		/// Writes array of bytes to the content stream.
		/// </summary>
		/// <param name="buffer">Array of bytes to write to content stream.</param>
		public void WriteBytes(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}

			// The overload writes the whole buffer, from offset zero through its full length.
			this.WriteBytes(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Adds graphics page operator to content stream.
		/// </summary>
		/// <param name="op">Operator to add to content stream.</param>
		public void AddOperator(PdfContentStreamOperator op)
		{
			// The operator serializes itself into the same stream the other methods write to, and
			// ends without a separator, so one is written after it like the other methods do.
			op.WriteOperatorTo(this.graphics.CurrentStream.InternalStream);
			FileHelper.BatchBuildStream(this.graphics.CurrentStream.InternalStream, " ");
		}

		/// <summary>
		/// Clears the content of the owning graphics object.
		/// </summary>
		public void Clear()
		{
		    graphics.ResetContent();
		}

		/// <summary>
		/// Resets the visual coordinate system into the native PDF coordinate system.
		/// </summary>
		public void ResetPdfCoordinateSystem()
		{
		    graphics.GraphicsContainer.ResetToPdfCoordinates();
		}

		/// <summary>
		/// Restores the visual coordinate system.
		/// </summary>
		public void RestoreVisualCoordinateSystem()
		{
		    graphics.GraphicsContainer.SetUpVisualCoordinates();
		}

		/// <summary>
		/// Writes array of bytes to the content stream.
		/// </summary>
		/// <param name="buffer">Array of bytes to write to the content stream.</param>
		/// <param name="offset">Offset in a buffer from which to start write.</param>
		/// <param name="count">Number of bytes to write to the content stream.</param>
		public void WriteBytes(byte[] buffer, int offset, int count)
		{
		    graphics.CurrentStream.InternalStream.Write(buffer, offset, count);
		}

		/// <summary>
		/// Closes, fills and then strokes path (using the b or b* operator).
		/// </summary>
		/// <param name="fillMode">Path fill mode.</param>
		public void CloseFillNonZeroStroke(PdfFillMode fillMode)
		{
			PdfStream stream = this.graphics.CurrentStream.InternalStream;

			// PDF names the even-odd variant with a trailing asterisk, so any fill mode other than
			// NonZeroWinding writes the starred operator.
			string op = fillMode == PdfFillMode.NonZeroWinding ? "b " : "b* ";
            FileHelper.BatchBuildStream (stream, op);
		}

		/// <summary>
		/// Fills and strokes path (using the B or B* operator).
		/// </summary>
		/// <param name="fillMode">Fill mode to use to fill path.</param>
		public void FillNonZeroStroke(PdfFillMode fillMode)
		{
			PdfStream stream = this.graphics.CurrentStream.InternalStream;

			// Any fill mode other than NonZeroWinding selects the even-odd form B*, the same rule
			// as the other fill-mode methods.
			string op = fillMode == PdfFillMode.NonZeroWinding ? "B " : "B* ";
			FileHelper.BatchBuildStream (stream, op);
		}

		/// <summary>
		/// Starts a marked content sequence with an associated property list (using the BDC operator).
		/// </summary>
		/// <param name="tag">The tag to be applied to marked content.</param>
		/// <param name="properties">A dictionary or name object specifying the property list.</param>
		public void BeginMarkedContentWithPropertyList(PdfCosName tag, PdfCosObject properties)
		{
			if (tag == null)
			{
				throw new ArgumentNullException("tag");
			}

			if (properties == null)
			{
				throw new ArgumentNullException("properties");
			}

			// The PDF BDC operator accepts only an inline dictionary or a name that refers to a
			// Properties resource, so any other object type is rejected before anything is
			// written.
			if (properties.Type != PdfCosObjectType.Name && properties.Type != PdfCosObjectType.Dictionary)
			{
				throw new ArgumentOutOfRangeException("properties", "properties must be either a dictionary or a name object.");
			}

			// The resolver writes straight into the page stream, so the tag and property list
			// serialize in place ahead of the operator.
			XmlFileResolver xmlFileResolver = new XmlFileResolver(0, this.graphics.CurrentStream.InternalStream, new ContextProvider(), false);

			// Operands must precede their operator in PDF postfix syntax; saving tag then
			// properties yields "/Tag <<...>> BDC".
			tag.Save(xmlFileResolver, 0L);
			properties.Save(xmlFileResolver, 0L);

			// The leading space separates the last serialized operand from the operator, because
			// the Save calls may not end with whitespace.
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, " BDC ");
		}

		/// <summary>
		/// Begins an inline image object.
		/// </summary>
		public void BeginInlineImage()
		{
		    FileHelper.BatchBuildStream (graphics.CurrentStream.InternalStream, "BI ");
		}

		/// <summary>
		/// Starts a marked content sequence.
		/// </summary>
		/// <param name="tag">The tag applied to the marked content sequence.</param>
		public void BeginMarkedContent(PdfCosName tag)
		{
			if (tag == null)
			{
				throw new ArgumentNullException("tag");
			}

		    string temp = tag.Value;
		    // The tag value is converted before writing so it reaches the stream in the form a PDF
		    // name requires; the same conversion is used for MP.
		    temp = AssemblySerializer.EscapeName(temp, true);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, temp + " BMC ");
		}

		/// <summary>
		/// Begins a section of text.
		/// </summary>
		public void BeginText()
		{
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "BT ");
		}

		/// <summary>
		/// Begins a compatibility section.
		/// </summary>
		public void BeginCompatibilitySection()
		{
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "BX ");
		}

		/// <summary>
		/// Adds Bezier curve to the current path (using the c operator).
		/// </summary>
		/// <param name="x1">x-coordinate of the first control point.</param>
		/// <param name="y1">y-coordinate of the first control point.</param>
		/// <param name="x2">x-coordinate of the second control point.</param>
		/// <param name="y2">y-coordinate of the second control point.</param>
		/// <param name="x3">x-coordinate of the point, at which curve will end.</param>
		/// <param name="y3">y-coordinate of the point, at which curve will end.</param>
		public void CCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
		    // All six operands are written before the operator, as PDF postfix syntax requires.
		    FileHelper.WriteDoubles(this.graphics.CurrentStream.InternalStream, x1, y1, x2, y2, x3, y3);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "c ");
		}

		/// <summary>
		/// Concatenates matrix which describes transformation between coordinate systems (using the cm operator).
		/// </summary>
		/// <param name="a">The m11 element of the transformation matrix.</param>
		/// <param name="b">The m12 element of the transformation matrix.</param>
		/// <param name="c">The m21 element of the transformation matrix.</param>
		/// <param name="d">The m22 element of the transformation matrix.</param>
		/// <param name="e">The x-coordinate offset of the transformation matrix.</param>
		/// <param name="f">The y-coordinate offset of the transformation matrix.</param>
		public void ConcatenateMatrix(double a, double b, double c, double d, double e, double f)
		{
		    // The six values form the matrix [a b c d e f]; for example 1 0 0 1 50 100 translates
		    // by (50, 100).
		    FileHelper.WriteDoubles(this.graphics.CurrentStream.InternalStream, a, b, c, d, e, f);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "cm ");
		}

		/// <summary>
		/// Sets fill color space (using the cs operator).
		/// </summary>
		/// <param name="colorSpace">Color space to set.</param>
		public void SetFillColorSpace(PdfColorSpace colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace");
			}

		    // The colour space is given a resource name, which the cs operator takes as its
		    // operand.
		    string temp = this.graphics.GraphicsContainer.AddColorSpaceResource(colorSpace);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, temp + " cs ");
		}

		/// <summary>
		/// Sets the stroking colour space(using the CS operator).
		/// </summary>
		/// <param name="colorSpace">Stroke colour space to set.</param>
		public void SetStrokeColorSpace(PdfColorSpace colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace");
			}

		    string temp = this.graphics.GraphicsContainer.AddColorSpaceResource(colorSpace);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, temp + " CS ");
		}

		/// <summary>
		/// Sets the line dash pattern for stroking operations (using the d operator).
		/// </summary>
		/// <param name="dashPhase">Distance into the dash pattern from which to start.</param>
		/// <param name="dashPattern">Array of dashes. The value of dashPattern might be null.</param>
		public void SetLineDashPattern(double dashPhase, double[] dashPattern)
		{
			/* set the dash pattern */

		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "[");

			// A null or empty pattern writes "[]", which PDF reads as a solid line; the phase is
			// still written after the array.
			if (dashPattern != null && dashPattern.Length != 0)
			{
				FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, dashPattern);
			}

            // The array is closed before the phase because d takes the array first, giving for
            // example "[3 2]0 d".
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "]");
            FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, dashPhase);

		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "d ");
		}

		/// <summary>
		/// Shows image (using the Do operator).
		/// </summary>
		/// <param name="image">Image to show.</param>
		public void ShowImage(PdfImage image)
		{
		    // Do takes a resource name, so the image dictionary is first registered with the page
		    // resources.
		    string name = graphics.GraphicsContainer.AddXObjectResource(image.CosDictionary);
		    FileHelper.BatchBuildStream(this.graphics.CurrentStream.InternalStream, name + " Do ");
		}

		/// <summary>
		/// Shows form xObject (using the Do operator).
		/// </summary>
		/// <param name="xObject">Form xObject to show.</param>
		public void ShowFormXObject(PdfFormXObject xObject)
		{
		    // Form XObjects share the Do operator with images and are registered the same way to
		    // obtain a name.
		    string name = graphics.GraphicsContainer.AddXObjectResource(xObject.CosDictionary);

		    FileHelper.BatchBuildStream(graphics.CurrentStream.InternalStream, name + " Do ");
		}
        
        /// <summary>
        /// Designates a point in the content stream as a marked-content point (using the DP operator).
        /// </summary>
        /// <param name="tag">A name object indicating the role or significance of the point.</param>
        /// <param name="properties">A dictionary or name object indicating an associated property list.</param>
        public void DefineMarkedContentPointWithPropertyList(PdfCosName tag, PdfCosObject properties)
		{
			if (tag == null)
			{
				throw new ArgumentNullException("tag");
			}

			if (properties == null)
			{
				throw new ArgumentNullException("properties");
			}

			// The nested test accepts a name or a dictionary and throws for everything else,
			// matching the rule applied in BeginMarkedContentWithPropertyList.
			if (properties.Type != PdfCosObjectType.Name)
			{
				if (properties.Type != PdfCosObjectType.Dictionary)
				{
					throw new ArgumentOutOfRangeException("properties", "properties must be either a dictionary or a name object.");
				}
			}

			// Serialization goes straight into the content stream so the operands land before the
			// DP operator.
			XmlFileResolver xmlFileResolver = new XmlFileResolver(0, this.graphics.CurrentStream.InternalStream, new ContextProvider(), false);

			tag.Save(xmlFileResolver, 0L);
			properties.Save(xmlFileResolver, 0L);

		    // Leading space keeps the operator from running into the last serialized operand.
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, " DP ");
		}

		/// <summary>
		/// Ends a inline image object.
		/// </summary>
		public void EndInlineImage()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "EI ");
		}

		/// <summary>
		/// Ends a marked content sequence.
		/// </summary>
		public void EndMarkedContent()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "EMC ");
		}

		/// <summary>
		/// Ends text object.
		/// </summary>
		public void EndText()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "ET ");
		}

		/// <summary>
		/// Ends compatibility section
		/// </summary>
		public void EndCompatibilitySection()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "EX ");
		}

		/// <summary>
		/// Fills current path.
		/// </summary>
		/// <param name="fillMode">Path fill mode.</param>
		public void FillPath(PdfFillMode fillMode)
		{
			PdfStream stream = this.graphics.CurrentStream.InternalStream;

			// Only NonZeroWinding yields "f "; every other fill mode value falls through to the
			// even-odd "f* ".
			string op = fillMode == PdfFillMode.NonZeroWinding ? "f " : "f* ";
            FileHelper.BatchBuildStream (stream, op);
		}

		/// <summary>
		/// Sets fill color space to DeviceGray and sets specified gray level as current fill color (using the g operator).
		/// </summary>
		/// <param name="g">A number specifying the level of gray, where 0.0 is black and 1.0 is white.</param>
		public void SetGrayFillColor(double g)
		{
			// Gray is clamped into 0.0 to 1.0 rather than rejected, so -0.5 writes 0 and 1.7
			// writes 1.
			g = g < 0.0 ? 0.0 : g > 1.0 ? 1.0 : g;

			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, g);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "g ");
		}

		/// <summary>
		/// Sets color space for stroking operations to DeviceGray and sets the specified gray level to use for stroking operations (using the G operator).
		/// </summary>
		/// <param name="g">A number specifying the level of gray to be set as the current stroking color, where 0.0 is black and 1.0 is white.</param>
		public void SetGrayStrokeColor(double g)
		{
			// Same clamp as the fill gray: out-of-range levels are pinned to black or white
			// instead of raising an error.
			g = g < 0.0 ? 0.0 : g > 1.0 ? 1.0 : g;

			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, g);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "G ");
		}

		/// <summary>
		/// Sets specified extended graphics state parameter dictionary as a current (using the gs operator).
		/// </summary>
		/// <param name="gs">Extended graphics state parameter dictionary as a current</param>
		public void SetExtendedGraphicsState(PdfExtendedGraphicState gs)
		{
		    // gs takes the resource name of the ExtGState dictionary, not the dictionary itself.
		    string temp = this.graphics.GraphicsContainer.AddExtGStateResource(gs);
		    FileHelper.BatchBuildStream(this.graphics.CurrentStream.InternalStream, temp + " gs ");
		}

		/// <summary>
		/// Closes current subpath.
		/// </summary>
		public void CloseSubpath()
		{
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "h ");
		}

		/// <summary>
		/// Sets the flatness tolerance in the graphics state (using the i operator).
		/// </summary>
		/// <param name="flatness">A numeric value specifying the precision with which curves should be rendered on the output device.</param>
		/// <remarks>Smaller numbers give smoother curves.</remarks>
		public void SetFlatnessTolerance(double flatness)
		{
			// Flatness is clamped into 0 to 100, the range PDF defines for the i operator; 150
			// writes 100 and -3 writes 0.
			flatness = flatness < 0.0 ? 0.0 : flatness > 100.0 ? 100.0 : flatness;

			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, flatness);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "i ");
		}

		/// <summary>
		/// Begins the data array for an inline image object.
		/// </summary>
		public void BeginInlineImageData()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "ID ");
		}

		/// <summary>
		/// Sets the line join style in the graphics state (using the j operator).
		/// </summary>
		/// <param name="lineJoin">An integer value specifying the line join style.</param>
		public void SetLineJoin(PdfLineJoin lineJoin)
		{
			// The enum is cast to int because j takes an integer style code.
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, (int) lineJoin);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "j ");
		}

		/// <summary>
		/// Sets the line cap style in the graphics state (using the J operator).
		/// </summary>
		/// <param name="lineCap">An integer value specifying the line cap style.</param>
		public void SetLineCap(PdfLineCap lineCap)
		{
			// The enum is cast to int because J takes an integer cap code.
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, (int) lineCap);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "J ");
		}

		/// <summary>
		/// Sets fill color space to DeviceCMYK and sets the specified CMYK color as current fill color (using the k operator).
		/// </summary>
		/// <param name="c">A number in the range 0.0 to 1.0 specifying the cyan component.</param>
		/// <param name="m">A number in the range 0.0 to 1.0 specifying the magenta component.</param>
		/// <param name="y">A number in the range 0.0 to 1.0 specifying the yellow component.</param>
		/// <param name="k">A number in the range 0.0 to 1.0 specifying the black component.</param>
		public void SetCmykFillColor(double c, double m, double y, double k)
		{
			// Unlike the gray setters, CMYK components are written without clamping, so callers
			// must keep each one within 0.0 to 1.0.
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, c, m, y, k);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "k ");
		}

		/// <summary>
		/// Sets color space for stroking operations to DeviceCMYK and sets the specified CMYK color to use for stroking operations (using the K operator).
		/// </summary>
		/// <param name="c">A number in the range 0.0 to 1.0 specifying the cyan component.</param>
		/// <param name="m">A number in the range 0.0 to 1.0 specifying the magenta component.</param>
		/// <param name="y">A number in the range 0.0 to 1.0 specifying the yellow component.</param>
		/// <param name="k">A number in the range 0.0 to 1.0 specifying the black component.</param>
		public void SetCmykStrokeColor(double c, double m, double y, double k)
		{
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, c, m, y, k);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "K ");
		}

		/// <summary>
		/// Adds a line from the current point to a point to the current path (using the l operator).
		/// </summary>
		/// <param name="x">x-coordinate of point.</param>
		/// <param name="y">y-coordinate of point.</param>
		public void LineTo(double x, double y)
		{
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, x, y);
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "l ");
		}

		/// <summary>
		/// Moves the current point to specified point (using the m operator).
		/// </summary>
		/// <param name="x">x-coordinate of the point.</param>
		/// <param name="y">y-coordinate of the point.</param>
		/// <remarks>This operator begins a new subpath.</remarks>
		public void MoveTo(double x, double y)
		{
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, x, y);
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "m ");
		}

		/// <summary>
		/// Sets the miter limit in the graphics state (using the M operator).
		/// </summary>
		/// <param name="miterLimit">A numeric value specifying the miter limit.</param>
		public void SetMiterLimit(double miterLimit)
		{
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, miterLimit);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "M ");
		}

		/// <summary>
		/// Designates a point in the content stream as a marked-content point (using the MP operator).
		/// </summary>
		/// <param name="tag">Tag designating the point.</param>
		public void DefineMarkedContentPoint(PdfCosName tag)
		{
			if (tag == null)
			{
				throw new ArgumentNullException("tag");
			}

		    string temp = tag.Value;
		    // Same tag conversion as BeginMarkedContent, so BMC and MP tags are written
		    // identically.
		    temp = AssemblySerializer.EscapeName(temp, true);
		    FileHelper.BatchBuildStream(this.graphics.CurrentStream.InternalStream, temp + " MP ");
		}

		/// <summary>
		/// Ends path without filling or stroking (using the n operator).
		/// </summary>
		public void EndPath()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "n ");
		}

		/// <summary>
		/// Saves the current graphics state (using the q operator).
		/// </summary>
		public void SaveGraphicsState()
		{
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "q ");
		}

		/// <summary>
		/// Restores the current graphics state (using the Q operator).
		/// </summary>
		public void RestoreGraphicsState()
		{
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Q ");
		}

		/// <summary>
		/// Appends a rectangle to the current path as a complete subpath (using the re operator).
		/// </summary>
		/// <param name="x">x-coordinate of the lower-left corner.</param>
		/// <param name="y">y-coordinate of the lower-left corner.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		public void Rectangle(double x, double y, double width, double height)
		{
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, x, y, width, height);
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "re ");
		}

		/// <summary>
		/// Sets fill color space to DeviceRGB and sets the specified RGB color as current fill color (using the rg operator).
		/// </summary>
		/// <param name="r">A number in the range 0.0 to 1.0 specifying the red component of the color to be used for filling.</param>
		/// <param name="g">A number in the range 0.0 to 1.0 specifying the green component of the color to be used for filling.</param>
		/// <param name="b">A number in the range 0.0 to 1.0 specifying the blue component of the color to be used for filling.</param>
		public void SetRgbFillColor(double r, double g, double b)
		{
			// RGB components are not clamped here; values outside 0.0 to 1.0 reach the stream
			// unchanged.
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, r, g, b);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "rg ");
		}

		/// <summary>
		/// Sets color space for stroking operations to DeviceRGB and sets the specified RGB color to use for stroking operations (using the RG operator).
		/// </summary>
		/// <param name="r">A number in the range 0.0 to 1.0 specifying the red component of the color to be used for stroking.</param>
		/// <param name="g">A number in the range 0.0 to 1.0 specifying the green component of the color to be used for stroking.</param>
		/// <param name="b">A number in the range 0.0 to 1.0 specifying the blue component of the color to be used for stroking.</param>
		public void SetRgbStrokeColor(double r, double g, double b)
		{
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, r, g, b);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "RG ");
		}

		/// <summary>
		/// Closes and strokes path (using the s operator).
		/// </summary>
		public void CloseAndStrokePath()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "s ");
		}

		/// <summary>
		/// Strokes path (using the S operator).
		/// </summary>
		public void StrokePath()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "S ");
		}

		/// <summary>
		/// Sets fill color for nonstroking operations (using the sc operator).
		/// </summary>
		/// <param name="color">Array of numbers specifying the color value.</param>
		public void SetFillColor(double[] color)
		{
		    FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, color);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "sc ");
		}

		/// <summary>
		/// Sets the stroke colour for stroking operations (using the SC operator).
		/// </summary>
		/// <param name="color">Array of numbers specifying the stroking color value.</param>
		public void SetStrokeColor(double[] color)
		{
		    FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, color);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "SC ");
		}

		/// <summary>
		/// Specifies the color and/or a pattern to use when filling areas with nonstroking color operators (using the scn operator).
		/// </summary>
		/// <param name="color">Array of numbers specifying the color.</param>
		public void SetFillColorN(double[] color)
		{
			this.SetFillColorN (color, null);
		}

		/// <summary>
		/// Specifies the color and/or a pattern to use when filling areas with nonstroking color operators (using the scn operator).
		/// </summary>
		/// <param name="pattern">Pattern to use during filling.</param>
		public void SetFillColorN(PdfPattern pattern)
		{
			this.SetFillColorN (null, pattern);
		}

		/// <summary>
		/// Specifies the color and/or a pattern to use when filling areas with nonstroking color operators (using the scn operator) and sets current color to specified.
		/// </summary>
		/// <param name="color">Color to set.</param>
		/// <param name="pattern">Pattern to use during filling.</param>
		public void SetFillColorN(double[] color, PdfPattern pattern)
		{
			// Either operand may be left out: with a color only, the components are written; with
			// a pattern only, just its name is written before scn.
			if (color != null)
			{
				FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, color);
			}

			/* set the pattern */

			if (pattern != null)
			{
				// The pattern name is written after any color components, because for uncoloured
				// patterns the components come first and the name last.
				var name = this.graphics.GraphicsContainer.AddPatternResource(pattern);
                FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, name + " ");
			}

			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "scn ");
		}

		/// <summary>
		/// Sets specified color to use during stroking (using the SCN operator).
		/// </summary>
		/// <param name="color">Array of numbers specifying the stroking color.</param>
		public void SetStrokeColorN(double[] color)
		{
			this.SetStrokeColorN (color, null);
		}

		/// <summary>
		/// Specifies pattern to use during stroking (using the SCN operator).
		/// </summary>
		/// <param name="pattern">Pattern to use during stroking.</param>
		public void SetStrokeColorN(PdfPattern pattern)
		{
			this.SetStrokeColorN (null, pattern);
		}

		/// <summary>
		/// Sets specified color and pattern to use during stroking (using the SCN operator).
		/// </summary>
		/// <param name="color">Array of numbers specifying the color.</param>
		/// <param name="pattern">Pattern to use during stroking.</param>
		public void SetStrokeColorN(double[] color, PdfPattern pattern)
		{
			// Mirrors SetFillColorN: components, when given, come before the pattern name and the
			// SCN operator.
			if (color != null)
			{
				FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, color);
			}

			/* set the pattern */

			if (pattern != null)
			{
			    string name = graphics.GraphicsContainer.AddPatternResource(pattern);
				FileHelper.BatchBuildStream(this.graphics.CurrentStream.InternalStream, name + " ");
			}

			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "SCN ");
		}

		/// <summary>
		/// Paints shading (using the sh operator).
		/// </summary>
		/// <param name="sh">Shading to paint.</param>
		public void ShowShading(PdfShading sh)
		{
			if (sh == null)
			{
				throw new ArgumentNullException("sh");
			}

		    // sh paints the shading through its resource name, which is obtained from the owning
		    // graphics object.
		    string name = graphics.GraphicsContainer.AddShadingResource(sh);
			FileHelper.BatchBuildStream(this.graphics.CurrentStream.InternalStream, name + " sh ");
		}

		/// <summary>
		/// Moves to the start of next text line (using the T* operator).
		/// </summary>
		public void MoveToStartOfNextTextLine()
		{
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "T* ");
		}

		/// <summary>
		/// Sets the character spacing (using the Tc operator).
		/// </summary>
		/// <param name="characterSpacing">Character spacing to set.</param>
		public void SetCharacterSpacing(double characterSpacing)
		{
            FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, characterSpacing);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Tc ");
        }

		/// <summary>
		/// Moves to the start of the next line, offset from the start of the current line by (tx, ty) (using the Td operator).
		/// </summary>
		/// <param name="tx">x-coordinate of the next line.</param>
		/// <param name="ty">y-coordinate of the next line.</param>
		public void MoveTextPosition(double tx, double ty)
		{
		    FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, tx, ty);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Td ");
		}

		/// <summary>
		/// Moves to the start of the next line, offset from the start of the current line by (tx, ty) (using the TD operator).
		/// </summary>
		/// <param name="tx">x-coordinate of the next line.</param>
		/// <param name="ty">y-coordinate of the next line.</param>
		/// <remarks>As a side effect, this operator sets the leading parameter in the text state.</remarks>
		public void MoveTextPositionAndSetLeading(double tx, double ty)
		{
		    FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, tx, ty);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "TD ");
		}

		/// <summary>
		/// Sets font and font size to use for text (using the Tf operator).
		/// </summary>
		/// <param name="font">Font to use for text.</param>
		/// <param name="size">Font size to use for text.</param>
		public void SetTextFontAndSize(PdfFont font, double size)
		{
			if (font == null)
			{
				throw new ArgumentNullException("font");
			}

		    // Tf expects the font resource name followed by the size, for example "/F1 12 Tf".
		    string name = graphics.GraphicsContainer.AddFontResource(font);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, name + " ");
            FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, size);

		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Tf ");
		}

		/// <summary>
		/// Shows text (using the Tj operator).
		/// </summary>
		/// <param name="text">Text to show.</param>
		public void ShowText(PdfCosBinaryString text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			// The string is serialized by its own Save so its encoding and delimiters come from
			// the CoS object rather than from this method.
			XmlFileResolver xmlFileResolver = new XmlFileResolver(0, this.graphics.CurrentStream.InternalStream, new ContextProvider(), false);
			text.Save(xmlFileResolver, 0L);

            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Tj ");
        }

		/// <summary>
		/// Shows one or more text strings, allowing individual glyph positioning (using the TJ operator).
		/// </summary>
		/// <param name="textArray">Array string of text to show. The value might contain several text strings, between each of which might be position adjustment.</param>
		public void ShowTextArray(PdfCosArray textArray)
		{
			if (textArray == null)
			{
				throw new ArgumentNullException("textArray");
			}

			// The array is saved whole, so its strings and position adjustments appear in the TJ
			// operand exactly as stored.
			XmlFileResolver xmlFileResolver = new XmlFileResolver(0, this.graphics.CurrentStream.InternalStream, new ContextProvider(), false);
			textArray.Save(xmlFileResolver, 0L);

			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "TJ ");
		}

		/// <summary>
		/// Sets the text leading parameter (using the TL operator).
		/// </summary>
		/// <param name="textLeading">Text leading parameter to set.</param>
		public void SetTextLeading(double textLeading)
		{
            FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, textLeading);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "TL ");
        }

		/// <summary>
		/// Sets the text matrix and the text line matrix (using the Tm operator).
		/// </summary>
		/// <param name="a">The m11 element of the text matrix.</param>
		/// <param name="b">The m12 element of the text matrix.</param>
		/// <param name="c">The m21 element of the text matrix.</param>
		/// <param name="d">The m22 element of the text matrix.</param>
		/// <param name="e">The x-coordinate offset of the text matrix.</param>
		/// <param name="f">The y-coordinate offset of the text matrix.</param>
		public void SetTextMatrix(double a, double b, double c, double d, double e, double f)
		{
		    FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, a, b, c, d, e, f);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Tm ");
		}

		/// <summary>
		/// Sets the text rendering mode(using the Tr operator).
		/// </summary>
		/// <param name="textRenderingMode">Text rendering mode to set.</param>
		public void SetTextRendering(PdfTextRenderingMode textRenderingMode)
		{
			// The rendering mode is written through its integer value, the form the Tr operator
			// expects.
			FileHelper.WriteIntegers (this.graphics.CurrentStream.InternalStream, (int) textRenderingMode);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Tr ");
		}

		/// <summary>
		/// Sets text rise parameter (using the Ts operator).
		/// </summary>
		/// <param name="textRise">Text rise parameter.</param>
		public void SetTextRise(double textRise)
		{
            FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, textRise);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Ts ");
        }

		/// <summary>
		/// Sets the word spacing (using the Tw operator).
		/// </summary>
		/// <param name="wordSpacing">Word spacing to set.</param>
		public void SetWordSpacing(double wordSpacing)
		{
            FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, wordSpacing);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Tw ");
        }

		/// <summary>
		/// Sets the horizontal scaling (using the Tz operator).
		/// </summary>
		/// <param name="horizontalScaling">Horizontal scaling to set.</param>
		public void SetTextHorizontalScaling(double horizontalScaling)
		{
            FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, horizontalScaling);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "Tz ");
        }

		/// <summary>
		/// Adds a Bezier curve to the current path using current point as first control point (using the v operator).
		/// </summary>
		/// <param name="x2">x-coordinate of the second control point.</param>
		/// <param name="y2">y-coordinate of the second control point.</param>
		/// <param name="x3">x-coordinate of the point, at which curve will end.</param>
		/// <param name="y3">y-coordinate of the point, at which curve will end.</param>
		public void VCurveTo(double x2, double y2, double x3, double y3)
		{
		    FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, x2, y2, x3, y3);
		    FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "v ");
		}

		/// <summary>
		/// Sets the line width in the graphics state (using the w operator).
		/// </summary>
		/// <param name="lineWidth">Line width to set.</param>
		public void SetLineWidth(double lineWidth)
		{
			FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, lineWidth);
			FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "w ");
		}
        
        /// <summary>
		/// Modifies the current clipping path by intersecting it with current path (using the W operator).
		/// </summary>
		/// <param name="fillMode">Fill mode used to determine which points lie inside the path.</param>
		public void SetClipPath(PdfFillMode fillMode)
		{
			PdfStream stream = graphics.CurrentStream.InternalStream;

			// W only marks the current path for clipping; a path-painting operator such as n must
			// follow for the clip to take effect, so callers usually call EndPath next.
			string op = fillMode == PdfFillMode.NonZeroWinding ? "W " : "W* ";
            FileHelper.BatchBuildStream(stream, op);
		}

		/// <summary>
		/// Adds Bezier curve to the current path using the end point as second control point (using the y operator).
		/// </summary>
		/// <param name="x1">x-coordinate of the first control point.</param>
		/// <param name="y1">y-coordinate of the first control point.</param>
		/// <param name="x3">x-coordinate of the point, at which curve will end.</param>
		/// <param name="y3">y-coordinate of the point, at which curve will end.</param>
		public void YCurveTo(double x1, double y1, double x3, double y3)
		{
            FileHelper.WriteDoubles (this.graphics.CurrentStream.InternalStream, x1, y1, x3, y3);
            FileHelper.BatchBuildStream (this.graphics.CurrentStream.InternalStream, "y ");
        }

		#endregion // Methods
	}
}
