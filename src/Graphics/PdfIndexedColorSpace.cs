using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a PDF indexed color space.
	/// </summary>
	public class PdfIndexedColorSpace : PdfColorSpace
	{
		private PdfColorSpace _baseColorSpace;
		private byte[] _rgbColorTable;
		private double[] _colorTable;

		internal PdfIndexedColorSpace(PdfCosArray rootArray)
			: base(rootArray)
		{
			PdfCosObject baseColorSpace = this.Array.GetElement(1);
			_baseColorSpace = PdfColorSpace.CreateFromCosColorSpace(baseColorSpace);

			PdfIccColorSpace iccColorSpace = _baseColorSpace as PdfIccColorSpace;
			if (iccColorSpace != null)
			{
				switch (iccColorSpace.AlternateColorSpace.Type)
				{
					case PdfColorSpaceType.Gray:
						_baseColorSpace = new PdfGrayColorSpace();
						break;
					case PdfColorSpaceType.Rgb:
						_baseColorSpace = new PdfRgbColorSpace();
						break;
					case PdfColorSpaceType.Cmyk:
						_baseColorSpace = new PdfCmykColorSpace();
						break;
					default:
						break;
				}
			}

			type = PdfColorSpaceType.Indexed;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfIndexedColorSpace"/> class that is equal to rgb color palette. Ensure to set colorTable.
		/// </summary>
		public PdfIndexedColorSpace()
			 : base(new PdfCosArray())
		{
			Array.Add(PdfNames.Indexed);
			_baseColorSpace = new PdfRgbColorSpace();
			Array.Add(_baseColorSpace.CosObject);
			Array.Add(new PdfCosNumber(0));
			PdfCosStream stream = new PdfCosStream();
			stream.Stream = new byte[3];
			Array.Add(stream);

			type = PdfColorSpaceType.Indexed;
		}

		internal PdfCosArray Array
		{
			get { return CosObject as PdfCosArray; }
		}

		/// <summary>
		/// Gets or sets a color space that is base for index lookup.
		/// </summary>
		public PdfColorSpace BaseColorSpace
		{
			get { return _baseColorSpace; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("BaseColorSpace", "BaseColorSpace cannot be null");
				}

				_baseColorSpace = value;
				Array[1] = _baseColorSpace.CosObject;
			}
		}

		/// <summary>
		/// Gets or sets number of entries (count of colors) in color table. 
		/// Lookup table including insered new color values will be recreated on next call to Array or ToCosObject methods. 
		/// Initialization method must be called in order to recreate rgb lookup table for colors being changed in color table.
		/// </summary>
		public int ColorCount
		{
			get { return Array.GetElementAsInt(2) + 1; }
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("ColorCount", "ColorCount cannot be less than or equal to zero.");
				}

				Array[2] = new PdfCosNumber(value - 1);
			}
		}

		/// <summary>
		/// Gets or sets stream representing lookup table.
		/// </summary>
		public byte[] ColorTable
		{
			get
			{
				byte[] colorTable = null;
				PdfCosStream colorTableStream = Array[3] as PdfCosStream;
				if (colorTableStream != null)
				{
					colorTable = (colorTableStream.DecodedStream as PdfBlockStream).ToArray();
				}
				else
				{
					PdfCosString colorTableString = this.Array.GetElement(3) as PdfCosString;
					if (colorTableString != null)
					{
						colorTable = colorTableString.BinaryValue;
					}
				}

				int len = this.ColorCount * _baseColorSpace.ColorComponentCount;
				if (colorTable == null || colorTable.Length < len)
				{
					byte[] temp = new byte[len];
					if (colorTable == null)
					{
						for (int i = 0; i < temp.Length; i++)
						{
							temp[i] = 255;
						}
					}
					else
					{
						Buffer.BlockCopy(colorTable, 0, temp, 0, colorTable.Length);
						for (int i = colorTable.Length; i < temp.Length; i++)
						{
							temp[i] = 255;
						}
					}
					colorTable = temp;
				}
				return colorTable;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ColorTable", "ColorTable cannot be null");
				}

				PdfCosStream colorTableStream = this.Array[3] as PdfCosStream;
				if (colorTableStream != null)
				{
					colorTableStream[PdfNames.Filter] = null;
					colorTableStream.Stream = value;
				}
				else
				{
					PdfCosString colorTableString = Array[3] as PdfCosString;
					if (colorTableString != null)
					{
						colorTableString.BinaryValue = value;
					}
				}
			}
		}

		#region Advanced

		/// <summary>
		/// Gets the lookup table converted to rgb values.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] RgbColorTable
		{
			get { return _rgbColorTable; }
		}

		internal double[] ColorTableDouble
		{
			get { return _colorTable; }
		}
		#endregion

		/// <summary>
		/// Gets the number of color components defined in color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return 1; }
		}

		internal override PdfColorSpaceType SpaceType
		{
			get { return _baseColorSpace.SpaceType; }
		}

		/// <summary>
		/// Initializes some internal optimized data.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Init()
		{
			// The tables are built again on each call, so a changed ColorTable, BaseColorSpace or ColorCount is picked up.
			_rgbColorTable = null;
			_colorTable = null;
			if (_rgbColorTable == null)
			{
				PdfColorSpaceType compatibleColorSpace = _baseColorSpace.Type;
				switch (compatibleColorSpace)
				{
					case PdfColorSpaceType.CalRgb:
					case PdfColorSpaceType.Rgb:
						_rgbColorTable = this.ColorTable;
						break;
					case PdfColorSpaceType.CalGray:
					case PdfColorSpaceType.Gray:
						byte[] colorTable = this.ColorTable;
						_rgbColorTable = new byte[colorTable.Length * 3];
						for (int i = 0; i < colorTable.Length; i++)
						{
							_rgbColorTable[i * 3] = colorTable[i];
							_rgbColorTable[i * 3 + 1] = colorTable[i];
							_rgbColorTable[i * 3 + 2] = colorTable[i];
						}
						break;
					default:
						// ALL OTHER CASE INCLUDING PdfColorSpaceType.Cmyk
						// Do not use CMYK colorspace type if this is indexed cmyk. Use base colorspace instead.
						int count = this.ColorCount;
						_rgbColorTable = new byte[count * 3];

						byte[] sampleTable = this.ColorTable;

						int len = _baseColorSpace.ColorComponentCount;
						double[] temp = new double[len];

						for (int i = 0; i < count; i++)
						{
							for (int j = 0; j < len; j++)
							{
								temp[j] = (double)sampleTable[i * len + j] / 255;
							}
							_baseColorSpace.ConvertToRgb(temp, 0, _rgbColorTable, i * 3);
						}
						break;
				}
			}

			if (_colorTable == null)
			{
				PdfColorSpaceType compatibleColorSpace = _baseColorSpace.Type;
				switch (compatibleColorSpace)
				{
					case PdfColorSpaceType.CalRgb:
					case PdfColorSpaceType.Rgb:
						_rgbColorTable = this.ColorTable;
						_colorTable = new double[_rgbColorTable.Length];
						for (int i = 0; i < _rgbColorTable.Length; i++)
						{
							_colorTable[i] = (double)_rgbColorTable[i] / 255;
						}
						break;
					case PdfColorSpaceType.CalGray:
					case PdfColorSpaceType.Gray:
						byte[] colorTable = this.ColorTable;
						_colorTable = new double[colorTable.Length];
						for (int i = 0; i < colorTable.Length; i++)
						{
							_colorTable[i] = (double)colorTable[i] / 255;
						}
						break;
					case PdfColorSpaceType.DeviceN:
						int count = this.ColorCount;
						byte[] devicenTable = this.ColorTable;
						int len = ((PdfDeviceNColorSpace)_baseColorSpace).AlternateColorSpace.ColorComponentCount;
						int devicenea = _baseColorSpace.ColorComponentCount;
						double[] devicenTemp = new double[devicenea];
						_colorTable = new double[len * count];

						for (int i = 0; i < count; i++)
						{
							for (int j = 0; j < devicenea; j++)
							{
								devicenTemp[j] = (double)devicenTable[i * devicenea + j] / 255;
							}
							
							_baseColorSpace.ConvertToRgbComponents(devicenTemp, 0, _colorTable, i * len);
						}
						break;
					default:
						// ALL OTHER CASE INCLUDING PdfColorSpaceType.Cmyk
						// Do not use CMYK colorspace type if this is indexed cmyk. Use base colorspace instead.
						int colorcount = this.ColorCount;
						byte[] lookupTable = this.ColorTable;

						int baseCS = _baseColorSpace.ColorComponentCount;
						double[] temp = new double[baseCS];

						int colorSpaceLen = baseCS;
						if (_baseColorSpace is PdfSeparationColorSpace)
						{
							colorSpaceLen = (_baseColorSpace as PdfSeparationColorSpace).AlternateColorSpace.ColorComponentCount;
						}
						_colorTable = new double[colorSpaceLen * colorcount];

						for (int i = 0; i < colorcount; i++)
						{
							for (int j = 0; j < baseCS; j++)
							{
								temp[j] = (double)lookupTable[i * baseCS + j] / 255;
							}
							_baseColorSpace.ConvertToRgbComponents(temp, 0, _colorTable, i * colorSpaceLen);
						}
						break;
				}
			}
		}
		
		/// <summary>
		/// Converts ColorIndex to rgb color.
		/// </summary>
		/// <param name="color">The color to convert.</param>
		/// <param name="colorOffset">The offset in color indicating the start of the value to convert.</param>
		/// <param name="rgb">An array of three 8-bit color components representing the red, blue, and green components of a color.</param>
		/// <param name="rgbOffset">The offset in rgb indicating where to store the result of the conversion.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			int colorOffsetInColorTable = 3 * (int)(color[colorOffset]);
			if (colorOffsetInColorTable >= 0 && colorOffsetInColorTable < _rgbColorTable.Length - 2)
			{
				rgb[rgbOffset] = _rgbColorTable[colorOffsetInColorTable];
				rgb[rgbOffset + 1] = _rgbColorTable[colorOffsetInColorTable + 1];
				rgb[rgbOffset + 2] = _rgbColorTable[colorOffsetInColorTable + 2];
			}
		}

		internal override void ConvertToRgbComponents(double[] color, int colorOffset, double[] device, int deviceOffset)
		{
			int index = (int)(color[colorOffset]);
			int blockSize = _baseColorSpace.ColorComponentCount;
			// Separation and DeviceN entries were stored in Init as components of their alternate space.
			if (_baseColorSpace is PdfSeparationColorSpace)
			{
				blockSize = (_baseColorSpace as PdfSeparationColorSpace).AlternateColorSpace.ColorComponentCount;
			}
			else if (_baseColorSpace is PdfDeviceNColorSpace)
			{
				blockSize = (_baseColorSpace as PdfDeviceNColorSpace).AlternateColorSpace.ColorComponentCount;
			}

			if (index < 0 || (long)blockSize * index + blockSize > _colorTable.Length)
			{
				return;
			}

			for (int i = 0; i < blockSize; i++)
			{
				device[deviceOffset + i] = _colorTable[blockSize * index + i];
			}
		}

		internal override PdfColor CreateColor(double[] color)
		{
			PdfIndexedColor indexedColor = new PdfIndexedColor(this);
			indexedColor.ColorIndex = (int)color[0];
			return indexedColor;
		}
	}
}
