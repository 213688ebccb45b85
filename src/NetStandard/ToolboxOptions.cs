namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Variant whose width depends only on the number of entries, not their values.
	/// </summary>
	internal class ToolboxOptions : SelectionQueue
	{
		internal ToolboxOptions()
		{
		}

		internal ToolboxOptions(char character, int symbolValue, byte[] widths) : base(character, symbolValue, widths)
		{
		}

		internal override double GetModuleWidth(double moduleSize)
		{
			double width = 0.0;
			if (this.widths != null)
			{
				//this is if we are calculating widths from bars length
				width = 2 * this.widths.Length - 1;
			}
			return width;
		}
	}
}
