using System.ComponentModel;

internal partial class LicenseContextWrapper
{
    /// <summary>
    /// True when the component is used by a running program rather than by a designer.
    /// </summary>
    public bool IsRuntime()
    {
        return UsageMode == LicenseUsageMode.Runtime;
    }
}
