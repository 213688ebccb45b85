/*
 * Holds the product and build version strings as constants; Version repeats ProductVersion.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// contains version constants.
    /// </summary>
	internal class VersionInfo
	{
        private const string ProductVersion = "9.6.1" ;
        internal const string BuildVersion = "9.6.1.3";
        internal const string Version = ProductVersion;
	}
}
