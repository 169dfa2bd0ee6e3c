using System;
using System.Globalization;

/// <summary>
/// Facts about this machine and this build that licences and keys are tied to.
/// </summary>
internal sealed class BuildInfo
{
    private static readonly BuildInfo instance = new BuildInfo();

    private BuildInfo()
    {
    }

    public static BuildInfo GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Identifies this machine: a stable hash of its name and operating system.
    /// </summary>
    public string GetSystemId()
    {
        string text = Environment.MachineName.ToUpper(CultureInfo.InvariantCulture) + "|" + Environment.OSVersion.Platform;
        return LicenseBase.UnsignedHash(text).ToString("X8", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The text a serial number is made from: the licence version on this machine.
    /// </summary>
    public string e(Version version)
    {
        return GetSystemId() + "|" + (version == null ? "" : version.ToString());
    }

    /// <summary>
    /// The build of this library, sent with purchase requests.
    /// </summary>
    public string f()
    {
        return typeof(BuildInfo).Assembly.GetName().Version.ToString();
    }
}
