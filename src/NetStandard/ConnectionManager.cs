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
			this.currentCancel = character;
			this.previousManager = index;
			this.activeNode = data;
		}
		
		/// <summary>
		/// Gets or sets the character
		/// </summary>
		internal char SplitControl
		{
			get { return currentCancel; }
			set { currentCancel = value; }
		}

		/// <summary>
		/// Gets or sets the index
		/// </summary>
		internal int ExitForm
		{
			get { return previousManager; }
			set { previousManager = value; }
		}
		
		/// <summary>
		/// Gets or sets the data
		/// </summary>
		internal byte[] EditEditor
		{
			get { return activeNode; }
			set { activeNode = value; }
		}
		
		internal virtual double ViewForm(double factor)
		{
			double total = 0;

			double num = 1;

			if (activeNode != null)
			{
				if (factor == 1)
				{
					for (int i = 0; i < activeNode.Length; i++)
					{
						total += activeNode[i];
					}
				}
				else
				{

					for (int i = 0; i < activeNode.Length; i++)
					{
						if (activeNode[i] > 1)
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

		protected char currentCancel;

		protected int previousManager;

		protected byte[] activeNode;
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
		
		internal override double ViewForm(double factor)
		{
			double total = 0;

			if (activeNode != null)
			{
				total = ((2*activeNode.Length)-1);
			}

			return total;
		}
	}
}
