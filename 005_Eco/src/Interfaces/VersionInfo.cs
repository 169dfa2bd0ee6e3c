using System;
using System.Reflection;

namespace Eco.Interfaces
{
	/// <summary>
	/// Summary description for VersionInfo.
	/// </summary>
	public static class VersionInfo
	{
		public const string ProductVersion = "5.0";
		public const string AssemblyVersion = "5.0.0.0";
		public const string AssemblyFileVersion = "5.0.0.4334";
		public const string PublicKey = "46a833be9e90de8c";
		/// <summary>
		/// Built by constant concatenation at compile time; because const values are embedded in
		/// assemblies that read them, a change to AssemblyVersion or PublicKey reaches those
		/// assemblies only when they are recompiled.
		/// </summary>
		public const string AssemblySuffix = ", Version=" + AssemblyVersion + ", Culture=neutral, PublicKeyToken=" + PublicKey;
		public const string CopyrightYears = "2002-2009";
		public const string AssemblyCompany = "RalleVex";
		public const string AssemblyCulture = "";
		public const string AssemblyProduct = "ECO";
		public const string AssemblyEcoTrademark = "ECO is a registered trademark";
		public const string AssemblyElreviaCopyright = "Copyright (c) " + CopyrightYears + " Elrevia Software Corporation";
		public const string AssemblyMixedCopyright = "Copyright (c) " + CopyrightYears + " Elrevia Software Corporation, 2007- RalleVex";
		public const string AssemblyRalleVexCopyright = "Copyright (c) 2007- RalleVex";
		public const string AssemblyConfiguration = "Retail";
		private static int majorVersion;
		private static int minorVersion;
		private static int revision;

		/// <summary>
		/// Splitting "5.0.0.4334" on dots gives four parts: index 0 yields MajorVersion 5, index 1
		/// yields MinorVersion 0, and index 3 yields Revision 4334, while index 2 is not read. A
		/// version string with fewer than four parts or a non-numeric part would throw here, making
		/// the type initializer fail on first access.
		/// </summary>
		static VersionInfo()
		{
			string[] versioninfo;
			versioninfo = VersionInfo.AssemblyFileVersion.Split(new char[] { '.' });
			majorVersion = int.Parse(versioninfo[0]);
			minorVersion = int.Parse(versioninfo[1]);
			revision = int.Parse(versioninfo[3]);
		}
		
		public static int MajorVersion
		{
			get { return majorVersion; }
		}

		public static int MinorVersion
		{
			get { return minorVersion; }
		}

		public static int Revision
		{
			get { return revision; }
		}
	}
}
