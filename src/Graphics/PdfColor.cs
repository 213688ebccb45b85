using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Base for all color classes.</summary>
	public abstract class PdfColor
	{
		#region Private Fields

		private PdfColorSpace colorSpaceValue;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>Initializes a new instance of PdfColor class.</summary>
		/// <param name="colorSpace">The PdfColorSpace object representing the color space in which this color is defined.</param>
		/// <exception cref="System.ArgumentNullException">colorSpace is null.</exception>
		public PdfColor(PdfColorSpace colorSpace)
		{
			if (colorSpace == null)
			{
				throw new System.ArgumentNullException("colorSpace", "colorSpace cannot be null.");
			}

			this.colorSpaceValue = colorSpace;
		}

		#endregion Public Constructors

		#region Public Properties

		#region [Public] {Properties} : Implemented

		/// <summary>Gets PdfColorSpace object associated with this instance of PdfColor.</summary>
		public PdfColorSpace ColorSpace
		{
			get
			{
				return colorSpaceValue;
			}
		}

		#endregion [Public] {Properties} : Implemented

		#endregion Public Properties

		#region Internal Properties

		/// <summary>
		/// Allocates by the space's component count; a subclass writing more values than that count
		/// would overflow the array.
		/// </summary>
		internal double[] ComponentArray
		{
			get
			{
				double[] colorComp = new double[colorSpaceValue.ColorComponentCount];
				int count = WriteComponents(colorComp, 0);

				return colorComp;
			}
		}

		#endregion Internal Properties

		#region Public Methods

		#region [Public] {Methods} : Implemented

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion [Public] {Methods} : Implemented

		#endregion Public Methods

		#region Internal Methods

		internal abstract int WriteComponents(double[] components, int offset);

		/// <summary>
		/// Always returns false regardless of input.
		/// </summary>
		internal bool EqualsComponents(double[] components)
		{
			return false;
		}

		#endregion Internal Methods

		#region Public Methods

		#region [Public] {Methods} : Virtual

		/// <summary>Converts PdfColor to a corresponding PdfRgbColor value.</summary>
		public virtual PdfRgbColor ToRgbColor()
		{
			// Goes through the space's shared work buffer, so concurrent calls on one space can
			// interfere.
			return this.colorSpaceValue.ComponentsToRgbColor(this.ComponentArray);
		}

		public abstract PdfColor Copy();

		#endregion [Public] {Methods} : Virtual

		#endregion Public Methods
	}
}
