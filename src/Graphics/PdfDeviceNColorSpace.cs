using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a PDF device-N color space.
	/// </summary>
	public class PdfDeviceNColorSpace : PdfColorSpace
	{
		private PdfFunction _tintTransform;
		private PdfDeviceNColorantNameCollection _colorantNames;
		private PdfColorSpace _alternateColorSpace;
		private PdfDeviceNAttributes _attributes;
		private Dictionary<double, byte[]> _rgbRamp;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfDeviceNColorSpace"/> class.
		/// </summary>
		/// <param name="rootArray">The PDF cos array that defines the color space.</param>
		internal PdfDeviceNColorSpace(PdfCosArray rootArray)
			: base(rootArray)
		{
			// The cos array is laid out as [/DeviceN names alternate tintTransform attributes?].
			// The names array at index 1 sets ColorComponentCount.
			PdfCosArray colorantNamesArray = Array[1] as PdfCosArray;
			_colorantNames = new PdfDeviceNColorantNameCollection(colorantNamesArray);

			// The alternate space at index 2 is the space that receives the tint transform
			// outputs.
			PdfCosObject alternateColorSpace = Array.GetElement(2);
			_alternateColorSpace = CreateFromCosColorSpace(alternateColorSpace);

			// If index 3 is not a dictionary, _tintTransform stays null.
			PdfCosDictionary tintTransform = Array[3] as PdfCosDictionary;
			if (tintTransform != null)
			{
				_tintTransform = PdfFunction.CreateFromCosFunction(tintTransform);
			}

			// The attributes dictionary is an optional fifth element. If it is absent or not a
			// dictionary, _attributes stays null.
			if (Array.Length > 4)
			{
				PdfCosDictionary attributes = Array[4] as PdfCosDictionary;
				if (attributes != null)
				{
					_attributes = new PdfDeviceNAttributes(attributes);
				}
			}

			type = PdfColorSpaceType.DeviceN;
			strokeOperator = "SCN";
			fillOperator = "scn";
			// Maps a single tint value to its RGB bytes. ConvertToRgb fills it.
			_rgbRamp = new Dictionary<double, byte[]>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfDeviceNColorSpace"/> class.
		/// Created color space will be equivalent to /DeviceCMYK color space.
		/// Before using, make sure that TintTransform is correctly initialized.
		/// </summary>
		public PdfDeviceNColorSpace() : base(new PdfCosArray())
		{
			Array.Add(new PdfCosName("/DeviceN"));

			PdfCosArray nameArray = new PdfCosArray();
			Array.Add(nameArray);
			_colorantNames = new PdfDeviceNColorantNameCollection(nameArray);

			// The alternate is CMYK, so the tint transform must yield four outputs, one per Range
			// pair below.
			_alternateColorSpace = new PdfCmykColorSpace();
			Array.Add(_alternateColorSpace.CosObject);

			_tintTransform = new PdfPostScriptFunction();
			// One input. The names array starts empty, so ColorComponentCount is 0 until colorants
			// are added.
			_tintTransform.Domain = new[] { 0.0, 1.0 };
			_tintTransform.Range = new[] { 0.0, 1.0, 0.0, 1.0, 0.0, 1.0, 0.0, 1.0 };
			((PdfPostScriptFunction)_tintTransform).PostScript = new byte[] { 0x7B, // {
																			 0x64, 0x75, 0x70, 0x20, // dup   
																			 0x64, 0x75, 0x70, 0x20, // dup   
																			 0x64, 0x75, 0x70, // dup  
																			 0x7D}; // }

			// The order of the Add calls fixes indexes 0 to 3, which the property setters write
			// back into.
			Array.Add(_tintTransform.FunctionCosDictionary);

			type = PdfColorSpaceType.DeviceN;
			strokeOperator = "SCN";
			fillOperator = "scn";
			_rgbRamp = new Dictionary<double, byte[]>();
		}

		internal PdfCosArray Array
		{
			get { return CosObject as PdfCosArray; }
		}

		/// <summary>
		/// Gets or sets the tint transform function that transforms color from the alternative space to device (calibrated) space.
		/// </summary>
		public PdfFunction TintTransform
		{
			get { return _tintTransform; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("TintTransform", "TintTransform cannot be null");
				}

				_tintTransform = value;
				// Keeps the cos array in step with the field, so the written array uses the new
				// function.
				Array[3] = _tintTransform.FunctionCosDictionary;
			}
		}

		/// <summary>
		/// Gets a collection that defines the colorant names.
		/// </summary>
		public PdfDeviceNColorantNameCollection ColorantNames
		{
			get { return _colorantNames; }
		}

		/// <summary>
		/// Gets or sets the alternate color space.
		/// </summary>
		public PdfColorSpace AlternateColorSpace
		{
			get { return _alternateColorSpace; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
				}

				_alternateColorSpace = value;
				Array[2] = _alternateColorSpace.CosObject;
			}
		}

		/// <summary>
		/// Gets or sets optional device colorant attributes and additional color space information.
		/// </summary>
		public PdfDeviceNAttributes Attributes
		{
			get { return _attributes; }
			set
			{
				// Clearing drops the trailing attributes entry so the array ends at the tint
				// transform.
				if (value == null && Array.Length == 5)
				{
					Array.RemoveAt(4);
				}

				_attributes = value;
				if (_attributes != null)
				{
					Array[4] = _attributes.DeviceNAttributesDictionary;
				}
			}
		}

		/// <summary>
		/// Gets the number of color components defined in color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return _colorantNames.Count; }
		}

		internal override PdfColorSpaceType SpaceType
		{
			// Reports the alternate space's kind, not DeviceN. The Type field still holds DeviceN.
			get { return _alternateColorSpace.SpaceType; }
		}

		/// <summary>
		/// Converts DeviceN color to rgb color.
		/// </summary>
		/// <param name="color">The color to convert.</param>
		/// <param name="colorOffset">The offset in color indicating the start of the value to convert.</param>
		/// <param name="rgb">An array of three 8-bit color components representing the red, blue, and green components of a color.</param>
		/// <param name="rgbOffset">The offset in rgb indicating where to store the result of the conversion.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			color = ComponentsAt(color, colorOffset);

			// Multi-component colors skip the cache, because its key is only the first component.
			if (color.Length > 1)
			{
				// If color length is greater than one there are more parameters than one - convert whole row.
				// This is only for safety if more parameters are accidentally passed.
				double[] alternateColor = _tintTransform.Calculate(color);
				_alternateColorSpace.ConvertToRgb(alternateColor, 0, rgb, rgbOffset);
			}
			else
			{
				// Single-tint path. A cache hit copies three bytes without evaluating the tint
				// transform.
				if (_rgbRamp.ContainsKey(color[0]))
				{
					byte[] rgbArray = _rgbRamp[color[0]];
					for (int i = 0; i < 3; i++)
					{
						rgb[rgbOffset + i] = rgbArray[i];
					}
				}
				else
				{
					double[] alternateColor = _tintTransform.Calculate(color);
					_alternateColorSpace.ConvertToRgb(alternateColor, 0, rgb, rgbOffset);

					// A separate array, so later writes into the caller's rgb buffer do not alter
					// the cached entry.
					byte[] rgbArray = new byte[3];
					for (int i = 0; i < 3; i++)
					{
						rgbArray[i] = rgb[rgbOffset + i];
					}
					_rgbRamp[color[0]] = rgbArray;
				}
			}
		}

		// The components of one color, starting at colorOffset.
		private double[] ComponentsAt(double[] color, int colorOffset)
		{
			// At offset 0 the caller's whole array is passed on as is. Otherwise exactly
			// ColorComponentCount values are taken, e.g. offset 2 with three colorants reads
			// color[2..4].
			if (colorOffset == 0)
			{
				return color;
			}
			double[] components = new double[ColorComponentCount];
			System.Array.Copy(color, colorOffset, components, 0, components.Length);
			return components;
		}

		internal override void ConvertToRgbComponents(double[] color, int colorOffset, double[] device, int deviceOffset)
		{
			color = ComponentsAt(color, colorOffset);

			double[] alternateColor = _tintTransform.Calculate(color);
			_alternateColorSpace.ConvertToRgbComponents(alternateColor, 0, device, deviceOffset);
		}

		internal override PdfColor CreateColor(double[] color)
		{
			PdfDeviceNColor devicenColor = new PdfDeviceNColor(this);
			devicenColor.ColorComponents = new double[this.ColorComponentCount];
			// Copies the first ColorComponentCount values, so color must hold at least that many.
			System.Array.Copy(color, devicenColor.ColorComponents, devicenColor.ColorComponents.Length);
			return devicenColor;
		}
	}
}
