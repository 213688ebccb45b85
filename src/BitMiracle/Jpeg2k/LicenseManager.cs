/*
 * A static class that passes each license query and change straight to LicenseRecord.Instance, so
 * all callers read and alter the license state held there.
 */
using System.Runtime.InteropServices;

namespace BitMiracle.Jpeg2k
{
	[ComVisible(false)]
	public static class LicenseManager
	{
		public static bool HasValidLicense
		{
			get
			{
				return LicenseRecord.Instance.Info.HasValidLicense;
			}
		}

		public static void SetLicense(string licenseKey, string owner)
		{
			LicenseRecord.Instance.SetLicenseInternal(licenseKey, owner);
		}

		public static void SetTrialLicense(string licenseKey)
		{
			LicenseRecord.Instance.SetTrialLicenseInternal(licenseKey);
		}

		public static void Reset()
		{
			LicenseRecord.Instance.Reset();
		}
	}
}
