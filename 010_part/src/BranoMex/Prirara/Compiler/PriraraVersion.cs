/*
 * Reports the executing assembly's four-part version number as a string, through a COM-visible
 * class with a fixed GUID.
 */
using System;

namespace BranoMex.Prirara.Compiler {
	[System.Runtime.InteropServices.Guid("E9A2B66D-CD42-33B7-B622-CA53710D9FCB")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class PriraraVersion:IPriraraVersion {
		public PriraraVersion() {
		}

		public string GetVersion() {
			System.Reflection.AssemblyName assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
			// Invariant culture keeps the dot-separated Major.Minor.Build.Revision text
			// independent of the current culture.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", new object[] { assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build, assemblyName.Version.Revision });
		}
	}
}
