using System;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Contains character data used for barcode generation.
	/// </summary>
	internal class SelectionQueue
	{
		/// <summary>
		/// The character used for barcode generation.
		/// </summary>
		protected char character;

		/// <summary>
		/// The value to be used as a checksum (if checksum calculation is enabled).
		/// </summary>
		protected int symbolValue;

		/// <summary>
		/// Array of bar and space widths of the character.
		/// </summary>
		protected byte[] widths;

		/// <summary>
		/// Initializes a new instance of the SelectionQueue class.
		/// </summary>
		internal SelectionQueue()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SelectionQueue class with specified parameters.
		/// </summary>
		/// <param name="character">The attached data Char property.</param>
		/// <param name="symbolValue">The attached data Value property.</param>
		/// <param name="widths">The attached data Chars property.</param>
		internal SelectionQueue(char character, int symbolValue, byte[] widths)
		{
			this.character = character;
			this.symbolValue = symbolValue;
			this.widths = widths;
		}

		/// <summary>
		/// Gets or sets the attached data Char.
		/// </summary>
		internal char BarcodeCharacter
		{
			get
			{
				return character;
			}
			set
			{
				character = value;
			}
		}

		/// <summary>
		/// Gets or sets the attached data Value.
		/// </summary>
		internal int SymbolValue
		{
			get
			{
				return symbolValue;
			}
			set
			{
				symbolValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the attached data Chars.
		/// </summary>
		internal byte[] BarWidths
		{
			get
			{
				return widths;
			}
			set
			{
				widths = value;
			}
		}

		/// <summary>
		/// Gets a module width.
		/// </summary>
		/// <param name="moduleSize">The module size.</param>
		/// <returns>The module width.</returns>
		internal virtual double GetModuleWidth(double moduleSize)
		{
			double width = 0.0;
			double barWidth = 1.0;
			if (this.widths != null)
			{
				//this is if we are calculating the widths from the chars in the table
				if (moduleSize == 1)
				{
					//non-scaled
					foreach (double moduleCount in this.widths)
					{
						width += moduleCount;
					}
					return width;
				}
				foreach (double moduleCount in this.widths)
				{
					if (moduleCount > 1)
					{
						width += (moduleSize) * barWidth;
					}
					else
					{
						width += (barWidth);
					}
				}
			}
			return width;
		}
	}
}
