using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.Collections.Generic;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.NetStandard;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines separation color space.
	/// </summary>
	public class PdfSeparationColorSpace : PdfColorSpace
	{
		#region Private members
		PdfFunction tintTransform;
		PdfColorSpace alternateColorSpace;
		/// <summary>
		/// Caches converted RGB bytes per tint value for this color space instance, so the tint
		/// function runs once per distinct tint.
		/// </summary>
		Dictionary<double, byte[]> rgbValues;
		#endregion

		#region Internal constructors

		internal PdfSeparationColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			// The array layout is [/Separation, colorant name, alternate space, tint transform].
			// Entry 2 is resolved because it may be an indirect reference.
			PdfCosObject alternateColorSpaceCos = this.CosColorSpaces.GetElement(2);
			this.alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(alternateColorSpaceCos);

			// If entry 3 is not a dictionary, tintTransform stays null.
			PdfCosDictionary tintTransformCos = this.CosColorSpaces[3] as PdfCosDictionary;

			if (tintTransformCos != null)
			{
				this.tintTransform = PdfFunction.CreateFromCosFunction(tintTransformCos);
			}

			this.type = PdfColorSpaceType.Separation;
			// Separation colors are set with the general SCN and scn operators, which take a
			// single tint operand.
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";

			this.rgbValues = new Dictionary<double, byte[]>();
		}

		#endregion

		#region Public constructor
		/// <summary>
		/// Creates instance of class.
		/// </summary>
		public PdfSeparationColorSpace()
			: base(new PdfCosArray())
		{
			CosColorSpaces.Add(PdfNames.Separation);
			// The default colorant is All. Elements are added in array order, and the
			// indexer-based setters below depend on that order.
			CosColorSpaces.Add(PdfNames.All);

			// The default alternate space is CMYK. The function {dup dup dup} copies the tint into
			// four outputs, so a tint t maps to C = M = Y = K = t.
			this.alternateColorSpace = new PdfCmykColorSpace();
			CosColorSpaces.Add(this.alternateColorSpace.ColorSpaceCosObject);

			this.tintTransform = new PdfPostScriptFunction();
			this.tintTransform.Domain = new double[] { 0, 1 };
			this.tintTransform.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
			(this.tintTransform as PdfPostScriptFunction).PostScript = System.Text.Encoding.ASCII.GetBytes("{dup dup dup}");
			CosColorSpaces.Add(this.tintTransform.FunctionCosDictionary);

			this.type = PdfColorSpaceType.Separation;
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";

			this.rgbValues = new Dictionary<double, byte[]>();
		}

		#endregion

		#region Internal properties
		internal PdfCosArray CosColorSpaces
		{
			get
			{
				return this.ColorSpaceCosObject as PdfCosArray;
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets tint transformation function, which gets single double value and produces RGB, CMYK, L*AbB* color.
		/// </summary>
		public PdfFunction TintTransform
		{
			get { return this.tintTransform; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("TintTransform", "TintTransform cannot be null");
				}
				this.tintTransform = value;
				// Keeps entry 3 of the underlying array in step with the function object.
				CosColorSpaces[3] = this.tintTransform.FunctionCosDictionary;
			}
		}

		/// <summary>
		/// Gets or sets natural language colorant name.
		/// </summary>
		public string Colorant
		{
			get
			{
				// Drops the leading "/" of the stored name before decoding.
				return AssemblySerializer.UnescapeName(CosColorSpaces.GetElementAsString(1).Substring(1));
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					throw new ArgumentNullException("Colorant", "Colorant cannot be null or empty.");
				}
				// A "/" is prefixed because the array entry is stored as a PDF name.
				CosColorSpaces[1] = new PdfCosName("/" + AssemblySerializer.EscapeName(value));
			}
		}

		/// <summary>
		/// Gets or sets alternate color space.
		/// </summary>
		public PdfColorSpace AlternateColorSpace
		{
			get { return alternateColorSpace; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
				}
				this.alternateColorSpace = value;
				// Keeps entry 2 of the underlying array in step with the alternate space.
				CosColorSpaces[2] = this.alternateColorSpace.ColorSpaceCosObject;
			}
		}

		/// <summary>
		/// Gets value which show how many color components have this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return 1; }
		}

		internal override PdfColorSpaceType SpaceType
		{
			// Reports the alternate space's value, since that space determines what the tint
			// finally becomes.
			get { return this.alternateColorSpace.SpaceType; }
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Converts color in color space to RGB color.
		/// </summary>
		/// <param name="color">Color array, from which to convert color.</param>
		/// <param name="colorOffset">Offset in color array from where to take color components.</param>
		/// <param name="rgb">Rgb array where to write RGB color.</param>
		/// <param name="rgbOffset">Offset in RGB color array where to write RGB color components.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			byte[] cachedRgb;
			// The cache key is the element of color at colorOffset, the tint. A cache hit skips the
			// function entirely.
			if (this.rgbValues.ContainsKey(color[colorOffset]))
			{
				cachedRgb = this.rgbValues[color[colorOffset]];
				rgb[rgbOffset] = cachedRgb[0];
				rgb[rgbOffset + 1] = cachedRgb[1];
				rgb[rgbOffset + 2] = cachedRgb[2];
				return;
			}

			byte[] newRgb = new byte[3];
			double[] alternateColor = this.tintTransform.Calculate(new double[] { color[colorOffset] });
			// The alternate space writes straight into the caller's buffer. The bytes are then
			// copied into a separate array for the cache, so later writes to rgb cannot change a
			// cached entry.
			this.alternateColorSpace.ConvertToRgb(alternateColor, 0, rgb, rgbOffset);

			newRgb[0] = rgb[rgbOffset];
			newRgb[1] = rgb[rgbOffset + 1];
			newRgb[2] = rgb[rgbOffset + 2];

			this.rgbValues[color[colorOffset]] = newRgb;
		}
		#endregion

		#region Internal methods

		internal override void ConvertToRgbComponents(double[] source, int sourceOffset, double[] destination, int destinationOffset)
		{
			// The tint is first run through the function to give alternate-space components, which
			// the alternate space then reduces into destination.
			double[] alternateColorSource = this.tintTransform.Calculate(new double[] { source[sourceOffset] });
			this.alternateColorSpace.ConvertToRgbComponents(alternateColorSource, 0, destination, destinationOffset);
		}

		internal override PdfColor CreateColor(double[] components)
		{
			// The Tint setter clamps components[0] into [0, 1].
			return new PdfSeparationColor(this) { Tint = components[0] };
		}

		#endregion
	}
}
