using Mivoza.Pdf.Core;
using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines PDF 8-bit RGB color.
	/// </summary>
	public class PdfRgbColor : PdfColor
	{
		#region Private members

		/// <summary>
		/// Components are held as bytes 0..255. AttachConnection scales them to 0..1 when they are
		/// handed on as doubles.
		/// </summary>
		byte r;
		byte g;
		byte b;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates instance of class.
		/// </summary>
		public PdfRgbColor()
			: base(new PdfRgbColorSpace())
		{
		}

		/// <summary>
		/// Creates instance of class with the given color components.
		/// </summary>
		/// <param name="r">Red color component.</param>
		/// <param name="g">Green color component.</param>
		/// <param name="b">Blue color component.</param>
		public PdfRgbColor(byte r, byte g, byte b)
			: this()
		{
			// The chained this() call runs first, so the base always gets a DeviceRGB color space
			// before the components are set.
			this.r = r;
			this.g = g;
			this.b = b;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets red color component.
		/// </summary>
		public byte R
		{
			get
			{
				return this.r;
			}
			set
			{
				this.r = value;
			}
		}

		/// <summary>
		/// Gets or sets green color component.
		/// </summary>
		public byte G
		{
			get
			{
				return this.g;
			}
			set
			{
				this.g = value;
			}
		}

		/// <summary>
		/// Gets or sets blue color component.
		/// </summary>
		public byte B
		{
			get
			{
				return this.b;
			}
			set
			{
				this.b = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Determines whether the specified Object is equal to the current PdfRgbColor.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Only the three components are compared. Null, or a color of any other class, gives
			// false even when it would render the same RGB.
			PdfRgbColor color = obj as PdfRgbColor;
			if (color == null)
			{
				return false;
			}

			return (color.R == this.r) && (color.G == this.g) && (color.B == this.b);
		}

		/// <summary>
		/// Serves as a hash function for a PdfRgbColor object.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return (this.r << 16 + this.g << 8 + this.b).GetHashCode();
		}

		/// <summary>
		/// Returns deep copy of the PDF color.
		/// </summary>
		/// <returns>Deep copy of the PDF color.</returns>
		public override PdfColor Copy()
		{
			// Returns a new instance, so setting R, G or B on the copy leaves this color
			// unchanged.
			return new PdfRgbColor(this.r, this.g, this.b);
		}

		/// <summary>
		/// Converts the color to RGB color.
		/// </summary>
		/// <returns>The RGB color.</returns>
		public override PdfRgbColor ToRgbColor()
		{
			// Returns this same instance, not a copy, so setting R, G or B on the result changes
			// this color too.
			return this;
		}

		/// <summary>
		/// Writes three components scaled to 0..1, starting at offset, and returns 3, the number of
		/// slots used. The caller must leave room up to offset + 2. For example, r = 128 gives 128
		/// / 255 ≈ 0.502.
		/// </summary>
		internal override int WriteComponents(double[] components, int offset)
		{
			components[offset] = this.r / 255.0;
			components[offset + 1] = this.g / 255.0;
			components[offset + 2] = this.b / 255.0;
			return 3;
		}

		#endregion

		#region Public static fields

        /// <summary>
        /// <para>AliceBlue Web-Safe Color (240,248,255)</para>
        /// </summary>
		public static PdfRgbColor AliceBlue => new PdfRgbColor(240, 248, 255);

        /// <summary>
        /// <para>AntiqueWhite Web-Safe Color (250,235,215)</para>
        /// </summary>
		public static PdfRgbColor AntiqueWhite => new PdfRgbColor(250, 235, 215);

        /// <summary>
        /// <para>Aqua Web-Safe Color (0,255,255)</para>
        /// </summary>
		public static PdfRgbColor Aqua => new PdfRgbColor(0, 255, 255);

        /// <summary>
        /// <para>Aquamarine Web-Safe Color (127,255,212)</para>
        /// </summary>
		public static PdfRgbColor Aquamarine => new PdfRgbColor(127, 255, 212);

        /// <summary>
        /// <para>Azure Web-Safe Color (240,255,255)</para>
        /// </summary>
		public static PdfRgbColor Azure => new PdfRgbColor(240, 255, 255);

        /// <summary>
        /// <para>Beige Web-Safe Color (245,245,220)</para>
        /// </summary>
		public static PdfRgbColor Beige => new PdfRgbColor(245, 245, 220);

        /// <summary>
        /// <para>Bisque Web-Safe Color (255,228,196)</para>
        /// </summary>
		public static PdfRgbColor Bisque => new PdfRgbColor(255, 228, 196);

        /// <summary>
        /// <para>Black Web-Safe Color (0,0,0)</para>
        /// </summary>
		public static PdfRgbColor Black => new PdfRgbColor(0, 0, 0);

        /// <summary>
        /// <para>Blanched Almond Web-Safe Color (255,235,205)</para>
        /// </summary>
		public static PdfRgbColor BlanchedAlmond => new PdfRgbColor(255, 235, 205);

        /// <summary>
        /// <para>Blue Web-Safe Color (0,0,255)</para>
        /// </summary>
		public static PdfRgbColor Blue => new PdfRgbColor(0, 0, 255);

        /// <summary>
        /// <para>BlueViolet Web-Safe Color (138,43,226)</para>
        /// </summary>
		public static PdfRgbColor BlueViolet => new PdfRgbColor(138, 43, 226);

        /// <summary>
        /// <para>Brown Web-Safe Color (165,42,42)</para>
        /// </summary>
		public static PdfRgbColor Brown => new PdfRgbColor(165, 42, 42);

        /// <summary>
        /// <para>BurlyWood Web-Safe Color (222,184,135)</para>
        /// </summary>
		public static PdfRgbColor BurlyWood => new PdfRgbColor(222, 184, 135);

        /// <summary>
        /// <para>CadetBlue Web-Safe Color (95,158,160)</para>
        /// </summary>
		public static PdfRgbColor CadetBlue => new PdfRgbColor(95, 158, 160);

        /// <summary>
        /// <para>Chartreuse Web-Safe Color (127,255,0)</para>
        /// </summary>
		public static PdfRgbColor Chartreuse => new PdfRgbColor(127, 255, 0);

        /// <summary>
        /// <para>Chocolate Web-Safe Color (210,105,30)</para>
        /// </summary>
		public static PdfRgbColor Chocolate => new PdfRgbColor(210, 105, 30);

        /// <summary>
        /// <para>Coral Web-Safe Color (255,127,80)</para>
        /// </summary>
		public static PdfRgbColor Coral => new PdfRgbColor(255, 127, 80);

        /// <summary>
        /// <para>CornflowerBlue Web-Safe Color (100,149,237)</para>
        /// </summary>
		public static PdfRgbColor CornflowerBlue => new PdfRgbColor(100, 149, 237);

        /// <summary>
        /// <para>Cornsilk Web-Safe Color (255,248,220)</para>
        /// </summary>
		public static PdfRgbColor Cornsilk => new PdfRgbColor(255, 248, 220);

        /// <summary>
        /// <para>Crimson Web-Safe Color (220,20,60)</para>
        /// </summary>
		public static PdfRgbColor Crimson => new PdfRgbColor(220, 20, 60);

        /// <summary>
        /// <para>Cyan Web-Safe Color (0,255,255)</para>
        /// </summary>
		public static PdfRgbColor Cyan => new PdfRgbColor(0, 255, 255);

        /// <summary>
        /// <para>DarkBlue Web-Safe Color (0,0,139)</para>
        /// </summary>
		public static PdfRgbColor DarkBlue => new PdfRgbColor(0, 0, 139);

        /// <summary>
        /// <para>DarkCyan Web-Safe Color (0,139,139)</para>
        /// </summary>
		public static PdfRgbColor DarkCyan => new PdfRgbColor(0, 139, 139);

        /// <summary>
        /// <para>DarkGoldenrod Web-Safe Color (184,134,11)</para>
        /// </summary>
		public static PdfRgbColor DarkGoldenrod => new PdfRgbColor(184, 134, 11);

        /// <summary>
        /// <para>DarkGray Web-Safe Color (169,169,169)</para>
        /// </summary>
		public static PdfRgbColor DarkGray => new PdfRgbColor(169, 169, 169);

        /// <summary>
        /// <para>DarkGreen Web-Safe Color (0,100,0)</para>
        /// </summary>
		public static PdfRgbColor DarkGreen => new PdfRgbColor(0, 100, 0);

        /// <summary>
        /// <para>DarkKhaki Web-Safe Color (189,183,107)</para>
        /// </summary>
		public static PdfRgbColor DarkKhaki => new PdfRgbColor(189, 183, 107);

        /// <summary>
        /// <para>DarkMagenta Web-Safe Color (139,0,139)</para>
        /// </summary>
		public static PdfRgbColor DarkMagenta => new PdfRgbColor(139, 0, 139);

        /// <summary>
        /// <para>DarkOliveGreen Web-Safe Color (85,107,47)</para>
        /// </summary>
		public static PdfRgbColor DarkOliveGreen => new PdfRgbColor(85, 107, 47);

        /// <summary>
        /// <para>DarkOrange Web-Safe Color (255,140,0)</para>
        /// </summary>
		public static PdfRgbColor DarkOrange => new PdfRgbColor(255, 140, 0);

        /// <summary>
        /// <para>DarkOrchid Web-Safe Color (153,50,204)</para>
        /// </summary>
		public static PdfRgbColor DarkOrchid => new PdfRgbColor(153, 50, 204);

        /// <summary>
        /// <para>DarkRed Web-Safe Color (139,0,0)</para>
        /// </summary>
		public static PdfRgbColor DarkRed => new PdfRgbColor(139, 0, 0);

        /// <summary>
        /// <para>DarkSalmon Web-Safe Color (233,150,122)</para>
        /// </summary>
		public static PdfRgbColor DarkSalmon => new PdfRgbColor(233, 150, 122);

        /// <summary>
        /// <para>DarkSeaGreen Web-Safe Color (143,188,139)</para>
        /// </summary>
		public static PdfRgbColor DarkSeaGreen => new PdfRgbColor(143, 188, 139);

        /// <summary>
        /// <para>DarkSlateBlue Web-Safe Color (72,61,139)</para>
        /// </summary>
		public static PdfRgbColor DarkSlateBlue => new PdfRgbColor(72, 61, 139);

        /// <summary>
        /// <para>DarkSlateGray Web-Safe Color (47,79,79)</para>
        /// </summary>
		public static PdfRgbColor DarkSlateGray => new PdfRgbColor(47, 79, 79);

        /// <summary>
        /// <para>DarkTurquoise Web-Safe Color (0,206,209)</para>
        /// </summary>
		public static PdfRgbColor DarkTurquoise => new PdfRgbColor(0, 206, 209);

        /// <summary>
        /// <para>DarkViolet Web-Safe Color (148,0,211)</para>
        /// </summary>
		public static PdfRgbColor DarkViolet => new PdfRgbColor(148, 0, 211);

        /// <summary>
        /// <para>DeepPink Web-Safe Color (255,20,147)</para>
        /// </summary>
		public static PdfRgbColor DeepPink => new PdfRgbColor(255, 20, 147);

        /// <summary>
        /// <para>DeepSkyBlue Web-Safe Color (0,191,255)</para>
        /// </summary>
		public static PdfRgbColor DeepSkyBlue => new PdfRgbColor(0, 191, 255);

        /// <summary>
        /// <para>DimGray Web-Safe Color (105,105,105)</para>
        /// </summary>
		public static PdfRgbColor DimGray => new PdfRgbColor(105, 105, 105);

        /// <summary>
        /// <para>DodgerBlue Web-Safe Color (30,144,255)</para>
        /// </summary>
		public static PdfRgbColor DodgerBlue => new PdfRgbColor(30, 144, 255);

        /// <summary>
        /// <para>Firebrick Web-Safe Color (178,34,34)</para>
        /// </summary>
		public static PdfRgbColor Firebrick => new PdfRgbColor(178, 34, 34);

        /// <summary>
        /// <para>FloralWhite Web-Safe Color (255,250,240)</para>
        /// </summary>
		public static PdfRgbColor FloralWhite => new PdfRgbColor(255, 250, 240);

        /// <summary>
        /// <para>ForestGreen Web-Safe Color (34,139,34)</para>
        /// </summary>
		public static PdfRgbColor ForestGreen => new PdfRgbColor(34, 139, 34);

        /// <summary>
        /// <para>Fuchsia Web-Safe Color (255,0,255)</para>
        /// </summary>
		public static PdfRgbColor Fuchsia => new PdfRgbColor(255, 0, 255);

        /// <summary>
        /// <para>Gainsboro Web-Safe Color (220,220,220)</para>
        /// </summary>
		public static PdfRgbColor Gainsboro => new PdfRgbColor(220, 220, 220);

        /// <summary>
        /// <para>GhostWhite Web-Safe Color (248,248,255)</para>
        /// </summary>
		public static PdfRgbColor GhostWhite => new PdfRgbColor(248, 248, 255);

        /// <summary>
        /// <para>Gold Web-Safe Color (255,215,0)</para>
        /// </summary>
		public static PdfRgbColor Gold => new PdfRgbColor(255, 215, 0);

        /// <summary>
        /// <para>Goldenrod Web-Safe Color (218,165,32)</para>
        /// </summary>
		public static PdfRgbColor Goldenrod => new PdfRgbColor(218, 165, 32);

        /// <summary>
        /// <para>Gray Web-Safe Color (128,128,128)</para>
        /// </summary>
		public static PdfRgbColor Gray => new PdfRgbColor(128, 128, 128);

        /// <summary>
        /// <para>Green Web-Safe Color (0,128,0)</para>
        /// </summary>
		public static PdfRgbColor Green => new PdfRgbColor(0, 128, 0);

        /// <summary>
        /// <para>GreenYellow Web-Safe Color (173,255,47)</para>
        /// </summary>
		public static PdfRgbColor GreenYellow => new PdfRgbColor(173, 255, 47);

        /// <summary>
        /// <para>Honeydew Web-Safe Color (240,255,240)</para>
        /// </summary>
		public static PdfRgbColor Honeydew => new PdfRgbColor(240, 255, 240);

        /// <summary>
        /// <para>HotPink Web-Safe Color (255,105,180)</para>
        /// </summary>
		public static PdfRgbColor HotPink => new PdfRgbColor(255, 105, 180);

        /// <summary>
        /// <para>IndianRed Web-Safe Color (205,92,92)</para>
        /// </summary>
		public static PdfRgbColor IndianRed => new PdfRgbColor(205, 92, 92);

        /// <summary>
        /// <para>Indigo Web-Safe Color (75,0,130)</para>
        /// </summary>
		public static PdfRgbColor Indigo => new PdfRgbColor(75, 0, 130);

        /// <summary>
        /// <para>Ivory Web-Safe Color (255,255,240)</para>
        /// </summary>
		public static PdfRgbColor Ivory => new PdfRgbColor(255, 255, 240);

        /// <summary>
        /// <para>Khaki Web-Safe Color (240,230,140)</para>
        /// </summary>
		public static PdfRgbColor Khaki => new PdfRgbColor(240, 230, 140);

        /// <summary>
        /// <para>Lavender Web-Safe Color (230,230,250)</para>
        /// </summary>
		public static PdfRgbColor Lavender => new PdfRgbColor(230, 230, 250);

        /// <summary>
        /// <para>LavenderBlush Web-Safe Color (255,240,245)</para>
        /// </summary>
		public static PdfRgbColor LavenderBlush => new PdfRgbColor(255, 240, 245);

        /// <summary>
        /// <para>LawnGreen Web-Safe Color (124,252,0)</para>
        /// </summary>
		public static PdfRgbColor LawnGreen => new PdfRgbColor(124, 252, 0);

        /// <summary>
        /// <para>LemonChiffon Web-Safe Color (255,250,205)</para>
        /// </summary>
		public static PdfRgbColor LemonChiffon => new PdfRgbColor(255, 250, 205);

        /// <summary>
        /// <para>LightBlue Web-Safe Color (173,216,230)</para>
        /// </summary>
		public static PdfRgbColor LightBlue => new PdfRgbColor(173, 216, 230);

        /// <summary>
        /// <para>LightCoral Web-Safe Color (240,128,128)</para>
        /// </summary>
		public static PdfRgbColor LightCoral => new PdfRgbColor(240, 128, 128);

        /// <summary>
        /// <para>LightCyan Web-Safe Color (224,255,255)</para>
        /// </summary>
		public static PdfRgbColor LightCyan => new PdfRgbColor(224, 255, 255);

        /// <summary>
        /// <para>LightGoldenrodYellow Web-Safe Color (250,250,210)</para>
        /// </summary>
		public static PdfRgbColor LightGoldenrodYellow => new PdfRgbColor(250, 250, 210);

        /// <summary>
        /// <para>LightGreen Web-Safe Color (144,238,144)</para>
        /// </summary>
		public static PdfRgbColor LightGreen => new PdfRgbColor(144, 238, 144);

        /// <summary>
        /// <para>LightGray Web-Safe Color (211,211,211)</para>
        /// </summary>
		public static PdfRgbColor LightGray => new PdfRgbColor(211, 211, 211);

        /// <summary>
        /// <para>LightPink Web-Safe Color (255,182,193)</para>
        /// </summary>
		public static PdfRgbColor LightPink => new PdfRgbColor(255, 182, 193);

        /// <summary>
        /// <para>LightSalmon Web-Safe Color (255,160,122)</para>
        /// </summary>
		public static PdfRgbColor LightSalmon => new PdfRgbColor(255, 160, 122);

        /// <summary>
        /// <para>LightSeaGreen Web-Safe Color (32,178,170)</para>
        /// </summary>
		public static PdfRgbColor LightSeaGreen => new PdfRgbColor(32, 178, 170);

        /// <summary>
        /// <para>LightSkyBlue Web-Safe Color (135,206,250)</para>
        /// </summary>
		public static PdfRgbColor LightSkyBlue => new PdfRgbColor(135, 206, 250);

        /// <summary>
        /// <para>LightSlateGray Web-Safe Color (119,136,153)</para>
        /// </summary>
		public static PdfRgbColor LightSlateGray => new PdfRgbColor(119, 136, 153);

        /// <summary>
        /// <para>LightSteelBlue Web-Safe Color (176,196,222)</para>
        /// </summary>
		public static PdfRgbColor LightSteelBlue => new PdfRgbColor(176, 196, 222);

        /// <summary>
        /// <para>LightYellow Web-Safe Color (255,255,224)</para>
        /// </summary>
		public static PdfRgbColor LightYellow => new PdfRgbColor(255, 255, 224);

        /// <summary>
        /// <para>Lime Web-Safe Color (0,255,0)</para>
        /// </summary>
		public static PdfRgbColor Lime => new PdfRgbColor(0, 255, 0);

        /// <summary>
        /// <para>LimeGreen Web-Safe Color (50,205,50)</para>
        /// </summary>
		public static PdfRgbColor LimeGreen => new PdfRgbColor(50, 205, 50);

        /// <summary>
        /// <para>Linen Web-Safe Color (250,240,230)</para>
        /// </summary>
		public static PdfRgbColor Linen => new PdfRgbColor(250, 240, 230);

        /// <summary>
        /// <para>Magenta Web-Safe Color (255,0,255)</para>
        /// </summary>
		public static PdfRgbColor Magenta => new PdfRgbColor(255, 0, 255);

        /// <summary>
        /// <para>Maroon Web-Safe Color (128,0,0)</para>
        /// </summary>
		public static PdfRgbColor Maroon => new PdfRgbColor(128, 0, 0);

        /// <summary>
        /// <para>MediumAquamarine Web-Safe Color (102,205,170)</para>
        /// </summary>
		public static PdfRgbColor MediumAquamarine => new PdfRgbColor(102, 205, 170);

        /// <summary>
        /// <para>MediumBlue Web-Safe Color (0,0,205)</para>
        /// </summary>
		public static PdfRgbColor MediumBlue => new PdfRgbColor(0, 0, 205);

        /// <summary>
        /// <para>MediumOrchid Web-Safe Color (186,85,211)</para>
        /// </summary>
		public static PdfRgbColor MediumOrchid => new PdfRgbColor(186, 85, 211);

        /// <summary>
        /// <para>MediumPurple Web-Safe Color (147,112,219)</para>
        /// </summary>
		public static PdfRgbColor MediumPurple => new PdfRgbColor(147, 112, 219);

        /// <summary>
        /// <para>MediumSeaGreen Web-Safe Color (60,179,113)</para>
        /// </summary>
		public static PdfRgbColor MediumSeaGreen => new PdfRgbColor(60, 179, 113);

        /// <summary>
        /// <para>MediumSlateBlue Web-Safe Color (123,104,238)</para>
        /// </summary>
		public static PdfRgbColor MediumSlateBlue => new PdfRgbColor(123, 104, 238);

        /// <summary>
        /// <para>MediumSpringGreen Web-Safe Color (0,250,154)</para>
        /// </summary>
		public static PdfRgbColor MediumSpringGreen => new PdfRgbColor(0, 250, 154);

        /// <summary>
        /// <para>MediumTurquoise Web-Safe Color (72,209,204)</para>
        /// </summary>
		public static PdfRgbColor MediumTurquoise => new PdfRgbColor(72, 209, 204);

        /// <summary>
        /// <para>MediumVioletRed Web-Safe Color (199,21,133)</para>
        /// </summary>
		public static PdfRgbColor MediumVioletRed => new PdfRgbColor(199, 21, 133);

        /// <summary>
        /// <para>MidnightBlue Web-Safe Color (25,25,112)</para>
        /// </summary>
		public static PdfRgbColor MidnightBlue => new PdfRgbColor(25, 25, 112);

        /// <summary>
        /// <para>MintCream Web-Safe Color (245,255,250)</para>
        /// </summary>
		public static PdfRgbColor MintCream => new PdfRgbColor(245, 255, 250);

        /// <summary>
        /// <para>MistyRose Web-Safe Color (255,228,225)</para>
        /// </summary>
		public static PdfRgbColor MistyRose => new PdfRgbColor(255, 228, 225);

        /// <summary>
        /// <para>Moccasin Web-Safe Color (255,228,181)</para>
        /// </summary>
		public static PdfRgbColor Moccasin => new PdfRgbColor(255, 228, 181);

        /// <summary>
        /// <para>NavajoWhite Web-Safe Color (255,222,173)</para>
        /// </summary>
		public static PdfRgbColor NavajoWhite => new PdfRgbColor(255, 222, 173);

        /// <summary>
        /// <para>Navy Web-Safe Color (0,0,128)</para>
        /// </summary>
		public static PdfRgbColor Navy => new PdfRgbColor(0, 0, 128);

        /// <summary>
        /// <para>OldLace Web-Safe Color (253,245,230)</para>
        /// </summary>
		public static PdfRgbColor OldLace => new PdfRgbColor(253, 245, 230);

        /// <summary>
        /// <para>Olive Web-Safe Color (128,128,0)</para>
        /// </summary>
		public static PdfRgbColor Olive => new PdfRgbColor(128, 128, 0);

        /// <summary>
        /// <para>OliveDrab Web-Safe Color (107,142,35)</para>
        /// </summary>
		public static PdfRgbColor OliveDrab => new PdfRgbColor(107, 142, 35);

        /// <summary>
        /// <para>Orange Web-Safe Color (255,165,0)</para>
        /// </summary>
		public static PdfRgbColor Orange => new PdfRgbColor(255, 165, 0);

        /// <summary>
        /// <para>OrangeRed Web-Safe Color (255,69,0)</para>
        /// </summary>
		public static PdfRgbColor OrangeRed => new PdfRgbColor(255, 69, 0);

        /// <summary>
        /// <para>Orchid Web-Safe Color (218,112,214)</para>
        /// </summary>
		public static PdfRgbColor Orchid => new PdfRgbColor(218, 112, 214);

        /// <summary>
        /// <para>PaleGoldenrod Web-Safe Color (238,232,170)</para>
        /// </summary>
		public static PdfRgbColor PaleGoldenrod => new PdfRgbColor(238, 232, 170);

        /// <summary>
        /// <para>PaleGreen Web-Safe Color (152,251,152)</para>
        /// </summary>
		public static PdfRgbColor PaleGreen => new PdfRgbColor(152, 251, 152);

        /// <summary>
        /// <para>PaleTurquoise Web-Safe Color (175,238,238)</para>
        /// </summary>
		public static PdfRgbColor PaleTurquoise => new PdfRgbColor(175, 238, 238);

        /// <summary>
        /// <para>PaleVioletRed Web-Safe Color (219,112,147)</para>
        /// </summary>
		public static PdfRgbColor PaleVioletRed => new PdfRgbColor(219, 112, 147);

        /// <summary>
        /// <para>PapayaWhip Web-Safe Color (255,239,213)</para>
        /// </summary>
		public static PdfRgbColor PapayaWhip => new PdfRgbColor(255, 239, 213);

        /// <summary>
        /// <para>PeachPuff Web-Safe Color (255,218,185)</para>
        /// </summary>
		public static PdfRgbColor PeachPuff => new PdfRgbColor(255, 218, 185);

        /// <summary>
        /// <para>Peru Web-Safe Color (205,133,63)</para>
        /// </summary>
		public static PdfRgbColor Peru => new PdfRgbColor(205, 133, 63);

        /// <summary>
        /// <para>Pink Web-Safe Color (255,192,203)</para>
        /// </summary>
		public static PdfRgbColor Pink => new PdfRgbColor(255, 192, 203);

        /// <summary>
        /// <para>Plum Web-Safe Color (221,160,221)</para>
        /// </summary>
		public static PdfRgbColor Plum => new PdfRgbColor(221, 160, 221);

        /// <summary>
        /// <para>PowderBlue Web-Safe Color (176,224,230)</para>
        /// </summary>
		public static PdfRgbColor PowderBlue => new PdfRgbColor(176, 224, 230);

        /// <summary>
        /// <para>Purple Web-Safe Color (128,0,128)</para>
        /// </summary>
		public static PdfRgbColor Purple => new PdfRgbColor(128, 0, 128);

        /// <summary>
        /// <para>Red Web-Safe Color (255,0,0)</para>
        /// </summary>
		public static PdfRgbColor Red => new PdfRgbColor(255, 0, 0);

        /// <summary>
        /// <para>RosyBrown Web-Safe Color (188,143,143)</para>
        /// </summary>
		public static PdfRgbColor RosyBrown => new PdfRgbColor(188, 143, 143);

        /// <summary>
        /// <para>RoyalBlue Web-Safe Color (65,105,225)</para>
        /// </summary>
		public static PdfRgbColor RoyalBlue => new PdfRgbColor(65, 105, 225);

        /// <summary>
        /// <para>SaddleBrown Web-Safe Color (139,69,19)</para>
        /// </summary>
		public static PdfRgbColor SaddleBrown => new PdfRgbColor(139, 69, 19);

        /// <summary>
        /// <para>Salmon Web-Safe Color (250,128,114)</para>
        /// </summary>
		public static PdfRgbColor Salmon => new PdfRgbColor(250, 128, 114);

        /// <summary>
        /// <para>SandyBrown Web-Safe Color (244,164,96)</para>
        /// </summary>
		public static PdfRgbColor SandyBrown => new PdfRgbColor(244, 164, 96);

        /// <summary>
        /// <para>SeaGreen Web-Safe Color (46,139,87)</para>
        /// </summary>
		public static PdfRgbColor SeaGreen => new PdfRgbColor(46, 139, 87);

        /// <summary>
        /// <para>SeaShell Web-Safe Color (255,245,238)</para>
        /// </summary>
		public static PdfRgbColor SeaShell => new PdfRgbColor(255, 245, 238);

        /// <summary>
        /// <para>Sienna Web-Safe Color (160,82,45)</para>
        /// </summary>
		public static PdfRgbColor Sienna => new PdfRgbColor(160, 82, 45);

        /// <summary>
        /// <para>Silver Web-Safe Color (192,192,192)</para>
        /// </summary>
		public static PdfRgbColor Silver => new PdfRgbColor(192, 192, 192);

        /// <summary>
        /// <para>SkyBlue Web-Safe Color (135,206,235)</para>
        /// </summary>
		public static PdfRgbColor SkyBlue => new PdfRgbColor(135, 206, 235);

        /// <summary>
        /// <para>SlateBlue Web-Safe Color (106,90,205)</para>
        /// </summary>
		public static PdfRgbColor SlateBlue => new PdfRgbColor(106, 90, 205);

        /// <summary>
        /// <para>SlateGray Web-Safe Color (112,128,144)</para>
        /// </summary>
		public static PdfRgbColor SlateGray => new PdfRgbColor(112, 128, 144);

        /// <summary>
        /// <para>Snow Web-Safe Color (255,250,250)</para>
        /// </summary>
		public static PdfRgbColor Snow => new PdfRgbColor(255, 250, 250);

        /// <summary>
        /// <para>SpringGreen Web-Safe Color (0,255,127)</para>
        /// </summary>
		public static PdfRgbColor SpringGreen => new PdfRgbColor(0, 255, 127);

        /// <summary>
        /// <para>SteelBlue Web-Safe Color (70,130,180)</para>
        /// </summary>
		public static PdfRgbColor SteelBlue => new PdfRgbColor(70, 130, 180);

        /// <summary>
        /// <para>Tan Web-Safe Color (210,180,140)</para>
        /// </summary>
		public static PdfRgbColor Tan => new PdfRgbColor(210, 180, 140);

        /// <summary>
        /// <para>Teal Web-Safe Color (0,128,128)</para>
        /// </summary>
		public static PdfRgbColor Teal => new PdfRgbColor(0, 128, 128);

        /// <summary>
        /// <para>Thistle Web-Safe Color (216,191,216)</para>
        /// </summary>
		public static PdfRgbColor Thistle => new PdfRgbColor(216, 191, 216);

        /// <summary>
        /// <para>Tomato Web-Safe Color (255,99,71)</para>
        /// </summary>
		public static PdfRgbColor Tomato => new PdfRgbColor(255, 99, 71);

        /// <summary>
        /// <para>Turquoise Web-Safe Color (64,224,208)</para>
        /// </summary>
		public static PdfRgbColor Turquoise => new PdfRgbColor(64, 224, 208);

        /// <summary>
        /// <para>Violet Web-Safe Color (238,130,238)</para>
        /// </summary>
		public static PdfRgbColor Violet => new PdfRgbColor(238, 130, 238);

        /// <summary>
        /// <para>Wheat Web-Safe Color (245,222,179)</para>
        /// </summary>
		public static PdfRgbColor Wheat => new PdfRgbColor(245, 222, 179);

        /// <summary>
        /// <para>White Web-Safe Color (255,255,255)</para>
        /// </summary>
		public static PdfRgbColor White => new PdfRgbColor(255, 255, 255);

        /// <summary>
        /// <para>WhiteSmoke Web-Safe Color (245,245,245)</para>
        /// </summary>
		public static PdfRgbColor WhiteSmoke => new PdfRgbColor(245, 245, 245);

        /// <summary>
        /// <para>Yellow Web-Safe Color (255,255,0)</para>
        /// </summary>
		public static PdfRgbColor Yellow => new PdfRgbColor(255, 255, 0);

        /// <summary>
        /// <para>YellowGreen Web-Safe Color (154,205,50)</para>
        /// </summary>
		public static PdfRgbColor YellowGreen => new PdfRgbColor(154, 205, 50);

		#endregion
	}
}
