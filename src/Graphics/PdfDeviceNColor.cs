/*
 * Holds one value per colorant of a DeviceN colour space. The setter keeps the value count equal
 * to the number of colorant names in the space. Equals compares the space first and then each
 * value, and WriteComponents copies the values out for the base class's RGB conversion.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Represents color specified in the PdfDeviceNColorSpace color space.</summary>
	public class PdfDeviceNColor : PdfColor
	{
		#region Private Fields

		private double[] colorComponents;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>Initializes a new instance of PdfDeviceNColor class.</summary>
		public PdfDeviceNColor(PdfDeviceNColorSpace colorSpace) : base(colorSpace)
		{
			if (colorSpace == null)
			{
				throw new System.ArgumentNullException("colorSpace", "colorSpace cannot be null");
			}

			// Starts with a single zero component until ColorComponents is set to match the
			// colorants.
			this.colorComponents = new double[1];
		}

		#endregion Public Constructors

		#region Public Properties

		public double[] ColorComponents
		{
			get
			{
				return this.colorComponents;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("ColorComponents", "ColorComponents cannot be null.");
				}

				PdfDeviceNColorSpace deviceNCS = this.ColorSpace as PdfDeviceNColorSpace;
				// The length is checked against the colorant names only when the value is set, so
				// later changes to that collection aren't rechecked here.
				if (value.Length != deviceNCS.ColorantNames.Count)
				{
					throw new System.ArgumentOutOfRangeException("ColorComponents", "ColorComponents length must be equal to the number of DeviceN colorant names.");
				}

				// The array is kept by reference, so changing it afterwards also changes this
				// colour.
				this.colorComponents = value;
			}
		}

		#endregion Public Properties

		#region Public Methods

		public override bool Equals(object obj)
		{
			PdfDeviceNColor deviceNColor = obj as PdfDeviceNColor;
			if (deviceNColor == null)
			{
				return false;
			}

			// Colour spaces are compared first, so equal values in different spaces count as
			// unequal.
			if (this.ColorSpace.Equals(deviceNColor.ColorSpace) == false)
			{
				return false;
			}

			if (this.ColorComponents.Length != deviceNColor.ColorComponents.Length)
			{
				return false;
			}

			bool result = true;
			for (int i = 0; i < this.ColorComponents.Length; i++)
			{
				if (this.ColorComponents[i] != deviceNColor.ColorComponents[i])
				{
					result = false;
					break;
				}
			}

			return result;
		}

		public override int GetHashCode()
		{
			int prime = 1;
			double hashCode = 0;
			for (int i = 0; i < this.colorComponents.Length; i++)
			{
				// Weights each value by a power of ten, so [0.5, 0.2] gives 0.5 + 2.0 = 2.5. Equal
				// arrays give equal hashes, as Equals requires.
				hashCode += this.colorComponents[i] * prime;
				prime *= 10;
			}

			return hashCode.GetHashCode();
		}

		internal override int WriteComponents(double[] components, int offset)
		{
			int length = this.colorComponents.Length;
			Array.Copy(this.colorComponents, 0, components, offset, length);

			return length;
		}

		public override PdfColor Copy()
		{
			PdfDeviceNColor deviceNColor = new PdfDeviceNColor(this.ColorSpace as PdfDeviceNColorSpace);
			// A fresh array is assigned and then filled, so the copy shares no storage with the
			// original. The setter's length check passes because the copy uses the same space.
			deviceNColor.ColorComponents = new double[this.colorComponents.Length];
			Array.Copy(this.colorComponents, deviceNColor.ColorComponents, this.colorComponents.Length);

			return deviceNColor;
		}

		#endregion Public Methods
	}
}
