namespace BranoMex.Prirara.VisualStudio.Utilities
{
	using System;
	using System.IO;
	using System.Windows.Forms;

	using Microsoft.Win32;

	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;

	// The part of FileUtils that reads the installation's registry keys and folders and makes
	// paths relative (moved here from FileUtils.cs unchanged): the options and property pages, the
	// item wizard and the settings classes use only these members.
    public partial class FileUtils
    {
		static string s_sVersionString = null;

        public static string MakeRelativeIfRooted(string aux, string projectdir, int gobackup)
        {
            int go_back = 0;
            string framework = aux;
            string result = aux;

            if (Path.IsPathRooted(framework))
                framework = MakeRelativePath(framework, projectdir);

            if (!Path.IsPathRooted(framework))
            {
                string checkgoback = framework;

                // Counts how many levels the relative path climbs. A path that climbs more than
                // gobackup levels keeps its original form, which may be absolute.
                while (checkgoback.StartsWith(@"..\"))
                {
                    checkgoback = checkgoback.Substring(3);
                    go_back++;
                }

                if (go_back <= gobackup)
                    result = framework;
                else
                    result = aux;
            }

            return result;
        }

		static public string VersionString { get { return GetRegFromVer(); } }

        public static string InstallDir { get { return GetRegFromSources2(); } }
        public static string TemplatesPath { get { return GetTemplatesDir_s(); } }
        public static string ProjectItemsTemplatePath { get { return GetProjectItemsDir_s(); } }
        public static string InternalItemsTemplatePath { get { return GetInternalItemsDir_s(); } }

        static string GetTemplatesDir_s()
        {
            // The format string has no placeholder, so VersionString only takes effect in the two
            // paths below.
            return Path.Combine(InstallDir, string.Format(@"Bin\templates", VersionString));
        }

		static string GetProjectItemsDir_s()
		{
			return Path.Combine(InstallDir, string.Format(@"Bin\templates\PriraraProjectItems.{0}", VersionString));
		}

		static string GetInternalItemsDir_s()
		{
			return Path.Combine(InstallDir, string.Format(@"Bin\templates\PriraraInternalItems.{0}", VersionString));
		}

		static string GetRegFromSources2()
		{
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\BranoMex\Prirara");
            if (rk != null)
            {
                // A missing key or value shows a message box and then throws.
                string rt = rk.GetValue("InstallDir", "none") as string;
                if (rt != "none") return rt;
            }
            MessageBox.Show(BranoMex.Prirara.VisualStudio.Properties.Resources.strMissing_installation_registry_key);
            throw new Exception(BranoMex.Prirara.VisualStudio.Properties.Resources.strMissing_installation_registry_key);
		}

        public static RegistryKey ApplicationRegistryRoot { get { return GetRegRoot(); } }
        public static RegistryKey UserRegistryRoot { get { return GetRegWrite(); } }
        public static RegistryKey PriraraRegistryKey { get { return GetRegUser(); } }

        static string GetRegFromVer()
        {
            // Cached after the first call; only v2.0 and v4.0 runtimes are recognised.
            if (s_sVersionString == null)
            {
				string runtimeVersion = typeof(string).Assembly.ImageRuntimeVersion;
				if (runtimeVersion.StartsWith("v2.0."))
					s_sVersionString = "2005";
				else if (runtimeVersion.StartsWith("v4.0."))
					s_sVersionString = "2010";
				else
					throw new Exception(string.Format(BranoMex.Prirara.VisualStudio.Properties.Resources.strUnexpected_NET_version_0, runtimeVersion));
            }
            return s_sVersionString;
        }

        static string MissingServiceMessage(string serviceName)
        {
            return string.Format(BranoMex.Prirara.VisualStudio.Properties.Resources.strMissing_service_0, serviceName);
        }

        static RegistryKey GetRegUser()
        {
            // Creates the subkey on first use under the writable per-user root.
            return UserRegistryRoot.CreateSubKey("Prirara");
        }

        static RegistryKey GetRegWrite()
        {
            return Registry.CurrentUser.OpenSubKey(GetVisualStudioRegistryPath(), true);
        }

        static RegistryKey GetRegRoot()
        {
            return Registry.LocalMachine.OpenSubKey(GetVisualStudioRegistryPath());
        }

        static public string MakeRelativePath(string absPath, string projectfile)
        {
            if (!Path.IsPathRooted(absPath))
                return absPath;

            string filename = Path.GetFileName(absPath);
            // Paths on different roots (drives or shares) cannot be made relative, so the absolute
            // path is returned unchanged.
            if (String.Compare(Path.GetPathRoot(absPath), Path.GetPathRoot(projectfile), true) != 0)
                return absPath;

            absPath = Path.GetDirectoryName(absPath);
            string aux2 = projectfile.ToLower();
            // Climbs from the target's directory until it is an ancestor of the project file,
            // moving each climbed name onto the front of the relative tail. The comparison is
            // lower-cased and a trailing separator is forced, so "C:\ab" does not match
            // "C:\abc\x.proj".
            while (!aux2.StartsWith((absPath.EndsWith(Path.DirectorySeparatorChar.ToString())) ? (absPath.ToLower()) : (absPath.ToLower() + Path.DirectorySeparatorChar.ToString())))
            {
                filename = Path.Combine(Path.GetFileName(absPath), filename);
                absPath = Path.GetDirectoryName(absPath);
            }

            projectfile = Path.GetDirectoryName(projectfile).ToLower();
            absPath = absPath.ToLower();
            // Adds one ".." per level between the project directory and the common ancestor. For
            // example, "C:\a\b\x.dll" with project "C:\a\c\p.proj" gives "..\b\x.dll".
            while (projectfile != absPath)
            {
                filename = Path.Combine("..", filename);
                projectfile = Path.GetDirectoryName(projectfile);
            }
            return filename;
        }

        public static string GetVisualStudioRegistryPath()
        {
            string result = string.Empty;
            IVsShell shell = Package.GetGlobalService(typeof(IVsShell)) as IVsShell;
            if (shell == null)
            {
                // Without the shell service the path falls back to fixed version keys.
                if (VersionString == "2003")
                    result = @"SOFTWARE\Microsoft\VisualStudio\7.1";
                else
                    result = @"SOFTWARE\Microsoft\VisualStudio\8.0";
            }
            else
            {
                object value;
                int hr = shell.GetProperty((int)__VSSPROPID.VSSPROPID_VirtualRegistryRoot, out value);
                ErrorHandler.ThrowOnFailure(hr);
                if (value is string)
                    result = (string)value;
            }
            return result;
        }
    }
}
