using System;

namespace Eco.Licensing
{
	public static class LicenseHandler
	{
		public static bool IsFullyLicensed
		{
			get
			{
				return true;
			}
		}

		public static void CheckSeedLicenseClassLimit(object o, Eco.UmlRt.IEcoTypeSystem ts)
		{
		}

		public static void CheckLicense(Type t, object o)
		{
		}
	}

	public class EcoLicenseProvider
	{
		public EcoLicenseProvider()
		{
		}
	}
}
