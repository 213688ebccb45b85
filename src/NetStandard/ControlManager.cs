/*
 * Holds plain mutable state: two ushort view values, four flags that start false, a byte that
 * starts at zero and an empty map from uint keys to short values; nothing in this class reads or
 * changes them.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	internal class ControlManager
	{
		internal ushort viewOn;
		internal ushort viewPage;

		internal bool uMin = false;
		internal bool uMax = false;
		internal bool uHelp = false;
		internal bool uCeiling = false;

		internal byte deleteUnit = 0;
		internal Dictionary<uint, short> patchValue = new System.Collections.Generic.Dictionary<uint, short>();
		public ControlManager()
		{
		}
	}
}
