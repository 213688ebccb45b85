/*
 * Serves as the common base for colour spaces and as the factory that builds the matching subclass
 * from a PDF colour space object. That object is either a bare name or an array whose first
 * element names the family. Each instance holds its COS object, a Type, a generated resource name
 * and the stroke and fill operator strings. Subclasses override the component count, the RGB
 * conversions and CreateColor. ComponentsToRgbColor ties these together: it runs the subclass's
 * ConvertToRgb into a per-instance byte buffer and wraps the first three bytes in a PdfRgbColor.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Base for all PDF color classes.</summary>
	public class PdfColorSpace
	{
		#region Protected Fields

		/// <summary>
		/// Scratch bytes that ComponentsToRgbColor reuses on every call, so they hold only the
		/// result of the last conversion.
		/// </summary>
		protected byte[] workBuffer;
		protected string strokeOperator;
		protected string fillOperator;

		#endregion Protected Fields

		#region Private Fields

		private PdfCosObject cosObject;

		#endregion Private Fields

		#region Protected Fields

		protected string name;
		protected PdfColorSpaceType type;

		#endregion Protected Fields

		#region Internal Constructors

		internal PdfColorSpace(PdfCosObject cosObject)
		{
			this.cosObject = cosObject;
			this.type = PdfColorSpaceType.Unknown;
			// The "N" format gives 32 hex digits without dashes, so each instance gets its own
			// name of "/CS_" followed by those digits in upper case.
			this.name = "/CS_" + System.Guid.NewGuid().ToString("N").ToUpper();
			// SC and sc are the PDF operators that set the stroke and fill colour in the current
			// colour space; subclasses can replace these protected values.
			this.strokeOperator = "SC";
			this.fillOperator = "sc";
			this.workBuffer = new byte[8];
		}

		#endregion Internal Constructors

		#region Internal Properties

		#region [Internal] {Properties} : Implemented

		internal string StrokeOperator
		{
			get
			{
				return strokeOperator;
			}
		}

		internal string FillOperator
		{
			get
			{
				return this.fillOperator;
			}
		}

		internal PdfCosObject ColorSpaceCosObject
		{
			get
			{
				return cosObject;
			}
			set
			{
				cosObject = value;
			}
		}

		internal virtual string ColorSpaceName
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		#endregion [Internal] {Properties} : Implemented

		#endregion Internal Properties

		#region Public Properties

		#region [Public] {Properties} : Implemented

		public PdfCosObject CosObject
		{
			get
			{
				return cosObject;
			}
		}

		public PdfColorSpaceType Type
		{
			get
			{
				return this.type;
			}
		}

		#endregion [Public] {Properties} : Implemented

		#region [Public] {Properties} : Virtual

		/// <summary>
		/// One component is the default for spaces that don't override it; CMYK returns 4 and
		/// CalRGB returns 3.
		/// </summary>
		public virtual int ColorComponentCount
		{
			get
			{
				return 1;
			}
		}

		#endregion [Public] {Properties} : Virtual

		#endregion Public Properties

		#region Internal Methods

		/// <summary>
		/// Groups spaces by the family of their components rather than their exact kind. For
		/// example, CalRGB reports Rgb here while its Type is CalRgb.
		/// </summary>
		internal virtual PdfColorSpaceType SpaceType
		{
			get
			{
				return PdfColorSpaceType.Gray;
			}
		}

		internal virtual PdfRgbColor ComponentsToRgbColor(double[] components)
		{
			// The base ConvertToRgb does nothing, so a plain PdfColorSpace instance yields (0, 0,
			// 0), because nothing ever writes into its buffer.
			ConvertToRgb(components, 0, workBuffer, 0);
			return new PdfRgbColor(workBuffer[0], workBuffer[1], workBuffer[2]);
		}

		#endregion Internal Methods

		#region Public Methods

		#region [Public] {Methods} : Virtual

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset) { }

		#endregion [Public] {Methods} : Virtual

		#endregion Public Methods

		#region Internal Methods

		internal virtual void ConvertToRgbComponents(double[] source, int sourceOffset, double[] destination, int destinationOffset) { }

		#endregion Internal Methods

		#region Public Methods

		#region [Public] {Methods} : Virtual

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void Init() { }

		internal virtual PdfColor CreateColor(double[] components)
		{
			// A null result means this space can't build colour objects from component values.
			return null;
		}

		#endregion [Public] {Methods} : Virtual

		#region [Public] {Methods} : NotVirtual

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static PdfColorSpace CreateFromCosColorSpace(PdfCosObject cosColorSpace)
		{
			PdfColorSpace colorSpace = null;

			PdfCosName colorSpaceName = cosColorSpace as PdfCosName;

			if (colorSpaceName != null)
			{
				// Bare names also accept the short forms /RGB, /CMYK and /G. Any other name that
				// isn't listed leaves the result null.
				if (colorSpaceName.Value == "/DeviceRGB" || colorSpaceName.Value == "/RGB")
				{
					colorSpace = new PdfRgbColorSpace();
				}
				else if (colorSpaceName.Value == "/DeviceCMYK" || colorSpaceName.Value == "/CMYK")
				{
					colorSpace = new PdfCmykColorSpace();
				}
				else if (colorSpaceName.Value == "/DeviceGray" || colorSpaceName.Value == "/G")
				{
					colorSpace = new PdfGrayColorSpace();
				}
				else if (colorSpaceName.Value == "/Pattern")
				{
					colorSpace = new PdfPatternColorSpace(null);
				}
			}
			else
			{
				PdfCosArray colorSpaceArray = cosColorSpace as PdfCosArray;
				// Null, an empty array, or an object that is neither a name nor an array all
				// return null.
				if (colorSpaceArray != null && colorSpaceArray.Length > 0)
				{
					// Only the first element chooses the class. For the three device families the
					// rest of the array is ignored, while the other families receive the whole
					// array.
					string colorSpaceType = colorSpaceArray.GetElementAsString(0);
					if (colorSpaceType == "/DeviceRGB")
					{
						colorSpace = new PdfRgbColorSpace();
					}
					else if (colorSpaceType == "/DeviceCMYK")
					{
						colorSpace = new PdfCmykColorSpace();
					}
					else if (colorSpaceType == "/DeviceGray")
					{
						colorSpace = new PdfGrayColorSpace();
					}
					else if (colorSpaceType == "/ICCBased")
					{
						colorSpace = new PdfIccColorSpace(colorSpaceArray);
					}
					else if (colorSpaceType == "/Indexed" || colorSpaceType == "/I")
					{
						colorSpace = new PdfIndexedColorSpace(colorSpaceArray);
					}
					else if (colorSpaceType == "/Separation")
					{
						colorSpace = new PdfSeparationColorSpace(colorSpaceArray);
					}
					else if (colorSpaceType == "/Lab")
					{
						colorSpace = new PdfLabColorSpace(colorSpaceArray);
					}
					else if (colorSpaceType == "/CalGray")
					{
						colorSpace = new PdfCalGrayColorSpace(colorSpaceArray);
					}
					else if (colorSpaceType == "/CalRGB")
					{
						colorSpace = new PdfCalRgbColorSpace(colorSpaceArray);
					}
					else if (colorSpaceType == "/DeviceN")
					{
						colorSpace = new PdfDeviceNColorSpace(colorSpaceArray);
					}
					else if (colorSpaceType == "/Pattern")
					{
						colorSpace = new PdfPatternColorSpace(null);
					}
					else
					{
						// An unrecognised family still yields an object: a plain PdfColorSpace
						// with Type Unknown and one component that keeps the array.
						colorSpace = new PdfColorSpace(colorSpaceArray);
					}
				}
			}

			return colorSpace;
		}

		#endregion [Public] {Methods} : NotVirtual

		#endregion Public Methods
	}
}
