/*
 * Holds one fixed date as a static read-only field.
 */
using System;

namespace Mivoza.Pdf.Internal
{
	internal static class MivozaPdfVersion
	{
		public static readonly DateTime VersionDate = new DateTime(2019, 6, 10);
	}
}
