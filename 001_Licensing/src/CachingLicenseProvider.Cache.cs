using System;
using System.ComponentModel;

internal partial class CachingLicenseProvider
{
    /// <summary>
    /// A licence granted earlier for this type, under the keys LoadLicense caches it with (the
    /// assembly-wide key first). A licence with a time-limited condition is checked again, and
    /// dropped from the cache when it no longer holds. Null when none is cached.
    /// </summary>
    private AppResources CacheLookUp(LicenseContext context, Type type, object instance)
    {
        SupportInfoProvider provider = SupportInfoProvider.CreateProvider(type.Assembly);
        string isolationKey = null;
        if (provider != null && provider.ProvidesIsolationHelp)
        {
            isolationKey = provider.GetIsolationKey(type, instance);
        }
        if (isolationKey == null)
        {
            isolationKey = (instance == null) ? null : instance.GetType().Assembly.FullName;
        }
        string[] keys = new string[] { isolationKey + type.Assembly.FullName + ResourceStrings.Get("ᒗᒓ"), isolationKey + type.FullName };
        lock (typeof(CachingLicenseProvider))
        {
            foreach (string key in keys)
            {
                AppResources license = s_validatedLicenses[key] as AppResources;
                if (license == null)
                {
                    continue;
                }
                if (IsTimeSensitive(license) && !license.Validate(context, type, instance, true))
                {
                    s_validatedLicenses.Remove(key);
                    return null;
                }
                return license.GetLicenseInstance();
            }
        }
        return null;
    }

    private static bool IsTimeSensitive(AppResources license)
    {
        foreach (LicenseBase limit in license.GetLicenses())
        {
            if (limit.IsTimeSensitive)
            {
                return true;
            }
        }
        return false;
    }
}
