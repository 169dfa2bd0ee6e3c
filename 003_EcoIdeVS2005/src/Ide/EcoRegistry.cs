using System;
using System.IO;
using Microsoft.Win32;

namespace Eco.Handles.Design
{
	/// <summary>
	/// Where the product keeps its settings: the install folder (machine key, value InstallDir)
	/// and the per-user key.
	/// </summary>
	public static class EcoRegistry
	{
		public const string EcoKeyPath = @"Software\" + Eco.Ide.VS2005.Constants.CompanyName + @"\" +
			Eco.Ide.VS2005.Constants.ProductName + @"\" + Eco.Ide.VS2005.Constants.ProductVersion;

		/// <summary>
		/// The InstallDir value of the machine key; without it, the folder this assembly was loaded
		/// from (where Config\ and Templates\ ship beside it).
		/// </summary>
		public static string EcoInstallDir
		{
			get
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(EcoKeyPath))
				{
					object dir = key == null ? null : key.GetValue("InstallDir");
					if (dir != null && dir.ToString().Length > 0)
						return dir.ToString();
				}
				// CodeBase is where the assembly was loaded from, also when a shadow copy runs.
				return Path.GetDirectoryName(new Uri(typeof(EcoRegistry).Assembly.CodeBase).LocalPath);
			}
		}

		/// <summary>The per-user key, created when missing; the caller may read and write it.</summary>
		public static RegistryKey GetEcoUserKey()
		{
			return Registry.CurrentUser.CreateSubKey(EcoKeyPath);
		}
	}
}
