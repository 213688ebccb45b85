namespace Mivoza.Pdf.Graphics
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	/// <summary>
	/// Contains  settings used when rendering a path object, such as blend mode, alpha constant, flag.
	/// </summary>
	public class PdfExtendedGraphicState
	{
		/// <summary>
		/// Backing store for every setting; properties read and write it directly, so no value is
		/// cached here.
		/// </summary>
		Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer dictionary;

		/// <summary>
		/// Instantiates a new instance of the class.
		/// </summary>
		public PdfExtendedGraphicState() : this(new PdfCosDictionaryContainer())
		{
			// Only the public constructor stamps the type; a wrapped existing dictionary is left
			// as it was.
			dictionary[PdfNames.Type] = PdfNames.ExtGState;
		}

		internal PdfExtendedGraphicState(PdfCosDictionaryContainer dictionary)
		{
			this.dictionary = dictionary;
		}

		internal PdfCosDictionaryContainer ExtGStateDictionary
		{
			get
			{
				return this.dictionary;
			}
			set
			{
				this.dictionary = value;
			}
		}

		/// <summary>
		/// Gets the underlying PdfCosDictionary object of the current PdfExtendedGraphicsState instance.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return this.dictionary;
			}
		}

		/// <summary>
		/// Gets or sets a flag indicating a stroke estimates true overprint. 
		/// </summary>
		public bool StrokeOverprint
		{
			get
			{
				// Absent key reads as false, the PDF default for stroke overprint.
				return this.dictionary.GetKeyValueAsBool("/OP", false);
			}
			set
			{
				this.dictionary[PdfNames.OP] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a flag indicating a fill estimates true overprint.
		/// </summary>
		public bool FillOverprint
		{
			get
			{
				// The lowercase key is the fill counterpart of /OP; absent reads as false.
				return this.dictionary.GetKeyValueAsBool("/op", false);
			}
			set
			{
				this.dictionary[PdfNames.op] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets the overprint mode to be used when overprinting within the device color space, controlling the treatment of color components outside the current process color components.
		/// </summary>
		public int OverprintMode
		{
			get
			{
				// Absent key reads as 0; the setter stores any int without range checks.
				return this.dictionary.GetKeyValueAsInt("/OPM", 0);
			}
			set
			{
				this.dictionary[PdfNames.OPM] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets a blending mode to be used when painting, controlling the manner in which color components are combined with those already present at a colour location in a buffer.
		/// </summary>
		public PdfBlendMode BlendMode
		{
			get
			{
				PdfBlendMode blendMode = PdfBlendMode.None;
				// An absent entry and any unrecognised name both yield PdfBlendMode.None.
				string mode = this.dictionary.GetKeyValueAsString("/BM", "/None");
				if (mode == "/Normal")
				{
					blendMode = PdfBlendMode.Normal;
				}
				else if (mode == "/Multiply")
				{
					blendMode = PdfBlendMode.Multiply;
				}
				else if (mode == "/Screen")
				{
					blendMode = PdfBlendMode.Screen;
				}
				else if (mode == "/Overlay")
				{
					blendMode = PdfBlendMode.Overlay;
				}
				else if (mode == "/Darken")
				{
					blendMode = PdfBlendMode.Darken;
				}
				else if (mode == "/Lighten")
				{
					blendMode = PdfBlendMode.Lighten;
				}
				else if (mode == "/ColorBurn")
				{
					blendMode = PdfBlendMode.ColorBurn;
				}
				else if (mode == "/ColorDodge")
				{
					blendMode = PdfBlendMode.ColorDodge;
				}
				else if (mode == "/HardLight")
				{
					blendMode = PdfBlendMode.HardLight;
				}
				else if (mode == "/SoftLight")
				{
					blendMode = PdfBlendMode.SoftLight;
				}
				else if (mode == "/Difference")
				{
					blendMode = PdfBlendMode.Difference;
				}
				else if (mode == "/Exclusion")
				{
					blendMode = PdfBlendMode.Exclusion;
				}
				else if (mode == "/Hue")
				{
					blendMode = PdfBlendMode.Hue;
				}
				else if (mode == "/Saturation")
				{
					blendMode = PdfBlendMode.Saturation;
				}
				else if (mode == "/Color")
				{
					blendMode = PdfBlendMode.Color;
				}
				else if (mode == "/Luminosity")
				{
					blendMode = PdfBlendMode.Luminosity;
				}
				return blendMode;
			}
			set
			{
				// None removes the entry rather than writing a name, so reading it back still
				// gives None.
				if (value == PdfBlendMode.None)
				{
					this.dictionary[PdfNames.BM] = null;
				}
				else
				{
					// The enum member name becomes the PDF name, e.g. Multiply gives /Multiply;
					// members must match the names the getter compares against.
					this.dictionary[PdfNames.BM] = new PdfCosName("/" + value.ToString());
				}
			}
		}

		/// <summary>
		/// Gets or sets the current stroking alfa constant, specifying the constant shape or constant opacity value to be used for stroking operations. 
		/// </summary>
		public double StrokeAlpha
		{
			get
			{
				// Absent key reads as 1, fully opaque.
				return this.dictionary.GetKeyValueAsNumber("/CA", 1);
			}
			set
			{
				// -1 is a sentinel that removes the entry, so later reads return the default 1.
				if (value == -1)
				{
					this.dictionary[PdfNames.CA] = null;
				}
				else
				{
					// Other values are clamped into 0..1, e.g. -0.5 stores 0 and 1.7 stores 1.
					if (value < 0)
					{
						value = 0;
					}
					if (value > 1)
					{
						value = 1;
					}
					this.dictionary[PdfNames.CA] = new PdfCosNumber(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the current non - stroking alfa constant, specifying the constant shape or constant opacity value to be used for non-stroking operations.
		/// </summary>
		public double FillAlpha
		{
			get
			{
				// Lowercase /ca is the fill alpha; absent reads as 1.
				return this.dictionary.GetKeyValueAsNumber("/ca", 1);
			}
			set
			{
				// Same rules as StrokeAlpha: -1 removes the entry, anything else is clamped to
				// 0..1.
				if (value == -1)
				{
					this.dictionary[PdfNames.ca] = null;
				}
				else
				{
					if (value < 0)
					{
						value = 0;
					}
					if (value > 1)
					{
						value = 1;
					}
					this.dictionary[PdfNames.ca] = new PdfCosNumber(value);
				}
			}
		}
	}
}
