/*
 * Converts between CMYK and RGB with static helpers that work on values in 0..1. One helper blends
 * fixed RGB colours weighted by ink amounts; the other derives CMYK from RGB through the largest
 * channel.
 */
using System;
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfColorUtility
	{
		#region Public Constructors

		public PdfColorUtility()
		{
		}

		#endregion Public Constructors

		#region Public Methods

		public static void ConvertCmykToRgb(double[] cmyk, int cmykOffset, ref double r, ref double g, ref double b)
		{
			// These locals are the complements (1 - ink), not the inks themselves; the raw inks
			// are read straight from the array in the terms below.
			double c = (1 - cmyk[cmykOffset]);
			double m = (1 - cmyk[cmykOffset + 1]);
			double y = (1 - cmyk[cmykOffset + 2]);
			double k = (1 - cmyk[cmykOffset + 3]);

			// Each t is a weight built by taking, for every ink, either its amount or its
			// complement. The weights sum to 1, and each one adds its fixed RGB colour, so inputs
			// in 0..1 give outputs in 0..1. With all inks at 0, only this first weight is 1, which
			// gives white (1, 1, 1). With only K = 1, the next term gives (0.1373, 0.1216,
			// 0.1255). There is no term for all four inks at full, so that case contributes
			// nothing.
			double t = c * m * y * k;
			r = g = b = t;

			t = c * m * y * cmyk[cmykOffset + 3];
			r += (0.1373) * t;
			g += (0.1216) * t;
			b += (0.1255) * t;

			t = c * m * cmyk[cmykOffset + 2] * k;
			r += (1) * t;
			g += (0.9490) * t;

			t = c * m * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			r += (0.1098) * t;
			g += (0.1020) * t;

			t = c * cmyk[cmykOffset + 1] * y * k;
			r += (0.9255) * t;
			b += (0.5490) * t;

			t = c * cmyk[cmykOffset + 1] * y * cmyk[cmykOffset + 3];
			r += (0.1412) * t;

			t = c * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * k;
			r += (0.9294) * t;
			g += (0.1098) * t;
			b += (0.1412) * t;

			t = c * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			r += (0.1333) * t;

			t = cmyk[cmykOffset] * m * y * k;
			g += (0.6784) * t;
			b += (0.9373) * t;

			t = cmyk[cmykOffset] * m * y * cmyk[cmykOffset + 3];
			g += (0.0588) * t;
			b += (0.1412) * t;

			t = cmyk[cmykOffset] * m * cmyk[cmykOffset + 2] * k;
			g += (0.6510) * t;
			b += (0.3137) * t;

			t = cmyk[cmykOffset] * m * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			g += (0.0745) * t;

			t = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * y * k;
			r += (0.1804) * t;
			g += (0.1922) * t;
			b += (0.5725) * t;

			t = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * y * cmyk[cmykOffset + 3];
			b += (0.0078) * t;

			t = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * k;
			r += (0.2118) * t;
			g += (0.2119) * t;
			b += (0.2235) * t;
		}

		#endregion Public Methods

		#region Internal Methods

		internal static void RgbToCmyk(double red, double green, double blue, out double cyan, out double magenta, out double yellow, out double black)
		{
			// Pure black is handled first because black is 1 there, and the divisions by (1 -
			// black) below would divide by zero.
			if (red == 0 && green == 0 && blue == 0)
			{
				cyan = magenta = yellow = 0;
				black = 1;
			}
			else
			{
				// Example: (1, 0.5, 0) gives black 0, cyan 0, magenta 0.5 and yellow 1.
				black = 1 - System.Math.Max(red, System.Math.Max(green, blue));
				cyan = (1 - red - black) / (1 - black);
				magenta = (1 - green - black) / (1 - black);
				yellow = (1 - blue - black) / (1 - black);
			}
		}

		#endregion Internal Methods
	}
}
