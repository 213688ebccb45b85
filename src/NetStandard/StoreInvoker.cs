/*
 * Extends PcitureSettings with multi-character mappings. Single-char values go to the base Assign,
 * and longer or empty ones go to _customEncodings, which GetCharsForCode checks before the base.
 */
using Mivoza.Pdf.Core.Cos;

using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	internal class StoreInvoker : PcitureSettings
	{
		#region Fields

		private Dictionary<int, char[]> _customEncodings;

		#endregion Fields

		#region Constructors and Destructors

		internal StoreInvoker()
		{
			_customEncodings = new Dictionary<int, char[]>();
		}

		#endregion Constructors and Destructors

		#region Methods

		internal override void Assign(int charCode, string unicodeValue)
		{
			// Example: Assign(1, "ffi") stores three chars for code 1. A null value throws here.
			if (unicodeValue.Length == 1)
			{
				base.Assign(charCode, unicodeValue);
				return;
			}
			_customEncodings[charCode] = unicodeValue.ToCharArray();
		}

		internal override char[] GetCharsForCode(int index)
		{
			if (_customEncodings.ContainsKey(index))
			{
				return _customEncodings[index];
			}
			return base.GetCharsForCode(index);
		}

		#endregion Methods
	}
}
