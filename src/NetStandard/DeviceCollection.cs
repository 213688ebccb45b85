using System.Collections.ObjectModel;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// DeviceCollection.
	/// </summary>
	internal class DeviceCollection : Collection<Partition>
	{
		internal DeviceCollection()
		{
		}

		/// <summary>
		/// Sums MaxLineHeight over every function in order; an empty collection yields 0.
		/// </summary>
		internal double BatchBuildGroup
		{
			get
			{
				double range = 0;
				for (int i = 0; i < Count; i++)
					range += this[i].MaxLineHeight;

				return range;
			}
		}
	}
}
