namespace Mivoza.Pdf.NetStandard
{
	internal class ConnectionManager
	{
		/// <summary>
		/// Initializes a new instance of the ConnectionManager class
		/// </summary>
		internal ConnectionManager() { }
		
		/// <summary>
		/// Initializes a new instance of the ConnectionManager class
		/// </summary>
		internal ConnectionManager(char character, int index, byte[] data)
		{
			this.charValue = character;
			this.charIndex = index;
			this.charData = data;
		}
		
		/// <summary>
		/// Gets or sets the character
		/// </summary>
		internal char CharValue
		{
			get { return charValue; }
			set { charValue = value; }
		}

		/// <summary>
		/// Gets or sets the index
		/// </summary>
		internal int CharIndex
		{
			get { return charIndex; }
			set { charIndex = value; }
		}
		
		/// <summary>
		/// Gets or sets the data
		/// </summary>
		internal byte[] CharData
		{
			get { return charData; }
			set { charData = value; }
		}
		
		internal virtual double ComputeTotal(double factor)
		{
			double total = 0;

			double num = 1;

			if (charData != null)
			{
				if (factor == 1)
				{
					for (int i = 0; i < charData.Length; i++)
					{
						total += charData[i];
					}
				}
				else
				{

					for (int i = 0; i < charData.Length; i++)
					{
						if (charData[i] > 1)
						{
							total += ((factor * num));
						}
						else
						{
							total += num;
						}
					}
				}
			}
			return total;
		}

		protected char charValue;

		protected int charIndex;

		protected byte[] charData;
	}

	
	internal class ConfigQueue : ConnectionManager
	{
		/// <summary>
		/// Initializes a new instance of the ConfigQueue class
		/// </summary>
		internal ConfigQueue() { }
		
		/// <summary>
		/// Initializes a new instance of the ConfigQueue class
		/// </summary>
		internal ConfigQueue(char character, int index, byte[] data) : base(character, index, data) { }
		
		internal override double ComputeTotal(double factor)
		{
			double total = 0;

			if (charData != null)
			{
				total = ((2*charData.Length)-1);
			}

			return total;
		}
	}
}
